/*
 * Writes tagged debug messages to Trace once enable has been called. Each message is prefixed with
 * the caller's file name and line, e.g. "DASHBOARD: CVolumeChart.cs(125) - text". Empty messages
 * and any exception raised while formatting are dropped silently.
 */
using System;
using System.Diagnostics;

namespace DorsaLia
{
    public class DebugPrint
    {
        private bool m_isEnabled = false;

        public void enable()
        {
            m_isEnabled = true;
        }

        public void print(string strMessage)
        {
            try
            {
                if (m_isEnabled)
                {
                    if (!String.IsNullOrEmpty(strMessage))
                    {
                        // Frame 0 is print itself, so frame 1 is its caller. Without symbols the
                        // line number reads 0.
                        StackTrace st = new StackTrace(0, true);
                        StackFrame sf = st.GetFrame(1);

                        // Without symbols there is no file name; the class name stands in for it.
                        string strFileName = sf.GetFileName() ?? sf.GetMethod().DeclaringType.Name;
                        strFileName = strFileName.Substring(strFileName.LastIndexOf("\\") + 1);
                        string strResult = "DASHBOARD: " + strFileName + "(" + sf.GetFileLineNumber() + ") - " + strMessage;

                        Trace.WriteLine(strResult);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}

/*
 * fileName(lineNumber) : message
 * => Trace.WriteLine 로 강제 출력
 */

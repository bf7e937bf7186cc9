using System;
using System.Diagnostics;

namespace DorsaLia
{
    /// <summary>
    /// Writes caller-tagged messages to Trace, but only after enable() has been called. It is off
    /// by default.
    /// </summary>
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
                        // Frame 1 is the method that called print. With fileInfo set to true, the
                        // file name and line come from the debug symbols.
                        StackTrace st = new StackTrace(0, true);
                        StackFrame sf = new StackFrame();

                        sf = st.GetFrame(1);

                        string strFileName = sf.GetFileName();
                        // GetFileName returns null without symbols; the exception is swallowed, so
                        // the message is silently dropped.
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

/*
 * Starts the program in one of two modes: with a TRIM argument it runs an automatic trim for the
 * MODEL and SERIAL values and waits for it, otherwise it opens the Dashboard window. A named mutex
 * limits the dashboard to one instance, and a second launch calls Dashboard.ShowToFront and
 * returns.
 */
using System;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Threading;

namespace DorsaLia
{
    static class Program
    {
        [STAThread]
        static void Main( string[] args )
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            bool startApplication = true;

            if ( args.Length > 0 )
            {
                StringDictionary argDic = DorsaLia.CommonUtils.parseArguments( args );
                string processPath = Application.StartupPath;
                if ( argDic.ContainsKey( "TRIM" ) )
                {
                    string model = null;
                    string serialnumber = null;
                    // If MODEL or SERIAL is absent, the variable stays null and the worker
                    // receives null.
                    foreach ( System.Collections.DictionaryEntry parameter in argDic )
                    {
                        string k = (string)parameter.Key;
                        if ( k.Equals( "MODEL", StringComparison.InvariantCultureIgnoreCase ) )
                        {
                            model = (string)parameter.Value;
                        }
                        if ( k.Equals( "SERIAL", StringComparison.InvariantCultureIgnoreCase ) )
                        {
                            serialnumber = (string)parameter.Value;
                        }
                    }
                    startApplication = false;
                    AutomaticTrimWorker worker = new AutomaticTrimWorker( model, serialnumber );
                    // The process ends once the worker has, whether it trimmed or returned early.
                    worker.Wait();
                }
            }

            if ( startApplication )
            {
                bool mutexCreated = false;

                // mutexCreated comes back false when another process already owns this name.
                Mutex mutex = new Mutex( true, "DorsaLiaMutex", out mutexCreated );
                if ( !mutexCreated )
                {
                    Dashboard.ShowToFront( System.Windows.Forms.Application.ProductName );
                    return;
                }
                Application.Run(new Dashboard( args ));
                // Keeps the mutex reachable until Run returns, so the name stays held while the
                // dashboard is open.
                GC.KeepAlive( mutex );
            }
        }
    }
}

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using DorsaLia;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorsaLia.Tests
{
    /// <summary>
    /// Starts the dashboard as Program does, with DEBUG, and collects what the page receives: each
    /// call CJavascript makes is printed through DebugPrint to Trace.
    /// </summary>
    public class PageCalls : TraceListener
    {
        public static readonly string Server = Environment.GetEnvironmentVariable("DORSALIA_SERVER") ?? "http://127.0.0.1:8765/";
        public static readonly string Record = Environment.GetEnvironmentVariable("DORSALIA_RECORD_DIR") ?? Path.GetTempPath();
        public static readonly string InstallDirectory = Path.GetDirectoryName(typeof(Dashboard).Assembly.Location);

        private readonly List<string> m_lines = new List<string>();
        public Dashboard Dashboard;

        /// <summary>
        /// The one STA thread that runs the windows, as Program's main thread does. Mono's window
        /// context posts to the thread that first touched it, so this thread touches it first.
        /// </summary>
        private static readonly BlockingCollection<Action> m_window_jobs = new BlockingCollection<Action>();

        static PageCalls()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread window = new Thread(() =>
            {
                WindowsFormsSynchronizationContext.AutoInstall = true;
                ready.Set();
                foreach (Action job in m_window_jobs.GetConsumingEnumerable())
                {
                    job();
                }
            });
            window.IsBackground = true;
            window.SetApartmentState(ApartmentState.STA);
            window.Start();
            ready.WaitOne();
        }

        /// <summary>
        /// A fresh registry pointing at the server stand-in, the drives file given (the sample when
        /// null), then the dashboard.
        /// </summary>
        public PageCalls(string drives = null, string server = null, params string[] args) : this(drives, server)
        {
            // Without the window's message loop, downloads complete on pool threads instead.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            SynchronizationContext.SetSynchronizationContext(null);
            Dashboard = new Dashboard(new[] { "DEBUG" }.Concat(args).ToArray());
        }

        private PageCalls(string drives, string server)
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\NORVENOR\DorsaLia", false);
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia", "SERVERURL", server ?? Server);
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\NORVENOR\DorsaLia", "MARKETOURL", (server ?? Server) + "marketo/");
            Environment.SetEnvironmentVariable("DORSALIA_DRIVES", drives);
            Directory.SetCurrentDirectory(Record);
            Trace.Listeners.Add(this);
        }

        /// <summary>
        /// A drives file written from lines, for a test's own drives.
        /// </summary>
        public static string DrivesFile(params string[] lines)
        {
            string file = Path.Combine(Record, "test_drives.txt");
            File.WriteAllLines(file, lines);
            return file;
        }

        /// <summary>
        /// Waits up to 20 seconds for file to hold text.
        /// </summary>
        public static string WaitForFile(string file, string text)
        {
            for (int i = 0; i < 200; i++)
            {
                string content = File.Exists(file) ? File.ReadAllText(file) : "";
                if (content.Contains(text))
                {
                    return content;
                }
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException(file + " never held " + text);
        }

        /// <summary>
        /// The window run as Program runs it: the dashboard is created and run with Application.Run
        /// on the window thread, with the synchronization context the message loop installs; Nav calls
        /// reach it through Invoke. Dispose closes it.
        /// </summary>
        public static PageCalls Window()
        {
            PageCalls page = new PageCalls(null, null);
            ManualResetEvent shown = new ManualResetEvent(false);
            m_window_jobs.Add(() =>
            {
                WindowsFormsSynchronizationContext.AutoInstall = true;
                page.Dashboard = new Dashboard(new[] { "DEBUG" });
                page.Dashboard.Shown += (sender, e) => shown.Set();
                Application.Run(page.Dashboard);
            });
            shown.WaitOne();
            return page;
        }

        public void Nav(Action<Dashboard> call)
        {
            Dashboard.Invoke(new Action(() => call(Dashboard)));
        }

        public override void Write(string message) { WriteLine(message); }

        public override void WriteLine(string message)
        {
            lock (m_lines)
            {
                m_lines.Add(message.Substring(message.IndexOf(" - ") + 3));
            }
        }

        public string[] Lines
        {
            get { lock (m_lines) { return m_lines.ToArray(); } }
        }

        public void Clear()
        {
            lock (m_lines) { m_lines.Clear(); }
        }

        /// <summary>
        /// The first line printed that starts with start and holds every one of parts, waiting up
        /// to seconds for it.
        /// </summary>
        public string WaitFor(string start, params string[] parts)
        {
            return WaitFor(20, start, parts);
        }

        public string WaitFor(int seconds, string start, params string[] parts)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            do
            {
                string line = Lines.FirstOrDefault(l => l.StartsWith(start) && parts.All(p => l.Contains(p)));
                if (line != null)
                {
                    return line;
                }
                Thread.Sleep(50);
            } while (DateTime.Now < end);
            throw new Xunit.Sdk.XunitException("The page never received " + start + " with " + string.Join(", ", parts) + "; it received:\n" + string.Join("\n", Lines));
        }

        protected override void Dispose(bool disposing)
        {
            Trace.Listeners.Remove(this);
            if (Dashboard.IsHandleCreated)
            {
                Dashboard.Invoke(new Action(Dashboard.Close));
            }
            base.Dispose(disposing);
        }
    }
}

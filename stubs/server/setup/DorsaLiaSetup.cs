// Stand-in for the program's setup, served by the server stand-in as
// dashboard/setup/DorsaLiaSetup.exe (built by make): it records that it was
// started, with its arguments, in $DORSALIA_RECORD_DIR/setup.log and ends.
using System;
using System.IO;

static class DorsaLiaSetup
{
    static void Main(string[] args)
    {
        string dir = Environment.GetEnvironmentVariable("DORSALIA_RECORD_DIR") ?? ".";
        File.AppendAllText(Path.Combine(dir, "setup.log"), "started " + string.Join(" ", args) + Environment.NewLine);
    }
}

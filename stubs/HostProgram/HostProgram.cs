// Stand-in for the host programs that the project starts by name (the system program,
// DENCOMEBACK.exe, the helper-settings program DENCFGSP.EXE, the keyboard program).
// It is copied under each of those names into the program folder. When started it appends
// its own file name and its arguments to a log file and ends: $HOST_STUB_LOG when set,
// otherwise HOSTPROGRAM.LOG beside itself.
using System;
using System.IO;
using System.Reflection;

namespace HostProgram
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string self = Assembly.GetEntryAssembly().Location;
            string log = Environment.GetEnvironmentVariable("HOST_STUB_LOG");
            if (string.IsNullOrEmpty(log))
            {
                log = Path.Combine(Path.GetDirectoryName(self), "HOSTPROGRAM.LOG");
            }
            File.AppendAllText(log, Path.GetFileName(self) + " " + string.Join(" ", args) + Environment.NewLine);
        }
    }
}

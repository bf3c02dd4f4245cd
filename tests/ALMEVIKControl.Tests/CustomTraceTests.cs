/*
 * Checks that CustomTrace creates the not-yet-existing folder named in TraceSetting. It writes
 * each TraceOut as one line with a millisecond timestamp, the bracketed category and the message.
 * A later setting that cannot be written leaves TraceOut returning without an exception.
 */
using System;
using System.IO;
using AlneTia.DenUtil;
using Xunit;

namespace ALMEVIKControl.Tests
{
    public class CustomTraceTests
    {
        [Fact]
        public void TraceGoesToChosenFileAndStaysQuietWhenItCannotWrite()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "LOG");
            CustomTrace trace = new CustomTrace();
            trace.TraceSetting(folder, "APP.LOG");
            trace.TraceOut("first", CustomTraceCategory.Warning);
            trace.TraceOut("second", CustomTraceCategory.Info);
            string[] lines = File.ReadAllLines(Path.Combine(folder, "APP.LOG"));
            Assert.Equal(2, lines.Length);
            Assert.Matches(@"^\d{4}/\d\d/\d\d \d\d:\d\d:\d\d\.\d{3} \[Warning\] first$", lines[0]);

            trace.TraceSetting(Path.Combine(folder, "APP.LOG"), "X.LOG");   // a file where the folder should be
            trace.TraceOut("lost", CustomTraceCategory.Exception);
            // Deleting the GUID-named parent removes the LOG folder with it.
            Directory.Delete(Path.GetDirectoryName(folder), true);
        }
    }
}

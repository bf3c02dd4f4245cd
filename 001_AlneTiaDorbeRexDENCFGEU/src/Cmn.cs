using System;
using System.Text;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;

using AlneTia.DenUtil;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
    internal class Cmn
    {
        /// <summary>Tracing Object</summary>
        private static CustomTrace _trace = null;
        /// <summary>Tracing Object</summary>
        public static CustomTrace CTrace { get { return _trace; } }

        /// <summary>
        /// Common method for Trace Setting
        /// </summary>
        /// <returns>CustomTrace</returns>
        public static CustomTrace GetCustomTraceInstance()
        {
            // Each call builds a new trace object; the log file name follows the executable, e.g.
            // "Tool.exe" gives "Tool.LOG".
            CustomTrace trace = new CustomTrace();
            trace.TraceSetting(ALMEVIKUtils.DenNoSinLogFolder,
                                        Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".LOG");
            return trace;
        }

        /// <summary>
        /// Trace Object Initialized
        /// </summary>
        public static void InitCustomTrace()
        {
            // Calling this again replaces the shared trace object with a fresh one.
            _trace = GetCustomTraceInstance();
        }

        /// <summary>
        /// Trace Out
        /// </summary>
        /// <param name="msg">Message</param>
        /// <param name="category">Category</param>
        public static void Trace(string msg, string category)
        {
            // Logging must never stop the application, so every exception from setup or output is
            // discarded.
            try
            {
                // Lazy creation lets Trace work even if InitCustomTrace was never called. Creation
                // sits inside the try, so a failure here is swallowed too and the next call
                // retries.
                if (_trace == null) { _trace = GetCustomTraceInstance(); }

                _trace.TraceOut(msg, category);
            }
            catch { };
        }

        /// <summary>
        /// Function Head [IN]
        /// </summary>
        /// <param name="msg"></param>
        public static void In(string msg)
        {
            Cmn.Trace(msg, CustomTraceCategory.Function);
        }

        /// <summary>
        /// Function Tail [OUT]
        /// </summary>
        /// <param name="msg"></param>
        public static void Out(string msg)
        {
            Cmn.Trace(msg, CustomTraceCategory.RetValue);
        }

        /// <summary>Exception Handlering Common Procedure</summary>
        /// <param name="ex">Exception Object</param>
        /// <param name="src">String</param>
        public static void ExceptionHandler(Exception ex, string src)
        {
            try
            {
                // Exceptions may be reported before InitCustomTrace runs, so the trace object is
                // created on first use.
                if (_trace == null) { _trace = GetCustomTraceInstance(); }

                StringBuilder msb = new StringBuilder();
                // Without a source the line is only the exception message; with one it reads "src
                // :  message".
                if (!String.IsNullOrEmpty(src))
                {
                    msb.Append(src);
                    msb.Append("  :  ");
                }
                msb.Append(ex.Message);
                _trace.TraceOut(msb.ToString(), CustomTraceCategory.Exception);
            }
            catch { }
        }

        public static void ExceptionHandler(Exception ex)
        {
            ExceptionHandler(ex, null);
        }


    }//End of Class
}//End of Namespace

/*
 * Appends time-stamped log lines, each tagged with one of the category names defined here.
 * TraceSetting fixes the target file and tries to create its folder. If no target was set,
 * TraceOut first falls back to the log folder from ALMEVIKUtils and a file named after the running
 * executable with ".LOG". It then appends one line under a lock and swallows every error, so a
 * failed write never reaches the caller.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace AlneTia.DenUtil
{
    /// <summary>
    /// トレース出力のカテゴリ
    /// </summary>
    public static class CustomTraceCategory
    {
        public const string Function = "Function";
        public const string RetValue = "RetValue";
        public const string Variable = "Variable";
        public const string Exception = "Exception";
        public const string Warning = "Warning";
        public const string Info = "Info";
    }

    /// <summary>
    /// ログファイルへのトレース出力
    /// </summary>
    public class CustomTrace
    {
        /// <summary>
        /// The lock is static, so all CustomTrace instances in the process take turns appending,
        /// even when they share one file.
        /// </summary>
        private static readonly object lockObject = new object();

        private string traceFilePath;

        /// <summary>
        /// 出力先のログファイルを設定する。フォルダがなければ作成する。
        /// </summary>
        public void TraceSetting(string folder, string fileName)
        {
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch { }
            // The path is kept even if the folder could not be created; later appends then fail
            // and are ignored by TraceOut.
            traceFilePath = Path.Combine(folder, fileName);
        }

        /// <summary>
        /// 日時とカテゴリを付けて一行出力する。書けないときは何もしない。
        /// </summary>
        public void TraceOut(string message, string category)
        {
            try
            {
                if (traceFilePath == null)
                {
                    TraceSetting(AlneTia.ALMEVIKControl.ALMEVIKUtils.DenNoSinLogFolder,
                        Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".LOG");
                }
                lock (lockObject)
                {
                    // Each line has the form "yyyy/MM/dd HH:mm:ss.fff [Category] message",
                    // followed by a newline.
                    File.AppendAllText(traceFilePath,
                        DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff") + " [" + category + "] " + message + Environment.NewLine);
                }
            }
            catch { }
        }
    }
}

/*
 * Starts the remote-control application. It sets up the trace log, then lets StartupCtrl decide
 * whether this instance may run, and only then loads the configuration and runs RCForm. The trace,
 * startup controller and config are kept in RCUtilities statics so the other helpers, including
 * the exception handler, can reach them. When StartupRequest refuses, the registered message is
 * sent to each window from ALMEVIKUtils.GetWindowsForms and the process ends without opening a
 * form.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DALROVEL.Properties;
using AlneTia.DenUtil;
using System.Collections.Generic;

namespace AlneTia.DorbeRex.DALROVEL
{
    static class Program
    {
        public static string ProgramIDStr = "ALMEVIK_RcusrAP";
        /// <summary>
        /// Resolved once from ProgramIDStr when the class is first used; Main copies this value
        /// before sending it to other windows.
        /// </summary>
        public static int ProgramID = ALMEVIKUtils.RegisterWindowMessage(ProgramIDStr);

        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main()
        {
            string MyModuleID = "RCUSRAP:Program:Main()";
            try
            {
                //２重起動チェック再チェック＆トレース、設定ファイルクラスセット
                //ログ格納フォルダは共通設定フォルダとする
                CustomTrace xProgTrace = new CustomTrace();
                // Tracing is configured first so every later step can be logged, even a refused
                // startup; the log file is the executable's name with a .LOG extension.
                xProgTrace.TraceSetting(ALMEVIKUtils.DenNoSinLogFolder, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".LOG");
                RCUtilities.CustomTrace = xProgTrace;

                StartupCtrl xStartupCtrl = new StartupCtrl();
                RCUtilities.StartupCtrl = xStartupCtrl;
                
                if (!xStartupCtrl.StartupRequest())
                {
                    //他のインスタンスにメッセージを送信してアプリケーションを終了する
                    int msgID = ProgramID;
                    // msgID keeps the registered value for sending, while ProgramID is set to -1
                    // so nothing in this process that compares against ProgramID matches it any
                    // more.
                    ProgramID = -1;
                    List<IntPtr> recipients = ALMEVIKUtils.GetWindowsForms();
                    foreach (IntPtr windowsForm in recipients)
                    {
                        ALMEVIKUtils.SendMessage(windowsForm, msgID, IntPtr.Zero, IntPtr.Zero);
                    }
                    Application.Exit();
                    return; 
                }

                ConfigInfo xConfig = new ConfigInfo();
                if (xConfig != null)
                {
                    RCUtilities.Config = xConfig;

                    // Without a config file path no form is created: the error is logged and shown
                    // with a 10000 timeout, and control falls through to AppClose.
                    if (String.IsNullOrEmpty(xConfig.ConfigFilePath)==true)
                    {
                        xProgTrace.TraceOut(Resources.strErrNotStart, CustomTraceCategory.Exception);
                        ALMEVIKUtils.ConfirmMessageBox(null, Resources.strAppTitle, Resources.strErrNotStart, 10000, null);
                        //現状はエラー終了
                    }
                    else
                    {
                        // Both calls must come before the first window is created, so they sit
                        // directly before Application.Run.
                        Application.EnableVisualStyles();
                        Application.SetCompatibleTextRenderingDefault(false);
                        Application.Run(new RCForm());
                    }
                }
                // Reached after RCForm closes or after the config error, releasing the mutex that
                // StartupRequest acquired; the early return skips it because StartupRequest
                // returned false, so this process owns no mutex there.
                xStartupCtrl.AppClose();
            }
            catch (Exception ex)
            {
                RCUtilities.ExceptionHandler(ex, MyModuleID, true);
            }
        }
    }
}

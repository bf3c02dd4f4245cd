/*
 * Starts the settings application: tracing is initialised first, then the startup controller
 * decides whether the form may run. The controller is closed on every exit path, including after a
 * logged exception.
 */
using System;
using System.Windows.Forms;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
    static class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        
        
        [STAThread]
        static void Main()
        {
            Cmn.InitCustomTrace();
            StartupCtrl startupCtrl = new StartupCtrl();
            try
            {
                // The form runs only when StartupRequest returns true; otherwise Main goes
                // straight to the finally block.
                if (startupCtrl.StartupRequest())
                {
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                    Application.Run(new SettingAPForm());
                }
            }
            catch(Exception e)
            {
                ALMEVIKUtils.OutputExceptionLog(e);
            }
            finally
            {
                startupCtrl.AppClose();
            }
        }
    }
}

/*
 * Decides whether this process may become the running instance. StartupRequest first checks for a
 * named mutex belonging to the settings application; if that mutex exists, it launches the main
 * module path from ConfigInfo and refuses startup. Otherwise it tries to take a named
 * single-instance mutex without waiting. It returns true only when this process owns that mutex,
 * which then stays in _mutex until AppClose releases and closes it. When another instance holds
 * the mutex, that instance's window is activated, or a message is shown if no matching process is
 * found.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DALROVEL.Properties;

namespace AlneTia.DorbeRex.DALROVEL
{
    public class StartupCtrl
    {
        //二重起動防止用定数
        private const string _appConstName = "DenNoSin_RC_APP";
        /// <summary>
        /// Name of a mutex expected from the settings application; only its existence is tested.
        /// </summary>
        private const string settingConstName = "RemSet";

        //多重起動防止用
        private Mutex _mutex;

        public StartupCtrl()
        {
        }


        public bool StartupRequest()
        {
            //設定AP起動チェック
            if (ExistsSettingAP())
            {
                //設定APが起動している場合は、メインモジュールを起動して終了する

                string parentPath;
                Process parentProcess;
                // A failure to find or start the main module is ignored; false is returned either
                // way, so this instance never starts while the settings mutex exists.
                try
                {
                    parentPath = ConfigInfo.GetDenMainModulePath();

                    parentProcess = new Process();
                    parentProcess.StartInfo.FileName = parentPath;
                    parentProcess.StartInfo.WorkingDirectory = System.IO.Path.GetDirectoryName(parentPath);
                    parentProcess.Start();
                }
                catch (Exception)
                {
                }
                return false;

            }

            //Mutex処理
            try
            {
                // initiallyOwned is false, so creating or opening the mutex grants no ownership;
                // the WaitOne below decides it.
                _mutex = new System.Threading.Mutex(false, _appConstName);
            }
            catch
            {
                //Mutexの生成に失敗した場合
                _mutex = null;
                return false;
            }

            //mutexの所有権を要求する
            //既にMutexの所有権を得ている場合は、ここではロックされない
            bool owned;
            try
            {
                // A zero timeout tests for ownership and returns at once instead of blocking
                // behind a running instance.
                owned = _mutex.WaitOne(0, false);
            }
            catch (System.Threading.AbandonedMutexException)
            {
                //前の起動が解放せずに終了した場合も、所有権は得ている
                owned = true;
            }
            if (owned)
            {
                //Mutex確保成功
                return true;
            }

            //現在起動しているプロセスを取得
            Process prevProcess = GetPreviousProcess();
            if (prevProcess != null)
            {
                //アクティブにする
                LegacyTool.SetActivateWindow(prevProcess.MainWindowHandle);
            }
            else
            {
                //プロセスが見つからない場合
                //メッセージを表示して、終了だけ行う
                String strMsg = "リモコンはすでに起動されています。";
                ALMEVIKUtils.ConfirmMessageBox(null, Resources.strAppTitle, strMsg, 0, Resources.strErrHelp);
            }
            
            // Only the handle is closed, without ReleaseMutex, because this process never owned
            // the mutex.
            _mutex.Close();

            return false;
        }

        public void AppClose()
        {
            // Null when StartupRequest never created a mutex or AppClose has already run, so a
            // second call does nothing.
            if (_mutex!=null)
            {
                // ReleaseMutex has to run on the thread that acquired the mutex in StartupRequest;
                // on any other thread it throws.
                _mutex.ReleaseMutex();
                _mutex.Close();
                _mutex = null;
            }
        }

        /// <summary>
        /// 現在のプロセスと同一パスのプロセスを1つ取得する
        /// </summary>
        /// <returns>同一パスのプロセスが発見された場合はそのプロセスを戻す。発見できない場合null</returns>
        public static Process GetPreviousProcess()
        {
            //現在のプロセスを取得
            Process me = Process.GetCurrentProcess();
            //同じ名前・同一ファイルのプロセスを取得
            Process[] ps = Process.GetProcessesByName(me.ProcessName);

            //自分自身以外で、同じパスのプロセスを探す
            foreach (Process p in ps)
            {
                if (p.Id != me.Id)  //プロセスが違う
                {
                    //同じファイルなら1つだけ返す
                    try
                    {
                        if (String.Compare(p.MainModule.FileName, me.MainModule.FileName, true) == 0)   //大文字・小文字区別しない
                        {
                            return p;
                        }
                    }
                    catch (System.ComponentModel.Win32Exception)
                    {
                        //別ユーザーなどでモジュールを読めないプロセスは対象外
                    }
                }
            }
            //見つからなかった
            return null;
        }

        /// <summary>
        /// 設定APが起動しているかどうかのチェック
        /// </summary>
        /// <returns>起動している場合TRUE</returns>
        private bool ExistsSettingAP()
        {
            bool isExist = false;
            try
            {
                // OpenExisting throws when no mutex of that name exists. The opened handle is
                // closed at once because only its existence matters, and any exception, access
                // denial included, counts as not running.
                System.Threading.Mutex.OpenExisting(settingConstName).Close();
                isExist = true;
            }
            catch (Exception)
            {
                isExist = false;
            }

            return isExist;
        }
    }

}

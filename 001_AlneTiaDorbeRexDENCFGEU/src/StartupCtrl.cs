/*
 * Enforces a single running instance through a named system mutex. StartupRequest tries to take
 * ownership of the mutex without waiting. If another process already holds it, the method brings
 * that process's main window forward and returns false. The instance that got true must call
 * AppClose at exit to release and close the mutex, so a later start can own it. _mutex and
 * _isRunning carry the ownership result from StartupRequest to AppClose.
 */
using System;
using System.Threading;
using System.Diagnostics;
using AlneTia.DorbeRex.DALROVEL;

namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// スタートアップ処理を行うクラスです
    /// </summary>
    public class StartupCtrl
    {
        /// <summary>
        /// Every process that opens a mutex under this exact name shares the same lock, so copies
        /// using a different name would not block each other.
        /// </summary>
        private const string _appConstName = "DenNoSin_CFGEU_APP";

        /// <summary>アプリケーションの二重起動チェック用Mutex</summary>
        private Mutex _mutex;

        /// <summary>
        /// MUTEXが起動ＯＫかどうかのチェック用
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// デフォルトのコンストラクタを返します。
        /// </summary>
        /// <returns></returns>
        public StartupCtrl()
        {
            // コンストラクタは何もしません
        }

        /// <summary>
        /// スタートアップの実行要求を行います。
        /// </summary>
        /// <returns>スタートアップ可能か不可能かを判定する</returns>
        public bool StartupRequest()
        {
            // 初期開生成とWindwos8対応のためにMUTEXの名称を規定値から
            // アプリケーション側から直接指定に変更しました。
            // アプリケーションのみでの起動プロセスはDenNoSin_CFGEU_APPに統一します
            try
            {
                // Passing false means creation alone never takes ownership; WaitOne below decides
                // that. If the mutex cannot be created or opened, startup is refused with false.
                this._mutex = new Mutex(false, _appConstName);
            }
            catch
            {
                this._mutex = null;
                return (false);
            }

            try
            {
                //
                // アプリケーションのMutexを取得します。
                //
                if (this._mutex.WaitOne(0, false) == true)
                {
                    // WaitOne with a zero timeout returned at once with ownership, so AppClose
                    // will know it has to release the mutex.
                    this._isRunning = true;

                    return true;
                }
                else
                {
                    //
                    // 既に起動しているアプリケーションがあったら、アクティベートします。
                    //
                    Process previousProcess = GetPreviousProcess();
                    // If no match is found, for example because the owner runs from another
                    // executable path, nothing is activated, but startup is still refused.
                    if (previousProcess != null)
                    {
                        LegacyTool.SetActivateWindow(previousProcess.MainWindowHandle);
                    }

                    // Only the handle is closed; _isRunning stays false, so AppClose will not try
                    // to release a mutex this process never owned.
                    this._mutex.Close();

                    return false;
                }
            }
            catch (AbandonedMutexException)
            {
                // The previous holder ended without releasing: the wait still gave this process
                // ownership.
                this._isRunning = true;

                return true;
            }
            catch (Exception ex)
            {
                // Any other failure is logged through Cmn.ExceptionHandler and treated as a
                // refused startup.
                Cmn.ExceptionHandler(ex);

                return false;
            }
        }

        /// <summary>
        /// アプリケーションを終了処理を行います。
        /// </summary>
        public void AppClose()
        {
            try
            {
                if (this._mutex != null)
                {
                    if (this._isRunning == true)
                    {
                        // ReleaseMutex is valid only for the owning thread, so it is skipped
                        // whenever StartupRequest did not win ownership.
                        this._mutex.ReleaseMutex();
                    }
                    this._mutex.Close();
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex);
            }
        }

        /// <summary>
        /// すでに起動されている自アプリケーションのプロセスを取得します。
        /// </summary>
        /// <returns>プロセス</returns>
        public static Process GetPreviousProcess()
        {
            Process currentProcess;
            Process[] allProcesses;
            Process previousProcess;

            try
            {
                previousProcess = null;
                currentProcess = Process.GetCurrentProcess();
                // Candidates share the current process name. The loop then also requires a
                // different Id and the same executable path, compared case-insensitively, so a
                // same-named program in another folder is ignored.
                allProcesses = Process.GetProcessesByName(currentProcess.ProcessName);

                foreach (Process p in allProcesses)
                {
                    //
                    // 実行中のGUIアプリケーションを探します。
                    //
                    if ((p.Id != currentProcess.Id) && (string.Compare(p.MainModule.FileName,
                        currentProcess.MainModule.FileName, true) == 0))
                    {
                        previousProcess = p;
                        // The first match is taken; any further instances are not examined.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Reading MainModule can throw for some processes, such as those of other users.
                // Any such error is logged and the search returns null rather than failing
                // startup.
                Cmn.ExceptionHandler(ex);
                previousProcess = null;
            }
            return previousProcess;
        }
    }
}

/*
 * Drives the local machine's power state through WMI. Each public power method maps a log-off,
 * shutdown, reboot or power-off request, optionally forced, to a flag value and hands it to
 * Win32Shutdown, which invokes the WMI method of that name on every Win32_OperatingSystem instance
 * returned. DenReboot and DenComeBack instead launch an external executable from the folder given
 * by ALMEVIKUtils.DenNoSinProgramFolder, without waiting for it to finish. The class holds no
 * state and cannot be instantiated, and every failure is rethrown to the caller.
 */
using System;
using System.Text;
using System.Management;
using System.Security.Cryptography;
using System.Diagnostics;
using System.IO;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
    //*************************************************************************
    /// <summary>
	/// シャットダウン処理を行うクラスです。
	/// </summary>
    //*************************************************************************
	internal class ShutdownCtrl
    {
        /// <summary>
        /// The values are passed as the Flags argument of the WMI Win32Shutdown method and work as
        /// bits: 0x01 shutdown, 0x02 reboot, 0x08 power off, and 0x04 forces the action. Each
        /// forced value is therefore its base value plus 0x04, e.g. Reboot 0x02 | 0x04 =
        /// ForcedReboot 0x06, and ForcedLogOff is 0x00 | 0x04.
        /// </summary>
        private enum Win32ShutdownFlags : uint
        {
            LogOff = 0x00,
            ForcedLogOff = 0x04,
            Shutdown = 0x01,
            ForcedShutdown = 0x05,
            Reboot = 0x02,
            ForcedReboot = 0x06,
            PowerOff = 0x08,
            ForcedPowerOff = 0x0c,
        }

        //*****************************************************************************
        /// <summary>
        /// デフォルトのコンストラクタを返します。
        /// </summary>
        /// <returns></returns>
        //*****************************************************************************
        private ShutdownCtrl()
        {
            // コンストラクタは何もしない
        }

        //#############################################################################
        /// <summary>
        /// コンピュータのログオフを行います。
        /// </summary>
        /// <returns></returns>
        //#############################################################################
        public static void Logoff()
        {
            // Zero sets no action bit, which the WMI method treats as a plain log-off; unlike the
            // other actions, no forced overload is offered here.
            Win32Shutdown((uint)Win32ShutdownFlags.LogOff);
        }

        //#############################################################################
        /// <summary>
        /// コンピュータのシャットダウンを行います。
        /// <para>他ユーザーログオン時はシャットダウンを行わない。</para>
        /// </summary>
        /// <returns></returns>
        //#############################################################################
        public static void Shutdown()
        {
            Win32Shutdown((uint)Win32ShutdownFlags.Shutdown);
        }
        //#############################################################################
        /// <summary>
        /// コンピュータのシャットダウンを行います。
        /// <para>他ユーザーログオン時はシャットダウンを行わない。</para>
        /// </summary>
        /// <param name="bForce">実行するフラグを指定します</param>
        /// <returns></returns>
        //#############################################################################
        public static void Shutdown(bool bForce)
        {
            // true selects 0x05, whose 0x04 bit forces the shutdown; false sends the same request
            // as the parameterless overload.
            if (bForce == true)
            {
                Win32Shutdown((uint)Win32ShutdownFlags.ForcedShutdown);
            }
            else
            {
                Win32Shutdown((uint)Win32ShutdownFlags.Shutdown);
            }
        }
        //#############################################################################
        /// <summary>
        /// コンピュータの再起動を行います。
        /// <para>他ユーザーログオン時は再起動を行わない。</para>
        /// </summary>
        /// <returns></returns>
        //#############################################################################
        public static void Reboot()
        {
            Win32Shutdown((uint)Win32ShutdownFlags.Reboot);
        }
        //#############################################################################
        /// <summary>
        /// コンピュータの再起動を行います。
        /// <para>他ユーザーログオン時は再起動を行わない。</para>
        /// </summary>
        //#############################################################################
        public static void Reboot(bool bForce)
        {
            // true selects 0x06, the reboot bit 0x02 plus the force bit 0x04.
            if (bForce == true)
            {
                Win32Shutdown((uint)Win32ShutdownFlags.ForcedReboot);
            }
            else
            {
                Win32Shutdown((uint)Win32ShutdownFlags.Reboot);
            }
        }
        //#############################################################################
        /// <summary>
        /// コンピュータの電源断を行います。
        /// <para>他ユーザーログオン時はシャットダウンを行いません。</para>
        /// </summary>
        /// <returns></returns>
        //#############################################################################
        public static void PowerOff()
        {
            Win32Shutdown((uint)Win32ShutdownFlags.PowerOff);
        }
        //#############################################################################
        /// <summary>
        /// コンピュータの電源断を行います。
        /// <para>他ユーザーログオン時はシャットダウンを行いません。</para>
        /// </summary>
        /// <param name="bForce">実行するフラグを指定します</param>
        /// <returns></returns>
        //#############################################################################
        public static void PowerOff(bool bForce)
        {
            // true selects 0x0c, the power-off bit 0x08 plus the force bit 0x04.
            if (bForce == true)
            {
                Win32Shutdown((uint)Win32ShutdownFlags.ForcedPowerOff);
            }
            else
            {
                Win32Shutdown((uint)Win32ShutdownFlags.PowerOff);
            }
        }
        //#############################################################################
        /// <summary>
        /// 指定されたフラグでシャットダウン処理を実行します
        /// </summary>
        /// <param name="nFlag">シャットダウンのフラグを指定します</param>
        //#############################################################################
        private static void Win32Shutdown(uint nFlag)
		{
			// Any failure in connecting, querying or invoking, for example a ManagementException,
			// is caught and thrown on to the caller, so a refused shutdown is never silently
			// ignored.
			try
			{
                // 接続オプションを生成します
				ConnectionOptions conOptions = new ConnectionOptions();
                // 偽装レベルをImpersonateに設定します
				conOptions.Impersonation = ImpersonationLevel.Impersonate;
                // アクセス権を有効に設定します。
				conOptions.EnablePrivileges = true;
				
                // ネームスペースを作成します
                // ローカルマシンのCIMネームスペースV2に接続します
                ManagementScope scope = new ManagementScope("\\ROOT\\CIMV2", conOptions);
                // ネームスペースを指定して接続を行います
				scope.Connect();

                // クエリを作成します
                // Win32_OperatingSystem情報のクエリ結果を取得するように設定
				ObjectQuery query = new ObjectQuery("select * from Win32_OperatingSystem");
                // ネームスペースとクエリを指定して接続を行います
                // 検索オブジェクト、結果、各オブジェクトは、例外のときも using で解放します
				using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(scope, query))
				using (ManagementObjectCollection results = searcher.Get())
				{
					// 検索結果を扱うループを作ります
					foreach(ManagementObject obj in results)
					{
						// Every instance the query returns receives the call, with the same flag
						// and Reserved value.
						using (obj)
						// 引数にFlagの値が入ったManagementBaseObjectオブジェクトを生成する
						using (ManagementBaseObject param = obj.GetMethodParameters("Win32Shutdown"))
						{
							// Flagに対して、シャットダウンのフラグを指定します
							param["Flags"] = nFlag;
							// Reservedに対して、予約領域フラグを指定します
							param["Reserved"] = 0;
							// Win32Shutdownメソッドを引数はparam、処理オプションは指定なしで実行する
							obj.InvokeMethod("Win32Shutdown", param, null);
						}
					}
				}
            }
			catch(Exception ex)
			{
                // 発生した例外を投げる
				throw ex;
			}
        }
        //#############################################################################
        /// <summary>
        /// ReBoot強制切替実行人再起動を行います。
        /// </summary>
        //#############################################################################
        public static void DenReboot()
        {
            // A missing executable and any failure to start it both reach the caller as
            // exceptions.
            try
            {
                // The file name is read from the DENEND application setting and joined to the
                // program folder with Path.Combine.
                string spath = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, Properties.Settings.Default.DENEND);
                if (File.Exists(spath))
                {
                    // The program is started without waiting for it. Disposing the Process object
                    // only frees this side's handle and does not stop the launched program.
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = spath;
                        process.Start();
                    }
                }
                else
                {
                    // ファイルが存在しません。
                    StringBuilder sbMsg = new StringBuilder();
                    sbMsg.Append("ファイル '");
                    sbMsg.Append(spath);
                    sbMsg.Append("' が見つかりませんでした。");
                    // The message carries the full combined path, so the log shows exactly which
                    // location was checked.
                    throw (new Exception(sbMsg.ToString()));
                }
            }
            catch (Exception ex)
            {
                // 発生した例外を投げる
                throw ex;
            }
        }
        //#############################################################################
        /// <summary>
        /// DenComeBackを実行します。
        /// </summary>
        //#############################################################################
        public static void DenComeBack()
        {
            try
            {
                // Unlike DenReboot, the executable name is fixed here rather than read from
                // settings; the launch and the error handling are otherwise the same.
                string spath = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, "DENCOMEBACK.exe");
                if (File.Exists(spath))
                {
                    using (Process process = new Process())
                    {
                        process.StartInfo.FileName = spath;
                        process.Start();
                    }
                }
                else
                {
                    // ファイルが存在しません。
                    StringBuilder sbMsg = new StringBuilder();
                    sbMsg.Append("ファイル '");
                    sbMsg.Append(spath);
                    sbMsg.Append("' が見つかりませんでした。");
                    throw (new Exception(sbMsg.ToString()));
                }
            }
            catch (Exception ex)
            {
                // 発生した例外を投げる
                throw ex;
            }
        }
    }
}

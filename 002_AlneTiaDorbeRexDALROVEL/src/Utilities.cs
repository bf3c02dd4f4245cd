/*
 * Shared static helpers for message boxes, tracing and exception handling. Program stores the
 * config, trace and startup controller here, and the helpers read them. MsgBox takes its timeout
 * from the config, the trace helpers fall back to System.Diagnostics.Trace when no CustomTrace is
 * set, and a fatal ExceptionHandler call runs StartupCtrl.AppClose before ending the process.
 * ExceptionHandler shows either a specific message, for an ErrorCode stored in the exception's
 * Data under "RCM_ERROR", or a generic fatal message, both through MsgBox. Errors inside these
 * public helpers are swallowed or routed to ExceptionHandler instead of being thrown to the
 * caller.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using AlneTia.DorbeRex.DALROVEL.Properties;
using AlneTia.DenUtil;
using AlneTia.ALMEVIKControl;
using AlneTia.DSyscon.RemoteControl;

namespace AlneTia.DorbeRex.DALROVEL
{
    /// <summary>
    /// メッセージの種類
    /// </summary>
    public enum MsgType
    {
        /// <summary>
        /// Always shown with a 3000 timeout; MsgBox returns DialogResult.None for this type.
        /// </summary>
        Alert,		//アラートメッセージ(OK)
        /// <summary>
        /// YesNo and OkCancel are the only types whose button choice MsgBox returns.
        /// </summary>
        YesNo,		//確認メッセージ(Yes or No)
        OkCancel,	//確認メッセージ(Ok or Cancel)
        /// <summary>
        /// Uses the configured timeout and, like Alert, yields DialogResult.None.
        /// </summary>
        Confirm		//確認(OK)
    }

    /// <summary>
    /// RC全体で使用する小物のスタティッククラス
    /// </summary>
    public class RCUtilities
    {
        /// <summary>
        /// While null, MsgBox uses a timeout of 0.
        /// </summary>
        private static ConfigInfo _cfg;
        /// <summary>
        /// Owner passed to every message box; it is written only through the ParentForm setter and
        /// may still be null.
        /// </summary>
        private static Form       _parentForm;
        /// <summary>
        /// When null, the trace helpers write to System.Diagnostics.Trace and ExceptionHandler
        /// skips its own trace entry.
        /// </summary>
        private static CustomTrace _xTrace;
        /// <summary>
        /// Read by ExceptionHandler so a fatal exit can release the single-instance mutex first.
        /// </summary>
        private static StartupCtrl _StartupCtrl;

        /// <summary>
        /// 設定ファイルクラスを設定/取得
        /// </summary>
        public static ConfigInfo Config
        {
            get { return _cfg; }
            set { _cfg = value; }
        }

        /// <summary>
        /// BaseFormクラスのメンバ変数アクセス用
        /// </summary>
        public static Form ParentForm { set { _parentForm = value; } }

        #region MsgBox系 メッセージボックスを表示するためのOverLoad関数群
        /// <summary>
        /// メッセージボックス処理 OverLoad用(ヘルプテキスト引数なし)
        /// </summary>
        /// <param name="type">メッセージの種類</param>
        /// <param name="text">メッセージのテキスト</param>
        /// <returns></returns>
        public static DialogResult MsgBox(MsgType type, string text)
        {
            // The message text doubles as the help text here.
            return MsgBox(type, text, Resources.strAppTitle, text);
        }

        /// <summary>
        /// メッセージボックス処理 OverLoad用(ヘルプテキスト引数あり)
        /// </summary>
        /// <param name="type">メッセージの種類</param>
        /// <param name="text">メッセージのテキスト</param>
        /// <param name="help">ヘルプのテキスト</param>
        /// <returns></returns>
        public static DialogResult MsgBox(MsgType type, string text, string help)
        {
            return MsgBox(type, text, Resources.strAppTitle, help);
        }

        /// <summary>
        /// メッセージボックス処理
        /// </summary>
        /// <param name="type">メッセージの種類</param>
        /// <param name="text">メッセージのテキスト</param>
        /// <param name="pm_title">メッセージボックスのタイトル（使わない場合はヌルを指定）</param>
        /// <param name="help">ヘルプのテキスト</param>
        /// <returns></returns>
        public static DialogResult MsgBox(MsgType type, string text, string pm_title, string help)
        {
            // Stays None for Alert, Confirm and unknown types, and when showing a box throws.
            DialogResult msgResult = DialogResult.None;
            int timeOut = 0;
            //タイトルは Resources の固定値を使用する
            string title = Resources.strAppTitle;

            try
            {
                Form parent = _parentForm;
                //タイムアウト設定がある場合は、上書き
                if (_cfg != null)
                {
                    // The timeout starts at 0 and takes MsgBoxTimeOut when a config is set. For
                    // example, with MsgBoxTimeOut 5000 a YesNo box gets 5000, while the Alert case
                    // below always overrides it to 3000.
                    timeOut = _cfg.MsgBoxTimeOut;
                }

                switch (type)
                {
                    case MsgType.Alert:
                        timeOut = 3000;
                        ALMEVIKUtils.AlertMessageBox(parent, title, text, timeOut, help);
                        break;
                    case MsgType.Confirm:
                        ALMEVIKUtils.ConfirmMessageBox(parent, title,  text, timeOut, help);
                        break;
                    case MsgType.OkCancel:
                        msgResult = ALMEVIKUtils.OkCancelMessageBox(parent, title, text, timeOut, help);
                        break;
                    case MsgType.YesNo:                        
                        msgResult = ALMEVIKUtils.YesNoMessageBox(parent, title, text, timeOut, help);
                        break;
                    default:
                        break;

                }
            }
            catch
            {
            }
            // Because failures are swallowed, a YesNo or OkCancel caller can get DialogResult.None
            // and must not read it as either button.
            return msgResult;
        }
        #endregion

        #region トレース系 トレース関数群
        /// <summary>
        /// Program assigns this before the startup check, so later trace calls normally reach the
        /// custom trace.
        /// </summary>
        public static CustomTrace CustomTrace { get { return _xTrace; } set { _xTrace = value; } }

        /// <summary>
        /// 関数開始トレース出力
        /// </summary>
        /// <param name="pm_strMyFuncName"></param>
        public static void OutStartFuncTrace(string pm_strMyFuncName)
        {
            string MyModuleID = "RCUSRAP:RCUtilities:OutStartFuncTrace()";
            try
            {
                if (_xTrace == null)
                {
                    // Without a custom trace the name goes to the System.Diagnostics.Trace
                    // listeners, with the Function category string.
                    Trace.WriteLine(pm_strMyFuncName, CustomTraceCategory.Function);
                }
                else
                {
                    _xTrace.TraceOut(pm_strMyFuncName, CustomTraceCategory.Function);
                }
            }
            catch (Exception ex)
            {
                // Passing true treats a tracing failure as fatal: the handler shows a message,
                // releases the mutex and exits.
                ExceptionHandler(ex, MyModuleID, true);
            }
        }

        /// <summary>
        /// 関数終了トレース出力
        /// </summary>
        /// <param name="pm_strMyFuncName"></param>
        public static void OutEndFuncTrace(string pm_strMyFuncName)
        {
            string MyModuleID = "RCUSRAP:RCUtilities:OutEndFuncTrace()";
            try
            {
                if (_xTrace == null)
                {
                    // The fallback logs the end under Function, while the custom trace below logs
                    // it under RetValue; both append ":End" to the name.
                    Trace.WriteLine(pm_strMyFuncName + ":End", CustomTraceCategory.Function);
                }
                else
                {
                    _xTrace.TraceOut(pm_strMyFuncName + ":End", CustomTraceCategory.RetValue);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, MyModuleID, true);
            }
        }

        /// <summary>
        /// Info出力
        /// </summary>
        /// <param name="pm_strInfo"></param>
        public static void OutInfoTrace(string pm_strInfo)
        {
            string MyModuleID = "RCUSRAP:RCUtilities:OutInfoTrace()";
            try
            {
                if (_xTrace == null)
                {
                    // Same fallback rule as the function traces, with the Info category on both
                    // paths.
                    Trace.WriteLine(pm_strInfo, CustomTraceCategory.Info);
                }
                else
                {
                    _xTrace.TraceOut(pm_strInfo, CustomTraceCategory.Info);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, MyModuleID, true);
            }
        }
        #endregion


        public static StartupCtrl StartupCtrl   {   get { return _StartupCtrl; }    set { _StartupCtrl = value; }     }

        #region 例外処理ハンドラー
        /// <summary>
        /// DB_SPLシステムエラー例外処理ハンドラー呼出し
        /// </summary>
        /// <param name="debug"></param>
        /// <param name="IsExitProcess">例外の種類が致命的で終了するかどうか</param>
        public void ExceptionHandler(string debug, bool IsExitProcess)
        {
            // Unlike the other overloads this is an instance member. With no exception there is no
            // Data to scan, so only the trace entry and the generic message are produced.
            ExceptionHandler(null, debug, IsExitProcess);
        }

        /// <summary>
        /// DB_SPLシステムエラー例外処理ハンドラー呼出し
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="debug"></param>
        public static void ExceptionHandler(Exception ex, string debug)
        {
            // Non-fatal form: the message is shown and the process keeps running.
            ExceptionHandler(ex, debug, false);
        }

        /// <summary>
        /// DB_SPLシステムエラー例外処理ハンドラー
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="description"></param>
        /// <param name="IsExitProcess">例外の種類が致命的で終了するかどうか</param>
        public static void ExceptionHandler(Exception ex, string description, bool IsExitProcess)
        {
            try
            {
                StringBuilder text = new StringBuilder();
                text.Append(description);

                // With an exception, logging goes through ALMEVIKUtils.OutputExceptionLog; the
                // built text reaches the custom trace only when ex is null.
                if (ex != null)
                {
                    text.Append("\r\n");
                    text.Append(ex.Message);
                    text.Append("\r\n");
                    text.Append(ex.StackTrace);
                    ALMEVIKUtils.OutputExceptionLog(ex);
                }
                else
                {
                    if (_xTrace != null)
                    {
                        _xTrace.TraceOut(text.ToString(), CustomTraceCategory.Exception);
                    }
                }

                bool isShow = false;
                if (ex != null)
                {
                    // Keys are compared with object.Equals, so only a string key "RCM_ERROR"
                    // matches, and its value is cast to ErrorCode to choose a specific message.
                    foreach (DictionaryEntry d in ex.Data)
                    {
                        if (d.Key.Equals("RCM_ERROR"))
                        {
                            // For ErrorCode.Ok nothing is shown, yet isShow still becomes true and
                            // the generic box is skipped. A code without a case throws
                            // NotImplementedException, which the outer catch swallows, so no box
                            // appears and the exit step is not reached.
                            ShowRemoteControlManagerErrorMessage((ErrorCode)d.Value);
                            isShow = true;
                        }
                    }
                }

                if (!isShow)
                {
                    // 汎用エラーメッセージ表示
                    MsgBox(MsgType.Confirm,
                            Resources.strErrFatalDescription,
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                }                

                // AppClose runs before Environment.Exit(-1) because Exit bypasses the end of Main,
                // where the mutex would otherwise be released; -1 becomes the process exit code.
                if (IsExitProcess)
                {
                    if (_StartupCtrl != null)
                    {
                        _StartupCtrl.AppClose();
                    }
                    //プロセス終了
                    Environment.Exit(-1);
                }
            }
            catch
            {
                //例外が発生した際にアプリケーションで読み出し画面の起動時にエラーが起きた際にWindowsのエラーメッセージの表示が出るのを
                //防ぐために、例外を握りつぶす。
            }
        }

        /// <summary>
        /// リモコンのエラーコードに応じたメッセージを表示する。
        /// </summary>
        /// <param name="errorCode"></param>
        private static void ShowRemoteControlManagerErrorMessage(ErrorCode errorCode)
        {
            // Each known code maps to one Confirm box with a fixed text, the shared title and
            // strErrHelp as help; the default case throws for codes without a message.
            switch (errorCode)
            {
                case ErrorCode.NoSupportHW:
                    MsgBox(MsgType.Confirm,
                            "リモコンに問題が発生しました。接続を確認してください。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.BadConfig:
                    MsgBox(MsgType.Confirm,
                            "リモコンの設定が不良です。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.Busy:
                    MsgBox(MsgType.Confirm,
                            "リモコンが動作中のため、要求されたリモコン操作はキャンセルしました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.NoResource:
                    MsgBox(MsgType.Confirm,
                            "リモコンデータが見つかりませんでした。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.FatalError:
                    MsgBox(MsgType.Confirm,
                            "リモコン機能が壊れていて、使用できません。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.File:
                    MsgBox(MsgType.Confirm,
                            "リモコンはファイルを操作しようとしてエラーを発生しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.Initialized:
                    MsgBox(MsgType.Confirm,
                            "リモコンは初期化済みです。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.NoConfigData:
                    MsgBox(MsgType.Confirm,
                            "リモコンの設定ファイルが壊れています。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.IllegalParam:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作は、内部で無効なパラメータを指定しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.IllegalPath:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作は、内部で無効なパスを指定しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.IllegalVersion:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン機能は、互換性がありません。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.IllegalDevice:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作は、内部で無効なリモコン機器を指定しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.IllegalFunction:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作は、内部で無効なリモコン機能を指定しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.NoResponse:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作に対して、応答がありません。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.NoMemory:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作を完了するには、メモリが足りません。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.OutOfRange:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作は、内部で範囲外の値を指定しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.SecurityError:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作により、内部でセキュリティエラーが発生しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.UserCancel:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作はユーザーの操作により中止しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.Timeout:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作はタイムアウトしました。リモコンの接続を確認してください。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.General:
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作は、内部で無効なリモコン機能を指定しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.NotInitialized:
                    MsgBox(MsgType.Confirm,
                            "リモコンが初期化されていません。再起動してください。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.LoadBackup:
                    MsgBox(MsgType.Confirm,
                            "リモコンデータが見つからないので、バックアップデータを読み込みました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                case ErrorCode.LoadFactory:
                    MsgBox(MsgType.Confirm,
                            "リモコンデータが見つからないので、工場出荷データを読み込みました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                // No box for success; control returns to ExceptionHandler, which has already
                // counted the code as shown.
                case ErrorCode.Ok:                    
                    return;
                case ErrorCode.Unknown:
                    //未定義
                    MsgBox(MsgType.Confirm,
                            "要求されたリモコン操作により、未定義のエラーが発生しました。",
                            Resources.strAppTitle,
                            Resources.strErrHelp);
                    return;
                default:
                    //メッセージが用意されていない場合は例外発生させる。
                    throw new NotImplementedException("指定されたエラーコードに対するメッセージが用意されていません。");
            }
        }
        #endregion

        /// <summary>
        /// 文字列の比較
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <returns></returns>
        public static bool StrCompare(string s1, string s2)
        {
            string MyModuleID = "RCUSRAP:RCUtilities:BaseForm()";
            try
            {
                // String.Compare with ignoreCase uses the current culture. Two nulls compare
                // equal, so the result is true, while null against a non-null string gives false.
                if (String.Compare(s1, s2, true) == 0) //大文字・小文字区別せず比較
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler(ex, MyModuleID, true);
                return false;
            }
        }
    }
}

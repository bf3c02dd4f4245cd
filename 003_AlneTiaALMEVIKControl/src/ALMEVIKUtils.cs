/*
 * Provides static helpers shared by the ALMEVIK programs: Win32 messaging between processes,
 * lookup of XML settings, dialog and font helpers, process launching, and well-known folder and
 * mutex names. Commands between processes travel in one of two ways. One is a registered window
 * message whose wParam carries an ALMEVIKGenericCommand. The other is a WM_COPYDATA string of the
 * form "<command number>:<payload>", built by SendStringMessage and split again by ParseCDS.
 * Settings come from two XmlElement roots that the host installs with SetSystemSetting and
 * SetApplicationSetting; property, form, encoding and launch lookups all read through them and try
 * the application root first. The message box helpers use the KEDAPControl stored by setApControl,
 * and the launch helpers resolve executable names from application properties under the program
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Xml;
using System.IO;

using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// Every member is static, so the settings roots, the AP control reference and the font cache
    /// are process-wide state shared by all callers.
    /// </summary>
    public class ALMEVIKUtils
    {

        /// <summary>
        /// Single tracer shared by the message box, focus and exception-logging helpers; each line
        /// it writes is tagged with the Function, RetValue or Exception category.
        /// </summary>
        private static AlneTia.DenUtil.CustomTrace m_Trace = new AlneTia.DenUtil.CustomTrace();

        #region interface to unmanaged code

        /// <summary>
        /// プロセス起動待ちのタイムアウト値（ミリ秒）。
        /// 
        /// プロセス起動を Win32 API によって行うため、このタイムアウト回数をどうするか要求仕様側で
        /// 決める必要がある。その職権を ALMEVIK_SYSTEM に認められていないので、暫定的にここでタイムアウト
        /// 値を決めておく。要求仕様側でタイムアウト値が決まったら、タイムアウトしたときの動作と合わせて調整する。
        /// </summary>
        public const int START_PROCESS_TIMEOUT = 30 * 1000;

        /// <summary>
        /// WM_COPYDATA lets one window hand a block of bytes to a window in another process; the
        /// system copies the buffer during a SendMessage call, so the sender's buffer only has to
        /// live until that call returns.
        /// </summary>
        public const int WM_COPYDATA =  0x004A;

        /// <summary>
        /// Overload taking the window title as a raw pointer, where IntPtr.Zero matches any title;
        /// GetWindowsForms passes a literal 0 and so binds to the int overload declared further
        /// down.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr next, String sClassName, IntPtr sWindowTitle);

        [DllImport("user32.dll")]
        public static extern IntPtr InvalidateRect(IntPtr hWnd, IntPtr lpRect, int bErase);

        /// <summary>
        /// Blocks until the target window procedure has handled the message and returns its result;
        /// SendMessageGeneric and the focus helpers rely on this synchronous behaviour.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Queues the message and returns at once; the result is nonzero when queuing succeeded and
        /// says nothing about how the receiver handled it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Win32Rect構造体。
        /// </summary>
        public struct Win32RECT
        {
            /// <summary>
            /// Field order left, top, right, bottom matches the Win32 RECT layout, so GetClientRect
            /// can fill this struct directly; right and bottom are exclusive edges, so width is
            /// right minus left.
            /// </summary>
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;

            public Win32RECT(Int32 Left, Int32 Top, Int32 Right, Int32 Bottom)
            {
                left = Left;
                top = Top;
                right = Right;
                bottom = Bottom;
            }
        }

        /// <summary>
        /// For a client area, left and top come back as zero, so right and bottom give the width
        /// and height in pixels.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, out Win32RECT rect);

        /// <summary>
        /// Mirrors Win32 COMBOBOXINFO; GetComboBoxInfo requires cbSize to be set to Marshal.SizeOf
        /// of this struct before the call, otherwise the call fails.
        /// </summary>
        public struct Win32COMBOBOXINFO
        {
            public Int32 cbSize;
            public Win32RECT rcItem;
            public Win32RECT rcButton;
            public Int32 stateButton;
            public IntPtr hwndCombo;
            public IntPtr hwndItem;
            public IntPtr hwndList;
        }

        [DllImport("user32.dll")]
        public static extern bool GetComboBoxInfo(IntPtr hCombo, ref Win32COMBOBOXINFO info);

        /// <summary>
        /// WM_KILLFOCUS and WM_SETFOCUS are sent straight to windows by ForceActivateWindow; in
        /// each, wParam names the window on the other side of the focus change.
        /// </summary>
        public const int WM_KILLFOCUS = 0x0008;

        public const int WM_SETFOCUS = 0x0007;

        /// <summary>
        /// Sequential layout keeps the fields in the order Win32 COPYDATASTRUCT expects. Here
        /// dwData carries the sender's window handle, cbData the payload size in bytes including
        /// its terminator, and lpData a pointer to UTF-16 text.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Win32COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        /// <summary>
        /// Second binding of SendMessage with lParam passed by reference, so the marshaller gives
        /// the receiver a pointer to the COPYDATASTRUCT that only needs to stay valid for the
        /// duration of the call.
        /// </summary>
        [DllImport("user32", EntryPoint = "SendMessage")]
        public static extern int SendMessageCds(IntPtr h, uint m, IntPtr wp,
            ref Win32COPYDATASTRUCT cds);

        /// <summary>
        /// Every process in the session that registers the same string gets the same message
        /// number, which is how separate programs agree on an id; the result is zero on failure and
        /// otherwise lies between 0xC000 and 0xFFFF.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int RegisterWindowMessage(String sRwm);

        /// <summary>
        /// The registered string must match character for character in every cooperating process,
        /// otherwise each side receives a different message number.
        /// </summary>
        public static int GetALMEVIKGenericMessage()
        {
            return RegisterWindowMessage("ALMEVIKGenricCommand");
        }

        public static int GetALMEVIKRelayAppMessage()
        {
            return RegisterWindowMessage("ALMEVIKRelayAppCommand");
        }

        public static int GetALMEVIKGazeInputAppMessage()
        {
            return RegisterWindowMessage("ALMEVIKGazeInputAppCommand");
        }

        /// <summary>
        /// Registered once, when the class is first touched; these ids are used as the msg argument
        /// when sending and compared against incoming messages.
        /// </summary>
        public static int almevikGenericMessage = GetALMEVIKGenericMessage();
        public static int almevikRelayAppMessage = GetALMEVIKRelayAppMessage();
        public static int almevikGazeInputAppMessage = GetALMEVIKGazeInputAppMessage();

        /// <summary>
        /// Command numbers carried as the decimal prefix of a WM_COPYDATA string; for example,
        /// RequestReadout becomes the prefix "0:" and SetStatusText (0x00D) becomes "13:".
        /// </summary>
        public enum ALMEVIKStringCommand
        {
            RequestReadout = 0x000,                 // 発話依頼。座標+発話文字列

            RequestReadoutAsynchronous = 0x001,     // 発話依頼（非同期発話）。座標+発話文字列

            RequestReadoutSynchronous = 0x002,      // 発話依頼（同期発話）。座標+発話文字列
            RequestReadoutSynchronous2 = 0x003,     // 発話依頼（同期発話）。座標+発話文字列（決定音を停止しない）

            RequestTalkStart = 0x004,               // 発話開始要求
            RequestTalkStop = 0x005,                // 発話停止要求
            RequestTalkStatus = 0x006,              // 発話状態要求

            RequestPlaySound = 0x007,               // 指定音を再生する
            RequestSystemCommand = 0x008,           // システム制御依頼

            RequestStartSoundFile = 0x009,          // KED内の音声再生APで音声ファイルの再生開始を依頼する
            RequestStartAnnounceMsg = 0x00A,        // メール到着等のアナウンスメッセージ再生を依頼する (指定音＋ウェーブファイルで読み上げ）
            RequestStartAnnounceMsg2 = 0x00B,       // メール到着等のアナウンスメッセージ再生を依頼する (同期指定音＋ウェーブファイルで読み上げ）
            RequestStopAnnounceMsg = 0x00C,         // メール到着等のアナウンスメッセージ停止依頼
            SetStatusText = 0x00D,

            NotifyInputboxPlacement = 0x00E,
            ChangeInputPanelSize = 0x00F,

            ApplicationUnique = 0x1000,
        }

        /// <summary>
        /// Command numbers sent as the wParam of the registered generic message; lParam carries any
        /// extra value, whose meaning depends on the command.
        /// </summary>
        public enum ALMEVIKGenericCommand
        {
            // 共通コマンド（各AP->RelayAP)
            RegisterApplication             = 0x000,  // アプリケーションの登録
            UnregisterApplication           = 0x001,  // アプリケーションの登録抹消
            NotifyApplicationActive         = 0x002,  // アプリケーション起動
            NotifyApplicationInactive       = 0x003,  // アプリケーション終了

            RequestStartAlert               = 0x004,  // アラート発生要求
            RequestStopAlert                = 0x005,  // アラート停止要求

            ChangeInputPanelSize            = 0x006,  // 文字盤移動モード変更要求 (使用せず)
            RequestInputPanelFin            = 0x007,  // 文字盤終了要求

            RequestInvokeDenkeybdDef        = 0x008,  // 要求を満たす文字盤起動要求

            RequestNotifyLineDecide         = 0x009,  // 間割決定要求

            RequestGazeInputDeviceOff       = 0x00A,  // 視線入力機OFF要求
            RequestGazeInputDeviceOn        = 0x00B,  // 視線入力機ON要求
            RequestCheckGazeInputDevice     = 0x00C,  // 視線入力機稼働状況確認要求

            NotifySystemControlHandle       = 0x00D,  // システム制御ハンドル通知

            NotifyScan                      = 0x00E,  // スキャン通知
            NotifyDecide                    = 0x00F,  // 決定通知
            NotifyButtonRelease             = 0x010,  // ボタンリリース
            ActivateForm                    = 0x011,  // システム制御から呼出／フォームアクティブ指示

            NotifyInputboxClosed            = 0x012,  // 文字盤中（外）にある入力枠がクローズされたこと

            NotifySystemSettingChanged      = 0x013,  // システム制御設定の変更通知

            RequestApplicationClose         = 0x014,  // アプリケーション終了要求

            NotifyEnterSuspend              = 0x015,  // サスペンド開始通知
            NotifyPowerResume               = 0x016,  // パワーリジューム通知

            RequestInputPanelSizeChange     = 0x017,  // 文字盤サイズ変更要求

            ResponseInvokeDenkeybdOK        = 0x018,  // 文字盤起動要求応答＋応答要求（要求OK）
            ResponseInvokeDenkeybdNG        = 0x019,  // 文字盤起動要求応答＋応答要求（要求NG）
            ResponseInvokeDenkeybdFIN       = 0x01A,  // 文字盤終了応答＋応答要求

            // 音声再生AP(Wave/声文字/アラームなど)への指示
            RequestStopSoundFile            = 0x01B,  // 指定ファイルの再生中止要求(KED内の音声再生APで停止)

            RequestHideOthers               = 0x01C,  // 他装置隠蔽要求
            RequestCancelHideOthers         = 0x01D,  // 他装置隠蔽解除要求
            NotifyHideWindow                = 0x01E,  // 常駐型はウインドウがない為,
                                                      // アクティブウインドウでなくても、視線入力機能有効ウインドウは隠蔽可。
                                                      // DENRelayで隠蔽可否判断
            NotifyCancelHideWindow          = 0x01F,  // 他装置隠蔽解除要求(常駐型AP対応)

            NotifyPressingSw                = 0x020,  // DENRelays→システム制御　DEN用ＳＷの押下状態変化通知

            NotifySwitchBatteryAlarm        = 0x021,  // システム制御 → DENRelays　ＳＷのバッテリアラーム状態を通知する
            NotifyGazeInputDeviceOff        = 0x022,  // 視線入力機OFF通知（視線入力機OFF状態通知）
            NotifyGazeInputDeviceOn         = 0x023,  // 視線入力機ON通知（視線入力機ON状態通知）
            NotifyGazeInputDecide           = 0x024,  // 視線入力機決定通知
            NotifyGazeInputUse              = 0x025,  // 視線入力機使用状態通知（但し、ALMEVIK_SYSTEMはシステム制御に対して送信するだけ。）
            RequestSystemEnd                = 0x026,  // システム制御へのシステム終了通知

            ApplicationUnique               = 0x1000,
        }

        public enum ALMEVIKRelayAppCommand
        {
            // これらのコマンドは、NotifyButtonRelease の LPARAM 値として指定する。
            GazeInputEndTestEyeTracking     = 0x000,
            GazeInputStartWindowsOp         = 0x001,
            GazeInputStartTestEyeTracking   = 0x002,
            GazeInputEndWindowsMenu         = 0x003,
            GazeInputStartSettingMenu       = 0x004,

        }

        /// <summary>
        /// These numbers overlap those of the other command enums (each starts at 0), so a value
        /// only has meaning together with the message it is sent under.
        /// </summary>
        public enum ALMEVIKGazeInputCommand
        {
            GazeInputDeviceOff          = 0x000,
            GazeInputDeviceOn           = 0x001,
            GazeInputEndTestEyeTracking = 0x002,
            GazeInputDecide = 0x003,
        }

        #endregion // end of interface to unmanaged code


        /// <summary>
        /// 文字列データのメッセージを送る。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="hwnd"></param>
        /// <param name="command"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static int SendStringMessage(IntPtr sender, IntPtr hwnd, ALMEVIKStringCommand command, String str)
        {
            // dwData and the wParam of the send both carry the sender handle, so the receiver can
            // read it from either place.
            Win32COPYDATASTRUCT cds = new Win32COPYDATASTRUCT();
            cds.dwData = sender;

            // Payload is the decimal command number, a colon, then the text; RequestTalkStop with
            // "abc" gives "5:abc".
            String data = ((int)command).ToString() + ":" + str;

            // Copies the string into unmanaged memory as UTF-16 with a terminating null, and
            // cbData counts that null too: "5:abc" is 5 characters, so cbData is (5 + 1) * 2 = 12
            // bytes.
            cds.lpData = Marshal.StringToHGlobalUni(data);
            cds.cbData = (data.Length + 1) * 2;

            // SendMessage is synchronous, so the receiver has finished reading the buffer when
            // this returns, which is what allows the immediate free below; the result is whatever
            // the receiving window procedure returned.
            int ret = SendMessageCds(hwnd, ALMEVIKUtils.WM_COPYDATA, sender, ref cds);

            // Runs only after the send has returned and only once; freeing earlier would leave the
            // receiver reading released memory.
            Marshal.FreeHGlobal(cds.lpData);

            return ret;
        }

        /// <summary>
        /// 汎用コマンドを送る。
        /// </summary>
        /// <param name="hwnd">送り先のウィンドウハンドル。</param>
        /// <param name="command">コマンド。</param>
        /// <param name="lParam">付加情報。</param>
        /// <returns></returns>
        public static int SendMessageGeneric(IntPtr hwnd, ALMEVIKGenericCommand command, IntPtr lParam)
        {
            // The command goes into wParam; the receiver's IntPtr result is narrowed to int.
            return (int)SendMessage(hwnd, almevikGenericMessage, new IntPtr((int)command), lParam);
        }

        /// <summary>
        /// 汎用コマンドを PostMessage で送る。
        /// </summary>
        /// <param name="hwnd">送り先のウィンドウハンドル。</param>
        /// <param name="command">コマンド。</param>
        /// <param name="lParam">付加情報。</param>
        /// <returns></returns>
        public static int PostMessageGeneric(IntPtr hwnd, ALMEVIKGenericCommand command, IntPtr lParam)
        {
            // Posting does not wait for the receiver, so lParam must not refer to memory the
            // caller releases right away; the int is PostMessage's nonzero-on-success flag.
            return (int)PostMessage(hwnd, almevikGenericMessage, new IntPtr((int)command), lParam);
        }

        /// <summary>
        /// Reverses SendStringMessage for a received WM_COPYDATA message. m.LParam points at the
        /// COPYDATASTRUCT, its dwData is returned through sender, and the text before the first
        /// colon becomes command. For example, "14:hello" gives command 14 and returns "hello"; any
        /// later colons stay in the returned text.
        /// </summary>
        public static string ParseCDS(ref Message m, ref IntPtr sender, ref int command)
        {
            Win32COPYDATASTRUCT cds = (Win32COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(Win32COPYDATASTRUCT));
            sender = cds.dwData;

            // Reads up to the first null character; cbData is not consulted, so the text depends
            // on the terminator the sender wrote.
            String s = Marshal.PtrToStringUni(cds.lpData);
            int iSep = s.IndexOf(':');

            String data;
            // Without a colon, the whole string is parsed as the command and the payload is empty,
            // so "7" gives command 7 and "". Convert.ToInt32 below throws FormatException when
            // that prefix is not a number, and nothing here catches it.
            if (iSep == -1)
            {
                iSep = s.Length;
                data = "";
            }
            else
            {
                data = s.Substring(iSep + 1);
                // Cuts the payload at an embedded null, if there is one, so only the text before
                // it is returned.
                if (data.IndexOf('\0') >= 0)
                {
                    data = data.Substring(0, data.IndexOf('\0'));
                }
            }

            command = Convert.ToInt32(s.Substring(0, iSep));

            return data;
        }

        // 選択時の画像を作成
        public static Image CreateSelectedImage(Image normalImage)
        {
            // Works on a copy, so the caller's image is left unchanged and the caller owns the
            // returned Bitmap. GetPixel and SetPixel handle one pixel per call, so cost grows with
            // width times height.
            Bitmap bmp = new Bitmap(normalImage);
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    Color c = bmp.GetPixel(x, y);
                    bmp.SetPixel(x, y, GetSelectedColor(c));
                }
            }
            return bmp;
        }

        public static Color GetSelectedColor(Color color)
        {
            // Inverts each channel, so (10, 200, 255) becomes (245, 55, 0); the three-argument
            // FromArgb produces an opaque colour, so any transparency in the input pixel is lost.
            int r = 255 - color.R;
            int g = 255 - color.G;
            int b = 255 - color.B;
            return Color.FromArgb(r, g, b);
        }

        #region distributing of XML nodes
        /// <summary>
        /// Settings roots read by every lookup in the class; they stay null until the host calls
        /// the matching setter, and each setter just replaces the reference.
        /// </summary>
        private static System.Xml.XmlElement systemSetting = null;
        private static System.Xml.XmlElement applicationSetting = null;

        public static void SetSystemSetting(System.Xml.XmlElement newSetting)
        {
            systemSetting = newSetting;
        }

        public static void SetApplicationSetting(System.Xml.XmlElement newSetting)
        {
            applicationSetting = newSetting;
        }

        public static System.Xml.XmlElement GetSystemSetting()
        {
            return systemSetting;
        }

        public static System.Xml.XmlElement GetApplicationSetting()
        {
            return applicationSetting;
        }

        /// <summary>
        /// フォームの設定を取得する
        /// </summary>
        /// <param name="name">フォーム名</param>
        /// <returns>フォームの設定ノード</returns>
        public static System.Xml.XmlElement GetFormSetting(String name)
        {
            try
            {
                // Selects the Form under Forms whose Name attribute equals name; for "Main" the
                // path is Forms/Form[@Name='Main']. A missing match gives null, and so does any
                // exception, including the NullReferenceException raised when no application
                // setting is installed.
                String path = "Forms/Form[@Name='" + name + "']";
                return (System.Xml.XmlElement)GetApplicationSetting().SelectSingleNode(path);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// フォームに含まれるコントロールの設定を取得する
        /// </summary>
        /// <param name="formName">フォーム名</param>
        /// <param name="controlName">コントロール名</param>
        /// <returns>指定したフォームに含まれるコントロールの設定ノード</returns>
        public static System.Xml.XmlElement GetControlSetting(String formName, String controlName)
        {
            try
            {
                // Matches any child of Controls, whatever its element name, whose Name attribute
                // equals controlName; an unknown form makes GetFormSetting return null, the call
                // on it throws, and the catch turns that into null.
                return (System.Xml.XmlElement)GetFormSetting(formName).SelectSingleNode("Controls/node()[@Name='" + controlName + "']");
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 指定したフォームで使用する指定したコントロールの設定のデフォルトを取得する
        /// （フォーム固有の設定、アプリケーション共通設定、システム共通設定）
        /// </summary>
        /// <param name="formName">フォーム名</param>
        /// <param name="controlType">コントロール名</param>
        /// <returns>指定したフォームで使用する指定したコントロールの設定のデフォルトノードリスト</returns>
        public static List<System.Xml.XmlElement> GetDefaultsForControl(String formName, String controlType)
        {
            // Collects candidates most specific first: the form's own AppearanceDefaults entry,
            // then the application's, then the system's. A caller scanning in order therefore
            // meets the form value before broader ones. The list holds at most three elements and
            // is empty when none exist; controlType is an element name, so "Button" selects
            // AppearanceDefaults/Button.
            List<System.Xml.XmlElement> list = new List<XmlElement>();
            System.Xml.XmlElement ele = GetFormSetting(formName);

            // フォーム固有のデフォルトから取得
            if (ele != null)
            {
                ele = (XmlElement)ele.SelectSingleNode("AppearanceDefaults/" + controlType);
                if (ele != null)
                {
                    list.Add(ele);
                }
            }

            // アプリケーション共通設定から取得
            if (applicationSetting != null)
            {
                ele = (XmlElement)applicationSetting.SelectSingleNode("AppearanceDefaults/" + controlType);
                if (ele != null)
                {
                    list.Add(ele);
                }
            }

            // システム共通設定から取得
            if (systemSetting != null)
            {
                ele = (XmlElement)systemSetting.SelectSingleNode("AppearanceDefaults/" + controlType);
                if (ele != null)
                {
                    list.Add(ele);
                }
            }

            return list;
        }
        #endregion // end of distributing of XML nodes


        #region application properties

        /// <summary>
        /// Looks for the named element under ApplicationProperties in the application root and
        /// falls back to the system root when it is absent there. If no application root is
        /// installed, it returns null at once and never consults the system root.
        /// </summary>
        public static System.Xml.XmlElement GetApplicationProperty(String name)
        {
            System.Xml.XmlElement app = GetApplicationSetting();
            if (app == null)
            {
                return null;
            }
            System.Xml.XmlElement ret = (System.Xml.XmlElement)app.SelectSingleNode(
                                                "ApplicationProperties/" + name);
            if (ret != null)
            {
                return ret;
            }

            if (GetSystemSetting() == null)
            {
                return null;
            }
            return (System.Xml.XmlElement)GetSystemSetting().SelectSingleNode(
                                                "ApplicationProperties/" + name);
        }

        /// <summary>
        /// Null means the property is absent at both levels, which is distinct from an element
        /// whose text is empty.
        /// </summary>
        public static String GetApplicationPropertyString(String name)
        {
            System.Xml.XmlElement element = GetApplicationProperty(name);
            if (element == null)
            {
                return null;
            }
            return element.InnerText;
        }

        /// <summary>
        /// Returns defaultValue both when the property is missing and when its text does not parse
        /// as an int, such as "abc" or a number beyond the Int32 range.
        /// </summary>
        public static int GetApplicationPropertyInt(String name, int defaultValue)
        {
            System.Xml.XmlElement element = GetApplicationProperty(name);
            if (element == null)
            {
                return defaultValue;
            }
            try
            {
                return Convert.ToInt32(element.InnerText);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Each call loads a fresh XmlDocument from the file named by the SystemSettingPath
        /// property and returns its root without installing it through SetSystemSetting. A missing
        /// property gives null, while an unreadable file or malformed XML lets the exception from
        /// Load reach the caller.
        /// </summary>
        public static System.Xml.XmlElement GetSystemSettingNode()
        {
            String path = GetApplicationPropertyString("SystemSettingPath");
            if (path == null)
            {
                return null;
            }
            System.Xml.XmlDocument doc = new XmlDocument();
            doc.Load(path);
            return doc.DocumentElement;
        }
        #endregion // end of application properties

        /// <summary>
        /// Raw ButtonSetting text from the application or system properties, or null when neither
        /// defines it.
        /// </summary>
        public static String GetButtonSetting()
        {
            return GetApplicationPropertyString("ButtonSetting");
        }

        /// <summary>
        /// Keyed by font spec, style text and ratio together, so each combination creates one Font
        /// that all later callers share; cached fonts live for the rest of the process, and callers
        /// should not dispose them.
        /// </summary>
        private static Dictionary<String, Font> fontCache = new Dictionary<String, Font>();
        /// <summary>
        /// fontKey has the form "name,size"; "Sans,12" with ratio 1.5 and style "Bold" builds the
        /// cache key "Sans,12@Bold,1.5" and an 18-point bold font.
        /// </summary>
        public static Font getFont(String fontKey, double ratio, String fontStyle)
        {
            if (fontStyle == null)
            {
                fontStyle = "";
            }

            String cacheKey = fontKey + "@" + fontStyle + "," + ratio;
            if (fontCache.ContainsKey(cacheKey))
            {
                return fontCache[cacheKey];
            }

            // Style words are matched as substrings, so "Bold Italic" and "BoldItalic" both set
            // Bold and Italic, and unknown words are ignored.
            System.Drawing.FontStyle fs = FontStyle.Regular;
            if (fontStyle.IndexOf("Bold") != -1)
            {
                fs |= FontStyle.Bold;
            }
            if (fontStyle.IndexOf("Italic") != -1)
            {
                fs |= FontStyle.Italic;
            }
            if (fontStyle.IndexOf("Strikeout") != -1)
            {
                fs |= FontStyle.Strikeout;
            }
            if (fontStyle.IndexOf("Underline") != -1)
            {
                fs |= FontStyle.Underline;
            }

            try
            {
                // The name is split at the first comma. Without a comma, IndexOf gives -1 and
                // Substring throws; that, or a non-numeric size, is caught and null is returned
                // with nothing cached, so the same key is tried again on the next call.
                int iFS = fontKey.IndexOf(',');
                String name = fontKey.Substring(0, iFS);
                // Size is scaled before narrowing to float: "Sans,10.5" with ratio 2 gives a
                // 21-point font.
                double size = System.Convert.ToDouble(fontKey.Substring(iFS + 1)) * ratio;

                Font f = new Font(name, (float)size, fs);
                fontCache[cacheKey] = f;

                return f;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The stored reference is passed to every ALMEVIKMessageBox this class creates, so it
        /// should be set before any dialog helper runs.
        /// </summary>
        private static KEDAPControl apControl = null;
        public static void setApControl(KEDAPControl newApControl)
        {
            apControl = newApControl;
        }

        public static KEDAPControl GetApControl()
        {
            return apControl;
        }

        /// <summary>
        /// Shows a modal ALMEVIKMessageBox. With no button1Text the box gets zero buttons and
        /// button2Text is ignored; button1Text alone gives one button, and both texts give two,
        /// each label doubling as its readout text. A nonzero timerMS starts the box's timer, while
        /// 0 means no timer.
        /// </summary>
        public static int MessageBox(Form parent, String title, String text, String button1Text, String button2Text, int timerMS, String helpText)
        {
            m_Trace.TraceOut("ALMEVIKUtil:MessageBox()", AlneTia.DenUtil.CustomTraceCategory.Function);
            ALMEVIKMessageBox box = new ALMEVIKMessageBox(apControl, helpText);
            box.Title = title;
            box.Description = text;
            if (button1Text != null)
            {
                box.Button1Text = button1Text;
                box.Button1ReadoutText = button1Text;
                if (button2Text != null)
                {
                    box.Button2Text = button2Text;
                    box.Button2ReadoutText = button2Text;
                    box.SetButtonCount(2);
                }
                else
                {
                    box.SetButtonCount(1);
                }
            }
            else
            {
                box.SetButtonCount(0);
            }
            if (timerMS != 0)
            {
                box.StartTimer(timerMS);
            }
            // Blocks the calling thread until the dialog closes.
            DialogResult ret = box.ShowDialog(parent);

            // box.Result counts only when the dialog closed with OK; any other DialogResult
            // becomes -1, so callers receive a button number such as 1 or 2, or -1. The box is
            // disposed before returning.
            int r = box.Result;
            if (ret != DialogResult.OK)
            {
                r = -1;
            }
            box.Dispose();
            m_Trace.TraceOut("ALMEVIKUtil:MessageBox():end", AlneTia.DenUtil.CustomTraceCategory.RetValue);
            return r;
        }

        /// <summary>
        /// Same flow as the overload above, with the extra flag passed to the box's constructor.
        /// </summary>
        public static int MessageBox(Form parent, String title, String text, String button1Text, String button2Text, int timerMS, String helpText, bool useofboister)
        {
            m_Trace.TraceOut("ALMEVIKUtil:MessageBox()", AlneTia.DenUtil.CustomTraceCategory.Function);
            ALMEVIKMessageBox box = new ALMEVIKMessageBox(apControl, helpText, useofboister);
            box.Title = title;
            box.Description = text;
            if (button1Text != null)
            {
                box.Button1Text = button1Text;
                box.Button1ReadoutText = button1Text;
                if (button2Text != null)
                {
                    box.Button2Text = button2Text;
                    box.Button2ReadoutText = button2Text;
                    box.SetButtonCount(2);
                }
                else
                {
                    box.SetButtonCount(1);
                }
            }
            else
            {
                box.SetButtonCount(0);
            }
            if (timerMS != 0)
            {
                box.StartTimer(timerMS);
            }
            DialogResult ret = box.ShowDialog(parent);

            int r = box.Result;
            if (ret != DialogResult.OK)
            {
                r = -1;
            }
            box.Dispose();
            m_Trace.TraceOut("ALMEVIKUtil:MessageBox():end", AlneTia.DenUtil.CustomTraceCategory.RetValue);
            return r;
        }

        /// <summary>
        /// アラートメッセージ表示
        /// </summary>
        /// <param name="parent">親フォーム</param>
        /// <param name="title">タイトル</param>
        /// <param name="text">本文</param>
        /// <param name="timeout">自動消去の時間（ミリ秒）</param>
        /// <param name="helpText">常設パネル（β版では表示されない）</param>
        public static void AlertMessageBox(Form parent, String title, String text, int timeout, String helpText)
        {
            // Zero buttons are requested, so the dialog ends by its timer or by the box's own
            // means, and the result is discarded.
            MessageBox(parent, title, text, null, null, timeout, helpText);
        }

        /// <summary>
        /// はい／いいえ選択ダイアログ
        /// </summary>
        /// <param name="parent">親フォーム</param>
        /// <param name="title">タイトル</param>
        /// <param name="text">本文</param>
        /// <param name="timeout">自動消去の時間（ミリ秒）</param>
        /// <param name="helpText">常設パネル（β版では表示されない）</param>
        /// <returns>はい：ＤｉａｌｏｇＲｅｓｕｌｔ．Ｙｅｓ。</returns>
        /// <returns>いいえ：ＤｉａｌｏｇＲｅｓｕｌｔ．Ｎｏ。</returns>
        /// <returns>時間オーバー：ＤｉａｌｏｇＲｅｓｕｌｔ．Ｃａｎｃｅｌ。</returns>
        public static DialogResult YesNoMessageBox(Form parent, String title, String text, int timeout, String helpText)
        {
            // A title equal to the Windows-operation end confirmation string skips the dialog and
            // is answered with 1, which maps to Yes below.
            int ret;
            if (title == "Windows操作　終了確認")
            {
                ret = 1;
            }
            else
            {
                ret = MessageBox(parent, title, text, "はい", "いいえ", timeout, helpText);
            }
            // Maps button numbers: 1 (はい) to Yes, 2 (いいえ) to No, and -1 or any other value, such
            // as a timed-out or otherwise closed box, to Cancel.
            switch (ret)
            {
                case 1:
                    return System.Windows.Forms.DialogResult.Yes;

                case 2:
                    return System.Windows.Forms.DialogResult.No;

                default:
                    return System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Same mapping as YesNoMessageBox, but the dialog is always shown whatever the title.
        /// </summary>
        public static DialogResult WinYesNoMessageBox(Form parent, String title, String text, int timeout, String helpText)
        {
            int ret = MessageBox(parent, title, text, "はい", "いいえ", timeout, helpText);
            switch (ret)
            {
                case 1:
                    return System.Windows.Forms.DialogResult.Yes;

                case 2:
                    return System.Windows.Forms.DialogResult.No;

                default:
                    return System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// ＯＫ／キャンセル選択ダイアログ
        /// </summary>
        /// <param name="parent">親フォーム</param>
        /// <param name="title">タイトル</param>
        /// <param name="text">本文</param>
        /// <param name="timeout">自動消去の時間（ミリ秒）</param>
        /// <param name="helpText">常設パネル（β版では表示されない）</param>
        /// <returns>ＯＫ：ＤｉａｌｏｇＲｅｓｕｌｔ．ＯＫ。</returns>
        /// <returns>時間オーバー：ＤｉａｌｏｇＲｅｓｕｌｔ．Ｃａｎｃｅｌ。</returns>
        public static DialogResult OkCancelMessageBox(Form parent, String title, String text, int timeout, String helpText)
        {
            // Only button 1 gives OK; button 2 (the cancel label) and a non-OK close both end in
            // Cancel.
            int ret = MessageBox(parent, title, text, "OK", "ｷｬﾝｾﾙ", timeout, helpText);
            switch (ret)
            {
                case 1:
                    return System.Windows.Forms.DialogResult.OK;

                default:
                    return System.Windows.Forms.DialogResult.Cancel;
            }
        }

        /// <summary>
        /// ＯＫボタンを表示し、確認する
        /// </summary>
        /// <param name="parent">親フォーム</param>
        /// <param name="title">タイトル</param>
        /// <param name="text">本文</param>
        /// <param name="timeout">自動消去の時間（ミリ秒）</param>
        /// <param name="helpText">常設パネル（β版では表示されない）</param>
        public static void ConfirmMessageBox(Form parent, String title, String text, int timeout, String helpText)
        {
            // One OK button; the result is discarded, so the call only waits until the box closes.
            MessageBox(parent, title, text, "OK", null, timeout, helpText);
        }

        public static void CallMessageBox(Form parent, int timeout)
        {
            // A single abort button labelled 中止; the box stays up until it is pressed, or until
            // timeout elapses when timeout is nonzero.
            MessageBox(parent, "呼出音", "ただいま呼び出し中です。", "中止", null, timeout, "呼び出し中");
        }

        /// <summary>
        /// システム全体で１個の排他資源（システム制御／DENRelayApp）。
        /// </summary>
        public static String SystemAPMutexName
        {
            get
            {
                // Named mutexes are visible to every process in the session, so these name strings
                // are the shared contract; changing one breaks mutual exclusion with any program
                // that still uses the old name.
                return "ALMEVIK_SystemAP";
            }
        }

        /// <summary>
        /// BCtrl用メール編集AP起動抑止Ｍｕｔｅｘ。
        /// DenPrograms側のmailControl.cs）と同じ
        /// </summary>
        public static String BCtrlAPMutexName
        {
            get
            {
                return "BCtrlProgramMutex";
            }
        }

        /// <summary>
        /// WCtrl用メール編集AP起動抑止Ｍｕｔｅｘ。
        /// DenPrograms側のmailControl.cs）と同じ
        /// </summary>
        public static String WCtrlAPMutexName
        {
            get
            {
                return "WCtrlProgramMutex";
            }
        }

        /// <summary>
        /// 文書作成編集アプリの排他制御用ミューテックス名
        /// </summary>
        public static String DocAPModifyMutexName
        {
            get
            {
                return "ALMEVIK_DocAPModify";
            }
        }

        /// <summary>
        /// メール作成編集アプリの排他制御用ミューテックス名
        /// </summary>
        public static String MailAPModifyMutexName
        {
            get
            {
                return "ALMEVIK_MailAPModify";
            }
        }

        /// <summary>
        /// DVDソフト操作アプリ起動抑止Ｍｕｔｅｘ。
        /// DenPrograms側のDAISYCtrl.cs）と同じ
        /// </summary>
        public static String ALMEVIK_DVDSoftOpAPMutexName
        {
            get
            {
                return "ALMEVIK_DVDSoftOpAPMutex";
            }
        }

        /// <summary>
        /// DenInputProcessMMF
        /// デンから取得する通知用のもの
        /// </summary>
        public static String ALMEVIK_MmfNameOfDenInputProcess
        {
            get
            {
                // Names a memory-mapped file rather than a mutex; like the mutex names, it is
                // shared across processes by its exact text.
                return "DenInputProcessMMF";
            }
        }

        public static String ALMEVIK_MutexNameOfDenInputProcess
        {
            get
            {
                return "DenInputProcessMutex";
            }
        }

        /// <summary>
        /// システム制御の起動イベントの該当を返します。
        /// システム制御／DENRelayApp から取得される起動完了通知。
        /// </summary>
        public static String SystemAPReadyEventName
        {
            get
            {
                // CheckAndInvokeSystemAP opens a mutex under this name, even though the name and
                // summary speak of an event.
                return "ALMEVIK_SystemAPReady";
            }
        }

        /// <summary>
        /// システム制御を起動する。
        /// </summary>
        public static bool InvokeSystemAP()
        {
            // Runs SystemProgramName from DenNoSinProgramFolder, with that folder as the working
            // directory. Returns false when the property is absent, when Start reports that no
            // process was started, or when starting throws. It neither checks whether the program
            // is already running nor waits for it to become ready.
            String programName = GetApplicationPropertyString("SystemProgramName");
            String path = (programName == null) ? null : System.IO.Path.Combine(DenNoSinProgramFolder, programName);
            if (path == null)
            {
                return false;
            }
            try
            {
                Process systemProcess = new Process();
                systemProcess.StartInfo.FileName = path;
                systemProcess.StartInfo.WorkingDirectory = DenNoSinProgramFolder;
                if (!systemProcess.Start())
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// システム制御を起動し、その後ウェイトをかける。
        /// 起動していなかったら起動し、起動していたら何もしない。
        /// いずれの場合も、起動フェーズが完了するまで待つが、タイムアウトを設ける。
        /// 起動フェーズは、KED全体としてシームレスな操作性を確保するのに使用するもの。
        /// タイムアウト検出については、説明を参照のこと。
        /// </summary>
        /// <returns>
        /// 正常にシステム制御が起動し、上で説明した起動フェーズが完了すれば true を、
        /// それ以外の場合は false を返す。</returns>
        public static bool CheckAndInvokeSystemAP(int timeout)
        {
            // WaitOne with a zero timeout succeeds only when no other process holds this mutex,
            // which the code takes to mean the system program is not running. In that case the
            // mutex is released at once so the launched program can take it, and the program is
            // started.
            Mutex systemApMutex = new Mutex(false, SystemAPMutexName);

            bool created = false;
            if (systemApMutex.WaitOne(0, false))
            {
                systemApMutex.ReleaseMutex();
                systemApMutex.Close();

                String programName = GetApplicationPropertyString("SystemProgramName");
                String path = (programName == null) ? null : System.IO.Path.Combine(DenNoSinProgramFolder, programName);
                if (path == null)
                {
                    return false;
                }
                try
                {
                    Process systemProcess = new Process();
                    systemProcess.StartInfo.FileName = path;
                    systemProcess.StartInfo.WorkingDirectory = DenNoSinProgramFolder;
                    if (!systemProcess.Start())
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }

                // Records that this call launched the program; it later decides whether the extra
                // startup delay applies.
                created = true;
            }
            systemApMutex.Close();

            bool existing;
            Mutex readyMutex = new Mutex(false, SystemAPReadyEventName, out existing);

            // Waits up to timeout milliseconds to own the readiness mutex and releases it
            // immediately, so this call only observes readiness and never keeps the mutex. A
            // timeout returns false, and Timeout.Infinite (-1) waits without limit.
            if (!readyMutex.WaitOne(timeout, false))
            {
                readyMutex.Close();
                return false;
            }
            readyMutex.ReleaseMutex();
            readyMutex.Close();

            // 新規に起動した場合には、イベントが発行されるタイミングと、メッセージループに入ってメッセージの受け取りが開始されるタイミングにずれがあることが見込まれるため、少し待つ。
            if (created)
            {
                Thread.Sleep(500);
            }

            return true;
        }

        /// <summary>
        /// 漢字コードの指定を取得する
        /// </summary>
        /// <returns></returns>
        public static System.Text.Encoding GetDefaultEncoding()
        {
            // With no CharacterEncoding value, Windows code page 932 is used. "UTF-16" maps to
            // little-endian Encoding.Unicode and "UTF-8" to Encoding.UTF8. Any other text goes to
            // Encoding.GetEncoding, which throws ArgumentException for an unknown name.
            String component = GetApplicationPropertyString("CharacterEncoding");
            if (component == null)
            {
                return System.Text.Encoding.GetEncoding(932);
            }
            if (component == "UTF-16")
            {
                return System.Text.Encoding.Unicode;
            }
            if (component == "UTF-8")
            {
                return System.Text.Encoding.UTF8;
            }
            return System.Text.Encoding.GetEncoding(component);
        }

        /// <summary>
        /// WindowsフォームからSetFocusした時にうまくフォーカスが当たらないケースがあるので、
        /// フォーカスを確実に当てるための関数。
        /// </summary>
        /// <param name="formHandle"></param>
        /// <param name="controlHandle"></param>
        public static void ForceActivateWindow(IntPtr formHandle, IntPtr controlHandle)
        {
            // Activates formHandle and, optionally, moves focus to controlHandle. It attaches the
            // form's input thread to the foreground window's thread and sets the foreground lock
            // timeout to zero so that SetForegroundWindow is accepted. It then undoes both in
            // reverse order; the setup and restore steps must stay paired, since leaving input
            // attached or the timeout at zero affects the whole desktop.
            m_Trace.TraceOut("ALMEVIKUtils:\tForceActivateWindow()", AlneTia.DenUtil.CustomTraceCategory.Function);

            //↓MSDNの記述内容からと、テストの結果からという2点から、こうしたほうが良さそうなAPIを抽出した。
            IntPtr tidTarget = GetWindowThreadProcessId(GetForegroundWindow(), 0);
            // The returned values are thread ids, which AttachThreadInput expects; the 0 second
            // argument means no process id is written back.
            IntPtr tidCaller = GetWindowThreadProcessId(formHandle, 0);
            AttachThreadInput(tidCaller, tidTarget, 1);
            Int32 savedTimeout = 0;
            Int32 newTimeout = 0;
            // The current timeout is read through the ref overload so it can be restored at the
            // end; the set call uses the IntPtr overload to pass 0 by value.
            SystemParametersInfo(SPI_GETFOREGROUNDLOCKTIMEOUT, 0, ref savedTimeout, 0);
            SystemParametersInfo(SPI_SETFOREGROUNDLOCKTIMEOUT, 0, new IntPtr(newTimeout), 0);
            SetForegroundWindow(formHandle);
            SetActiveWindow(formHandle);
            // With no control handle, only the form is activated. Otherwise focus is switched by
            // hand: the previous focus owner gets WM_KILLFOCUS naming the control, then the
            // control gets WM_SETFOCUS naming the previous owner, which may be IntPtr.Zero.
            if (controlHandle != IntPtr.Zero)
            {
                IntPtr lastFocusedWindow = GetFocus();
                if (lastFocusedWindow != IntPtr.Zero)
                {
                    SendMessage(lastFocusedWindow, WM_KILLFOCUS, controlHandle, IntPtr.Zero);
                }
                SendMessage(controlHandle, WM_SETFOCUS, lastFocusedWindow, IntPtr.Zero);
            }
            // Restores the saved timeout before detaching the threads, mirroring the setup order.
            SystemParametersInfo(SPI_SETFOREGROUNDLOCKTIMEOUT, 0, new IntPtr(savedTimeout), 0);
            AttachThreadInput(tidCaller, tidTarget, 0);

            m_Trace.TraceOut("ALMEVIKUtils:\tForceActivateWindow():End", AlneTia.DenUtil.CustomTraceCategory.RetValue);
        }

        /// <summary>
        /// ForceActivateWindowを呼んだ後、一定時間つまりフォーカスが正しい場所に残るか確認する関数。
        /// 何回試行しても、フォーカスが残らない場合はそのまま終了することもある。
        /// </summary>
        /// <param name="formHandle"></param>
        /// <param name="controlHandle"></param>
        public static void EnsureFocus(IntPtr formHandle, IntPtr controlHandle)
        {
            m_Trace.TraceOut("ALMEVIKUtils:\tEnsureFocus()", AlneTia.DenUtil.CustomTraceCategory.Function);

            // When controlHandle is zero, this early check is skipped and the loop below compares
            // GetFocus against zero instead.
            if (controlHandle != IntPtr.Zero)
            {
                if (GetFocus() == controlHandle)
                {
                    return;
                }
            }
            // Makes up to five attempts. An attempt succeeds only if focus is on the control right
            // after activation and still there 50 ms later, so focus that is immediately taken
            // away triggers another attempt. After five failures the method returns without an
            // error, and only this path writes the End trace line.
            for (int i = 0; i < 5; i++)
            {
                ForceActivateWindow(formHandle, controlHandle);
                if (GetFocus() == controlHandle)
                {
                    Thread.Sleep(50);
                    if (GetFocus() == controlHandle)
                    {
                        return;
                    }
                }
            }

            m_Trace.TraceOut("ALMEVIKUtils:\tEnsureFocus():End", AlneTia.DenUtil.CustomTraceCategory.RetValue);
        }


        /// <summary>
        /// WindowsFormsクラスを持つすべてのウィンドウを取得
        /// </summary>
        /// <returns></returns>
        public static List<IntPtr> GetWindowsForms()
        {
            // Walks the top-level windows in z-order by passing the previous handle as the "after"
            // argument until FindWindowEx returns zero; the literal 0 selects the int overload.
            List<IntPtr> hWndList = new List<IntPtr>();
            IntPtr hWnd = IntPtr.Zero;
            while ((hWnd = FindWindowEx(IntPtr.Zero, hWnd, null, 0)) != IntPtr.Zero)
            {
                // Class names longer than 255 characters are truncated to fit the buffer; only the
                // leading prefix matters below.
                StringBuilder sb = new StringBuilder(256);
                GetClassName(hWnd, sb, 256);

                // IndexOf equal to 0 keeps a window only when its class name begins with this
                // text; the same text appearing later in a name does not count.
                if (sb.ToString().IndexOf("WindowsForms10.Window.8.app") == 0)
                {
                    hWndList.Add(hWnd);
                }
            }

            return hWndList;
        }


        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowThreadProcessId(IntPtr handle, int mustBeZero);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern Int32 AttachThreadInput(IntPtr idAttach,
        IntPtr idAttachTo, Int32 fAttach);

        [DllImport("user32.dll")]
        public static extern Int32 SystemParametersInfo(UInt32 uiAction,
        UInt32 uiParam, ref Int32 pvParam, UInt32 fWinIni);

        /// <summary>The SET actions take the value itself in pvParam, not a pointer to it.</summary>
        [DllImport("user32.dll")]
        public static extern Int32 SystemParametersInfo(UInt32 uiAction,
        UInt32 uiParam, IntPtr pvParam, UInt32 fWinIni);

        [DllImport("user32.dll")]
        public static extern Int32 SetForegroundWindow(IntPtr handle);

        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(IntPtr handle);

        [DllImport("user32.dll")]
        public static extern IntPtr GetFocus();

        [DllImport("user32.dll")]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string windowClass, int mustBeZero);

        /// <summary>
        /// Unicode CharSet binds to the wide GetClassName, so the StringBuilder receives UTF-16
        /// class names.
        /// </summary>
        [DllImport("User32.Dll", CharSet = CharSet.Unicode)]
        public static extern Int32 GetClassName(IntPtr hWnd, StringBuilder s, Int32 nMaxCount);

        /// <summary>
        /// These two actions let ForceActivateWindow read the foreground lock timeout, in
        /// milliseconds, and then set it temporarily.
        /// </summary>
        public const Int32 SPI_GETFOREGROUNDLOCKTIMEOUT = 0x00002000;

        public const Int32 SPI_SETFOREGROUNDLOCKTIMEOUT = 0x00002001;

        #region フォルダパス

        /// <summary>
        /// 言文のデータファイルのパス
        /// </summary>
        public static String DenNoSinDataFolder
        {
            get
            {
                // Resolves to the same folder as DenNoSinXmlFolder; both append the same subpath
                // to CommonApplicationData.
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData),
                    @"DALMEZA\DEN\XML");
            }
        }

        /// <summary>
        /// 言文のpeek等バイナリデータファイルのパス
        /// </summary>
        public static String DenNoSinDatFolder
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData),
                    @"DALMEZA\DEN\DAT");
            }
        }

        /// <summary>
        /// 言文の音声データファイルのパス
        /// </summary>
        public static String DenNoSinHvdatFolder
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData),
                    @"DALMEZA\DEN\HVDAT");
            }
        }

        /// <summary>
        /// 言文のログファイルのパス
        /// </summary>
        public static String DenNoSinLogFolder
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData),
                    @"DALMEZA\DEN\LOG");
            }
        }

        /// <summary>
        /// 環境設定ファイルのパス
        /// </summary>
        public static String DenNoSinXmlFolder
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData),
                    @"DALMEZA\DEN\XML");
            }
        }

        /// <summary>
        /// 言文制御プログラムのパス
        /// </summary>
        public static String DenNoSinProgramFolder
        {
            get
            {
                // Launches of the system program and the keyboard, as well as the image paths,
                // resolve under this folder, based on the ProgramFiles special folder of the
                // running process.
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.ProgramFiles),
                        @"DALMEZA\DEN\EXE");
            }
        }

        /// <summary>
        /// 言文制御プログラムのパス32 bit
        /// </summary>
        /// 
        public static String DenNoSinProgramFolderX86
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.ProgramFilesX86),
                        @"DALMEZA\DEN\EXE");
            }
        }

        /// <summary>
        /// ユーザマイドキュメントから辿れるフォルダ
        /// </summary>
        public static String DenNoSinUserDataFolder
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.Personal),
                    @"DenNoSin");
            }
        }

        /// <summary>
        /// ユーザマイドキュメントから辿れるお気に入りフォルダ
        /// </summary>
        public static String DenNoSinFavoritesFolder
        {
            get
            {
                // Built from UserProfile plus Favorites, not from the Personal folder used by
                // DenNoSinUserDataFolder.
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.UserProfile),
                    @"Favorites");
            }
        }

        /// <summary>
        /// エクセルの設定ファイルDenNoSin.xlaの場所
        /// </summary>
        public static String DenNoSinDenFolder
        {
            get
            {
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData),
                    @"DALMEZA\DEN");
            }
        }

        /// <summary>
        /// 言文制御プログラムのバックアップファイルのパス
        /// </summary>
        public static String DenNoSinProgramBackupFolder
        {
            get
            {
                // Backup folders sit at the root of the drive that holds the system folder: a
                // system folder of C:\Windows\system32 has root C:\, which gives
                // C:\DENTOOL\DENSYSBAK\PRG\EXE. Each access recomputes the path, as do the other
                // backup folders below.
                return System.IO.Path.Combine(System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.System)), @"DENTOOL\DENSYSBAK\PRG\EXE");
            }
        }
        /// <summary>
        /// 言文制御プログラムのバックアップパス32 bit
        /// </summary>
        public static String DenNoSinProgramBackupFolderX86
        {
            get
            {
                return System.IO.Path.Combine(System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.System)), @"DENTOOL\DENSYSBAK\PRG(X86)\EXE");
            }
        }
        /// <summary>
        /// 設定ファイルのバックアップファイルのパス
        /// </summary>
        public static String DenNoSinConfigBackupFolder
        {
            get
            {
                return System.IO.Path.Combine(System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.System)), @"DENTOOL\DENSYSBAK\Data");
            }
        }

        /// <summary>
        /// ユーザマイドキュメントのバックアップファイルのパス
        /// </summary>
        public static String DenNoSinUserDataBackupFolder
        {
            get
            {
                return System.IO.Path.Combine(System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.System)), @"DENTOOL\DENSYSBAK\DenNoSin");
            }
        }

        /// <summary>
        /// お気に入りのバックアップファイルのパス
        /// </summary>
        public static String DenNoSinFavoritesBackupFolder
        {
            get
            {
                return System.IO.Path.Combine(System.IO.Path.GetPathRoot(System.Environment.GetFolderPath(
                System.Environment.SpecialFolder.System)), @"DENTOOL\DENSYSBAK\Favorites");
            }
        }

        /// <summary>
        /// 文字盤プロセスを１個しか起動できないよう排他制御に使われるミューテックスの名称。
        /// 
        /// DenControl の InvokeSoftwareKeyboard で使われている。
        /// </summary>
        public static String KeyboardMutexName
        {
            get
            {
                return "ALMEVIK_SoftwareKeybordStart";
            }
        }

        /// <summary>
        /// 文字盤プロセスが起動したことを通知するのに使われるミューテックスの名称。
        /// 
        /// DenControl の InvokeSoftwareKeyboard で使われている。
        /// </summary>
        public static String KeyboardReadyMutexName
        {
            get
            {
                return "ALMEVIK_SoftwareKeybordReady";
            }
        }

        /// <summary>
        /// 文字盤プロセスを呼び出す。
        /// </summary>
        /// 
        /// <returns>文字盤の Process オブジェクト。</returns>
        public static Process InvokeSoftwareKeyboard()
        {
            // Launches KeyboardProgramName from the program folder without arguments and waits for
            // its message loop to go idle before returning the Process, which the caller then
            // owns. A missing property throws without logging. Start failures and exceptions from
            // Start or WaitForInputIdle are logged and rethrown as an ApplicationException
            // wrapping the cause.
            Process keyboardProcess = new Process();

            String programName = GetApplicationPropertyString("KeyboardProgramName");
            String path = (programName == null) ? null : System.IO.Path.Combine(DenNoSinProgramFolder, programName);

            if (path == null)
            {
                throw new ApplicationException("文字盤に問題が発生しました。");
            }
            try
            {
                keyboardProcess.StartInfo.FileName = path;
                if (keyboardProcess.Start())
                {
                    // WaitForInputIdle waits without a time limit for the new process to reach an
                    // idle message loop and throws InvalidOperationException if the process has no
                    // graphical interface; the handler below catches and wraps that.
                    keyboardProcess.WaitForInputIdle();
                }
                else
                {
                    // Thrown inside the try block, so the handler below catches it, logs it and
                    // wraps it in a second ApplicationException.
                    throw new ApplicationException("文字盤に問題が発生しました。");
                }
            }
            catch (Exception ex)
            {
                OutputExceptionLog(ex);
                throw new ApplicationException("文字盤に問題が発生しました。", ex);
            }

            return keyboardProcess;

        }

        /// <summary>
        /// 文字盤プロセスを呼び出す。
        /// </summary>
        /// 
        /// <returns>文字盤の Process オブジェクト。</returns>
        public static Process InvokeSoftwareKeyboard(ALMEVIKKeyboardType nKeyboardType)
        {
            Process keyboardProcess = new Process();

            String programName = GetApplicationPropertyString("KeyboardProgramName");
            String path = (programName == null) ? null : System.IO.Path.Combine(DenNoSinProgramFolder, programName);

            if (path == null)
            {
                throw new ApplicationException("文字盤に問題が発生しました。");
            }
            try
            {
                keyboardProcess.StartInfo.FileName = path;
                // The keyboard type travels as a single command-line argument holding its integer
                // value.
                keyboardProcess.StartInfo.Arguments = ((int)nKeyboardType).ToString();
                if (keyboardProcess.Start())
                {
                    keyboardProcess.WaitForInputIdle();
                }
                else
                {
                    throw new ApplicationException("文字盤に問題が発生しました。");
                }
            }
            catch (Exception ex)
            {
                OutputExceptionLog(ex);
                throw new ApplicationException("文字盤に問題が発生しました。", ex);
            }

            return keyboardProcess;

        }

        public static Process InvokeSoftwareKeyboard(
                                        ALMEVIKKeyboardType nKeyboardType,
                                        ALMEVIKKeyboardSize nKeyboardSize,
                                        ALMEVIKKeyboardMoveEnable bKeyboardMove,
                                        ALMEVIKKeyboardIEMenuEnable bIEMenu,
                                        ALMEVIKKeyboardSendButtonEnable bSendButton,
                                        ALMEVIKKeyboardDenApplicationEnable bDenApplication
                                        )
        {
            Process keyboardProcess = new Process();

            String programName = GetApplicationPropertyString("KeyboardProgramName");
            String path = (programName == null) ? null : System.IO.Path.Combine(DenNoSinProgramFolder, programName);

            if (path == null)
            {
                throw new ApplicationException("文字盤に問題が発生しました。");
            }
            try
            {
                keyboardProcess.StartInfo.FileName = path;
                // Arguments are the integer values of the six enums, space-separated in this fixed
                // order, so values 1, 0, 1, 0, 0, 1 produce "1 0 1 0 0 1"; moving a parameter
                // changes which position it occupies on the command line.
                keyboardProcess.StartInfo.Arguments = ((int)nKeyboardType).ToString() + " " +
                                                ((int)nKeyboardSize).ToString() + " " +
                                                ((int)bKeyboardMove).ToString() + " " +
                                                ((int)bIEMenu).ToString() + " " +
                                                ((int)bSendButton).ToString() + " " +
                                                ((int)bDenApplication).ToString();
                if (keyboardProcess.Start())
                {
                    keyboardProcess.WaitForInputIdle();
                }
                else
                {
                    throw new ApplicationException("文字盤に問題が発生しました。");
                }
            }
            catch (Exception ex)
            {
                OutputExceptionLog(ex);
                throw new ApplicationException("文字盤に問題が発生しました。", ex);
            }

            return keyboardProcess;

        }

        public static Process InvokeSoftwareKeyboard(
                                        ALMEVIKKeyboardType nKeyboardType,
                                        ALMEVIKKeyboardSize nKeyboardSize,
                                        ALMEVIKKeyboardMoveEnable bKeyboardMove,
                                        ALMEVIKKeyboardIEMenuEnable bIEMenu,
                                        ALMEVIKKeyboardSendButtonEnable bSendButton,
                                        ALMEVIKKeyboardDenApplicationEnable bDenApplication,
                                        ALMEVIKKeyboardVoiceBD bVoiceBD
                                        )
        {
            Process keyboardProcess = new Process();

            String programName = GetApplicationPropertyString("KeyboardProgramName");
            String path = (programName == null) ? null : System.IO.Path.Combine(DenNoSinProgramFolder, programName);

            if (path == null)
            {
                throw new ApplicationException("文字盤に問題が発生しました。");
            }
            try
            {
                keyboardProcess.StartInfo.FileName = path;
                // Same as the six-argument form, with bVoiceBD appended as a seventh value.
                keyboardProcess.StartInfo.Arguments = ((int)nKeyboardType).ToString() + " " +
                                                ((int)nKeyboardSize).ToString() + " " +
                                                ((int)bKeyboardMove).ToString() + " " +
                                                ((int)bIEMenu).ToString() + " " +
                                                ((int)bSendButton).ToString() + " " +
                                                ((int)bDenApplication).ToString() + " " +
                                                ((int)bVoiceBD).ToString();
                if (keyboardProcess.Start())
                {
                    keyboardProcess.WaitForInputIdle();
                }
                else
                {
                    throw new ApplicationException("文字盤に問題が発生しました。");
                }
            }
            catch (Exception ex)
            {
                OutputExceptionLog(ex);
                throw new ApplicationException("文字盤に問題が発生しました。", ex);
            }

            return keyboardProcess;

        }

        /// <summary>
        /// Writes the current executable path, then the exception text, then the inner exception
        /// text when present, all under the Exception trace category.
        /// </summary>
        public static void OutputExceptionLog(Exception e)
        {
            m_Trace.TraceOut(Application.ExecutablePath, AlneTia.DenUtil.CustomTraceCategory.Exception);
            m_Trace.TraceOut(e.ToString(), AlneTia.DenUtil.CustomTraceCategory.Exception);

            if (e.InnerException != null)
            {
                m_Trace.TraceOut(e.InnerException.ToString(), AlneTia.DenUtil.CustomTraceCategory.Exception);
            }
        }

        /// <summary>
        /// DenNoSinの文字判定資源などを保存しているディレクトリのパス
        /// </summary>
        public static String DenNoSinAppDataFolder
        {
            get
            {
                // Same folder as DenNoSinDenFolder: CommonApplicationData plus the same subpath.
                return System.IO.Path.Combine(System.Environment.GetFolderPath(
                    System.Environment.SpecialFolder.CommonApplicationData),
                    @"DALMEZA\DEN");
            }
        }

        /// <summary>
        /// DenNoSinIconBmpのファイルパス。
        /// </summary>
        public static String DenNoSinIconBmpPath
        {
            get
            {
                // The icon files are looked up under the IMAGE subfolder of the program folder;
                // the file name selects the normal, gaze-on or gaze-off icon.
                return System.IO.Path.Combine(DenNoSinImageFolder, "DenNoSin_Icon.bmp");
            }
        }

        /// <summary>
        /// 視線入力機ON時のDenNoSin用アイコン画像のファイルパス。
        /// </summary>
        public static String DenNoSinIconGazeOnBmpPath
        {
            get
            {
                return System.IO.Path.Combine(DenNoSinImageFolder, "DenNoSin_Icon_GazeInputON.bmp");
            }
        }

        /// <summary>
        /// 視線入力機OFF時のDenNoSin用アイコン画像のファイルパス。
        /// </summary>
        public static String DenNoSinIconGazeOffBmpPath
        {
            get
            {
                return System.IO.Path.Combine(DenNoSinImageFolder, "DenNoSin_Icon_GazeInputOFF.bmp");
            }
        }

        /// <summary>
        /// 言文IMAGEを保存しているフォルダのパス
        /// </summary>
        public static String DenNoSinImageFolder
        {
            get
            {
                return System.IO.Path.Combine(DenNoSinProgramFolder, @"IMAGE");
            }
        }


        #endregion
    }
}

/*
 * Wraps a text box that fills the control and drives it from XML settings and scan calls. Setup
 * stores the form and controller, builds a SettingInfoManager filtered by type, and copies font,
 * colours and help text into fields and onto the inner box. It then registers the control with the
 * controller. The controller later calls ScanGetFocus and ScanLoseFocus to swap between the
 * selected and normal colours, and ScanNext to move on. Focus entering the UserControl is handed
 * to the inner box, whose caret is rebuilt at a width tied to its font.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

namespace AlneTia.ALMEVIKControl
{
    public partial class ALMEVIKEdit : UserControl, IKEDEditControl
    {
        #region 内部クラス
        /// <summary>
        /// このユーザーコントロールで使われるテキストボックス
        /// </summary>
		public class MyEditBox : TextBox
        {
            /// <summary>
            /// This is set only through SetApControl, and a null argument there leaves any earlier
            /// reference in place.
            /// </summary>
            private IKEDAPControl apControl;

            [DllImport("user32")]
            private static extern int CreateCaret(IntPtr hWnd, IntPtr hBitmap, int nWidth, int nHeight);

            [DllImport("user32")]
            private static extern int ShowCaret(IntPtr hWnd);

            // 行き先を調べるコントロールの参照をセットする
            public void SetApControl(IKEDAPControl apc)
            {
                if (apc != null)
                {
                    this.apControl = apc;
                }
            }

            // キャレットの太さをフォントに合わせて変更する
            protected internal void ChangeCaret()
            {
                // Caret width is 40% of the font's line height, truncated, so a 20-pixel font
                // gives an 8 by 20 caret. A zero return means no caret was created, so ShowCaret
                // is skipped.
                if (CreateCaret(this.Handle, IntPtr.Zero, (int)(this.Font.GetHeight() * 0.4), (int)(this.Font.GetHeight())) != 0)
                {
                    ShowCaret(this.Handle);
                }
            }

            // テキストが変更されたときはキャレットを太くする(表示されていない状態にはならない)
            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                ChangeCaret();
            }

            // フォーカスされたときはキャレットを太くする(表示されていない状態にはならない)
            protected override void OnGotFocus(EventArgs e)
            {
                base.OnGotFocus(e);
                ChangeCaret();
            }
        }
        #endregion

        #region メンバ変数

        protected XmlElement applicationSetting;
        protected XmlElement controlSetting;
        protected List<XmlElement> defaults;
        /// <summary>
        /// Normal and selected colours are kept so the scan highlight can be applied and then
        /// undone. Color.Empty marks a setting that was not given.
        /// </summary>
        private Font textFont;
        private Color textColor;
        private Color selectedTextColor;
        private Color backColor;
        private Color selectedBackColor;
        protected string helpText;
        private IKEDAPControl apControl;
        private Form form;
        private SettingInfoManager settingManager;
        private bool canFocus;

        public bool CanFocus
        {
            get
            {
                return canFocus;
            }
            set
            {
                canFocus = value;
            }
        }
        #endregion

        public ALMEVIKEdit()
        {
            InitializeComponent();
        }

        // UserControlとしてフォーカスされると、中に隠されたTextBoxにフォーカスを渡す
        private void ALMEVIKEdit_Enter(object sender, EventArgs e)
        {
            textBox1.Focus();
        }

        //------------------------------------------------------------
        /// <summary>
        /// コントロールを初期化する。
        /// </summary>
        /// <param name="newForm">画面を保持するForm</param>
        /// <param name="newApControl">行き先を調べるコントロール</param>
        /// <param name="type">設定の種類</param>
        /// <param name="newApplicationSetting">アプリケーション設定ファイルの要素</param>
        /// <param name="newControlSetting">個々のコントロールに関連する設定ファイルの要素</param>
        /// <param name="newDefaults">未定義の属性にアクセスした時に使用される既定値</param>
        public void Setup(
            Form newForm,
            IKEDAPControl newApControl,
            string type,
            XmlElement newApplicationSetting,
            XmlElement newControlSetting,
            List<XmlElement> newDefaults
        )
        {
            // With a null form, neither the form nor the controller is replaced and registration
            // below is skipped. This lets settings be reapplied without registering again.
            if (newForm != null)
            {
                this.form = newForm;
                this.apControl = newApControl;
            }

            Setup(type, newApplicationSetting, newControlSetting, newDefaults);

            if (newForm != null && apControl != null)
            {
                apControl.RegisterControl(form, this);
            }
        }

        public void Setup(
            string type,
            XmlElement newApplicationSetting,
            XmlElement newControlSetting,
            List<XmlElement> newDefaults
        )
        {

            this.applicationSetting = newApplicationSetting;
            this.controlSetting = newControlSetting;
            this.defaults = newDefaults;
            string selector;
            // A type such as Main becomes the selector Settings[@Type='Main'], which is passed to
            // the manager. A null type gives a null selector.
            if (type == null)
            {
                selector = null;
            }
            else
            {
                selector = "Settings[@Type='" + type + "']";
            }

            settingManager = new SettingInfoManager(selector, this.controlSetting, this.defaults);

            // Each query result is applied only when present: a null font or Color.Empty leaves
            // the designer's value on the box.
            textFont = settingManager.QueryFont("TextFont", 1);
            if (textFont != null)
            {
                this.textBox1.Font = textFont;
            }
            textColor = settingManager.QueryColor("TextColor");
            if (!textColor.IsEmpty)
            {
                this.textBox1.ForeColor = textColor;
            }
            selectedTextColor = settingManager.QueryColor("SelectedTextColor");
            backColor = settingManager.QueryColor("BackColor");
            if (!backColor.IsEmpty)
            {
                this.textBox1.BackColor = backColor;
            }
            selectedBackColor = settingManager.QueryColor("SelectedBackColor");

            helpText = settingManager.QueryString("HelpText");

            // This passes whatever controller is stored. When this overload is called directly and
            // none was stored, SetApControl ignores the null.
            textBox1.SetApControl(apControl);

            // 日本語入力を有効にする
            this.textBox1.ImeMode = ImeMode.On;
            // Each assignment overwrites the one before, and Hiragana, the last, is the mode left
            // on the box.
            this.textBox1.ImeMode = ImeMode.AlphaFull;
            this.textBox1.ImeMode = ImeMode.Hiragana;
        }

        /// <summary>
        /// スキャンを次に進める。<br />
        /// 次のコントロールにフォーカスを移す
        /// </summary>
        /// <returns>trueならスキャンを続行</returns>
        public bool ScanNext()
        {
			if(apControl != null){
				apControl.AdvanceControlFocus(form, this);
			}
			// This always returns true, so scanning continues whether or not a controller moved
			// focus.
			return true;
		}

		/// <summary>
		/// スキャンを決定する。
		/// </summary>
		public void ScanDecide(){
			
		}

		/// <summary>
		/// コントロールがスキャン対象になった時に呼び出される
		/// </summary>
		public void ScanGetFocus(){
			// A hidden or non-focusable control asks the controller to move on, and the steps
			// below still run in either case.
			if(!this.Visible || !CanFocus){
				if(apControl != null){
					apControl.AdvanceControlFocus(form, this);
				}
			}
			// Bringing the control to the front keeps the highlighted box from being covered by
			// overlapping controls.
			this.BringToFront();
			if(!this.selectedTextColor.IsEmpty){
				this.textBox1.ForeColor = selectedTextColor;
			}
			if(!this.selectedBackColor.IsEmpty){
				this.textBox1.BackColor = selectedBackColor;
			}
		}

		/// <summary>
		/// コントロールがスキャン対象でなくなった時に呼び出される
		/// </summary>
		public void ScanLoseFocus(){
			// This restores the normal colours read in Setup, each only if it was set.
			if(!this.textColor.IsEmpty){
				this.textBox1.ForeColor = textColor;
			}
			if(!this.backColor.IsEmpty){
				this.textBox1.BackColor = backColor;
			}
		}

		/// <summary>
		/// ヘルプテキストを取得する。
		/// </summary>
		/// <returns>ヘルプテキスト</returns>
		public string GetHelpText(){
			return helpText;
		}

		/// <summary>
		/// 読み上げテキストを取得する。<br />
		/// テキストボックスに入力されている文字列を返す。
		/// </summary>
		/// <returns>読み上げテキスト</returns>
		public string GetReadoutText(){
			return textBox1.Text;
		}

		/// <summary>
		/// ユーザーコントロールの状態を取得する。
		/// </summary>
		public string GetShortText(){
			return null;
		}

        #region 互換性のために外部にExportしているメソッド
        public void EnsureFocus()
        {
            // This uses the host form's handle, so Setup must first have run with a non-null form.
            ALMEVIKUtils.EnsureFocus(this.form.Handle, this.TextBox.Handle);
        }

        public TextBox TextBox
        {
            get
            {
                return textBox1;
            }
        }
        #endregion

        public void EnsureCarret()
        {
            // キャレットが見える位置までテキストボックスをスクロールする
            const int EM_SCROLLCARET = 0xB7;
            ALMEVIKUtils.SendMessage(
                textBox1.Handle,
                EM_SCROLLCARET,
                IntPtr.Zero,
                IntPtr.Zero
            );
        }

        /// <summary>
        /// Returns the inner text box's window handle rather than the UserControl's. Reading Handle
        /// creates the window if it does not yet exist.
        /// </summary>
        public IntPtr GetInnerControlHandle()
        {
            return this.textBox1.Handle;
        }

        public void ScanReleaseButton()
        {
        }
    }
}

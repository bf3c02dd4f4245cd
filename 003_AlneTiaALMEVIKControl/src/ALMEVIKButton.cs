/*
 * Wraps a custom-painted inner button in a user control whose colours, texts, fonts and images
 * come from an XML settings lookup, and which an external scanning controller can step through,
 * select and press. Setup reads those values through SettingInfoManager and pushes them onto the
 * inner button. It must run after construction and before SetSelected, because selection swaps
 * among the fonts and images it prepared. SetSelected recolours the button and, when scaling,
 * resizes and moves it starting from the defaultSize and defaultPosition recorded by SetSize and
 * SetPosition. The Scan methods and button1_Click work with the IKEDAPControl given to the first
 * Setup overload, which is also told about registration and disposal. The nested MyButton paints
 * its own face, an optional frame and an optional up arrow.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;

namespace AlneTia.ALMEVIKControl
{
    /// <summary>
    /// Button class.
    /// </summary>
    public class ALMEVIKButton : UserControl, IKEDControl
    {
        /* --------------- const variable --------------- */
        [DllImport("user32.dll")]
        public static extern int SetWindowPos(IntPtr hWnd, IntPtr hWndTargetAfter, int x, int y, int cx, int cy, int flags);

        /// <summary>
        /// Win32 SetWindowPos flag that keeps the window's current Z order. Stacking is handled
        /// separately by BringToFront in SetSelected.
        /// </summary>
        private const int SWP_NOZORDER = 0x4;

        /// <summary>
        /// Chooses how SetSelected grows a selected, scaling button. NONE applies only scaleRatio,
        /// RIGHTBOTTOM also multiplies width and height by SelectScale, and BOTTOM multiplies only
        /// the height by SelectScale.
        /// </summary>
        public enum BtnScaleType
        {
            NONE,
            RIGHTBOTTOM,
            BOTTOM,
        }

        /// <summary>
        /// Bounds for SelectScale, which the setter clamps into 1.0 to 5.0. A value equal to the
        /// default 1.0 turns off the enlarged font, the enlarged image and the centring step in
        /// Setup and SetSelected.
        /// </summary>
        public const double SelectScaleDefault = 1.0;
        public const double SelectScaleMin = 1.0;
        public const double SelectScaleMax = 5.0;


        /* --------------- event --------------- */
        /// <summary> 
        /// ボタンクリック時に呼ばれるメソッドを指定する
        /// </summary>
        public new event EventHandler Click;


        /* --------------- protected field --------------- */
        protected BtnScaleType scaleType = BtnScaleType.NONE;  // 拡大の仕方

        /// <summary>
        /// Selected image enlarged by SelectScale. Setup builds it only when SelectScale is not
        /// 1.0, and SetSelected shows it instead of selectedImage when scaling with a scale type
        /// other than NONE.
        /// </summary>
        protected Image scaleImage;
        protected Font scaleTextFont;

        /// <summary>
        /// Alternate help texts, readout texts and background colours applied by ReplaceText(1) or
        /// ReplaceText(2). Null strings and empty colours leave the current values in place.
        /// </summary>
        protected string replaceHelpText1;
        protected string replaceHelpText2;
        protected string replaceReadoutText1;
        protected string replaceReadoutText2;
        protected Color replaceBackgroundColor1;
        protected Color replaceBackgroundColor2;

        /// <summary>
        /// SetSelected assigns these colours to the inner button even when they are empty. Setup,
        /// by contrast, skips an empty text colour or background colour.
        /// </summary>
        protected Color textColor;
        protected Color selectedTextColor;
        protected Color backgroundColor;
        protected Color selectedBackgroundColor;

        protected Image image;
        protected Image selectedImage;
        /// <summary>
        /// textFont is the font for the unselected state. sizedTextFont is used for a scaling
        /// selection; when SizedTextFont is not configured, it falls back to TextFont queried again
        /// with scaleRatio.
        /// </summary>
        protected Font textFont;
        protected Font sizedTextFont;
        protected string text;
        /// <summary>
        /// Numeric layout code from the Alignment setting, or -1 when the setting is absent. See
        /// the switch in Setup.
        /// </summary>
        protected int alignment;

        protected string helpText;
        protected string readoutText;
        protected string replaceText1;
        protected string replaceText2;

        /// <summary>
        /// Current selection and scaling state. SetSelected returns early when both already match
        /// the request, so setting them through the public properties can make a later SetSelected
        /// call do nothing.
        /// </summary>
        protected bool selected;
        protected bool scaled;

        protected double selectScale = SelectScaleDefault;
        /// <summary>
        /// Has no range check. SetSelected compares it with exactly 1.0 and, when it differs, moves
        /// a scaled button down by (1 - ratio) times the button's new height.
        /// </summary>
        protected double bottomButtonHeightRatio = 1.0;
        /// <summary>
        /// Multiplier from Setup that SetSelected applies to defaultSize whenever a selection
        /// scales. At 1.0 the scaled size equals defaultSize before SelectScale is applied.
        /// </summary>
        protected double scaleRatio = 1.0;

        /// <summary>
        /// Unselected bounds recorded by SetSize and SetPosition. SetSelected computes scaled
        /// bounds from them and restores them on deselection, so both should be set before the
        /// selection changes.
        /// </summary>
        protected Size defaultSize;
        protected Point defaultPosition;

        protected Form form;
        protected IKEDAPControl apControl;
        /* --------------- private field --------------- */
        private SettingInfoManager settingManager;
        /// <summary>
        /// Set by ScanDecide and cleared by ScanNext. While it is true, GetReadoutText returns
        /// null.
        /// </summary>
        private bool decide;
        /// <summary>
        /// Only stored and returned by the CanFocus property in this class.
        /// </summary>
        private bool canFocus = true;

        private System.ComponentModel.IContainer components;
        private MyButton button1;

        /* --------------- public field --------------- */
        
        /// <summary>
        /// original text
        /// </summary>
        public string Text
        {
            get
            {
                // Returns the configured text with escaped newlines converted, or null when
                // Alignment is 6. ReplaceText changes only the inner button's text, not this
                // value.
                return text;
            }
        }

        /// <summary>
        /// character string font / 文字列のフォント
        /// </summary>
        public Font TextFont
        {
            set
            {
                textFont = value;
                // Also applies the font to the inner button immediately. SetSelected switches back
                // to textFont when deselecting.
                button1.Font = textFont;
            }
            get
            {
                return textFont;
            }
        }
        
        /// <summary>
        /// character string font (mutibyte) / 文字列のフォント(マルチバイト) ALMEVIKButtonGeniusで使用
        /// </summary>
        public Font SizedTextFont
        {
            set
            {
                sizedTextFont = value;
                // Assigning it shows the font at once, even when the button is not selected.
                button1.Font = sizedTextFont;
            }
            get
            {
                return sizedTextFont;
            }
        }

        /// <summary>
        /// フォーカス取得可能か
        /// </summary>
        public bool CanFocus
        {
            set
            {
                canFocus = value;
            }
            get
            {
                return canFocus;
            }
        }

        /// <summary>
        /// 選択中文字列のフォント
        /// </summary>
        public Font ScaleTextFont
        {
            set
            {
                // Setup overwrites this only when SelectScale is not 1.0 and a sized font exists.
                scaleTextFont = value;
            }
            get
			{
				return scaleTextFont;
			}
		}

        /// <summary>
        /// 選択時の拡大率
        /// </summary>
        public double SelectScale
        {
            get
            {
                return selectScale;
            }

            set
            {
                // Out-of-range values are clamped rather than rejected: 0.5 becomes 1.0 and 7
                // becomes 5.0. Setup reads this value to build scaleImage and ScaleTextFont, so
                // changing it after Setup does not rebuild them.
                if (value < SelectScaleMin)
                {
                    selectScale = SelectScaleMin;
                }
                else if (value > SelectScaleMax)
                {
                    selectScale = SelectScaleMax;
                }
                else
                {
                    selectScale = value;
                }
            }
        }
        
        /// <summary>
        /// ボタンの高さを取得または設定
        /// 1が標準 小さくすると上に縮む
        /// </summary>
        public double BottomButtonHeightRatio
        {
            get
            {
                return bottomButtonHeightRatio;
            }
            set
            {
                bottomButtonHeightRatio = value;
            }
        }

        public BtnScaleType ScaleType
        {
            set
            {
                scaleType = value;
            }
            get
            {
                return scaleType;
            }
        }
        
        /// <summary>
        /// 選択状態 / Selected value
        /// </summary>
        public bool Selected
        {
            set
            {
                // Stores the flag only. Colours, fonts and bounds change only through SetSelected.
                selected = value;
            }
            get
            {
                return selected;
            }
        }

        /// <summary>
        /// 拡大フラグ
        /// </summary>
        public bool Scaled
        {
            set
            {
                scaled = value;
            }
            get
            {
                return scaled;
            }
        }

        /// <summary>
        /// Initializes a new instance of the ALMEVIKButton class.
        /// </summary>
        public ALMEVIKButton()
        {
            // Creates the inner button; Setup must still be called to apply settings.
            this.InitializeComponent();
        }



        //button
        public void Setup(Form newForm, IKEDAPControl newApControl, string type, double newScaleRatio, XmlElement controlSetting, List<XmlElement> defaults)
        {
            // The controller and form are stored only when a form is given. A null form keeps any
            // earlier ones and skips registration.
            if (newForm != null)
            {
                this.apControl = newApControl;
                this.form = newForm;
            }
            this.Setup(type, newScaleRatio, controlSetting, defaults);
            if (newForm != null && apControl != null)
            {
                // Registration happens only after all settings have been applied.
                this.apControl.RegisterControl(form, this);
            }
        }

        /// <summary>
        /// initialize / 初期化
        /// </summary>
        /// <param name="type">control type / コントロールのタイプ</param>
        public void Setup(string type, double newScaleRatio, XmlElement controlSetting, List<XmlElement> defaults)
        {
            //得る
            this.settingManager = new SettingInfoManager(type == null ? null : "Settings[@Type='" + type + "']", controlSetting, defaults);
            
            // Settings are looked up under a Settings element whose Type attribute equals type, or
            // with no filter when type is null. An empty colour leaves the inner button's current
            // colour unchanged.
            this.textColor = settingManager.QueryColor("TextColor");
            if (!textColor.IsEmpty)
            {
                button1.ForeColor = textColor;
            }
            this.selectedTextColor = settingManager.QueryColor("SelectedTextColor");
            this.backgroundColor = settingManager.QueryColor("BackColor");
            if (!backgroundColor.IsEmpty)
            {
                this.button1.BackColor = this.backgroundColor;
            }
            this.selectedBackgroundColor = settingManager.QueryColor("SelectedBackColor");
            
            // Replacement colours are assigned only when present, so a second Setup call keeps the
            // earlier ones.
            Color replacement = settingManager.QueryColor("ReplaceBackColor1");
            if (!replacement.IsEmpty)
            {
                this.replaceBackgroundColor1 = replacement;
            }
            
            replacement = settingManager.QueryColor("ReplaceBackColor2");
            if (!replacement.IsEmpty)
            {
                this.replaceBackgroundColor2 = replacement;
            }
            
            // The two-character sequence backslash plus n in settings becomes a real line break.
            // The replacement texts get the same conversion, but HelpText and ReadoutText
            // themselves do not.
            this.text = settingManager.QueryString("Text");
            if (!string.IsNullOrEmpty(this.text))
            {
                this.text = this.text.Replace("\\n", "\n");
            }
            
            this.replaceText1 = settingManager.QueryString("ReplaceText1");
            if (!string.IsNullOrEmpty(this.replaceText1))
            {
                this.replaceText1 = this.replaceText1.Replace("\\n", "\n");
            }
            
            this.replaceText2 = settingManager.QueryString("ReplaceText2");
            if (!string.IsNullOrEmpty(this.replaceText2))
            {
                this.replaceText2 = this.replaceText2.Replace("\\n", "\n");
            }

            this.image = settingManager.QueryImage("Image");
            this.selectedImage = settingManager.QueryImage("SelectedImage");

            this.helpText = settingManager.QueryString("HelpText");
            this.replaceHelpText1 = settingManager.QueryString("ReplaceHelpText1");
            if (!string.IsNullOrEmpty(this.replaceHelpText1))
            {
                this.replaceHelpText1 = this.replaceHelpText1.Replace("\\n", "\n");
            }
            
            this.replaceHelpText2 = settingManager.QueryString("ReplaceHelpText2");
            if (!string.IsNullOrEmpty(this.replaceHelpText2))
            {
                this.replaceHelpText2 = this.replaceHelpText2.Replace("\\n", "\n");
            }

            this.readoutText = settingManager.QueryString("ReadoutText");
            this.replaceReadoutText1 = settingManager.QueryString("ReplaceReadoutText1");
            if (!string.IsNullOrEmpty(this.replaceReadoutText1))
            {
                this.replaceReadoutText1 = this.replaceReadoutText1.Replace("\\n", "\n");
            }
            this.replaceReadoutText2 = settingManager.QueryString("ReplaceReadoutText2");
            if (!string.IsNullOrEmpty(this.replaceReadoutText2))
            {
                this.replaceReadoutText2 = this.replaceReadoutText2.Replace("\\n", "\n");
            }

            // Must be stored before the SizedTextFont fallback below, which uses it.
            this.scaleRatio = newScaleRatio;

            this.textFont = settingManager.QueryFont("TextFont", 1.0);
            if (this.textFont != null)
            {
                this.button1.Font = this.textFont;
            }
            this.sizedTextFont = settingManager.QueryFont("SizedTextFont", 1.0);
            
            // Fallback used only when no SizedTextFont is configured but TextFont is.
            if (this.sizedTextFont == null && textFont != null)
            {
                sizedTextFont = settingManager.QueryFont("TextFont", this.scaleRatio);
            }

            // For example, SelectScale 1.5 and a 12-point sized font give an 18-point
            // ScaleTextFont. Because this reads SelectScale, it must be set before Setup for the
            // enlarged font to exist.
            if (SelectScale != SelectScaleDefault && sizedTextFont != null)
            {
                this.ScaleTextFont = new Font(sizedTextFont.Name, sizedTextFont.Size * (float)SelectScale, sizedTextFont.Style, sizedTextFont.Unit);
            }

            // A missing Alignment gives -1, which falls into the default case.
            this.alignment = settingManager.QueryInt("Alignment", -1);

            // Only codes 2 to 6 keep the images. Code 6 keeps the images but clears the text.
            // Codes 2 to 5 keep both and set their arrangement. All other codes, including 0 and
            // -1, show text only.
            switch (this.alignment)
            {/* ImageAndText ImageOnly TextAboveImage ImageAboveText TextBeforeImage ImageBeforeText TextOnly*/
            case 1: this.image = null;
                this.selectedImage = null;
                this.scaleImage = null;
                break;
            case 2: this.button1.TextImageRelation = TextImageRelation.TextAboveImage;
                break;
            case 3: this.button1.TextImageRelation = TextImageRelation.ImageAboveText;
                break;
            case 4: this.button1.TextImageRelation = TextImageRelation.TextBeforeImage;
                break;
            case 5: this.button1.TextImageRelation = TextImageRelation.ImageBeforeText;
                break;
            case 6: this.text = null;
                break;
            default:
                this.image = null;
                this.selectedImage = null;
                this.scaleImage = null;
                break;
            }

            if (this.image != null)
            {
                this.button1.Image = this.image;
            }
            else
            {
                this.button1.Image = null;
            }

            if (this.text != null)
            {
                this.button1.Text = this.text;
            }
            else
            {
                this.button1.Text = "";
            }

            // Runs after the alignment switch, so codes that cleared the images get no derived
            // selected image.
            if (this.selectedImage == null && this.image != null)
            {
                this.selectedImage = ALMEVIKUtils.CreateSelectedImage(this.image);
            }
            // The scaled bitmap is the selected image enlarged by SelectScale. A selected image is
            // derived from the normal image when none is configured.
            if (selectedImage != null && SelectScale != SelectScaleDefault)
            {
                // For example, a 40x30 selected image with SelectScale 1.5 becomes a 60x45 bitmap.
                // The int casts truncate any fractions.
                int newWidth = (int)(selectedImage.Width * SelectScale);
                int newHeight = (int)(selectedImage.Height * SelectScale);

                Bitmap bitmap = new Bitmap(newWidth, newHeight);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    g.DrawImage(selectedImage, 0, 0, newWidth, newHeight);

                    scaleImage = bitmap;
                    g.Dispose();
                }
            }

            // Image buttons drop the flat border; MyButton.OnPaint draws its own grey outline
            // instead.
            if (button1.Image != null)
            {
                button1.FlatAppearance.BorderSize = 0;
            }

            // Frame and arrow settings are read last and affect only MyButton.OnPaint.
            this.button1.HasFrame = settingManager.QueryBool("HasFrame");
            this.button1.FrameColor = settingManager.QueryColor("FrameColor");
            this.button1.HasUparrow = settingManager.QueryBool("HasUparrow");
            this.button1.UparrowColor = settingManager.QueryColor("UparrowColor");
        }

        /// <summary>
        /// サイズ(大きさ)を設定
        /// </summary>
        /// <param name="newSize">size parameter / サイズデータ (Sizeクラス)</param>
        public void SetSize(Size newSize)
        {
            // Stores the unselected size that SetSelected scales from and later restores.
            this.defaultSize = newSize;
            this.Size = newSize;
        }


        /// <summary>
        /// 推奨大きさ取得
        /// </summary>
        /// <returns>推奨大きさ(Size)</returns>
        public Size GetPreferedSize()
        {
            // Size the inner button would need for its current text, image and font.
            return this.button1.PreferredSize;
        }

        /// <summary>
        /// position(position) / 位置を設定
        /// </summary>
        /// <param name="newPosition">position parameter / 位置データ (Pointクラス)</param>
        public void SetPosition(Point newPosition)
        {
            // Stores the unselected position that SetSelected offsets from and later restores.
            this.defaultPosition = newPosition;
            this.Left = newPosition.X;
            this.Top = newPosition.Y;
        }

        public bool GetSelected()
        {
            return this.selected;
        }

        /// <summary>
        /// Deselection restores textFont, image and the default bounds. Selection without scale
        /// swaps in only selectedImage. Selection with scale computes a new size and position and
        /// applies both through SetWindowPos. parentWidth and parentHeight limit the position only
        /// when the scale type is not NONE and SelectScale is not 1.0. Every selection brings the
        /// control to the front.
        /// </summary>
        public void SetSelected(bool newSelected, bool scale, bool moveLeft, bool moveUp, int parentWidth, int parentHeight, bool scanDirectionForward)
        {
            // 変更がない場合は何もしないでおこう
            if (selected == newSelected && scaled == scale)
            {
                // Repeating a call with the same selected and scale values does nothing, and the
                // colours are not reapplied.
                return;
            }
            this.selected = newSelected;
            this.scaled = scale;

            // 色替え
            {
                // Colours are set before the branches, so the selected colours apply even without
                // scaling.
                Color newcolor = selected ? selectedBackgroundColor : backgroundColor;
                this.button1.BackColor = newcolor;
            }
            {
                Color newcolor = selected ? selectedTextColor : textColor;
                this.button1.ForeColor = newcolor;
            }
            if (this.selected)
            {
                if (scale)
                {
                    Size newSize = Size.Empty;
                    // For example, defaultSize 100x40 with scaleRatio 1.2 and SelectScale 1.5
                    // gives 180x72 for RIGHTBOTTOM, 120x72 for BOTTOM and 120x48 for NONE.
                    if (scaleType == BtnScaleType.RIGHTBOTTOM)
                    {
                        newSize = new Size((int)(this.defaultSize.Width * this.scaleRatio * this.SelectScale),
                            (int)(this.defaultSize.Height * this.scaleRatio * this.SelectScale));
                    }
                    else if (scaleType == BtnScaleType.BOTTOM)
                    {
                        newSize = new Size((int)(this.defaultSize.Width * this.scaleRatio),
                            (int)(this.defaultSize.Height * this.scaleRatio * this.SelectScale));
                    }
                    else
                    {
                        newSize = new Size((int)(this.defaultSize.Width * this.scaleRatio),
                            (int)(this.defaultSize.Height * this.scaleRatio));
                    }

                    // The enlarged font and image are used only with a real enlargement. Otherwise
                    // the sized font and the ordinary selected image are shown.
                    if ((scaleType != BtnScaleType.NONE) && (SelectScale != SelectScaleDefault))
                    {
                        if (ScaleTextFont != null)
                        {
                            button1.Font = ScaleTextFont;
                        }
                        if (scaleImage != null)
                        {
                            // 拡大縮小したイメージを設定
                            button1.Image = scaleImage;
                        }
                    }
                    else
                    {
                        if (sizedTextFont != null)
                        {
                            button1.Font = sizedTextFont;
                        }
                        if (selectedImage != null)
                        {
                            // 選択時のイメージを設定
                            button1.Image = selectedImage;
                        }
                    }

                    int newX = this.defaultPosition.X;
                    int newY = this.defaultPosition.Y;
                    // moveLeft and moveUp keep the growth from scaleRatio anchored on the right or
                    // bottom edge. For example, X 200, width 100 and scaleRatio 1.2 give X 180.
                    // Growth from SelectScale is not included here.
                    if (moveLeft)
                    {
                        newX = (int)(this.defaultPosition.X - (this.defaultSize.Width * (this.scaleRatio - 1)));
                    }
                    if (moveUp)
                    {
                        newY = (int)(this.defaultPosition.Y - (this.defaultSize.Height * (this.scaleRatio - 1)));
                    }

                    if ((scaleType != BtnScaleType.NONE) && (SelectScale != SelectScaleDefault))
                    {
                        // With a real enlargement, X moves back by half the new width only when
                        // scanDirectionForward is set, and Y always moves up by half the new
                        // height. For example, Y 100 with height 72 gives 64. Both are then
                        // clamped into the parent. When the new size exceeds the parent, the
                        // second clamp wins and the position can become negative.
                        if (scanDirectionForward)
                        {
                            newX -= (newSize.Width / 2);
                        }
                        if (newX < 0)
                        {
                            newX = 0;
                        }
                        if (newX + newSize.Width > parentWidth)
                        {
                            newX = parentWidth - newSize.Width;
                        }
                        newY -= (newSize.Height / 2);
                        if (newY < 0)
                        {
                            newY = 0;
                        }
                        if (newY + newSize.Height > parentHeight)
                        {
                            newY = parentHeight - newSize.Height;
                        }

                        // Applied after the clamp. For example, ratio 0.8 with height 72 moves the
                        // button 14 pixels down.
                        if (BottomButtonHeightRatio != 1.0)
                        {
                            newY += (int)(newSize.Height * (1.0 - BottomButtonHeightRatio));
                        }
                    }

                    // SetWindowPos moves and resizes in one call while keeping the Z order. Any
                    // exception raised in this block is ignored.
                    try
                    {
                        SetWindowPos(this.Handle, IntPtr.Zero,
                            newX, newY, newSize.Width, newSize.Height, SWP_NOZORDER);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    // 選択時のイメージを設定
                    if (this.selectedImage != null)
                    {
                        // An unscaled selection keeps the current font and bounds and swaps only
                        // the image.
                        this.button1.Image = this.selectedImage;
                    }
                }

                // Raising the control lets an enlarged button draw over its neighbours.
                this.BringToFront();
            }
            else
            {
                // Deselection restores the normal font and image only when they exist.
                if (textFont != null)
                {
                    this.button1.Font = textFont;
                }
                if (this.image != null)
                {
                    this.button1.Image = this.image;
                }
                // Restores the bounds recorded by SetSize and SetPosition. Only
                // ObjectDisposedException is ignored here, unlike the catch-all used for scaling.
                try
                {
                    SetWindowPos(this.Handle, IntPtr.Zero,
                        this.defaultPosition.X, this.defaultPosition.Y, this.defaultSize.Width, this.defaultSize.Height, SWP_NOZORDER);
                }
                catch(ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// helpTextを返す
        /// </summary>
        /// <returns>ヘルプテキスト</returns>
        public string GetHelpText()
        {
            return this.helpText;
        }

        /// <summary>
        /// readTextを返す
        /// </summary>
        /// <returns>読み上げテキスト</returns>
        public string GetReadoutText()
        {
            // After ScanDecide, nothing is read out until ScanNext clears the flag.
            if (decide)
            {
                return null;
            }
            else
            {
                string readtext = this.readoutText;
                if (readtext != null)
                {
                    // A leading "#TypeOfReadout2:" marker is removed before the text is returned;
                    // any other text is returned as is.
                    string check = "#TypeOfReadout2:";
                    if (readtext.StartsWith(check))
                    {
                        readtext = readtext.Remove(0, check.Length);
                    }
                    return readtext;
                }
                else
                {
                    return this.readoutText;
                }
            }
        }

        /// <summary>
        /// Button2のテキストを取得
        /// </summary>
        public string GetShortText()
        {
            // Returns what the inner button currently shows, which ReplaceText may have changed,
            // unlike the Text property.
            return this.button1.Text;
        }

        /// <summary>
        /// Clears the decided state and asks the controller to move focus on. It always returns
        /// true.
        /// </summary>
        public bool ScanNext()
        {
            this.decide = false;
            if (apControl != null)
            {
                this.apControl.AdvanceControlFocus(form, this);
            }
            return true;
        }

        public void ScanDecide()
        {
            // The flag is set before PerformClick, so GetReadoutText returns null from the click
            // onward until ScanNext.
            this.decide = true;
            button1.PerformClick();
        }

        public void ScanGetFocus()
        {
            // An invisible button passes focus straight on instead of being selected.
            if (!this.Visible)
            {
                // 消えている場合、ボタンの空押しを禁止したかったのでこうしました
                // @PPM：おかしくなるので元に戻す
                if (apControl != null)
                {
                    this.apControl.AdvanceControlFocus(form, this);
                }
                return;
            }
            this.button1.Select();
            if (apControl != null)
            {
                // Selects without scaling, so only colours and image change. Without a controller,
                // the inner button gets focus but is not marked selected.
                this.SetSelected(true, false, false, false, 0, 0, false);
            }
        }

        public void ScanLoseFocus()
        {
            // Deselecting restores the default font, image and bounds.
            if (apControl != null)
            {
                this.SetSelected(false, false, false, false, 0, 0, false);
            }
        }


        // なんと？！UserControl::Buttonは互換性を崩してbutton1にした、なんていうやつもいるようです
        public Button Button
        {
            // Exposes the inner MyButton directly. Changes made through it can be overwritten by
            // Setup or SetSelected.
            get
            {
                return button1;
            }
        }

        /// <summary> 
        /// Clickイベントをコールする
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // When the clicked button is not the controller's active control, the controller is
            // first asked to move scan focus here. The public Click event is then raised with this
            // control as sender.
            if (this.apControl != null && apControl.GetActiveControl() != this)
            {
               this.apControl.DemandScanFocus(form, this, false);
            }

            // Copying the delegate before the null check avoids a race with handlers being removed
            // between the check and the call.
            System.EventHandler clickevent = this.Click;
            if (clickevent != null)
            {
                clickevent(this, e);
            }
        }

        /// <summary>
        /// テキストヘルプメッセージを変更
        /// </summary>
        /// <param name="help">新しいヘルプメッセージ</param>
        public void SetHelpText(string help)
        {
            this.helpText = help;
        }

        /// <summary>
        /// テキスト読み上げメッセージを変更
        /// </summary>
        /// <param name="read">新しい読み上げメッセージ</param>
        public void SetReadText(string read)
        {
            this.readoutText = read;
        }

        public void ScanReleaseButton()
        {
        }

        //置き換え
        public void ReplaceText(int index)
        {
            // Index 1 or 2 picks a replacement set, and any other value does nothing. The text is
            // always replaced, even with null, while help, readout and colour change only when
            // configured. The new background shows at once only if the button is not displaying
            // the selected colour; otherwise it appears on the next deselection.
            if (index == 1)
            {
                this.button1.Text = this.replaceText1;
                if (this.replaceHelpText1 != null) {
                    this.helpText = this.replaceHelpText1;
                }
                if (this.replaceReadoutText1 != null) {
                    this.readoutText = this.replaceReadoutText1;
                }
                if (!replaceBackgroundColor1.IsEmpty) {
                    this.backgroundColor = this.replaceBackgroundColor1;
                    if (this.button1.BackColor != this.selectedBackgroundColor)
                    {
                        this.button1.BackColor = this.backgroundColor;
                    }
                }
            }
            else if (index == 2)
            {
                this.button1.Text = this.replaceText2;
                if (this.replaceHelpText2 != null) {
                    this.helpText = this.replaceHelpText2;
                }
                if (this.replaceReadoutText2 != null) {
                    this.readoutText = this.replaceReadoutText2;
                }
                if (!replaceBackgroundColor2.IsEmpty) {
                    this.backgroundColor = this.replaceBackgroundColor2;
                    if (this.button1.BackColor != this.selectedBackgroundColor)
                    {
                        this.button1.BackColor = this.backgroundColor;
                    }
                }
            }
        }

        /// <summary>
        /// Explicit interface member that reports the control's own Visible state.
        /// </summary>
        bool IKEDControl.Visible
        {
            get
            {
                return this.Visible;
            }
        }
        /// <summary>
        /// 後処理
        /// </summary>
        /// <param name="disposing">終了ならtrue そうでないならfalse</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            // Unregistration comes after base disposal and runs whether or not disposing is true.
            base.Dispose(disposing);

            if (apControl != null)
            {
                apControl.UnregisterControl(form, this);
            }
        }

        /// <summary>
        /// Guards EnterFocus against re-entry while the inner button is being selected.
        /// </summary>
        private bool enteringFocus;

        /// <summary>
        /// Forwards focus from the user control to the inner button. The flag is reset in finally,
        /// so an exception does not leave it set.
        /// </summary>
        private void EnterFocus(object sender, EventArgs e)
        {
            // Mono raises Enter on this control again while the inner button is being selected.
            if (this.enteringFocus)
                return;
            this.enteringFocus = true;
            try { this.button1.Select(); }
            finally { this.enteringFocus = false; }
        }

        /// <summary>
        /// ボタンの内容定義
        /// </summary>
        private void InitializeComponent()
        {
            this.button1 = new MyButton();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.button1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.button1.ForeColor = System.Drawing.SystemColors.ControlText;
            this.button1.FrameColor = System.Drawing.Color.Empty;
            this.button1.HasFrame = false;
            this.button1.HasUparrow = false;
            this.button1.Location = new System.Drawing.Point(0, 0);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(150, 150);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UparrowColor = System.Drawing.Color.Empty;
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);

            // 
            // ALMEVIKButton
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Enter += new EventHandler(this.EnterFocus);

            this.Controls.Add(this.button1);
            this.Name = "ALMEVIKButton";
            this.ResumeLayout(false);
        }
        /// <summary>
        /// Button内部クラス
        /// </summary>
        public class MyButton : Button
        {
            /// <summary>
            /// フレームがついたボタンならばtrue
            /// </summary>
            protected bool hasFrame;

            /// <summary>
            /// 矢印がついたボタンならばtrue
            /// </summary>
            protected bool hasUparrow;

            /// <summary>
            /// フレーム部分の色
            /// </summary>
            protected Color frameColor;

            /// <summary>
            /// 矢印部分の色
            /// </summary>
            protected Color uparrowColor;

            /// <summary>
            /// フレームがついているかどうか
            /// </summary>
            public bool HasFrame
            {
                set
                {
                    hasFrame = value;
                }
                get
                {
                    return hasFrame;
                }
            }

            /// <summary>
            ///　矢印がついているかどうか
            /// </summary>
            public bool HasUparrow
            {
                set
                {
                    hasUparrow = value;
                }
                get
                {
                    return hasUparrow;
                }
            }

            /// <summary>
            /// フレームの色
            /// </summary>
            public Color FrameColor
            {
                set
                {
                    frameColor = value;
                }
                get
                {
                    return frameColor;
                }
            }

            /// <summary>
            /// 矢印の色
            /// </summary>
            public Color UparrowColor
            {
                set
                {
                    uparrowColor = value;
                }
                get
                {
                    return uparrowColor;
                }
            }

            /// <summary>
            /// Fraction of the shorter side used as frame thickness, and of the height used as
            /// arrow height. For example, a 100x40 button gets a 6-pixel frame and a 6-pixel-high,
            /// 12-pixel-wide arrow.
            /// </summary>
            public double frameWidthRatio = 0.15;

            /// <summary>
            /// Initializes a new instance of the MyButton class.
            /// </summary>
            public MyButton()
                : base()
            {
                // UserPaint makes the control draw through the OnPaint override below.
                this.SetStyle(ControlStyles.UserPaint, true);
            }

            /// <summary>
            /// ペイントイベント
            /// </summary>
            protected override void OnPaint(PaintEventArgs pevent)
            {
                Graphics g = pevent.Graphics;
                SolidBrush brush = new SolidBrush(this.BackColor);
                SolidBrush grayBrush;
                Pen pen;

                // With an image, the flat hover and pressed colours are set to the back colour so
                // mouse feedback does not change it. The base Button then draws the image and
                // text, and a grey outline is added on top. Without an image, the face is filled,
                // outlined in grey and the text is centred by hand.
                if (this.Image != null) // ApirxDV用にややこしいことしてます
                {
                    FlatButtonAppearance flatApp = this.FlatAppearance;
                    flatApp.MouseDownBackColor = this.BackColor;
                    flatApp.MouseOverBackColor = this.BackColor;

                    base.OnPaint(pevent);

                    grayBrush = new SolidBrush(Color.Gray);
                    pen = new Pen(grayBrush);
                    g.DrawRectangle(pen, new Rectangle(0, 0, (this.Width - 1), (this.Height - 1)));
                    grayBrush.Dispose();
                }
                else
                {
                    g.FillRectangle(brush, new Rectangle(0, 0, this.Width, this.Height));
                    brush.Color = Color.Gray;
                    pen = new Pen(brush);
                    g.DrawRectangle(pen, new Rectangle(0, 0, (this.Width - 1), (this.Height - 1)));
                    brush.Color = this.ForeColor;

                    // For example, a 100x40 button with text measuring 30x12 draws it at (35, 14).
                    // Width / 2 is integer division, so odd sizes round down.
                    SizeF size = g.MeasureString(this.Text, this.Font);
                    PointF point = new PointF((float)(this.Width / 2), (float)(this.Height / 2));
                    point.X -= size.Width / 2;
                    point.Y -= size.Height / 2;
                    g.DrawString(this.Text, this.Font, brush, point);
                }

                int w = this.Width;
                int h = this.Height;
                // Four bars of frameWidth thickness are drawn along the left, top, right and
                // bottom edges over the face.
                if (hasFrame)
                {
                    brush.Color = frameColor;
                    int frameWidth = (int)(Math.Min(w, h) * frameWidthRatio);
                    Rectangle rect = new Rectangle(1, 1, frameWidth, h-2);
                    g.FillRectangle(brush, rect);
                    rect = new Rectangle(1, 1, w-2, frameWidth);
                    g.FillRectangle(brush, rect);
                    rect = new Rectangle(w - frameWidth, 1, frameWidth, h-2);
                    g.FillRectangle(brush, rect);
                    rect = new Rectangle(1, h - frameWidth, w-2, frameWidth);
                    g.FillRectangle(brush, rect);
                }
                // A filled triangle points up from the top centre; the first point is repeated to
                // close the polygon.
                if (hasUparrow)
                {
                    brush.Color = uparrowColor;
                    Point[] ps = new Point[4];
                    int arrowHeight = (int)(h*frameWidthRatio);
                    int arrowBase = arrowHeight*2;
                    ps[0] = ps[3] = new Point(w/2, 0);
                    ps[1] = new Point(w/2 - (arrowBase/2), arrowHeight);
                    ps[2] = new Point(w/2 + (arrowBase/2), arrowHeight);
                    g.FillPolygon(brush, ps);
                }
                // Both branches assign pen, so it is disposed once here together with the brush.
                pen.Dispose();
                brush.Dispose();
            }
        }
    }
}

/*
 * Shows a message label with up to two custom buttons, styles them from XML control settings, and
 * ties the form to a KEDAPControl for selection and spoken readout. Both constructors style the
 * label from the "Static" defaults and the "Text" setting, then set up each button from the
 * "Button" defaults and its own "Button1" or "Button2" setting, and give both buttons the same
 * help text. Callers then set Title, Description and the button texts, may call SetButtonCount and
 * StartTimer, and read Result once the form closes. On activation the button readout texts are
 * saved and blanked while the message is announced, then restored. Closing and disposal unregister
 * the form from apControl.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using AlneTia.DenUtil;

namespace AlneTia.ALMEVIKControl
{
    public class ALMEVIKMessageBox : System.Windows.Forms.Form
	{
        /// <summary>
        /// Controller that receives the selection, readout and unregistration calls; it may be
        /// null, and every call made on it in this class sits behind a null check.
        /// </summary>
        protected KEDAPControl apControl;
        
        AlneTia.DenUtil.CustomTrace m_Trace = new AlneTia.DenUtil.CustomTrace();

		/// <summary>
		/// Stays 0 unless a button handler sets it to 1 or 2, so closing the form any other way, or
		/// the timer firing, reports 0.
		/// </summary>
		protected int result;
        public int Result
        {
            get { return result; }
        }

        /// <summary>
        /// Set only by the three-argument constructor and false otherwise; in Activated it chooses
        /// StartAnnounceMsg2 over ReadoutSynchronous.
        /// </summary>
        protected bool m_boister;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// A setting is applied only when the setting manager returns something, so a null font or
		/// an empty color leaves the designer value on the label.
		/// </summary>
		public ALMEVIKMessageBox(KEDAPControl apControl, String helpText)
		{
            this.apControl = apControl;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            //
            // Setup Custom Buttons
            //
            List<XmlElement> defaults = ALMEVIKUtils.GetDefaultsForControl("ALMEVIKMessageBox", "Static");
            XmlElement controlSetting = ALMEVIKUtils.GetControlSetting("ALMEVIKMessageBox", "Text");
            SettingInfoManager settingManager = new SettingInfoManager("Settings[@Type='default']", controlSetting, defaults);

            // The 1.0 argument is the same scale factor that is passed to both button Setup calls.
            System.Drawing.Font tempFont = settingManager.QueryFont("TextFont", 1.0);
            if(tempFont != null)
            {
                text.Font = tempFont;
            }
            System.Drawing.Color tempColor = settingManager.QueryColor("TextColor");
            if (!tempColor.IsEmpty)
            {
                text.ForeColor = tempColor;     
            }
           
            tempColor = settingManager.QueryColor("BackColor");
            if (!tempColor.IsEmpty)
            {
                text.BackColor = tempColor;
            }


            defaults = ALMEVIKUtils.GetDefaultsForControl("ALMEVIKMessageBox", "Button");

            controlSetting = ALMEVIKUtils.GetControlSetting("ALMEVIKMessageBox", "Button1");
            button1.Setup(this, apControl, "default", 1.0, controlSetting, defaults);

            // Hands the designer size and location back to the button after Setup, so SetSize and
            // SetPosition start from the InitializeComponent values.
            button1.SetSize(button1.Size);
            button1.SetPosition(button1.Location);
            button1.SetHelpText(helpText);

            controlSetting = ALMEVIKUtils.GetControlSetting("ALMEVIKMessageBox", "Button2");
            button2.Setup(this, apControl, "default", 1.0, controlSetting, defaults);

            button2.SetSize(button2.Size);
            button2.SetPosition(button2.Location);
            button2.SetHelpText(helpText);
		}

        /// <summary>
        /// Runs the same setup as the two-argument constructor and then records useofboister, which
        /// changes how the message is announced when the form is activated.
        /// </summary>
        public ALMEVIKMessageBox(KEDAPControl apControl, String helpText, bool useofboister)
        {
            this.apControl = apControl;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            //
            // Setup Custom Buttons
            //
            List<XmlElement> defaults = ALMEVIKUtils.GetDefaultsForControl("ALMEVIKMessageBox", "Static");
            XmlElement controlSetting = ALMEVIKUtils.GetControlSetting("ALMEVIKMessageBox", "Text");
            SettingInfoManager settingManager = new SettingInfoManager("Settings[@Type='default']", controlSetting, defaults);

            System.Drawing.Font tempFont = settingManager.QueryFont("TextFont", 1.0);
            if (tempFont != null)
            {
                text.Font = tempFont;
            }
            System.Drawing.Color tempColor = settingManager.QueryColor("TextColor");
            if (!tempColor.IsEmpty)
            {
                text.ForeColor = tempColor;
            }

            tempColor = settingManager.QueryColor("BackColor");
            if (!tempColor.IsEmpty)
            {
                text.BackColor = tempColor;
            }


            defaults = ALMEVIKUtils.GetDefaultsForControl("ALMEVIKMessageBox", "Button");

            controlSetting = ALMEVIKUtils.GetControlSetting("ALMEVIKMessageBox", "Button1");
            button1.Setup(this, apControl, "default", 1.0, controlSetting, defaults);

            button1.SetSize(button1.Size);
            button1.SetPosition(button1.Location);
            button1.SetHelpText(helpText);

            controlSetting = ALMEVIKUtils.GetControlSetting("ALMEVIKMessageBox", "Button2");
            button2.Setup(this, apControl, "default", 1.0, controlSetting, defaults);

            button2.SetSize(button2.Size);
            button2.SetPosition(button2.Location);
            button2.SetHelpText(helpText);
            m_boister = useofboister;
        }

        public string Title
        {
            get { return this.Text; }
            set { this.Text = value; }
        }

        public string Description
        {
            get { return this.text.Text; }
            set { this.text.Text = value; }
        }
        
        public string Button1Text
        {
            get { return this.button1.Button.Text; }
            set { this.button1.Button.Text = value; }
        }

        public string Button2Text
        {
            get { return this.button2.Button.Text; }
            set { this.button2.Button.Text = value; }
        }

        public string Button1ReadoutText
        {
            get { return this.button1.GetReadoutText(); }
            set { this.button1.SetReadText(value); }
        }

        public string Button2ReadoutText
        {
            get { return this.button2.GetReadoutText(); }
            set { this.button2.SetReadText(value); }
        }

        /// <summary>
        /// A timeout of 0 disables the timer. Any other value becomes the interval, and when it
        /// elapses, timer1_Tick closes the form with Result 0.
        /// </summary>
        public void StartTimer(int timeoutMS)
        {
            if (timeoutMS != 0)
            {
                timer1.Interval = timeoutMS;
                timer1.Enabled = true;
            }
            else
            {
                timer1.Enabled = false;
            }
        }

        /// <summary>
        /// A count of 0 hides and unregisters both buttons. A count of 1 does this for button2 only
        /// and centres button1. Any other count leaves both buttons as they are.
        /// </summary>
        public void SetButtonCount(int count)
        {
            if (count == 0)
            {
                this.button1.Hide();
                this.button2.Hide();
                if (apControl != null)
                {
                    apControl.UnregisterControl(this, this.button1);
                    apControl.UnregisterControl(this, this.button2);
                }
            }
            else if (count == 1)
            {
                this.button2.Hide();
                if (apControl != null)
                {
                    apControl.UnregisterControl(this, this.button2);
                }
                // Centres button1 on the form width. For example, a form Width of 730 and a button
                // width of 200 give 365 − 100 = 265.
                int x = this.Width / 2 - this.button1.Width / 2;
                this.button1.Left = x;
                this.button1.SetPosition(this.button1.Location);
            }
        }


        /// <summary>
        /// Setting DialogResult closes a form shown with ShowDialog, so Result is 1 for the caller
        /// afterwards.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            result = 1;
            // Stopping the timer first keeps a pending tick from replacing the chosen result with
            // 0.
            timer1.Enabled = false;
            DialogResult = DialogResult.OK;
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            result = 2;
            timer1.Enabled = false;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// On timeout the dialog closes with the OK DialogResult, just as a button press does, so
        /// callers must check Result (0 here) to tell the two apart.
        /// </summary>
        private void timer1_Tick(object sender, System.EventArgs e)
        {
            m_Trace.TraceOut("ALMEVIKMessageBox:timer1_Tick():", CustomTraceCategory.Function);

            result = 0;
            timer1.Enabled = false;
            DialogResult = DialogResult.OK;

            m_Trace.TraceOut("ALMEVIKMessageBox:timer1_Tick():", CustomTraceCategory.RetValue);
        }

        private void ALMEVIKMessageBox_Activated(object sender, System.EventArgs e)
        {
            m_Trace.TraceOut("ALMEVIKMessageBox:ALMEVIKMessageBox_Activated():", CustomTraceCategory.Function);

            // The button readout texts are blanked while SelectForm and the announcement run, so
            // during that span both buttons report empty readout text. They are restored
            // afterwards.
            if (apControl != null)
            {
                // Save read text and clear button read info.
                string readoutButton1 = Button1ReadoutText;
                string readoutButton2 = Button2ReadoutText;
                Button1ReadoutText = "";
                Button2ReadoutText = "";

                apControl.SelectForm(this);

                // Stays empty when ScanSoundEnable is false. With m_boister set, that empty string
                // is still passed to StartAnnounceMsg2.
                string readoutText = "";
                if (apControl.ScanSoundEnable)
                {
                    if (apControl.PerformReadout)
                    {
                        // Only button1's text is appended after the message, joined by a fixed
                        // separator string. Button2's text is never part of this readout.
                        readoutText = this.text.Text + "　。" + button1.Button.Text;
                    }
                    else
                    {
                        readoutText = this.text.Text;
                    }
                }

                if (m_boister == true)
                {
                    apControl.StartAnnounceMsg2(readoutText);
                }
                else
                {
                    // Without m_boister, speech happens only when PerformReadout is true, and the
                    // call is the synchronous readout.
                    if (apControl.PerformReadout)
                    {
                        apControl.ReadoutSynchronous(readoutText);
                    }
                }

                // Restore saved read text.
                Button1ReadoutText = readoutButton1;
                Button2ReadoutText = readoutButton2;
            }
            m_Trace.TraceOut("ALMEVIKMessageBox:ALMEVIKMessageBox_Activated():", CustomTraceCategory.RetValue);
        }

        private void ALMEVIKMessageBox_Deactivate(object sender, System.EventArgs e)
        {
            if(apControl != null)
            {
                apControl.UnselectForm(this);
            }
        }

        /// <summary>
        /// Stops any announcement started in Activated and unregisters the form. Dispose also
        /// unregisters while apControl is still set, so UnregisterForm can be called from both
        /// places.
        /// </summary>
        private void ALMEVIKMessageBox_FormClosed(object sender, FormClosedEventArgs e)
        {
            if(apControl != null)
            {
                apControl.StopAnnounceMsg();
                apControl.UnregisterForm(this);
            }
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
			// Nulling apControl after unregistering makes a second Dispose call skip the
			// controller.
			if(apControl != null)
            {
                apControl.UnregisterForm(this);
                apControl = null;
            }
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.text = new System.Windows.Forms.Label();
            this.button2 = new ALMEVIKControl.ALMEVIKButton();
            this.button1 = new ALMEVIKControl.ALMEVIKButton();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // text
            // 
            this.text.Dock = System.Windows.Forms.DockStyle.Top;
            this.text.Location = new System.Drawing.Point(0, 0);
            this.text.Name = "text";
            this.text.Size = new System.Drawing.Size(714, 350);
            this.text.TabIndex = 2;
            this.text.Text = "label1";
            this.text.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // button2
            // 
            this.button2.BottomButtonHeightRatio = 1D;
            this.button2.Location = new System.Drawing.Point(400, 365);
            this.button2.Name = "button2";
            this.button2.Scaled = false;
            this.button2.ScaleTextFont = null;
            this.button2.ScaleType = ALMEVIKControl.ALMEVIKButton.BtnScaleType.NONE;
            this.button2.Selected = false;
            this.button2.SelectScale = 1D;
            this.button2.Size = new System.Drawing.Size(200, 100);
            this.button2.SizedTextFont = null;
            this.button2.TabIndex = 1;
            this.button2.TextFont = null;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // button1
            // 
            this.button1.BottomButtonHeightRatio = 1D;
            this.button1.Location = new System.Drawing.Point(115, 365);
            this.button1.Name = "button1";
            this.button1.Scaled = false;
            this.button1.ScaleTextFont = null;
            this.button1.ScaleType = ALMEVIKControl.ALMEVIKButton.BtnScaleType.NONE;
            this.button1.Selected = false;
            this.button1.SelectScale = 1D;
            this.button1.Size = new System.Drawing.Size(200, 100);
            this.button1.SizedTextFont = null;
            this.button1.TabIndex = 0;
            this.button1.TextFont = null;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // ALMEVIKMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(714, 503);
            this.Controls.Add(this.text);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.ImeMode = System.Windows.Forms.ImeMode.Disable;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ALMEVIKMessageBox";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "ALMEVIKMessageBox";
            this.Activated += new System.EventHandler(this.ALMEVIKMessageBox_Activated);
            this.Deactivate += new System.EventHandler(this.ALMEVIKMessageBox_Deactivate);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ALMEVIKMessageBox_FormClosed);
            this.ResumeLayout(false);
		}
		#endregion

        private System.Windows.Forms.Timer timer1;
        /// <summary>
        /// Clicking button1 reports Result 1 and clicking button2 reports Result 2. Both are
        /// ALMEVIKButton controls configured by the constructors.
        /// </summary>
        private ALMEVIKButton button1;
        private ALMEVIKButton button2;
        private System.Windows.Forms.Label text;
    }
}

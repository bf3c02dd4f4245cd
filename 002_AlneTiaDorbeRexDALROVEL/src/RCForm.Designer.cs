namespace AlneTia.DorbeRex.DALROVEL
{
    partial class RCForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.almevikButtonPanelRC = new AlneTia.ALMEVIKControl.ALMEVIKButtonPanel();
            this.almevikButtonPanelMain = new AlneTia.ALMEVIKControl.ALMEVIKButtonPanel();
            this.almevikStaticMenuDisplay = new AlneTia.ALMEVIKControl.ALMEVIKStatic();
            this.panelUserCtrlArea.SuspendLayout();
            this.SuspendLayout();
            // 
            // kedapControlMain
            // 
            this.kedapControlMain.SystemSettingChanged += new System.EventHandler(this.kedapControlMain_SystemSettingChanged);
            this.kedapControlMain.CloseRequest += new System.EventHandler(this.kedapControlMain_CloseRequest);
            // 
            // panelUserCtrlArea
            // 
            this.panelUserCtrlArea.Controls.Add(this.almevikButtonPanelRC);
            this.panelUserCtrlArea.Controls.Add(this.almevikStaticMenuDisplay);
            this.panelUserCtrlArea.Controls.Add(this.almevikButtonPanelMain);
            // 
            // almevikButtonPanelRC
            // 
            this.almevikButtonPanelRC.BottomLineFirst = false;
            this.almevikButtonPanelRC.Dock = System.Windows.Forms.DockStyle.Fill;
            this.almevikButtonPanelRC.HoldFocus = false;
            this.almevikButtonPanelRC.InitMenu = null;
            this.almevikButtonPanelRC.Location = new System.Drawing.Point(0, 47);
            this.almevikButtonPanelRC.Name = "almevikButtonPanelRC";
            this.almevikButtonPanelRC.ScanningRow = 0;
            this.almevikButtonPanelRC.Size = new System.Drawing.Size(1018, 655);
            this.almevikButtonPanelRC.TabIndex = 22;
            this.almevikButtonPanelRC.Repeat += new AlneTia.ALMEVIKControl.ALMEVIKButtonPanel.RepeatEventHandler(this.almevikButtonPanelRC_Repeat);
            this.almevikButtonPanelRC.Command += new System.EventHandler(this.almevikButtonPanelRC_Command);
            // 
            // almevikButtonPanelMain
            // 
            this.almevikButtonPanelMain.BottomLineFirst = false;
            this.almevikButtonPanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.almevikButtonPanelMain.HoldFocus = false;
            this.almevikButtonPanelMain.InitMenu = null;
            this.almevikButtonPanelMain.Location = new System.Drawing.Point(0, 0);
            this.almevikButtonPanelMain.Name = "almevikButtonPanelMain";
            this.almevikButtonPanelMain.ScanningRow = 0;
            this.almevikButtonPanelMain.Size = new System.Drawing.Size(1018, 702);
            this.almevikButtonPanelMain.TabIndex = 0;
            this.almevikButtonPanelMain.Repeat += new AlneTia.ALMEVIKControl.ALMEVIKButtonPanel.RepeatEventHandler(this.almevikButtonPanelMain_Repeat);
            this.almevikButtonPanelMain.Command += new System.EventHandler(this.almevikButtonPanelMain_Command);
            // 
            // almevikStaticMenuDisplay
            // 
            this.almevikStaticMenuDisplay.Dock = System.Windows.Forms.DockStyle.Top;
            this.almevikStaticMenuDisplay.Location = new System.Drawing.Point(0, 0);
            this.almevikStaticMenuDisplay.Name = "almevikStaticMenuDisplay";
            this.almevikStaticMenuDisplay.Size = new System.Drawing.Size(1018, 47);
            this.almevikStaticMenuDisplay.StaticText = "Text";
            this.almevikStaticMenuDisplay.TabIndex = 27;
            this.almevikStaticMenuDisplay.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // RCForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 736);
            this.ControlBox = true;
            this.Name = "RCForm";
            this.Text = "リモコン";
            this.TopMost = false;
            this.Deactivate += new System.EventHandler(this.RCForm_Deactivate);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RCForm_FormClosed);
            this.Shown += new System.EventHandler(this.RCForm_Shown);
            this.Activated += new System.EventHandler(this.RCForm_Activated);
            this.Move += new System.EventHandler(this.RCForm_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.RCForm_FormClosing);
            this.Load += new System.EventHandler(this.RCForm_Load);
            this.panelUserCtrlArea.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        private AlneTia.ALMEVIKControl.ALMEVIKButtonPanel almevikButtonPanelRC;  
        private AlneTia.ALMEVIKControl.ALMEVIKButtonPanel almevikButtonPanelMain;
        private ALMEVIKControl.ALMEVIKStatic almevikStaticMenuDisplay;

    } // End public partial class RCForm : BaseForm
} // End namespace AlneTia.DorbeRex.DALROVEL

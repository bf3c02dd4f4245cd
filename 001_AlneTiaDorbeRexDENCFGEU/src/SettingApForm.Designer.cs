using System.Windows.Forms;

namespace AlneTia.DorbeRex.DENCFGEU
{
    partial class SettingAPForm
    {
        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabel2 = new System.Windows.Forms.ToolStripStatusLabel();
            this.almevikButtonPanelMain = new AlneTia.ALMEVIKControl.ALMEVIKButtonPanel();
            this.kedapControlMain = new AlneTia.ALMEVIKControl.KEDAPControl();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.statusStrip1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabel2});
            this.statusStrip1.Location = new System.Drawing.Point(0, 714);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1018, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 0;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(0, 17);
            // 
            // toolStripStatusLabel2
            // 
            this.toolStripStatusLabel2.Image = global::AlneTia.DorbeRex.DENCFGEU.Properties.Resources.DenNoSin_Icon;
            this.toolStripStatusLabel2.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripStatusLabel2.Name = "toolStripStatusLabel2";
            this.toolStripStatusLabel2.Size = new System.Drawing.Size(1003, 17);
            this.toolStripStatusLabel2.Spring = true;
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
            this.almevikButtonPanelMain.Scanout = true;
            this.almevikButtonPanelMain.ScanoutCount = 2;
            this.almevikButtonPanelMain.Size = new System.Drawing.Size(1018, 98);
            this.almevikButtonPanelMain.TabIndex = 1;
            this.almevikButtonPanelMain.Command += new System.EventHandler(this.AlmevikButtonPanelMain_Command);
            this.almevikButtonPanelMain.Repeat += new AlneTia.ALMEVIKControl.ALMEVIKButtonPanel.RepeatEventHandler(this.AlmevikButtonPanelMain_Repeat);
            // 
            // kedapControlMain
            // 
            this.kedapControlMain.Location = new System.Drawing.Point(12, 12);
            this.kedapControlMain.Name = "kedapControlMain";
            this.kedapControlMain.ReadoutPriority = false;
            this.kedapControlMain.ScanSoundEnable = true;
            this.kedapControlMain.Size = new System.Drawing.Size(113, 48);
            this.kedapControlMain.TabIndex = 2;
            this.kedapControlMain.Visible = false;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.almevikButtonPanelMain);
            this.splitContainer1.Panel2MinSize = 98;
            this.splitContainer1.Size = new System.Drawing.Size(1018, 714);
            this.splitContainer1.SplitterDistance = 615;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 3;
            // 
            // SettingAPForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 736);
            this.Controls.Add(this.kedapControlMain);
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.statusStrip1);
            this.Font = new System.Drawing.Font("ＭＳ ゴシック", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingAPForm";
            this.Text = "設定";
            this.Deactivate += new System.EventHandler(this.SettingAPForm_Deactivate);
            this.Load += new System.EventHandler(this.SettingAPForm_Load);
            this.Shown += new System.EventHandler(this.SettingAPForm_Shown);
            this.Activated += new System.EventHandler(this.SettingAPForm_Activated);
            this.Move += new System.EventHandler(this.SettingAPForm_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SettingAPForm_FormClosing);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private StatusStrip statusStrip1;
        private ToolStripStatusLabel toolStripStatusLabel1;
        private ToolStripStatusLabel toolStripStatusLabel2;
        private ALMEVIKControl.ALMEVIKButtonPanel almevikButtonPanelMain;
        private ALMEVIKControl.KEDAPControl kedapControlMain;
        private System.Windows.Forms.SplitContainer splitContainer1;
    }
}

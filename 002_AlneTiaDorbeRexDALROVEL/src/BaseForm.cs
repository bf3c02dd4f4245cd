/*
 * Builds the base window by loading two XML settings files before any control exists, so that
 * settings are in place when the form's controls are created. The system settings file is read
 * first and handed to ALMEVIKUtils.SetSystemSetting, with any failure reported through
 * RCUtilities.ExceptionHandler. The local settings file is read next. A parse failure there
 * switches to a restore path; a clean load refreshes the backup instead. Only after that are the
 * controls built and the icon label passed to kedapControlMain.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using System.Xml;

using AlneTia.DenUtil;
using AlneTia.ALMEVIKControl;
using AlneTia.DorbeRex.DALROVEL.Properties;

namespace AlneTia.DorbeRex.DALROVEL
{
    /// <summary>
    /// システム構成定義情報の基底フォームクラス
    /// </summary>
    public class BaseForm : Form
    {
        //IContainer型のオブジェクトを格納するcomponents
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Status bar icon label, handed to kedapControlMain.SetIconImageWindow once the form's
        /// controls are built.
        /// </summary>
        private ToolStripStatusLabel toolStripDenIcon;
        /// <summary>
        /// 下部ステータスストリップ制御のステータス文字列を格納する
        /// </summary>
        protected ToolStripStatusLabel toolStripStatus;
        /// <summary>
        /// 下部ステータスストリップ制御
        /// </summary>
        protected StatusStrip statusStripLower;
        /// <summary>
        /// 画面ロックモジュールのオブジェクトを格納する変数
        /// </summary>
        protected ALMEVIKControl.KEDAPControl kedapControlMain;
        /// <summary>
        /// クライアントユーザ制御の領域を表示するコントロール
        /// </summary>
        protected Panel panelUserCtrlArea;
        // デバッグ用トレース文字列を取得するオブジェクトを生成
        private CustomTrace m_Trace = new CustomTrace();

        /// <summary>
        /// 端末設定ファイルの情報を読み込んで共通情報へ設定し、
        /// フォームを初期化する
        /// </summary>
        public BaseForm()
        {

            // Tags the start and end traces and every exception report made by this constructor.
            const string FUNCTION_NAME = "RCUSRAP:BaseForm:BaseForm()";

            XmlDocument xmldoc;
            try
            {
                // 関数開始のトレースをログファイルに記録
                RCUtilities.OutStartFuncTrace(FUNCTION_NAME);

                xmldoc = new XmlDocument();
                xmldoc.Load(Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder,
                    Properties.Settings.Default.SettingFile));
                // Failures here are reported and construction continues, so the local settings
                // step below still runs.
                ALMEVIKUtils.SetSystemSetting(xmldoc.DocumentElement);
            }
            catch (Exception e)
            {
                RCUtilities.ExceptionHandler(e, FUNCTION_NAME, true);
            }

            XmlDocument Lxmldoc = new XmlDocument();
            // A file that could not be parsed or does not exist clears this flag and selects the
            // restore path.
            bool bXmlLoad = true;
            try
            {
               
                Lxmldoc.Load(Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder,
                    Properties.Settings.Default.LocalSettingFile));

            }
            catch (Exception e) when (e is XmlException || e is FileNotFoundException)
            {
                bXmlLoad = false;
                m_Trace.TraceOut("BaseForm() : DALROVEL.XMLのLOADで例外が発生しました。 ", CustomTraceCategory.Exception);
            }

            if (!bXmlLoad)
            {
                // Restores from the most recent good backup and falls back to the shipped default
                // in the program folder only when no backup exists.
                string srcFileName = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder,"bakDALROVEL.XML");
                if (!File.Exists(srcFileName))
                {
                    srcFileName = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder,
                "DEFAULT\\_DALROVEL.XML");
                }
                string dstFileName = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder,Properties.Settings.Default.LocalSettingFile);
                // Overwrite is enabled so the damaged file is replaced before it is read again.
                File.Copy(srcFileName, dstFileName, true);
                Lxmldoc.Load(Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder,Properties.Settings.Default.LocalSettingFile));
                m_Trace.TraceOut("DALROVEL.XMLを再度、読み込みました。", CustomTraceCategory.Exception);
            }
            else
            {
                // Runs only after a clean parse, so the backup always holds the last local
                // settings file that loaded without error.
                string srcFileName = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder,Properties.Settings.Default.LocalSettingFile);
                string dstFileName = Path.Combine(ALMEVIKUtils.DenNoSinXmlFolder,"bakDALROVEL.XML");
                File.Copy(srcFileName, dstFileName, true);
 
            }
            // Lxmldoc holds either the original file or the restored copy, whichever path ran
            // above.
            ALMEVIKUtils.SetApplicationSetting(Lxmldoc.DocumentElement);
            // フォーム初期化処理
            try
            {
                this.InitializeComponent();
                // Must follow InitializeComponent, because both kedapControlMain and
                // toolStripDenIcon are created there.
                this.kedapControlMain.SetIconImageWindow(toolStripDenIcon);

            }
            catch (Exception e)
            {
                RCUtilities.ExceptionHandler(e, FUNCTION_NAME, true);
            }
            RCUtilities.OutEndFuncTrace(FUNCTION_NAME);
        }

        /// <summary>
        /// フォームのガベージを制御する
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            // The components container is released only on explicit disposal, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// クライアントユーザ操作領域用フォームの初期化処理
        /// </summary>
        private void InitializeComponent()
        {

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseForm));
            this.statusStripLower = new System.Windows.Forms.StatusStrip();
            this.toolStripStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripDenIcon = new System.Windows.Forms.ToolStripStatusLabel();
            this.kedapControlMain = new AlneTia.ALMEVIKControl.KEDAPControl();
            this.panelUserCtrlArea = new System.Windows.Forms.Panel();
            this.statusStripLower.SuspendLayout();
            this.SuspendLayout();
            // 
            // statusStripLower
            // 
            this.statusStripLower.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatus,
            this.toolStripDenIcon});
            this.statusStripLower.Location = new System.Drawing.Point(0, 714);
            this.statusStripLower.Name = "statusStripLower";
            this.statusStripLower.Size = new System.Drawing.Size(1018, 22);
            this.statusStripLower.SizingGrip = false;
            this.statusStripLower.TabIndex = 0;
            this.statusStripLower.Text = "statusStrip1";
            // 
            // toolStripStatus
            // 
            this.toolStripStatus.Name = "toolStripStatus";
            this.toolStripStatus.Size = new System.Drawing.Size(956, 17);
            this.toolStripStatus.Spring = true;
            this.toolStripStatus.Text = "ステータス表示エリア";
            this.toolStripStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolStripDenIcon
            // 
            this.toolStripDenIcon.Image = ((System.Drawing.Image)(resources.GetObject("toolStripDenIcon.Image")));
            this.toolStripDenIcon.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.toolStripDenIcon.Name = "toolStripDenIcon";
            this.toolStripDenIcon.Size = new System.Drawing.Size(16, 17);
            // 
            // kedapControlMain
            // 
            this.kedapControlMain.Location = new System.Drawing.Point(0, 0);
            this.kedapControlMain.Name = "kedapControlMain";
            this.kedapControlMain.ScanSoundEnable = true;
            this.kedapControlMain.Size = new System.Drawing.Size(113, 48);
            this.kedapControlMain.TabIndex = 21;
            this.kedapControlMain.Visible = false;
            // 
            // panelUserCtrlArea
            // 
            this.panelUserCtrlArea.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelUserCtrlArea.Location = new System.Drawing.Point(0, 0);
            this.panelUserCtrlArea.Name = "panelUserCtrlArea";
            this.panelUserCtrlArea.Size = new System.Drawing.Size(1018, 714);
            this.panelUserCtrlArea.TabIndex = 22;
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1018, 736);
            this.ControlBox = false;
            this.Controls.Add(this.panelUserCtrlArea);
            this.Controls.Add(this.kedapControlMain);
            this.Controls.Add(this.statusStripLower);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = " ";
            this.TopMost = true;
            this.statusStripLower.ResumeLayout(false);
            this.statusStripLower.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

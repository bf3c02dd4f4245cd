/*
 * Shows the current display and speech settings in a read-only three-column grid and offers a
 * button that hands control to a separate helper-settings program. The constructor builds the
 * controls and applies the configured fonts. LoadCurrentData refills the grid through ItemAdd,
 * then sizes the grid to fit its cells, centres it, and places the version label beside the
 * button. The button handler checks for gaze input and pauses scanning while its dialog is open.
 * It can save changes, then starts the helper program with the argument "den"; only if that
 * program starts does it flag the parent form and ask the system to finish.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlneTia.DorbeRex.DENCFGEU.Properties;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
	public class PreviewUserCtrl : UserControl
	{
		protected SettingAPForm _formParent;

		private IContainer components;

		protected Label labelTitle;

		private DataGridView dataGridView1;

		private SplitContainer splitContainer1;

		private DataGridViewTextBoxColumn Column1;

		private DataGridViewTextBoxColumn Column2;

		private DataGridViewTextBoxColumn Column3;

		private Label labelVersion;

		private Button btnCfgSP;

		/// <summary>
		/// The high-order bit (32768) of the result is set while the key is held down.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int GetKeyState(int code);

		public PreviewUserCtrl(SettingAPForm form)
		{
			// A new instance's _formParent is null, so only a non-null form builds the controls;
			// the other methods need them.
			if (this._formParent != form)
			{
				this._formParent = form;
				this.InitializeComponent();
				ConfigInfo instance = ConfigInfo.Instance;
				// These run after InitializeComponent, so the configured fonts replace the
				// designer's fonts.
				this.Font = instance.FontBasic;
				this.labelTitle.Font = instance.FontTitle;
			}
		}

		public void ItemAdd(string category, string itemName, string value)
		{
			Cmn.In("PreviewUserCtrl:ItemAdd()");
			try
			{
				// Value order must match Column1, Column2, Column3.
				this.dataGridView1.Rows.Add(new string[]
				{
					category,
					itemName,
					value
				});
			}
			catch (Exception exc)
			{
				// The exception is not rethrown, so a failed row is skipped and the caller goes on
				// adding rows.
				Cmn.ExceptionHandler(exc, "PreviewUserCtrl:ItemAdd()");
			}
			Cmn.Out("PreviewUserCtrl:ItemAdd():END");
		}

		public void LoadCurrentData()
		{
			Cmn.In("PreviewUserCtrl:LoadCurrentData()");
			// Clearing first keeps repeated calls from duplicating rows.
			this.dataGridView1.Rows.Clear();
			try
			{
				ConfigInfo instance = ConfigInfo.Instance;
				// With no instance the grid stays empty, and the sizing below still runs on the
				// header alone.
				if (instance != null)
				{
					// An empty category on the following rows leaves the group label shown only on
					// its first row.
					this.ItemAdd("基本設定", "文字の大きさ", instance.GetCurrentDataByItemName("FontSize") + " ポイント");
					this.ItemAdd("", "スキャン速度", instance.GetCurrentDataByItemName("ScanSpeed") + " 秒");
					this.ItemAdd("", "文字盤の大きさ", instance.GetCurrentDataByItemName("MojiPanelSize"));
					this.ItemAdd("", "文字盤拡大表示", instance.GetCurrentDataByItemName("MojiPanelScale"));
					this.ItemAdd("読上げ設定", "読上げ", instance.GetCurrentDataByItemName("SoundFunction"));
					this.ItemAdd("", "優先の選択", instance.GetCurrentDataByItemName("ReadType"));
					this.ItemAdd("", "声の性別", instance.GetCurrentDataByItemName("ReadVoiceType"));
					this.ItemAdd("", "読上げ速度", instance.GetCurrentDataByItemName("ReadSpeedType"));
					this.ItemAdd("", "声の高低", instance.GetCurrentDataByItemName("ReadVoicePitch"));
					this.ItemAdd("", "読上げ音量", instance.GetCurrentDataByItemName("ReadVolume"));
				}
				// Mono does not apply the AutoSize modes when rows are added, and the sizes it fits
				// leave no room for the cell borders, so it would draw none of the 36-point text.
				if (Type.GetType("Mono.Runtime") != null)
				{
					this.dataGridView1.AutoResizeColumnHeadersHeight();
					this.dataGridView1.AutoResizeColumns();
					this.dataGridView1.AutoResizeRows();
					this.dataGridView1.ColumnHeadersHeight += 6;
					foreach (DataGridViewColumn column in this.dataGridView1.Columns)
					{
						column.Width += 20;
					}
					foreach (DataGridViewRow row in this.dataGridView1.Rows)
					{
						row.Height += 6;
					}
				}
				// With the designer widths 175, 153 and 153 the total is 481, so the width is 482;
				// in a 1000-wide panel, Left becomes (1000-482)/2 = 259.
				int gridWidth = 0;
				foreach (DataGridViewColumn dataGridViewColumn in this.dataGridView1.Columns)
				{
					gridWidth += dataGridViewColumn.Width;
				}
				this.dataGridView1.Width = gridWidth + 1;
				this.dataGridView1.Left = (this.splitContainer1.Panel2.Width - this.dataGridView1.Width) / 2;
				// The grid has no scroll bars, so its height is the header plus every row, plus 1.
				int gridHeight = this.dataGridView1.ColumnHeadersHeight;
				foreach (DataGridViewRow dataGridViewRow in this.dataGridView1.Rows)
				{
					gridHeight += dataGridViewRow.Height;
				}
				this.dataGridView1.Height = gridHeight + 1;
				this.dataGridView1.Top = (this.splitContainer1.Panel2.Height - this.dataGridView1.Height) / 2;
				// The label ends 10 pixels left of the button, 6 pixels below the button's top.
				this.labelVersion.Location = new Point(this.btnCfgSP.Location.X - this.labelVersion.Size.Width - 10, this.btnCfgSP.Location.Y + 6);
			}
			catch (Exception exc)
			{
				Cmn.ExceptionHandler(exc, "PreviewUserCtrl:LoadCurrentData()");
			}
			Cmn.Out("PreviewUserCtrl:LoadCurrentData():END");
		}

		private void btnCfgSP_Click(object sender, EventArgs e)
		{
			// Continue only when gaze input is off or Ctrl is held.
			bool blockedByGaze = this.CheckGazeInputMode() && !this.CheckGazeInputDlg();
			if (!blockedByGaze)
			{
				// Scanning stays stopped while the modal dialog is shown and restarts before the
				// answer is acted on.
				this._formParent.kedapControlMain_StopControlScan();
				DialogResult dialogResult = DialogResult.Cancel;
				if (this._formParent.config_CheckAllModifyFlag())
				{
					string text = "支援者用設定を開始するために伝の心を一旦停止します。\n";
					text += "伝の心設定の変更を保存しますか？\n\n";
					text += "「はい」：設定を保存して、支援者用設定を起動します。\n";
					text += "「いいえ」：設定を破棄して、支援者用設定を起動します。\n";
					text += "「キャンセル」：支援者用設定の起動をキャンセルします。";
					dialogResult = MessageBox.Show(text, Resources.strCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
				}
				else
				{
					dialogResult = MessageBox.Show("支援者用設定を開始するために伝の心を一旦停止します。\nよろしいですか？", Resources.strCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
					// No becomes Cancel, so Yes is the only answer that continues here, and it
					// also calls the save below.
					dialogResult = ((dialogResult == DialogResult.No) ? DialogResult.Cancel : dialogResult);
				}
				this._formParent.kedapControlMain_StartControlScan();
				if (dialogResult != DialogResult.Cancel)
				{
					if (dialogResult == DialogResult.Yes)
					{
						this._formParent.config_SaveSettings();
					}
					try
					{
						Process process = new Process();
						process.StartInfo.FileName = Path.Combine(ALMEVIKUtils.DenNoSinProgramFolder, Properties.Settings.Default.DENCFGSP);
						process.StartInfo.Arguments = "den";
						if (!process.Start())
						{
							MessageBox.Show(Resources.strErrCFGSPNotStart, Resources.strCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						}
						else
						{
							// The flag and the finish request happen only after the helper program
							// has started.
							this._formParent.flag_supportset = true;
							this._formParent.kedapControlMain_RequestFinishSystem();
						}
					}
					catch (Win32Exception exc)
					{
						MessageBox.Show(Resources.strErrCFGSPNoFile, Resources.strCaption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
						ALMEVIKUtils.OutputExceptionLog(exc);
					}
					catch (Exception exc)
					{
						ALMEVIKUtils.OutputExceptionLog(exc);
					}
				}
			}
		}

		private void PreviewUserCtrl_Load(object sender, EventArgs e)
		{
			// Replaces the "00-00" placeholder; LoadCurrentData then positions the label by its
			// auto-sized width.
			this.labelVersion.Text = ALMEVIKUtils.GetApplicationPropertyString("DenNoSinVersion");
		}

		private bool CheckGazeInputMode()
		{
			// A null control counts as gaze input being off.
			KEDAPControl apControl = ALMEVIKUtils.GetApControl();
			return apControl != null && apControl.UseGazeInputDevice;
		}

		private bool CheckGazeInputDlg()
		{
			// Rechecking the mode lets this method decide on its own.
			bool result;
			if (!this.CheckGazeInputMode())
			{
				result = false;
			}
			else
			{
				if (32768 == (PreviewUserCtrl.GetKeyState((int)Keys.ControlKey) & 32768))
				{
					result = true;
				}
				else
				{
					MessageBox.Show("支援者用設定は「Ctrl+左クリック」で選択してください。\n支援者用設定は視線入力では操作できません。", Resources.strCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
					result = false;
				}
			}
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The splitter is fixed at 85, so Panel1 holds the title, button and version, while Panel2
		/// holds the 36-point grid.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
			this.labelTitle = new Label();
			this.dataGridView1 = new DataGridView();
			this.Column1 = new DataGridViewTextBoxColumn();
			this.Column2 = new DataGridViewTextBoxColumn();
			this.Column3 = new DataGridViewTextBoxColumn();
			this.splitContainer1 = new SplitContainer();
			this.labelVersion = new Label();
			this.btnCfgSP = new Button();
			((ISupportInitialize)this.dataGridView1).BeginInit();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			base.SuspendLayout();
			this.labelTitle.Dock = DockStyle.Fill;
			this.labelTitle.Font = new Font("ＭＳ ゴシック", 36f, FontStyle.Regular, GraphicsUnit.Point, 128);
			this.labelTitle.Location = new Point(0, 0);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new Size(1000, 85);
			this.labelTitle.TabIndex = 1;
			this.labelTitle.Text = "伝の心　設定";
			this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
			this.dataGridView1.BackgroundColor = SystemColors.Control;
			this.dataGridView1.BorderStyle = BorderStyle.None;
			dataGridViewCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle.BackColor = SystemColors.Control;
			dataGridViewCellStyle.Font = new Font("ＭＳ ゴシック", 36f, FontStyle.Regular, GraphicsUnit.Point, 128);
			dataGridViewCellStyle.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle.WrapMode = DataGridViewTriState.True;
			this.dataGridView1.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle;
			this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridView1.Columns.AddRange(new DataGridViewColumn[]
			{
				this.Column1,
				this.Column2,
				this.Column3
			});
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Window;
			dataGridViewCellStyle2.Font = new Font("ＭＳ ゴシック", 36f, FontStyle.Regular, GraphicsUnit.Point, 128);
			dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = SystemColors.Window;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
			this.dataGridView1.GridColor = SystemColors.ControlDarkDark;
			this.dataGridView1.Location = new Point(10, 10);
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.ReadOnly = true;
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle3.BackColor = SystemColors.Control;
			dataGridViewCellStyle3.Font = new Font("ＭＳ ゴシック", 9f, FontStyle.Regular, GraphicsUnit.Point, 128);
			dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
			this.dataGridView1.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.AutoSizeToDisplayedHeaders;
			this.dataGridView1.RowTemplate.Height = 21;
			this.dataGridView1.ScrollBars = ScrollBars.None;
			this.dataGridView1.ShowCellToolTips = false;
			this.dataGridView1.ShowEditingIcon = false;
			this.dataGridView1.ShowRowErrors = false;
			this.dataGridView1.Size = new Size(980, 624);
			this.dataGridView1.TabIndex = 2;
			this.dataGridView1.TabStop = false;
			this.Column1.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleCenter;
			this.Column1.DefaultCellStyle = dataGridViewCellStyle4;
			this.Column1.HeaderText = "対応メニュー ";
			this.Column1.Name = "Column1";
			this.Column1.ReadOnly = true;
			this.Column1.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.Column1.Width = 175;
			this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleLeft;
			this.Column2.DefaultCellStyle = dataGridViewCellStyle5;
			this.Column2.HeaderText = "設定項目";
			this.Column2.Name = "Column2";
			this.Column2.ReadOnly = true;
			this.Column2.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.Column2.Width = 153;
			this.Column3.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
			dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleCenter;
			this.Column3.DefaultCellStyle = dataGridViewCellStyle6;
			this.Column3.HeaderText = "設定値";
			this.Column3.Name = "Column3";
			this.Column3.ReadOnly = true;
			this.Column3.SortMode = DataGridViewColumnSortMode.NotSortable;
			this.Column3.Width = 153;
			this.splitContainer1.Dock = DockStyle.Fill;
			this.splitContainer1.IsSplitterFixed = true;
			this.splitContainer1.Location = new Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			this.splitContainer1.Orientation = Orientation.Horizontal;
			this.splitContainer1.Panel1.Controls.Add(this.labelVersion);
			this.splitContainer1.Panel1.Controls.Add(this.btnCfgSP);
			this.splitContainer1.Panel1.Controls.Add(this.labelTitle);
			this.splitContainer1.Panel2.BackColor = SystemColors.Control;
			this.splitContainer1.Panel2.Controls.Add(this.dataGridView1);
			this.splitContainer1.Panel2.Padding = new Padding(10);
			this.splitContainer1.Size = new Size(1000, 730);
			this.splitContainer1.SplitterDistance = 85;
			this.splitContainer1.SplitterWidth = 1;
			this.splitContainer1.TabIndex = 3;
			this.labelVersion.Anchor = AnchorStyles.Top;
			this.labelVersion.AutoSize = true;
			this.labelVersion.Font = new Font("ＭＳ ゴシック", 20.25f, FontStyle.Regular, GraphicsUnit.Point, 128);
			this.labelVersion.Location = new Point(750, 0);
			this.labelVersion.Name = "labelVersion";
			this.labelVersion.Size = new Size(82, 27);
			this.labelVersion.TabIndex = 3;
			this.labelVersion.Text = "00-00";
			this.btnCfgSP.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.btnCfgSP.Font = new Font("ＭＳ ゴシック", 12f, FontStyle.Regular, GraphicsUnit.Point, 128);
			this.btnCfgSP.Location = new Point(838, 25);
			this.btnCfgSP.Name = "btnCfgSP";
			this.btnCfgSP.Size = new Size(139, 38);
			this.btnCfgSP.TabIndex = 2;
			this.btnCfgSP.TabStop = false;
			this.btnCfgSP.Text = "支援者用設定";
			this.btnCfgSP.UseVisualStyleBackColor = true;
			this.btnCfgSP.Click += new EventHandler(this.btnCfgSP_Click);
			this.AutoScaleDimensions = new SizeF(96f, 96f);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			base.Controls.Add(this.splitContainer1);
			base.Name = "PreviewUserCtrl";
			base.Size = new Size(1000, 730);
			base.Load += new EventHandler(this.PreviewUserCtrl_Load);
			((ISupportInitialize)this.dataGridView1).EndInit();
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel1.PerformLayout();
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			base.ResumeLayout(false);
		}
	}
}

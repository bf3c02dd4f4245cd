/*
 * Base of the settings screens that SettingAPForm shows in its upper panel. A screen shows the
 * settings of its group with their current values (the title, then one row per setting; the
 * picked setting is highlighted) and acts on the panel commands that the form passes on:
 *   MoveMenu:...                   entering the screen picks the group's first setting
 *   FunctionalItem:Select:<Name>   picks a setting (ConfigInfo.SetConfigTarget)
 *   FunctionalItem:Next / :Prev    moves the picked setting's value on through its choices
 * A changed value is marked modified by SettingItem.SetCurrentData.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AlneTia.ALMEVIKControl;

namespace AlneTia.DorbeRex.DENCFGEU
{
    /// <summary>
    /// Base for the settings screens. A subclass passes a title and its rows to the protected
    /// constructor. Command changes the picked setting or its value in ConfigInfo, and StatusUpdate
    /// then rebuilds the grid from ConfigInfo, so the grid holds no state of its own.
    /// </summary>
    public class BaseUserCtrl : UserControl
    {
        protected Label labelTitle;

        /// <summary>
        /// Grid row i always shows _rows[i], because StatusUpdate rebuilds every row in order. The
        /// highlight loop depends on that index match.
        /// </summary>
        protected DataGridView dataGridView1;

        /// <summary>
        /// 表示する設定項目（項目名、表示名、値の後ろに付ける単位）
        /// </summary>
        private string[][] _rows;

        /// <summary>
        /// Each entry of rows must have at least three strings: the item name used with ConfigInfo,
        /// the name shown in the grid, and the unit suffix. StatusUpdate reads indices 0, 1 and 2
        /// of every entry.
        /// </summary>
        protected BaseUserCtrl(string title, string[][] rows)
        {
            this._rows = rows;
            // The label and grid are created here, so this call must come before any of the font
            // settings below.
            this.InitializeComponent();
            ConfigInfo instance = ConfigInfo.Instance;
            this.Font = instance.FontBasic;
            this.labelTitle.Font = instance.FontTitle;
            this.dataGridView1.ColumnHeadersDefaultCellStyle.Font = instance.FontBasic;
            this.dataGridView1.DefaultCellStyle.Font = instance.FontBasic;
            // Header and rows are the font height plus 16 pixels of padding. For example, a
            // 24-pixel font gives 40-pixel rows.
            this.dataGridView1.ColumnHeadersHeight = instance.FontBasic.Height + 16;
            this.dataGridView1.RowTemplate.Height = instance.FontBasic.Height + 16;
            this.labelTitle.Text = title;
            this.StatusUpdate();
        }

        /// <summary>
        /// ボタンパネルのコマンドを実行する
        /// </summary>
        /// <param name="command">コマンド</param>
        public virtual void Command(string command)
        {
            Cmn.In("BaseUserCtrl:Command()");
            try
            {
                ConfigInfo config = ConfigInfo.Instance;
                // "FunctionalItem:Select:FontSize" splits into three parts. Only the third part is
                // used as the name, so any text after a further colon is dropped.
                string[] parts = command.Split(':');
                if (SettingAPForm.StrCompare(parts[0], "MoveMenu"))
                {
                    // Entering a screen targets its first row. A screen with no rows throws here,
                    // and the catch below hands the error to ExceptionHandler.
                    config.SetConfigTarget(this._rows[0][0]);
                }
                else if (SettingAPForm.StrCompare(parts[0], "FunctionalItem") && parts.Length > 1)
                {
                    if (SettingAPForm.StrCompare(parts[1], "Select") && parts.Length > 2)
                    {
                        config.SetConfigTarget(parts[2]);
                    }
                    else if (SettingAPForm.StrCompare(parts[1], "Next"))
                    {
                        this.MoveTargetData(1);
                    }
                    else if (SettingAPForm.StrCompare(parts[1], "Prev"))
                    {
                        this.MoveTargetData(-1);
                    }
                }
                // The grid is redrawn after every command, including ones that match no branch.
                this.StatusUpdate();
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "BaseUserCtrl:Command()");
            }
            Cmn.Out("BaseUserCtrl:Command():END");
        }

        /// <summary>
        /// 連続実行の開始／停止の通知（連続実行中の各回はCommandで届く）
        /// </summary>
        public virtual void RepeatCommand(RepeatEventArgs e)
        {
            // A repeat that has just started changes nothing yet. Each repeated step comes through
            // Command, which already redraws, so only the stop needs a redraw here.
            if (!e.RepeatStart)
            {
                this.StatusUpdate();
            }
        }

        /// <summary>
        /// 現在の設定値で表示を更新する
        /// </summary>
        public void StatusUpdatePub()
        {
            this.StatusUpdate();
        }

        protected virtual void StatusUpdate()
        {
            Cmn.In("BaseUserCtrl:StatusUpdate()");
            try
            {
                ConfigInfo config = ConfigInfo.Instance;
                // Clearing and re-adding every row keeps the grid row order equal to _rows after
                // each update.
                this.dataGridView1.Rows.Clear();
                foreach (string[] row in this._rows)
                {
                    this.dataGridView1.Rows.Add(row[1], config.GetCurrentDataByItemName(row[0]) + row[2]);
                }
                // Clearing first means that at most the target row ends up highlighted. If the
                // target belongs to another screen, no row is highlighted.
                this.dataGridView1.ClearSelection();
                for (int i = 0; i < this._rows.Length; i++)
                {
                    if (config.TargetItem != null && SettingAPForm.StrCompare(config.TargetItem.Name, this._rows[i][0]))
                    {
                        this.dataGridView1.Rows[i].Selected = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Cmn.ExceptionHandler(ex, "BaseUserCtrl:StatusUpdate()");
            }
            Cmn.Out("BaseUserCtrl:StatusUpdate():END");
        }

        /// <summary>
        /// 選択中の設定項目の値を、選択肢の中で step だけ先（負なら前）に進める（端から端へ回る）
        /// </summary>
        private void MoveTargetData(int step)
        {
            SettingItem item = ConfigInfo.Instance.TargetItem;
            if (item == null || item.SettingData == null || item.SettingData.Length == 0)
            {
                return;
            }
            string[] data = item.SettingData;
            // The current value is matched against the choices ignoring case. The result is -1
            // when it is not among them.
            int idx = Array.FindIndex(data, s => String.Compare(s, item.CurrentData, true) == 0);
            // Adding data.Length keeps the sum from going negative. With 4 choices: idx 3 and step
            // 1 gives (3+1+4)%4 = 0, the first choice; idx 0 and step -1 gives 3, the last. An
            // unmatched value (-1) gives 0 for Next and 2 for Prev.
            idx = (idx + step + data.Length) % data.Length;
            item.SetCurrentData(data[idx]);
        }

        /// <summary>
        /// The grid is added before the label, so the label takes the top band and the grid fills
        /// the rest. The grid is read-only, full-row, single-select, unsortable and out of the tab
        /// order, so values change only through Command.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelTitle = new Label();
            this.dataGridView1 = new DataGridView();
            ((ISupportInitialize)this.dataGridView1).BeginInit();
            base.SuspendLayout();
            this.labelTitle.Dock = DockStyle.Top;
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new Size(1000, 85);
            this.labelTitle.TextAlign = ContentAlignment.MiddleCenter;
            this.dataGridView1.Columns.Add("Column1", "設定項目");
            this.dataGridView1.Columns.Add("Column2", "設定値");
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.BackgroundColor = SystemColors.Control;
            this.dataGridView1.BorderStyle = BorderStyle.None;
            this.dataGridView1.GridColor = SystemColors.ControlDarkDark;
            foreach (DataGridViewColumn column in this.dataGridView1.Columns)
            {
                column.SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            this.dataGridView1.Dock = DockStyle.Fill;
            this.dataGridView1.MultiSelect = false;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.TabStop = false;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.labelTitle);
            this.Name = "BaseUserCtrl";
            this.Padding = new Padding(10);
            this.Size = new Size(1000, 730);
            ((ISupportInitialize)this.dataGridView1).EndInit();
            base.ResumeLayout(false);
        }
    }
}

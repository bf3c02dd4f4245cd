namespace AlneTia.ALMEVIKControl
{
    partial class ALMEVIKEdit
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

        #region コンポーネント デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.textBox1 = new ALMEVIKEdit.MyEditBox();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Location = new System.Drawing.Point(0, 0);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(150, 19);
            this.textBox1.TabIndex = 0;
            // 
            // ALMEVIKEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBox1);
            this.Name = "ALMEVIKEdit";
            this.Size = new System.Drawing.Size(150, 33);
            this.Enter += new System.EventHandler(this.ALMEVIKEdit_Enter);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private ALMEVIKEdit.MyEditBox textBox1;
    }
}

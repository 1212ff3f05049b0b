using System;

namespace FAFWUpdateTool
{
    partial class FAProgressBarDialog
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lb_Message;
        private System.Windows.Forms.ProgressBar progressBar1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        private void InitializeComponent()
        {
            this.lb_Message = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.SuspendLayout();
            // 
            // lb_Message
            // 
            this.lb_Message.Location = new System.Drawing.Point(12, 12);
            this.lb_Message.Name = "lb_Message";
            this.lb_Message.Size = new System.Drawing.Size(376, 50);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(12, 70);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(376, 24);
            // 
            // FAProgressBarDialog
            // 
            this.BackColor = System.Drawing.Color.AliceBlue;
            this.ControlBox = false;
            this.Controls.Add(this.lb_Message);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Text = "FAProgressBarDialog";
            this.ClientSize = new System.Drawing.Size(400, 110);
            this.Name = "FAProgressBarDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FAProgressBarDialog_FormClosed);
            this.Load += new System.EventHandler(this.FAProgressBarDialog_Load);
            this.ResumeLayout(false);

        }
        #endregion
    }
}

using System;

namespace FAFWUpdateTool
{
    partial class MainForm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Button bt_Update;
        private System.Windows.Forms.ComboBox cb_Drive;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer Drvtimer;    // タイマー

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージリソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            // 言語毎にフォームのレイアウトを変更するためにResourcesを編集する。
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            bt_Update = new System.Windows.Forms.Button();
            cb_Drive = new System.Windows.Forms.ComboBox();
            pictureBox1 = new System.Windows.Forms.PictureBox();
			this.Drvtimer = new System.Windows.Forms.Timer(this.components);
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lb_FormatMsg = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.lb_DriveSel = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// bt_Update
			// 
			resources.ApplyResources(this.bt_Update, "bt_Update");
			this.bt_Update.Name = "bt_Update";
			this.bt_Update.UseVisualStyleBackColor = true;
			this.bt_Update.Click += new System.EventHandler(this.bt_Format_Click);
			// 
			// cb_Drive
			// 
			this.cb_Drive.FormattingEnabled = true;
			resources.ApplyResources(this.cb_Drive, "cb_Drive");
			this.cb_Drive.Name = "cb_Drive";
			this.cb_Drive.DropDown += new System.EventHandler(this.DropDown);
			this.cb_Drive.DropDownClosed += new System.EventHandler(this.DropDownClose);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = global::FAFWUpdateTool.Properties.Resources.FlashAir_icon_128;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.lb_FormatMsg, 0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// lb_FormatMsg
			// 
			resources.ApplyResources(this.lb_FormatMsg, "lb_FormatMsg");
			this.lb_FormatMsg.Name = "lb_FormatMsg";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.lb_DriveSel, 0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// lb_DriveSel
			// 
			resources.ApplyResources(this.lb_DriveSel, "lb_DriveSel");
			this.lb_DriveSel.Name = "lb_DriveSel";
			// 
			// MainForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.AliceBlue;
			this.Controls.Add(this.tableLayoutPanel2);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.cb_Drive);
			this.Controls.Add(this.bt_Update);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Name = "MainForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
			this.Load += new System.EventHandler(this.Form1_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);

        }
#endregion
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lb_FormatMsg;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label lb_DriveSel;
	}
}

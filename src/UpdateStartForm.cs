/*
 * Modal alert that shows a text with a system icon and either OK alone or OK and Cancel. The
 * button pressed leaves UPDATE_START or UPDATE_CANCEL in strParam.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace FAFWUpdateTool
{
    // アラートメッセージ表示 (MainForm.AlertMessage)
    public partial class UpdateStartForm : Form
    {
        // アイコン種類 (MainForm と同じ値)
        private const int ICON_EXCLAMATION = 0x01;
        /// <summary>
        /// ICON_STOP and BUTTON_OK_CANCEL share the value 2 but are compared against different
        /// parameters.
        /// </summary>
        private const int ICON_STOP = 0x02;
        // メッセージボタン種類
        private const int BUTTON_OK_CANCEL = 0x02;

        // OK:"UPDATE_START"、Cancel・閉じる:"UPDATE_CANCEL"
        public string strParam = "UPDATE_CANCEL";

        public UpdateStartForm(string lang, string text, int icon, int buttons)
        {
            RightToLeftLayout = (lang == "ar");
            RightToLeft = (lang == "ar") ? RightToLeft.Yes : RightToLeft.No;

            InitializeComponent();

            lb_Message.Text = text;
            bt_OK.Text = StringManager.GetMessage("ID_OK");
            bt_Cancel.Text = StringManager.GetMessage("ID_CANCEL");
            // Any value other than 2 gives a single button: Cancel is hidden and OK takes its
            // place at the right edge.
            if (buttons != BUTTON_OK_CANCEL)
            {
                bt_Cancel.Visible = false;
                bt_OK.Location = bt_Cancel.Location;
            }

            // icon 1 picks Exclamation, 2 picks Hand, and 0 or any other value falls back to
            // Information.
            Icon sysIcon = SystemIcons.Information;
            if (icon == ICON_EXCLAMATION)
            {
                sysIcon = SystemIcons.Exclamation;
            }
            else if (icon == ICON_STOP)
            {
                sysIcon = SystemIcons.Hand;
            }
            pictureBox1.Image = sysIcon.ToBitmap();
        }

        private void bt_OK_Click(object sender, EventArgs e)
        {
            strParam = "UPDATE_START";
            Close();
        }

        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            strParam = "UPDATE_CANCEL";
            Close();
        }
    }
}

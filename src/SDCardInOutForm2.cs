/*
 * Modal prompt for pulling the card out and putting it back. A 500 ms timer polls for the config
 * file, and once the file is gone the second message replaces the first and OK becomes usable. The
 * button pressed leaves its result in strParam.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace FAFWUpdateTool
{
    // SDカード抜き差しの依頼画面
    // message1 を表示し、configPath のファイルが無くなったら(カードが抜かれたら) message2 を表示して OK を押せるようにする。
    public partial class SDCardInOutForm2 : Form
    {
        private string m_message2;
        private string m_configPath;

        // OK:"UPDATE_END"、Cancel・閉じる:"UPDATE_CANCEL"
        public string strParam = "UPDATE_CANCEL";

        public SDCardInOutForm2(string lang, string drive, string message1, string message2, string configPath)
        {
            RightToLeftLayout = (lang == "ar");
            RightToLeft = (lang == "ar") ? RightToLeft.Yes : RightToLeft.No;

            InitializeComponent();

            m_message2 = message2;
            m_configPath = configPath;
            lb_Message.Text = message1;
            bt_OK.Text = StringManager.GetMessage("ID_OK");
            // OK stays disabled until the poll sees the file missing, so the user cannot confirm
            // before pulling the card.
            bt_OK.Enabled = false;
            bt_Cancel.Text = StringManager.GetMessage("ID_CANCEL");
        }

        // カードが抜かれたかを監視する
        private void CardTimer_Tick(object sender, EventArgs e)
        {
            if (!File.Exists(m_configPath))
            {
                // Stopping the poll makes the change one way: putting the card back neither
                // disables OK nor restores the first message.
                CardTimer.Stop();
                lb_Message.Text = m_message2;
                bt_OK.Enabled = true;
            }
        }

        private void bt_OK_Click(object sender, EventArgs e)
        {
            strParam = "UPDATE_END";
            Close();
        }

        private void bt_Cancel_Click(object sender, EventArgs e)
        {
            strParam = "UPDATE_CANCEL";
            Close();
        }
    }
}

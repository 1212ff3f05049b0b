/*
 * Modeless progress window whose owner sets title, range and message while it works, and which can
 * run an SDCardSleepSuppressTimer for as long as it is shown. The timer is built in Load from
 * properties read only once, so SDSleepSuppress, SDDrivePath and Maximum must be set before Show.
 * FormClosed stops it and drops it.
 */
using System;
using System.Windows.Forms;

namespace FAFWUpdateTool
{
    // プログレスバー表示画面 (モードレス)
    // 呼び出し側は表示中に UI スレッドを止める(コピー、Thread.Sleep)ので、Message と Value は設定時にすぐ再描画する。
    public partial class FAProgressBarDialog : Form
    {
        private string m_langCode;
        private SDCardSleepSuppressTimer m_sleepTimer = null;

        public FAProgressBarDialog()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return Text; }
            set { Text = value; }
        }

        public string Message
        {
            get { return lb_Message.Text; }
            set
            {
                lb_Message.Text = value;
                RefreshAll();
            }
        }

        public int Minimum
        {
            get { return progressBar1.Minimum; }
            set { progressBar1.Minimum = value; }
        }

        public int Maximum
        {
            get { return progressBar1.Maximum; }
            set { progressBar1.Maximum = value; }
        }

        public int Value
        {
            get { return progressBar1.Value; }
            set
            {
                // ProgressBar throws on a value outside Minimum..Maximum, so set the range first.
                progressBar1.Value = value;
                RefreshAll();
            }
        }

        public string LangCode
        {
            get { return m_langCode; }
            set
            {
                m_langCode = value;
                // Only the exact code "ar" mirrors the window. Null or any other code lays it out
                // left to right.
                RightToLeftLayout = (value == "ar");
                RightToLeft = (value == "ar") ? RightToLeft.Yes : RightToLeft.No;
            }
        }

        // SDカードのドライブ ("F:\")
        public string SDDrivePath { get; set; }

        // 表示中、SDカードがスリープしないように読み出しを続ける
        public bool SDSleepSuppress { get; set; }

        // フォームと全コントロールをすぐに描画する
        private void RefreshAll()
        {
            Refresh();
            // Only direct children are refreshed, which here are the label and the bar.
            foreach (Control c in Controls)
            {
                c.Refresh();
            }
        }

        private void FAProgressBarDialog_Load(object sender, EventArgs e)
        {
            if (SDSleepSuppress)
            {
                m_sleepTimer = new SDCardSleepSuppressTimer();
                m_sleepTimer.SDDriveName = SDDrivePath;
                // Maximum is handed over as progressSec, so with Maximum 2 the timer gets 2.
                m_sleepTimer.progressSec = Maximum;
                m_sleepTimer.Run();
            }
        }

        private void FAProgressBarDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (m_sleepTimer != null)
            {
                m_sleepTimer.Stop();
                m_sleepTimer = null;
            }
        }
    }
}

/*
 * Runs a firmware update of an SD card from a Windows form. The user picks a card drive, and the
 * Update button checks it, copies embedded resources onto it, then walks the user through three
 * remove-and-reinsert cycles with timed waits, writing the CONFIG2, BCONFIG and fwupdate.fbn
 * resources between them. Before copying, CheckVersion01 reads SD_WLAN/CONFIG through
 * CONFIG_V1Check; when no usable version is found it writes a placeholder and asks for a
 * reinsertion. After the update, CONFIG_VerCheck compares the version on the card with FWData. All
 * card access goes through the shared DriveManager for writability checks, SDCardInOutForm2 for
 * reinsertion prompts and ProgressBarDidplay for blocking waits, and FileDelete rolls files back
 * when the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.IO.Ports;
using System.Diagnostics;
using System.Threading;
using MessageBox = System.Windows.Forms.MessageBox;
using System.Reflection;
using System.Resources;

using System.Runtime.InteropServices;
using System.Drawing;

namespace FAFWUpdateTool
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Language code from the constructor; it is handed to every dialog, "ar" switches the form
        /// to right-to-left and "el" shrinks two fonts.
        /// </summary>
        private string SelectLang;
        /// <summary>
        /// Reset to "" on load and set to the combo text when the drop-down closes; the update path
        /// itself reads cb_Drive.Text directly.
        /// </summary>
        private string m_drivePath;
        /// <summary>
        /// Shared DriveManager from getInstance; the drive list, writability checks and free-space
        /// checks in this form all go through this one object.
        /// </summary>
        DriveManager m_chkDrv = DriveManager.getInstance();

        // FlashAirファームウェア更新管理用データ
        private FW_INFO FWData = new FW_INFO();

        // エラー番号
        private const int FA_SUCCESS = 0;
        private const int COPYFILE_RETRY = 5;             // Copy retry
        private const uint COPYFILE_DIFF_ERROR = 0x904F0001;   // Diff Copyせず終了
        private const uint COPYFILE_ERROR = 0x904F0002;   // Copyエラー

        // 削除待ち時間
        private const int FA_FWUPDATE_WAIT_INSR_RMV_2ND = 60;  // 2turn目wait時間
        /// <summary>
        /// Counts in seconds for ProgressBarDidplay, which steps from 0 through the count inclusive
        /// with a one-second sleep per step, so 30 blocks for about 31 seconds.
        /// </summary>
        private const int FA_FWUPDATE_WAIT30S = 30;   // 30秒
        private const int FA_FWUPDATE_WAIT20S = 20;   // 20秒
        private const int FA_FWUPDATE_WAIT10S = 10;   // 10秒
        private const int WAIT_AFTER_OK_BUTTON = 20;  // 20秒

        /// <summary>
        /// Maximum of the copy progress bar in CopyDirectory, whose Value advances by one for each
        /// resource actually written to the card.
        /// </summary>
        private const int FA_FILECOPY_NUM = 25;

        /// <summary>
        /// Set to 1 when the command line holds -downgrade; CheckVersion01 then turns FW_NEW into
        /// FW_OLD so a card with a higher version is still updated.
        /// </summary>
        private int downgrademode = 0;
        /// <summary>
        /// 0 while the button starts an update, 1 after success or an already-new card; at 1 a
        /// click closes the form instead of running the update.
        /// </summary>
        private int update_complete = 0;

        // リソース取得用ID定義　----------------------------------->
        // メッセージID
        private const string ID_APPNAME = "ID_APPNAME_FA";
        /// <summary>
        /// Keys looked up through StringManager.GetMessage; ID_NO holds the same key that
        /// GetFileWriteErrorMessage uses as its no-card default.
        /// </summary>
        private const string ID_FWUPDATE_MESSAGE = "ID_FWUPDATE_MESSAGE_WIN_FA";
        private const string ID_NO = "ID_NOFLASHAIR_WIN";
        private const string ID_SELECT_SDCARD_DRIVE_WIN = "ID_SELECT_SDCARD_DRIVE_WIN_FA";
        private const string ID_START1 = "ID_START1_FA";
        private const string ID_VERCHECK_NEW = "ID_VERCHECK_NEW_FA";
        private const string ID_VERCHECK_NOFA = "ID_VERCHECK_NOFA_FA";
        // アイコンファイル名
        private const string ICON_NAME = "a_64.ico";
        // Appイメージ画像
        private const string ICON = "FlashAir_icon_128.png";
        // <-------------------------------------------------------

        // カードVer.
        private const int VERSION_NO_DESCR = 0x00;
        /// <summary>
        /// Card-type results of CONFIG_V1Check; for V1, W02 and W03 the update handler shows a
        /// not-supported message and returns without touching the card.
        /// </summary>
        private const int FlashAir_V1 = 0x01;
        private const int FlashAir_W02 = 0x05;
        private const int FlashAir_W03 = 0x09;
        private const int FlashAir_W04 = 0x0A;

        // Ver.判定結果
        private const int FW_OLD = 0x02;
        /// <summary>
        /// Before the update FW_OLD means the card's version is at or below the bundled one and the
        /// update proceeds; after it, FW_OLD means equal to the bundled version. FW_NOTUPD marks a
        /// VERSION=12345 line or, after the update, a version that differs.
        /// </summary>
        private const int FW_NOTUPD = 0x03;
        /// <summary>
        /// Card version strictly above the bundled one; the form is put in its finished state
        /// without updating, unless downgrade mode has mapped it to FW_OLD.
        /// </summary>
        private const int FW_NEW = 0x04;
        /// <summary>
        /// Shares the value 3 with FW_NOTUPD, so in the update handler the OTHER_CARD branch is
        /// also the one taken when CheckVersion01 ends with FW_NOTUPD.
        /// </summary>
        private const int OTHER_CARD = 0x03;
        /// <summary>
        /// CheckVersion01 returns this when a reinsertion prompt closes with anything other than
        /// UPDATE_END.
        /// </summary>
        private const int UPD_CANCEL = 0x07;
        /// <summary>
        /// CheckVersion01 returns this when the card is still not writable on the third reinsertion
        /// attempt.
        /// </summary>
        private const int DRV_INVALID = 0x08;
        /// <summary>
        /// CheckVersion01 returns one of these two when creating SD_WLAN or CONFIG throws; the
        /// drive's status after the failure decides which one.
        /// </summary>
        private const int FAILURE_WRITE_FILE = 0x14; // Write no permition
        private const int CARD_REMOVED = 0x15;

        // メッセージボタン種類
        private const int BUTTON_OK = 0x01;
        /// <summary>
        /// Button sets handed to UpdateStartForm through AlertMessage; callers test the result of
        /// the OK/Cancel set against "UPDATE_CANCEL".
        /// </summary>
        private const int BUTTON_OK_CANCEL = 0x02;

        // アイコンサイズ
        private const int ICON_INFORMATION = 0x00;
        /// <summary>
        /// Icon kinds handed to UpdateStartForm through AlertMessage.
        /// </summary>
        private const int ICON_EXCLAMATION = 0x01;
        private const int ICON_STOP = 0x02;
        //-------------------------------------------------------

        /// <summary>
        /// Form開始
        /// </summary>
        /// <param name="langcode">起動引数で指定された言語コード</param>
        public MainForm(string langcode)
        {
            // 起動引数の言語コードにて
            // 言語指定
            if (langcode == "ar")
            {
                // Direction is set before InitializeComponent, so the controls it adds are created
                // under the form's right-to-left setting.
                RightToLeftLayout = true;
                RightToLeft = System.Windows.Forms.RightToLeft.Yes;
            }
            else
            {
                RightToLeftLayout = false;
                RightToLeft = System.Windows.Forms.RightToLeft.No;
            }
            // Kept for Form1_Load's font rule and for every dialog opened later in the update.
            SelectLang = langcode;

            //InitializeComponent 作成
            InitializeComponent();

            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>
        /// Runs when the form first loads. It fills the message, label and button texts from
        /// StringManager, shrinks two fonts for Greek, replaces the designer picture with the
        /// embedded PNG and scans the command line for -downgrade.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // Puts the button back in its start-update role.
            update_complete = 0;

            // メッセージ文言設定
            lb_FormatMsg.Text = StringManager.GetMessage(ID_FWUPDATE_MESSAGE);
            lb_DriveSel.Text = StringManager.GetMessage("ID_DRIVE_SELECT_MESSAGE");
            bt_Update.Text = StringManager.GetMessage("ID_BTUPDATE_MESSAGE");
            // ギリシャ語の文字がレイアウトからはみ出さないように文字サイズを小さくする。
            if (SelectLang == "el")
            {
                // The button loses 1 point and the drive label 2 points, each keeping its font
                // family; a new Font object is assigned because Font sizes cannot be changed in
                // place.
                string strfont = bt_Update.Font.Name;
                float size = bt_Update.Font.Size;
                size = size - 1;
                bt_Update.Font = new Font(strfont, size);

                strfont = lb_DriveSel.Font.Name;
                size = lb_DriveSel.Font.Size;
                size = size - 2;
                lb_DriveSel.Font = new Font(strfont, size);
            }

            // フォームアイコン設定
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Manifest resource names are the namespace, a dot and the file name, so the same
            // prefix is used here as for the icon lookups further down.
            this.pictureBox1.Image = new Bitmap(assembly.GetManifestResourceStream(typeof(MainForm).Namespace + "." + ICON));

            // 起動引き数の解析
            m_drivePath = "";
            downgrademode = 0;
            // The array starts with the program path; only an argument equal to "-downgrade" sets
            // the mode, and scanning stops at the first one.
            String[] args = Environment.GetCommandLineArgs();
            foreach (String str in args)
            {
                if (str.CompareTo("-downgrade") == 0)
                {
                    downgrademode = 1;
                    break;
                }
            }
        }

        // -------------------------------------------------------
        // ドライブ情報収集部
        // -------------------------------------------------------
        private void DropDown(object sender, EventArgs e)
        {
            // Driveのパスをcb_DriveにSDカードのパスを登録する。
            uint ret;
            // DRV_FOUND refreshes the list and DRV_NOTHING clears it; any other value keeps the
            // previous entries.
            ret = m_chkDrv.init();
            if (ret == DriveManager.DRV_FOUND)
            {
                cb_Drive.Items.Clear();
                // The items are DriveManager's drive strings; the update code appends
                // "SD_WLAN/CONFIG" and similar paths straight onto the selected text.
                cb_Drive.Items.AddRange(m_chkDrv.m_sdDrives.ToArray());
            }
            else if (ret == DriveManager.DRV_NOTHING)
            {
                cb_Drive.Items.Clear();
            }
        }

        // -------------------------------------------------------
        // Update実施
        // -------------------------------------------------------
        private void bt_Format_Click(object sender, EventArgs e)
        {
            // At update_complete 1 the button reads OK and a click closes the form. Otherwise the
            // whole update runs synchronously on the UI thread. Every failure path shows a
            // message, re-enables the drive combo, its label and the button where it does so
            // explicitly, and returns; leftover files are removed only on the cancel paths of the
            // reinsertion prompts.
            if (update_complete == 0)
            {
                int Drvret;
                int ret;

                // Paths below are built by plain concatenation onto this text, so it has to end
                // with a separator, as a drive root like E:\ does.
                string ar_Drv = cb_Drive.Text;   // 選択されたドライブ名

                bt_Update.Text = StringManager.GetMessage("ID_BTUPDATE_MESSAGE");   // "Update"

                // Empty when nothing was picked or when a drop-down with no card drives cleared
                // the list.
                if (ar_Drv == "") // カードドライブがない
                {
                    AlertMessage(SelectLang, StringManager.GetMessage(ID_SELECT_SDCARD_DRIVE_WIN), BUTTON_OK, ICON_EXCLAMATION);
                    return;
                }

                // Any status other than CARD_WRITABLE stops here, with the message chosen from
                // that status.
                DriveManager.CardStatus st = m_chkDrv.CheckDrvEnable(ar_Drv);
                Console.WriteLine("CheckDrvEnable()=" + st);
                if (st != DriveManager.CardStatus.CARD_WRITABLE)
                {
                    // ファイル書込み失敗メッセージ表示
                    string messageText = GetFileWriteErrorMessage(st);
                    AlertMessage(SelectLang, messageText, BUTTON_OK, ICON_EXCLAMATION);
                    return;
                }

                // ディスクに空di容量があるかをチェック
                if (m_chkDrv.isEnoughFreeSpace(ar_Drv) == false)
                {
                    AlertMessage(SelectLang, StringManager.GetMessage("ID_DISK_FULL"), BUTTON_OK, ICON_EXCLAMATION);
                    return;
                }

                // "SD_WLAN/CONFIG"の "VERSION="を読み込みバージョンチェックを行う
                Drvret = CheckVersion01(ar_Drv);
                Console.WriteLine("CheckVersion01()=" + Drvret);

                // Only FW_OLD goes on to the update. Every other result shows its message, or for
                // FW_NEW switches the form to the finished state, and returns. A result that
                // matches no branch, such as VERSION_NO_DESCR, returns without any message.
                if (Drvret != FW_OLD)
                {
                    if (Drvret == FlashAir_V1)
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage("ID_VERCHECK_V1"), BUTTON_OK, ICON_EXCLAMATION);
                    }
                    else if (Drvret == OTHER_CARD)
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage(ID_VERCHECK_NOFA), BUTTON_OK, ICON_EXCLAMATION); // "No FlashAir Card→ファームウェアの更新対応ではありません"
                    }
                    else if (Drvret == FlashAir_W02)       // SPECみたいのは省く
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage("ID_VERCHECK_V2"), BUTTON_OK, ICON_EXCLAMATION);
                    }
                    else if (Drvret == FlashAir_W03)       // SPECみたいのは省く
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage("ID_VERCHECK_V3"), BUTTON_OK, ICON_EXCLAMATION);
                    }
                    else if (Drvret == FW_NEW)
                    {
                        // An already-newer card leaves the form exactly as a successful update
                        // does: drive controls disabled and the button turned into an OK that
                        // closes the form.
                        lb_FormatMsg.Text = StringManager.GetMessage(ID_VERCHECK_NEW);
                        cb_Drive.Enabled = false;
                        lb_DriveSel.Enabled = false;
                        bt_Update.Enabled = true;
                        update_complete = 1;
                        bt_Update.Text = StringManager.GetMessage("ID_OK");
                    }
                    else if (Drvret == UPD_CANCEL)
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                    }
                    else if (Drvret == DRV_INVALID)
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage(ID_VERCHECK_NOFA), BUTTON_OK, ICON_EXCLAMATION); // "No FlashAir Card→ファームウェアの更新対応ではありません"
                    }
                    else if (Drvret == FAILURE_WRITE_FILE)
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage("ID_FAILURE_FILE_WITE"), BUTTON_OK, ICON_EXCLAMATION);
                    }
                    else if (Drvret == CARD_REMOVED)
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage(ID_NO), BUTTON_OK, ICON_EXCLAMATION);
                    }

                    return;
                }

                // Continues unless the confirmation dialog returns UPDATE_CANCEL; from here on the
                // controls stay disabled until a failure path re-enables them.
                if (AlertMessage(SelectLang, StringManager.GetMessage("ID_FARMWARE_UPDATE_MESSAGE"), BUTTON_OK_CANCEL, ICON_INFORMATION) == "UPDATE_CANCEL")  // ここからFWの更新のフローです。アップデート中はFlashAirを取り外したりパソコンもスリープしなようにしてください。
                {
                    AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                    cb_Drive.Enabled = true;
                    bt_Update.Enabled = true;
                    lb_DriveSel.Enabled = true;
                    return;
                }
                cb_Drive.Enabled = false;
                bt_Update.Enabled = false;
                lb_DriveSel.Enabled = false;

                // ファームウェアの転送処理を実行する。
                try
                {
                    // Checked again because the card's state may have changed while the
                    // confirmation dialog was open.
                    DriveManager.CardStatus csts = m_chkDrv.CheckDrvEnable(ar_Drv);
                    if (csts != DriveManager.CardStatus.CARD_WRITABLE)
                    {
                        string messageText = GetFileWriteErrorMessage(csts);
                        AlertMessage(SelectLang, messageText, BUTTON_OK, ICON_EXCLAMATION);
                        cb_Drive.Enabled = true;
                        bt_Update.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        return;
                    }
                    int copyfile_no = 0;
                    // Any result other than FA_SUCCESS aborts with a message based on the drive's
                    // status at that moment; files copied before the failure stay on the card.
                    uint copyRetCode = CopyDirectory(ar_Drv, ref copyfile_no);  // Copy実行
                    Console.WriteLine("CopyDirectory() -Start-");

                    if (copyRetCode != FA_SUCCESS)
                    {
                        string messageText = GetFileWriteErrorMessage(ar_Drv);
                        AlertMessage(SelectLang, messageText, BUTTON_OK, ICON_EXCLAMATION);
                        cb_Drive.Enabled = true;
                        bt_Update.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        return;
                    }

                    Console.WriteLine("CopyDirectory() -End-");
                }
                catch (Exception)
                {
                    AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                    cb_Drive.Enabled = true;
                    bt_Update.Enabled = true;
                    lb_DriveSel.Enabled = true;

                    return;
                }

                // SDカード抜き差しをしてくれと画面表示する。
                // ------------------------------------------
                // ★★★  Card In/Out 1回目  ★★★
                // ------------------------------------------
                Console.WriteLine("Card In/Out - First time -");
                // The loop is bounded at 100 but ends by the third pass: a cancel returns, a
                // writable card breaks out, and a card that is still not writable when i is 2
                // returns, with 500 ms between attempts. The same pattern is used for the later
                // cycles.
                for (int i = 0; i < 100; i++)   // リセーブ(100回お情けのretry)
                {
                    Console.WriteLine("Count = " + i);
                    // Each pass builds a new prompt with the drive, the step text and the CONFIG
                    // path, reads its strParam after ShowDialog returns and disposes it.
                    SDCardInOutForm2 f = new SDCardInOutForm2(SelectLang, ar_Drv, StringManager.GetMessage("ID_SDCARD_REMOVE_WIN") + "(1/3)", StringManager.GetMessage("ID_INSERT_PUSH_OK"), ar_Drv + "SD_WLAN/CONFIG");
                    string retstr;
                    Assembly myiconassembly = Assembly.GetExecutingAssembly();
                    // A new Icon is built from the embedded ICON_NAME resource for every prompt.
                    f.Icon = new Icon(myiconassembly.GetManifestResourceStream(typeof(MainForm).Namespace + "." + ICON_NAME));   // アプリのアイコン
                    f.Text = StringManager.GetMessage(ID_APPNAME);  // Title名
                    f.MaximizeBox = false;
                    f.ShowDialog(this);
                    retstr = f.strParam;
                    f.Close();
                    f.Dispose();

                    Console.WriteLine("SDCardInOutForm1() result=" + retstr);

                    // Any strParam other than UPDATE_END, null included, is handled as a cancel.
                    if (retstr != "UPDATE_END") // キャンセル
                    {
                        Console.WriteLine("UPDATE_CANCEL");

                        Console.WriteLine("FileDelete() - Start -");
                        // Rollback runs only when the card is writable. Mode 0 removes every file
                        // this tool placed, fwupdate.fbn included, and rewrites CONFIG from
                        // CONFIG3.
                        if (m_chkDrv.CheckDrvEnable(ar_Drv) == DriveManager.CardStatus.CARD_WRITABLE)
                        {
                            FileDelete(ar_Drv, 0);
                        }
                        Console.WriteLine("FileDelete() - End -");

                        retstr = AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                        cb_Drive.Enabled = true;
                        bt_Update.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        // Clearing the text makes the user pick the drive again before another
                        // attempt.
                        cb_Drive.Text = "";
                        return;
                    }
                    else
                    {
                        // The reinserted card has to be writable before the 30-second wait and the
                        // file changes that follow.
                        DriveManager.CardStatus retval = m_chkDrv.CheckDrvEnable(ar_Drv);
                        if (retval == DriveManager.CardStatus.CARD_WRITABLE)
                        {
                            break;
                        }

                        if (i == 2)
                        {
                            string messageText = GetFileWriteErrorMessage(retval);
                            AlertMessage(SelectLang, messageText, BUTTON_OK, ICON_EXCLAMATION);
                            cb_Drive.Enabled = true;
                            bt_Update.Enabled = true;
                            lb_DriveSel.Enabled = true;
                            return;
                        }
                        Thread.Sleep(500);
                    }
                }

                Console.WriteLine("Wait 30[s] -start-");
                // Blocks for about 31 seconds while the dialog counts up; sleep suppression is
                // left at its default of true.
                ProgressBarDidplay(SelectLang, StringManager.GetMessage(ID_APPNAME), StringManager.GetMessage("ID_FWUPDATE_UPDATE_PREPARATION"), FA_FWUPDATE_WAIT30S);

                Console.WriteLine("Wait 30[s] -end-");

                // 書き込み権限があることを確認する。
                // 書き込みができる場合のみファイル削除を行う。
                Console.WriteLine("FileDelete() - Start -");

                // The card must be writable and SD_WLAN\CONFIG must exist before FileDelete mode 1
                // removes the copied files except fwupdate.fbn and rewrites CONFIG from CONFIG3.
                DriveManager.CardStatus csts2 = m_chkDrv.CheckDrvEnable(ar_Drv);
                if (csts2 == DriveManager.CardStatus.CARD_WRITABLE)
                {
                    ret = CheckUpdateConfig(ar_Drv);
                    if (ret != -1)
                    {
                        ret = FileDelete(ar_Drv, 1); // ファイルを削除
                    }
                }
                else
                {
                    ret = -1;
                }

                // -1 comes from a non-writable card, a missing CONFIG or a FileDelete failure. The
                // message is chosen from csts2, which is CARD_WRITABLE in the last two cases and
                // so gives the write-failure text.
                if (ret == -1)
                {
                    string messageText = GetFileWriteErrorMessage(csts2);
                    AlertMessage(SelectLang, messageText, BUTTON_OK, ICON_EXCLAMATION);
                    cb_Drive.Enabled = true;
                    lb_DriveSel.Enabled = true;
                    bt_Update.Enabled = true;
                    return;
                }

                Console.WriteLine("FileDelete() - End -");

                // ***************************************************************************
                // ファームウェアファイルを書き込んだ後、CONFIG,BCONFIGを同じフォルダから持ってきて上書き
                // Flasairを更新完了した状態にしてから継続する。

                // ソフトによって書き換わるの、CONFIG（２か所書かれてる）ので、
                // 先にCONFIGを書き換えてからそれをソフトに読ませて、
                // 出来上がったものを書き込む。
                try
                {
                    // Takes the first manifest resource whose name ends in CONFIG2, the
                    // configuration written over SD_WLAN/CONFIG at this step.
                    var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                    string resourcename = "";
                    foreach (var asmname in assembly.GetManifestResourceNames())
                    {
                        if (asmname.EndsWith("CONFIG2"))
                        {
                            resourcename = asmname;
                            break;
                        }
                    }
                    Stream strm = assembly.GetManifestResourceStream(resourcename);
                    // Copied byte by byte onto the card's CONFIG, which is then marked hidden
                    // again.
                    string strFilePath = ar_Drv + "SD_WLAN/CONFIG";

                    /// 書き込みファイルストリーム
                    var st2 = new System.IO.FileStream(strFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                    // OpenOrCreate keeps an existing file's length, and FileMode.Create fails on a
                    // hidden file, so the old content is cut off here.
                    st2.SetLength(0);
                    int intCnt;
                    /// 内容をコピーする
                    while ((intCnt = strm.ReadByte()) != -1)
                        st2.WriteByte((byte)intCnt);

                    st2.Close();
                    strm.Close();

                    var hidden = System.IO.FileAttributes.Hidden;
                    System.IO.File.SetAttributes(strFilePath, hidden);

                    // **************  BCONFIGコピー
                    {
                        // BCONFIG is looked up by its exact manifest name and written to
                        // SD_WLAN/CONFIG_, which every FileDelete mode removes again.
                        var strm3 = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(MainForm).Namespace + "." + "BCONFIG");

                        string strFilePath2 = System.IO.Path.Combine(ar_Drv, @"SD_WLAN/CONFIG_");

                        var st22 = new System.IO.FileStream(strFilePath2, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                        int intCnt2;
                        // 内容をコピーする
                        while ((intCnt2 = strm3.ReadByte()) != -1)
                            st22.WriteByte((byte)intCnt2);

                        st22.Close();
                        strm3.Close();
                        hidden = System.IO.FileAttributes.Hidden;
                        System.IO.File.SetAttributes(strFilePath2, hidden);
                    }
                    // **************  fwupdateコピー
                    var assembly2 = System.Reflection.Assembly.GetExecutingAssembly();
                    string resourcename2 = "";
                    foreach (var asmname2 in assembly2.GetManifestResourceNames())
                    {
                        // The two suffix tests pick the resource named fwupdate.fbn and skip
                        // variants such as NFC1_UPD_fwupdate.fbn, which also end in fwupdate.fbn.
                        if (!asmname2.EndsWith("_fwupdate.fbn") && asmname2.EndsWith("fwupdate.fbn"))
                        {
                            resourcename2 = asmname2;
                            break;
                        }
                    }
                    Stream strm2 = assembly2.GetManifestResourceStream(resourcename2);
                    // Written to the drive root, where FileDelete and the later delete step look
                    // for it.
                    string strFilePath3 = ar_Drv + System.IO.Path.DirectorySeparatorChar + "fwupdate.fbn";

                    /// 書き込みファイルストリーム
                    var st3 = new System.IO.FileStream(strFilePath3, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                    // An image left by an earlier run stays after FileDelete mode 1, so it is cut off.
                    st3.SetLength(0);
                    int intCnt3;
                    /// 内容をコピーする
                    while ((intCnt3 = strm2.ReadByte()) != -1)
                        st3.WriteByte((byte)intCnt3);

                    st3.Close();
                    strm2.Close();
                }
                catch (System.Exception ex)
                {
                    {
                        // Any of the three writes failing lands here; whatever was already written
                        // stays on the card, and the message depends on the drive's current
                        // status.
                        Console.WriteLine("Copying failed. CONFIG, BCONFIG, fwupdate.fbn");
                        Console.WriteLine("  {0}", ex.Message);

                        // 書き込みエラーメッセージ表示
                        string messageText2 = GetFileWriteErrorMessage(ar_Drv);
                        AlertMessage(SelectLang, messageText2, BUTTON_OK, ICON_EXCLAMATION);
                        cb_Drive.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        bt_Update.Enabled = true;
                        return;
                    }
                }
                // ******************************************************************************************

                // ------------------------------------------
                // ★★★  Card In/Out 2回目  ★★★
                // ------------------------------------------
                Console.WriteLine("Card In/Out - Second time -");
                // Second reinsertion cycle with the same three-pass pattern as the first, now with
                // CONFIG, CONFIG_ and fwupdate.fbn in place.
                for (int i = 0; i < 100; i++)   // (100回お情けのretry)
                {
                    SDCardInOutForm2 f = new SDCardInOutForm2(SelectLang, ar_Drv,
                                                              StringManager.GetMessage("ID_SDCARD_REMOVE_WIN") + "(2/3)",
                                                              StringManager.GetMessage("ID_INSERT_PUSH_OK"), ar_Drv + "SD_WLAN/CONFIG");
                    string retstr;
                    Assembly myiconassembly = Assembly.GetExecutingAssembly();
                    f.Icon = new Icon(myiconassembly.GetManifestResourceStream(typeof(MainForm).Namespace + "." + ICON_NAME));   // アプリのアイコン
                    f.Text = StringManager.GetMessage(ID_APPNAME);  // Title名
                    f.MaximizeBox = false;
                    f.ShowDialog(this);
                    retstr = f.strParam;
                    f.Close();
                    f.Dispose();

                    if (retstr != "UPDATE_END") // キャンセル
                    {
                        Console.WriteLine("UPDATE_CANCEL");

                        Console.WriteLine("FileDelete() - Start -");
                        if (m_chkDrv.CheckDrvEnable(ar_Drv) == DriveManager.CardStatus.CARD_WRITABLE)
                        {
                            FileDelete(ar_Drv, 0);
                        }
                        Console.WriteLine("FileDelete() - End -");

                        retstr = AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                        cb_Drive.Enabled = true;
                        bt_Update.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        cb_Drive.Text = "";
                        return;
                    }
                    else
                    {
                        DriveManager.CardStatus retval = m_chkDrv.CheckDrvEnable(ar_Drv);
                        if (retval == DriveManager.CardStatus.CARD_WRITABLE)
                        {
                            break;
                        }

                        if (i == 2)
                        {
                            string messageText = GetFileWriteErrorMessage(retval);
                            AlertMessage(SelectLang, messageText, BUTTON_OK, ICON_EXCLAMATION);
                            cb_Drive.Enabled = true;
                            bt_Update.Enabled = true;
                            lb_DriveSel.Enabled = true;
                            return;
                        }
                        Thread.Sleep(500);
                    }
                }
                Console.WriteLine("Wait {0}[s] -start-", FA_FWUPDATE_WAIT_INSR_RMV_2ND);
                // Waits about 61 seconds after the second reinsertion before asking for the third.
                ProgressBarDidplay(SelectLang, @StringManager.GetMessage(ID_APPNAME), @StringManager.GetMessage("ID_FWUPDATE_UPDATE"), FA_FWUPDATE_WAIT_INSR_RMV_2ND);
                Console.WriteLine("Wait {0}[s] -end-", FA_FWUPDATE_WAIT_INSR_RMV_2ND);

                // ------------------------------------------
                // ★★★  Card In/Out 3回目  ★★★
                // ------------------------------------------
                Console.WriteLine("Card In/Out - Third time -");
                // Same pattern again, except that a write-protected card fails at once instead of
                // after three tries, and a third non-writable pass reports that no card was found.
                for (int i = 0; i < 100; i++)   // (100回お情けのretry)
                {
                    SDCardInOutForm2 f = new SDCardInOutForm2(SelectLang, ar_Drv,
                                                            StringManager.GetMessage("ID_SDCARD_REMOVE_WIN") + "(3/3)",
                                                            StringManager.GetMessage("ID_INSERT_PUSH_OK"), ar_Drv + "SD_WLAN/CONFIG");
                    string retstr;
                    Assembly myiconassembly = Assembly.GetExecutingAssembly();
                    f.Icon = new Icon(myiconassembly.GetManifestResourceStream(typeof(MainForm).Namespace + "." + ICON_NAME));   // アプリのアイコン
                    f.Text = StringManager.GetMessage(ID_APPNAME);  // Title名
                    f.MaximizeBox = false;
                    f.ShowDialog(this);
                    retstr = f.strParam;
                    f.Close();
                    f.Dispose();

                    if (retstr != "UPDATE_END") // キャンセル
                    {
                        Console.WriteLine("UPDATE_CANCEL");

                        Console.WriteLine("FileDelete() - Start -");
                        if (m_chkDrv.CheckDrvEnable(ar_Drv) == DriveManager.CardStatus.CARD_WRITABLE)
                        {
                            FileDelete(ar_Drv, 0);
                        }
                        Console.WriteLine("FileDelete() - End -");

                        retstr = AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                        cb_Drive.Enabled = true;
                        bt_Update.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        cb_Drive.Text = "";
                        return;
                    }
                    else
                    {
                        DriveManager.CardStatus retval = m_chkDrv.CheckDrvEnable(ar_Drv);
                        if (retval == DriveManager.CardStatus.CARD_WRITABLE)
                        {
                            break;
                        }

                        // Write protect ? -> message and return
                        if (retval == DriveManager.CardStatus.CARD_WRITE_PROTECT)
                        {
                            AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                            cb_Drive.Enabled = true;
                            bt_Update.Enabled = true;
                            lb_DriveSel.Enabled = true;
                            return;
                        }

                        if (i == 2)
                        {
                            AlertMessage(SelectLang, StringManager.GetMessage(ID_NO), BUTTON_OK, ICON_EXCLAMATION);
                            cb_Drive.Enabled = true;
                            bt_Update.Enabled = true;
                            lb_DriveSel.Enabled = true;
                            return;
                        }
                        Thread.Sleep(500);
                    }
                }
                // 「fwupdate.fbn」を削除する。
                string updfile = System.IO.Path.Combine(ar_Drv, "fwupdate.fbn");
                // Deleted only if it exists; a failed delete aborts with a message based on the
                // drive's current status.
                if (System.IO.File.Exists(updfile))
                {
                    try
                    {
                        System.IO.File.Delete(updfile);
                    }
                    catch (Exception excpt)
                    {
                        Console.WriteLine("fwupdate.fbn delete fault: " + excpt.Message);
                        string messageText = GetFileWriteErrorMessage(ar_Drv);
                        AlertMessage(SelectLang, messageText, BUTTON_OK, ICON_EXCLAMATION);
                        cb_Drive.Enabled = true;
                        bt_Update.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        return;
                    }
                }
                // Configから"update fwupdate.fbn"を削除する
                string r;
                // Rebuilds CONFIG without any line containing "COMMAND=update ". The other lines
                // are collected with CRLF endings, written to a hidden SD_WLAN/tmpCONFIG, and that
                // file is copied over CONFIG and then deleted.
                string cnt = ar_Drv + "SD_WLAN/CONFIG";
                string newcnt = "";
                if (System.IO.File.Exists(cnt))
                {
                    System.IO.StreamReader sr;
                    try
                    {
                        // A read failure aborts with the generic update error before CONFIG is
                        // touched.
                        sr = new System.IO.StreamReader(cnt);
                        while ((r = sr.ReadLine()) != null)
                        {
                            if (r.IndexOf("COMMAND=update ") == -1)    // もしリストにあるコマンド名称が含まれていればスキップ、
                            {
                                // Every kept line gets a CRLF, so the rebuilt file always ends
                                // with one, and an empty result is written when every line
                                // matched.
                                newcnt = newcnt + r + "\r\n"; // なければ新しいと内容のファイル保存に保存しておく。
                            }
                        }
                        sr.Close();
                    }
                    catch (Exception excpt)
                    {
                        Console.WriteLine("Error!!! " + excpt.Message);
                        AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                        cb_Drive.Enabled = true;
                        bt_Update.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        return;
                    }

                    // 作成
                    string newPath = ar_Drv + @"SD_WLAN/tmpCONFIG";

                    // tmpCONFIG is removed and then re-created empty, so the appending
                    // StreamWriter below starts from an empty file.
                    if (System.IO.File.Exists(newPath))
                    {
                        // 中身を削除
                        System.IO.File.Delete(newPath);
                    }

                    System.IO.FileAttributes attributes;

                    try
                    {
                        System.IO.FileStream fs = System.IO.File.Create(newPath);
                        if (fs != null)
                        {
                            fs.Close();
                        }
                    }
                    catch (Exception)
                    {
                        AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                        cb_Drive.Enabled = true;
                        lb_DriveSel.Enabled = true;
                        bt_Update.Enabled = true;
                        return;
                    }

                    System.IO.StreamWriter sw = new System.IO.StreamWriter(newPath, true);

                    sw.Write(newcnt);
                    sw.Close();

                    attributes = System.IO.FileAttributes.Hidden;
                    System.IO.File.SetAttributes(newPath, attributes);

                    // コンバートされたCONFIGファイルを置き換える
                    System.IO.File.Delete(cnt);
                    // CONFIG was deleted just before, so the copy recreates it from tmpCONFIG;
                    // overwrite is set anyway.
                    System.IO.File.Copy(newPath, cnt, true);

                    // 作ったものを削除
                    System.IO.File.Delete(newPath);
                }
                else
                {
                    // A missing CONFIG at this point ends the run with the generic error.
                    AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                    cb_Drive.Enabled = true;
                    lb_DriveSel.Enabled = true;
                    bt_Update.Enabled = true;
                    return;
                }
                //---------------------------------------------------------------

                // 再起動から10秒後にVerチェックを行うの☆
                Console.WriteLine("Wait 10[s] -start-");
                // Waits about 11 seconds before the version is read back.
                ProgressBarDidplay(SelectLang, StringManager.GetMessage(ID_APPNAME), StringManager.GetMessage("ID_VERSION_CHECK2"), FA_FWUPDATE_WAIT10S);

                Console.WriteLine("Wait 10[s] -end-");

                // FW_OLD means CONFIG now shows exactly the bundled version, which counts as
                // success. FW_NOTUPD starts a fourth reinsertion loop. Anything else, including no
                // recognised VERSION line, ends in the error state with every control disabled.
                ret = CONFIG_VerCheck(cnt);
                if (ret == FW_OLD)
                {
                    lb_FormatMsg.Text = StringManager.GetMessage("ID_FWUPDATE_END");
                    cb_Drive.Enabled = false;
                    bt_Update.Enabled = true;
                    lb_DriveSel.Enabled = false;
                    update_complete = 1;
                    bt_Update.Text = StringManager.GetMessage("ID_OK");
                }
                else if (ret == FW_NOTUPD)
                {
                    // Up to three passes. A cancel rolls back with FileDelete mode 2, which
                    // deletes none of the listed files but rewrites CONFIG from CONFIG3 and
                    // removes CONFIG_. A writable card gets a wait of about 31 seconds and a new
                    // version check.
                    for (int i = 0; i < 100; i++)   // お情けのretry
                    {
                        // ------------------------------------------
                        // ★★★  Card In/Out 4回目  ★★★
                        // ------------------------------------------
                        SDCardInOutForm2 f = new SDCardInOutForm2(SelectLang, ar_Drv,
                                                                StringManager.GetMessage("ID_INSERT_PUSH_OK"),
                                                                StringManager.GetMessage("ID_RE_INSERT"), ar_Drv + "SD_WLAN/CONFIG");
                        string retstr;
                        Assembly myiconassembly = Assembly.GetExecutingAssembly();
                        f.Icon = new Icon(myiconassembly.GetManifestResourceStream(typeof(MainForm).Namespace + "." + ICON_NAME));   // アプリのアイコン
                        f.Text = StringManager.GetMessage(ID_APPNAME);  // Title名
                        f.MaximizeBox = false;
                        f.ShowDialog(this);
                        retstr = f.strParam;
                        f.Close();
                        f.Dispose();

                        if (retstr != "UPDATE_END") // キャンセル
                        {
                            if (m_chkDrv.CheckDrvEnable(ar_Drv) == DriveManager.CardStatus.CARD_WRITABLE)
                            {
                                FileDelete(ar_Drv, 2);
                            }

                            retstr = AlertMessage(SelectLang, StringManager.GetMessage("ID_FWUPDATE_ERROR"), BUTTON_OK, ICON_STOP);
                            cb_Drive.Enabled = true;
                            bt_Update.Enabled = true;
                            lb_DriveSel.Enabled = true;
                            return;
                        }
                        else
                        {
                            if (m_chkDrv.CheckDrvEnable(ar_Drv) == DriveManager.CardStatus.CARD_WRITABLE)
                            {
                                // 再起動から30秒後にVerチェックを行うの☆
                                Console.WriteLine("Wait 30[s] -start-");
                                ProgressBarDidplay(SelectLang, StringManager.GetMessage(ID_APPNAME), StringManager.GetMessage("ID_VERSION_CHECK2"), FA_FWUPDATE_WAIT30S);

                                Console.WriteLine("Wait 30[s] -end-");
                                ret = CONFIG_VerCheck(cnt);
                                if (ret == FW_OLD)
                                {
                                    lb_FormatMsg.Text = StringManager.GetMessage("ID_FWUPDATE_END");
                                    cb_Drive.Enabled = false;
                                    bt_Update.Enabled = true;
                                    lb_DriveSel.Enabled = false;
                                    update_complete = 1;
                                    bt_Update.Text = StringManager.GetMessage("ID_OK");
                                    return;
                                }
                                else if (i == 2)
                                {
                                    // Third mismatching check: the form is left with the error
                                    // text and all controls disabled, so only closing the window
                                    // is left.
                                    lb_FormatMsg.Text = StringManager.GetMessage("ID_FWUPDATE_ERROR");
                                    cb_Drive.Enabled = false;
                                    bt_Update.Enabled = false;
                                    lb_DriveSel.Enabled = false;
                                    return;
                                }
                            }
                            else
                            {
                                // A non-writable card is tried again after 500 ms and is reported
                                // as missing on the third pass.
                                if (i == 2)
                                {
                                    AlertMessage(SelectLang, StringManager.GetMessage(ID_NO), BUTTON_OK, ICON_EXCLAMATION);
                                    cb_Drive.Enabled = true;
                                    bt_Update.Enabled = true;
                                    lb_DriveSel.Enabled = true;
                                    return;
                                }
                                Thread.Sleep(500);
                            }
                        }
                    }
                }
                else
                {
                    // Reached for VERSION_NO_DESCR, meaning CONFIG has neither the F15DBW3BW4
                    // prefix nor VERSION=12345 after the update.
                    lb_FormatMsg.Text = StringManager.GetMessage("ID_FWUPDATE_ERROR");
                    cb_Drive.Enabled = false;
                    bt_Update.Enabled = false;
                    lb_DriveSel.Enabled = false;
                }
            }
            else
            {
                // The button's second role, once update_complete is 1.
                Close();
            }
        }

        //
        // ファイルロック情報ファイル "CONFIG" の中身を削除し中身なしでドライブ上に作る。
        // ファーム更新ファイルを削除し、更新中に作られたフォルダを削除する。
        //
        private int FileDelete(string drive, int delmode)  // ファイル削除
        {
            // Every path is built from cb_Drive.Text, while drive is used only for the writability
            // check; the callers pass the same combo text.
            string ar_Drv = cb_Drive.Text;

            // Index 23 has to stay fwupdate.fbn, because mode 1 keeps that file by cutting the
            // count to 23.
            string[] rem_file = new string[24];

            int remove_no;
            int i;
            // A drive that is not writable skips every step and still returns FA_SUCCESS.
            if (m_chkDrv.CheckDrvEnable(drive) == DriveManager.CardStatus.CARD_WRITABLE)
            {
                // delete files
                if (delmode < 2)
                {
                    // Mode 0 deletes all 24 entries, mode 1 the first 23 and mode 2 none. Files
                    // that don't exist are skipped, and the first delete that throws returns -1,
                    // leaving the later entries in place.
                    rem_file[0] = ar_Drv + "SD_WLAN/CONFIG";
                    rem_file[1] = ar_Drv + "00files.txt";
                    rem_file[2] = ar_Drv + "SD_WLAN/auto.png";
                    rem_file[3] = ar_Drv + "SD_WLAN/BCONFIG";
                    rem_file[4] = ar_Drv + "SD_WLAN/Set.htm";
                    rem_file[5] = ar_Drv + "SD_WLAN/backup.htm";
                    rem_file[6] = ar_Drv + "SD_WLAN/bg.png";
                    rem_file[7] = ar_Drv + "SD_WLAN/dcim.png";
                    rem_file[8] = ar_Drv + "SD_WLAN/folder.png";
                    rem_file[9] = ar_Drv + "SD_WLAN/general.js";
                    rem_file[10] = ar_Drv + "SD_WLAN/lang.js";
                    rem_file[11] = ar_Drv + "SD_WLAN/manual.png";
                    rem_file[12] = ar_Drv + "SD_WLAN/movie.png";
                    rem_file[13] = ar_Drv + "SD_WLAN/other.png";
                    rem_file[14] = ar_Drv + "SD_WLAN/photo.png";
                    rem_file[15] = ar_Drv + "SD_WLAN/phtshare.htm";
                    rem_file[16] = ar_Drv + "SD_WLAN/song.png";
                    rem_file[17] = ar_Drv + "SD_WLAN/stpicpth.htm";
                    rem_file[18] = ar_Drv + "SD_WLAN/text.png";
                    rem_file[19] = ar_Drv + "SD_WLAN/welcome.htm";
                    rem_file[20] = ar_Drv + "SD_WLAN/1xsize_parts.png";
                    rem_file[21] = ar_Drv + "SD_WLAN/2xsize_parts.png";
                    rem_file[22] = ar_Drv + "SD_WLAN/photoshare_imge.png";
                    rem_file[23] = ar_Drv + "fwupdate.fbn";
                    remove_no = 24;

                    if (delmode == 1)
                    {
                        remove_no = 23;
                    }

                    for (i = 0; i < remove_no; i++)
                    {
                        if (System.IO.File.Exists(rem_file[i]))
                        {
                            try
                            {
                                System.IO.File.Delete(rem_file[i]);
                            }
                            catch (Exception excpt)
                            {
                                Console.WriteLine(excpt.Message);

                                return -1;
                            }
                        }
                    }
                }

                // write CONFIG
                Assembly assembly = Assembly.GetExecutingAssembly();
                // In every mode CONFIG is rebuilt from the first resource ending in CONFIG3. The
                // old file is deleted first, so the new one holds only the resource's bytes, and
                // it is then hidden.
                string resourcename = "";
                foreach (string asmname in assembly.GetManifestResourceNames())
                {
                    if (asmname.EndsWith("CONFIG3"))
                    {
                        resourcename = asmname;
                        break;
                    }
                }
                string strFilePath = ar_Drv + "SD_WLAN/CONFIG";
                Stream strm = assembly.GetManifestResourceStream(resourcename);

                try
                {
                    if (System.IO.File.Exists(strFilePath))
                    {
                        System.IO.File.Delete(strFilePath);
                    }

                    var fst2 = new System.IO.FileStream(strFilePath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);

                    int intCnt2;
                    while ((intCnt2 = strm.ReadByte()) != -1)
                        fst2.WriteByte((byte)intCnt2);

                    fst2.Close();
                    strm.Close();

                    var hidden = System.IO.FileAttributes.Hidden;
                    System.IO.File.SetAttributes(strFilePath, hidden);
                }
                catch (Exception)
                {
                    return -1;
                }

                // delete CONFIG_
                {
                    // CONFIG_ is removed if present; a failure here returns -1 even though CONFIG
                    // has already been rewritten.
                    string strFilePath2 = System.IO.Path.Combine(ar_Drv, @"SD_WLAN/CONFIG_");

                    try
                    {
                        if (System.IO.File.Exists(strFilePath2))
                        { 
                            System.IO.File.Delete(strFilePath2);
                        }
                    }
                    catch (Exception)
                    {
                        return -1;
                    }
                }
            }

            // Zero both after success and when the drive was not writable.
            return FA_SUCCESS;
        }

        /// <summary>
        /// Shows a modeless progress dialog and blocks the calling thread while it steps Value from
        /// 0 through progress_time, sleeping one second per step, so a count of 10 takes about 11
        /// seconds. The dialog also gets the combo's drive path and the sleep-suppression flag.
        /// </summary>
        private void ProgressBarDidplay(string language, string title, string message, int progress_time, bool drvSleepSuppress = true) // プログレスバー表示
        {
            Console.WriteLine("[{0}] start.", MethodBase.GetCurrentMethod().Name);
            Console.WriteLine("  title            = {0}", title);
            Console.WriteLine("  message          = {0}", message);
            Console.WriteLine("  progress_time    = {0}", progress_time);
            Console.WriteLine("  drvSleepSuppress = {0}", drvSleepSuppress.ToString());

            FAProgressBarDialog pbDialog = new FAProgressBarDialog();
            pbDialog.Title = title;
            pbDialog.Maximum = progress_time;
            pbDialog.Minimum = 0;
            pbDialog.LangCode = language;
            pbDialog.Value = 0;
            pbDialog.SDDrivePath = cb_Drive.Text;
            pbDialog.SDSleepSuppress = drvSleepSuppress;
            pbDialog.Show(this);

            pbDialog.Message = message;

            // n second
            for (int i = 0; i <= progress_time; i++)
            {
                pbDialog.Value = i;
                Thread.Sleep(1000);
            }

            pbDialog.Close();
            Console.WriteLine("[{0}] end.", MethodBase.GetCurrentMethod().Name);
        }

        private void DropDownClose(object sender, EventArgs e)
        {
            // Keeps the text that was chosen when the drop-down closed.
            m_drivePath = cb_Drive.Text;
        }

        /// <summary>
        /// Creates DCIM/100__CYSALIN and SD_WLAN when absent and writes every embedded resource not
        /// excluded below. Returns FA_SUCCESS or COPYFILE_ERROR. Files written before a failure
        /// stay on the card.
        /// </summary>
        public uint CopyDirectory(string st_Drv, ref int ngnum)   //ドライブに更新ファイル7コピー
        {
            uint retCode = FA_SUCCESS;
            int cnt = 0;

            // Progress dialog with FA_FILECOPY_NUM steps and sleep suppression off; it is closed
            // on every path before the method returns.
            var dlg = new FAProgressBarDialog();
            dlg.Title = StringManager.GetMessage(ID_APPNAME);
            dlg.Maximum = FA_FILECOPY_NUM;
            dlg.Minimum = 0;
            dlg.LangCode = SelectLang;
            dlg.Value = 0;
            dlg.SDSleepSuppress = false;
            dlg.Show(this);
            dlg.Message = StringManager.GetMessage("ID_FARMWARE_UPDATE_MESSAGE_COPY");

            try
            {
                // DCIM/100__CYSALIN receives FA000001.JPG; SD_WLAN is marked hidden only when this
                // call creates it.
                String st_path1 = System.IO.Path.Combine(st_Drv, @"DCIM/100__CYSALIN");
                // folder = DCIM/100__CYSALIN 作成
                if (!System.IO.Directory.Exists(@st_path1))
                {
                    System.IO.Directory.CreateDirectory(@st_path1);
                }

                String st_path2 = System.IO.Path.Combine(st_Drv, "SD_WLAN");
                // folder = SD_WLAN 作成
                if (!System.IO.Directory.Exists(@st_path2))
                {
                    System.IO.Directory.CreateDirectory(@st_path2);
                    System.IO.File.SetAttributes(@st_path2, System.IO.FileAttributes.Hidden);
                }

                // 更新ファイルイメージをドライブにコピー
                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                String pathString;

                // ドライブのSD_WLANフォルダにファイルをコピー
                int ii = 0;
                // Failures while copying are caught here, failures while creating the directories
                // by the outer catch; both give COPYFILE_ERROR.
                try
                {
                    // Skipped are the .resources tables, the CONFIG2, CONFIG3 and fwupdate.fbn
                    // images written by later steps, the NFC variants, the icons and the PNG,
                    // chkdsk.bat and yes.txt; every other resource is copied.
                    foreach (string resource in assembly.GetManifestResourceNames())
                    {
                        if (resource.EndsWith(".resources"))
                            continue;
                        if (resource.EndsWith("CONFIG2"))
                            continue;
                        if (resource.EndsWith("fwupdate.fbn"))   // "fwupdate.fbn"
                            continue;
                        if (resource.EndsWith("CONFIG3"))
                            continue;

                        if (resource.EndsWith("NFC1_UPD_CONFIG"))
                            continue;
                        if (resource.EndsWith("NFC1_UPD_fwupdate.fbn"))   // "fwupdate.fbn"
                            continue;
                        if (resource.EndsWith("NFC2_UPD_CONFIG"))
                            continue;
                        if (resource.EndsWith("NFC2_UPD_fwupdate.fbn"))   // "fwupdate.fbn"
                            continue;
                        if (resource.EndsWith("NFC_VER_CONFIG"))
                            continue;
                        if (resource.EndsWith("NFC_VER_CHK_CONFIG"))
                            continue;

                        if (resource.EndsWith(ICON_NAME))
                            continue;

                        if (resource.EndsWith("nfc_64.ico"))
                            continue;
                        if (resource.EndsWith(ICON))
                            continue;
                        if (resource.EndsWith("NFC_icon_128.png"))
                            continue;
                        if (resource.EndsWith("chkdsk.bat"))
                            continue;
                        if (resource.EndsWith("yes.txt"))
                            continue;

                        //00files.txt はドライブルートに作成
                        if (resource.IndexOf("00files.txt") >= 0)
                        {
                            pathString = st_Drv;
                        }
                        else if (resource.IndexOf("fwupdate.fbn") >= 0)
                        {
                            pathString = st_Drv;
                        }
                        // ドライブ/DCIM/100__CYSALIN/FA000001.JPG生成
                        else if (resource.IndexOf("FA000001.JPG") >= 0)
                        {
                            pathString = st_path1;
                        }
                        else
                        {
                            pathString = st_path2;
                        }

                        Stream strm = assembly.GetManifestResourceStream(resource);
                        int intCnt;
                        // The file name is the manifest name minus the namespace prefix, e.g.
                        // "FAFWUpdateTool.lang.js" becomes "lang.js". 00files.txt goes to the
                        // root, FA000001.JPG to DCIM/100__CYSALIN, and everything else to SD_WLAN.
                        string filepath = System.IO.Path.Combine(pathString, resource.Replace(typeof(MainForm).Namespace + "." , "" ));

                        // 属性情報が読み込み専用なら、書き込み属性に変更（上書き時の不具合回避）
                        System.IO.FileInfo fileInfo = new System.IO.FileInfo(filepath);

                        // A read-only copy from an earlier run is set to Normal first, because
                        // File.Delete refuses read-only files.
                        if (System.IO.File.Exists(filepath))
                        {
                            if ((fileInfo.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly)
                            {
                                fileInfo.Attributes = System.IO.FileAttributes.Normal;
                            }

                            System.IO.File.Delete(filepath);
                        }

                        /// 書き込みファイルストリーム
                        using (var st = new System.IO.FileStream(filepath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                        {
                            /// 内容をコピーする
                            while ((intCnt = strm.ReadByte()) != -1)
                                st.WriteByte((byte)intCnt);
                        }
                        strm.Close();

                        // ii counts the files written; it drives the progress bar and appears in
                        // the error log.
                        dlg.Value = ii + 1;
                        ii++;

                        // ドライブ/DCIM/100__CYSALIN/FA000001.JPG生成時に、更新不可属性( Read only )を付与する
                        if (filepath.IndexOf("FA000001.JPG") >= 0)
                        {
                            // FA000001.JPG is made read-only after writing, which the attribute
                            // check above undoes on the next run.
                            System.IO.FileInfo co2 = new System.IO.FileInfo(filepath);
                            co2.Attributes = System.IO.FileAttributes.ReadOnly;
                        }
                    }

                    // 隠し属性追加
                    System.IO.File.SetAttributes(System.IO.Path.Combine(st_path2, "CONFIG"), System.IO.FileAttributes.Hidden);

                }
                catch (Exception excpt)
                {
                    Console.WriteLine(" CopyDirectory(i={0}) COPYFILE_ERROR", ii);
                    Console.WriteLine("  {0}", excpt.Message);

                    retCode = COPYFILE_ERROR;
                }

                ngnum = cnt;

            }
            catch (Exception excpt)
            {
                Console.WriteLine(" CopyDirectory() Create directory error");
                Console.WriteLine("  {0}", excpt.Message);

                retCode = COPYFILE_ERROR;
            }

            dlg.Close();
            // Repaints the main form once the progress dialog has closed.
            this.Refresh();

            return retCode;
        }

        /// <summary>
        /// Writes one line of a process's redirected output to the console; the signature matches
        /// the Process.OutputDataReceived event handler.
        /// </summary>
        static void OutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            Console.WriteLine(outLine.Data);     // 標準出力表示
        }

        /// <summary>
        /// Classifies the card for the update handler. A CONFIG with a recognised VERSION line
        /// returns that result directly. Otherwise the card is prepared and up to three
        /// reinsertions are requested, with CONFIG read again after each writable one while the
        /// result stays FW_NOTUPD. Example: no CONFIG and no SD_WLAN gives a hidden directory and a
        /// CONFIG written from CONFIG3; after a reinsertion and about 11 seconds, a CONFIG_V1Check
        /// result of FW_OLD is returned.
        /// </summary>
        private int CheckVersion01(string drvname)    // バージョンチェック
        {
            int ret = VERSION_NO_DESCR;
            int ret2;
            // no_config 1 means a reinsertion is needed. no_dir then selects the preparation: 0
            // writes CONFIG from CONFIG3 and creates SD_WLAN if it is missing, 1 appends a VERSION
            // line, and 2 writes nothing.
            int no_config = 0;
            int no_dir = 0;
            // Becomes 0 only when this call created SD_WLAN, so the cleanup below removes only a
            // directory it made.
            int copysuccess = 1;

            string fnm = drvname + "SD_WLAN/CONFIG";
            string dnm = drvname + "SD_WLAN";

            if (System.IO.File.Exists(fnm))
            {
                ret2 = CONFIG_V1Check(fnm);

                // These five results need no reinsertion and are returned as read, except that
                // downgrade mode turns FW_NEW into FW_OLD at the end.
                if (ret2 == FlashAir_V1 || ret2 == FW_OLD || ret2 == FW_NEW || ret2 == FlashAir_W02 || ret2 == FlashAir_W03)
                {
                    ret = ret2;
                }
                else if (ret2 == FW_NOTUPD)
                {
                    // A VERSION=12345 line is already present, so only a reinsertion is asked for.
                    no_config = 1;
                    no_dir = 2;
                }
                else
                {
                    no_config = 1;
                    no_dir = 1;
                }
            }
            else
            {
                no_config = 1;
                no_dir = 0;
            }

            if (no_config == 1)    // VERSIONがないって確認なので、CONFIGに12345を記入のち、カードを抜き差し。
            {
                if (no_dir == 0)
                {
                    if (!(System.IO.Directory.Exists(dnm)))
                    {
                        try
                        {
                            System.IO.Directory.CreateDirectory(dnm);
                            System.IO.File.SetAttributes(dnm, System.IO.FileAttributes.Hidden);     // 隠し属性付加
                            copysuccess = 0;
                        }
                        catch (Exception excpt)
                        {
                            Console.WriteLine(excpt.Message);
                            // 書き込みエラーメッセージ表示
                            var drv = Path.GetPathRoot(dnm);
                            // The status of the drive root decides between CARD_REMOVED, for an
                            // invalid or removed card, and FAILURE_WRITE_FILE.
                            DriveManager.CardStatus csts = m_chkDrv.CheckDrvEnable(drv);
                            if (csts == DriveManager.CardStatus.CARD_INVALID || csts == DriveManager.CardStatus.CARD_REMOVED)
                            {
                                ret = CARD_REMOVED;
                            }
                            else
                            {
                                ret = FAILURE_WRITE_FILE;
                            }
                            return ret;
                        }
                    }

                    Assembly assembly = Assembly.GetExecutingAssembly();
                    string resourcename = "";
                    foreach (string asmname in assembly.GetManifestResourceNames())
                    {
                        if (asmname.EndsWith("CONFIG3"))
                        {
                            resourcename = asmname;
                            break;
                        }
                    }
                    Stream strm = assembly.GetManifestResourceStream(resourcename);
                    {
                        int intCnt;
                        System.IO.FileStream st;

                        try
                        {
                            // Reached only when CONFIG did not exist, so OpenOrCreate makes a new
                            // file and nothing old remains after the copy.
                            st = new System.IO.FileStream(fnm, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write);
                        }
                        catch (Exception)
                        {
                            Console.WriteLine(" CopyDirectory() Exception ERROR!!!");

                            // 書き込みエラーメッセージ表示
                            var drv = Path.GetPathRoot(dnm);
                            DriveManager.CardStatus csts = m_chkDrv.CheckDrvEnable(drv);
                            // Unlike the directory case above, only CARD_REMOVED maps to
                            // CARD_REMOVED here; CARD_INVALID gives FAILURE_WRITE_FILE.
                            ret = (csts == DriveManager.CardStatus.CARD_REMOVED) ? CARD_REMOVED : FAILURE_WRITE_FILE;
                            return ret;
                        }

                        while ((intCnt = strm.ReadByte()) != -1)
                            st.WriteByte((byte)intCnt);

                        st.Close();
                        strm.Close();
                        var hidden = System.IO.FileAttributes.Hidden;
                        System.IO.File.SetAttributes(fnm, hidden);     // 隠し属性付加
                    }
                }
                else if (no_dir == 1)
                {
                    // The appended line starts with VERSION=12345, so the next CONFIG_V1Check
                    // returns FW_NOTUPD unless the card has rewritten CONFIG by then.
                    System.IO.File.AppendAllText(fnm, "\r\nVERSION=1234567890123456\r\n");
                }

                // card instchk

                // ------------------------------------------
                // ★★★  Card In/Out 0回目  ★★★
                // ------------------------------------------
                for (int i = 0; i < 3; i++)
                {
                    // Up to three prompts. A cancel returns UPD_CANCEL at once, and only a
                    // writable card leads to the wait and the re-read.
                    SDCardInOutForm2 f = new SDCardInOutForm2(SelectLang, drvname,
                                                                StringManager.GetMessage("ID_VERSION_CHECK_INOUT") + "\n" + StringManager.GetMessage("ID_SDCARD_REMOVE_WIN"),
                                                                StringManager.GetMessage("ID_INSERT_PUSH_OK"), drvname + "SD_WLAN/CONFIG");
                    string retstr;
                    Assembly myiconassembly = Assembly.GetExecutingAssembly();
                    f.Icon = new Icon(myiconassembly.GetManifestResourceStream(typeof(MainForm).Namespace + "." + ICON_NAME));   // アプリのアイコン
                    f.Text = StringManager.GetMessage(ID_APPNAME);  // Title名
                    f.MaximizeBox = false;
                    f.ShowDialog(this);
                    retstr = f.strParam;
                    f.Close();
                    f.Dispose();

                    if (retstr != "UPDATE_END") // キャンセル
                    {
                        ret = UPD_CANCEL;   // 書き込みキャンセルエラー
                        return ret;
                    }
                    else
                    {
                        // After a writable reinsertion the method waits about 11 seconds and reads
                        // CONFIG again. FW_NOTUPD asks for another reinsertion, and any other
                        // result ends the loop as the new ret.
                        if (m_chkDrv.CheckDrvEnable(drvname) == DriveManager.CardStatus.CARD_WRITABLE)
                        {
                            // 再起動から10秒後にVerチェックを行うの☆
                            Console.WriteLine("Wait 10[s] -start-");
                            ProgressBarDidplay(SelectLang, @StringManager.GetMessage(ID_APPNAME), @StringManager.GetMessage("ID_VERSION_CHECK2"), FA_FWUPDATE_WAIT10S);

                            Console.WriteLine("Wait 10[s] -end-");

                            ret2 = CONFIG_V1Check(fnm);
                            ret = ret2;
                            if (ret2 == FW_NOTUPD)
                            {
                                continue;
                            }
                            break;
                        }
                        else
                        {
                            // Not writable on the third pass returns DRV_INVALID; earlier passes
                            // sleep 500 ms and prompt again.
                            if (i == 2)
                            {
                                ret = DRV_INVALID;  // SDカードのドライブが取り外されました。
                                return ret;
                            }
                            Thread.Sleep(500);
                        }
                    }
                }
            }

            // Still FW_NOTUPD after the loop. A CONFIG written by this call is deleted, and
            // SD_WLAN is removed if this call created it; Directory.Delete without recursion works
            // only on an empty directory, which is why CONFIG goes first.
            if (ret == FW_NOTUPD)    // 12345だったらフォルダ削除しやる。
            {
                if (no_dir == 0 && System.IO.File.Exists(fnm))
                {
                    System.IO.File.Delete(fnm);     // 一旦消す
                }

                if (copysuccess == 0 && System.IO.Directory.Exists(dnm))
                {
                    System.IO.Directory.Delete(dnm);
                }
            }

            // Downgrade mode sends a card with a higher version through the update as if it were
            // older.
            if (downgrademode == 1 && ret == FW_NEW)
                ret = FW_OLD;

            return ret;
        }

        /// <summary>
        /// Reads CONFIG line by line, and the first line that starts with one of five VERSION=
        /// prefixes decides the result; with none of them, VERSION_NO_DESCR is returned. Callers
        /// check that the file exists before calling.
        /// </summary>
        private int CONFIG_V1Check(string confname) // V1.フォルダ確認処理
        {
            int ret = VERSION_NO_DESCR;

            System.IO.StreamReader sr = new System.IO.StreamReader(confname);
            string readLine;
            // SYSTEM INFO.
            while ((readLine = sr.ReadLine()) != null)
            {
                if (readLine.IndexOf("VERSION=F15DBW3BW4") == 0)       // Ver.=F15D BW3BW4であるか？
                {
                    ret = FW_OLD;

                    string[] cfver = new string[3];
                    int ii = 0;

                    // Substring(17) starts at the last character of the 18-character prefix, and
                    // the dot-separated parts are joined and parsed. VERSION=F15DBW3BW4.00.03
                    // gives "4.00.03", then "40003", then 40003. A fourth part is ignored, fewer
                    // than three parts throw IndexOutOfRangeException, and a join that doesn't
                    // parse leaves ii at 0.
                    cfver = readLine.Substring(17).Split('.');
                    int.TryParse((cfver[0] + cfver[1] + cfver[2]), out ii);

                    Console.WriteLine("-----------------------------------------");
                    Console.WriteLine(" Now Version = {0}", ii);
                    Console.WriteLine("-----------------------------------------");

                    // Strictly greater than the bundled version gives FW_NEW; equal or lower gives
                    // FW_OLD, which lets the update proceed.
                    if (ii > FWData.GetVersion(0))
                    {
                        ret = FW_NEW;
                        break;
                    }
                    else
                    {
                        ret = FW_OLD;
                        break;
                    }
                }
                else if (readLine.IndexOf("VERSION=FA9CAW3AW3") == 0)  // Flashair BW3A7? W-03
                {
                    ret = FlashAir_W03;    // カードは違います。
                    Console.WriteLine(" Detect Flashair W-03");
                    break;
                }
                else if (readLine.IndexOf("VERSION=F19BAW3AW2") == 0)  // Flashairカード W-02
                {
                    ret = FlashAir_W02;    // Flashとはしている。
                    Console.WriteLine(" Detect Flashair W-02");
                    break;
                }
                else if (readLine.IndexOf("VERSION=F24A6W3AW1") == 0)  // Flashairカード 旧V1
                {
                    ret = FlashAir_V1;    // Flashとはしている。
                    Console.WriteLine(" Detect Flashair V1");
                    break;
                }
                else if (readLine.IndexOf("VERSION=12345") == 0)   // Flashairカード V1.バージョン未記入
                {
                    ret = FW_NOTUPD;    // FlashとはしているがVer.情報不明。
                    Console.WriteLine(" Detect Flashair(VERSION=12345)");
                    break;
                }
            }
            sr.Close();

            return ret;
        }

        /// <summary>
        /// Post-update check. The first F15DBW3BW4 line, parsed as in CONFIG_V1Check, gives FW_OLD
        /// only when it equals FWData.GetVersion(0), and FW_NOTUPD otherwise. A VERSION=12345 line
        /// gives FW_NOTUPD, and no such line gives VERSION_NO_DESCR; the other card prefixes are
        /// not looked for here.
        /// </summary>
        private int CONFIG_VerCheck(string confname) // "VERSION=" チェック
        {
            Console.WriteLine("[" + DateTime.Now.ToString() + "] " + MethodBase.GetCurrentMethod().ToString());

            int ret = VERSION_NO_DESCR;

            System.IO.StreamReader sr = new System.IO.StreamReader(confname);
            string readLine;
            // SYSTEM INFO.
            while ((readLine = sr.ReadLine()) != null)
            {
                if (readLine.IndexOf("VERSION=F15DBW3BW4") == 0)       // Ver.=F15D BW3BW4であるか？
                {

                    string[] cfver = new string[3];
                    int ii = 0;
                    cfver = readLine.Substring(17).Split('.');
                    int.TryParse((cfver[0] + cfver[1] + cfver[2]), out ii);

                    // The test is equality, so a card left at any other version, a higher one
                    // included, counts as not updated.
                    if (ii == FWData.GetVersion(0))
                    {
                        ret = FW_OLD;
                        Console.WriteLine("-----------------------------------------");
                        Console.WriteLine(" Updated Version = {0}  ---> OK !!!", ii);
                        Console.WriteLine("-----------------------------------------");
                        break;
                    }
                    else
                    {
                        ret = FW_NOTUPD;
                        Console.WriteLine("-----------------------------------------");
                        Console.WriteLine(" Updated Version = {0}  ---> NG !!!", ii);
                        Console.WriteLine("-----------------------------------------");
                        break;
                    }
                }
                else if (readLine.IndexOf("VERSION=12345") == 0)   // Flashairカード V1.バージョン未記入
                {
                    ret = FW_NOTUPD;    // 更新が行われていない。
                    break;
                }
            }
            sr.Close();

            return ret;
        }

        /// <summary>
        /// Empty handler; it never cancels closing.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        /// <summary>
        /// Shows UpdateStartForm modally with the application title and the embedded icon, then
        /// returns its strParam, which callers compare with "UPDATE_CANCEL". The lang argument is
        /// not read; SelectLang is passed to the form instead.
        /// </summary>
        private string AlertMessage(string lang, string text, int btn_ns, int icon) // アラームメッセージ表示
        {
            UpdateStartForm f = new UpdateStartForm(SelectLang, text, icon, btn_ns);
            string retstr;

            f.Text = StringManager.GetMessage(ID_APPNAME);  // Title名  // icon
            string myiconfilename = typeof(MainForm).Namespace + "." + ICON_NAME;
            Assembly myiconassembly = Assembly.GetExecutingAssembly();
            f.Icon = new Icon(myiconassembly.GetManifestResourceStream(myiconfilename));   // アプリのアイコン
            f.MaximizeBox = false;
            f.ShowDialog(this);
            retstr = f.strParam;
            f.Close();
            f.Dispose();

            return retstr;
        }

        // ファイル書き込み失敗のメッセージを取得する
        // cardSts : カード状態
        private string GetFileWriteErrorMessage(DriveManager.CardStatus cardSts)
        {
            // A status not listed in the switch keeps this no-card key.
            var key = "ID_NOFLASHAIR_WIN"; // "該当カードが見つかりません。"

            switch (cardSts)
            {
                // The write-failure text is used when the card is write-protected and also when it
                // reports writable, which after a failed write means the write itself failed.
                case DriveManager.CardStatus.CARD_WRITABLE:
                case DriveManager.CardStatus.CARD_WRITE_PROTECT:
                    // ファイル書き込み失敗
                    key = "ID_FAILURE_FILE_WITE"; //ファイルの書込みに失敗しました。書込み権限のないファイルやフォルダにアクセスしていないか確認してください。
                    break;
                case DriveManager.CardStatus.CARD_INVALID:
                case DriveManager.CardStatus.CARD_REMOVED:
                    // カードが見つからない
                    key = "ID_NOFLASHAIR_WIN"; // "該当カードが見つかりません。"
                    break;
            }

            return StringManager.GetMessage(key);
        }

        // ファイル書き込み失敗のメッセージを取得する
        // drv : drive 名
        private string GetFileWriteErrorMessage(string drv)
        {
            // Queries the drive's status at call time, so the message reflects the card's state
            // after the failure.
            DriveManager.CardStatus cardSts = m_chkDrv.CheckDrvEnable(drv);

            return GetFileWriteErrorMessage(cardSts);
        }

        //------------------------------------------------------------------
        // ファームウェア更新用ファイルが存在するかを判定する。
        // 戻り値
        //   0  : 正常
        //   -1 : 異常
        //------------------------------------------------------------------
        private int CheckUpdateConfig(string drv)
        {
            int ret = -1;
            // Tests only that SD_WLAN\CONFIG exists under drv: 0 when present, -1 when absent,
            // without reading the file.
            if (System.IO.File.Exists(System.IO.Path.Combine(drv, @"SD_WLAN\CONFIG")))
            {
                ret = 0;
            }

            return ret;
        }
    }
}

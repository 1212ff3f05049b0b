/*
 * Runs the built exe in a fresh app domain for each test and inspects the main window it opens:
 * its texts and image sizes, how a language folder beside the exe changes layout and fonts, and
 * what /log writes. A callback registered in that domain before Main starts records values with
 * SetData when the message loop first goes idle. It then closes the window so ExecuteAssembly
 * returns.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace FAFWUpdateTool.Tests
{
    // Job 1: Program.Main opens the main window; language folders and /log.
    public class StartTests
    {
        private static readonly string ExeDir = AppDomain.CurrentDomain.BaseDirectory;

        // Runs the exe as its users do, in an app domain of its own (Program reads the exe's place
        // from the entry assembly), and returns what the window it opened showed.
        private static AppDomain RunProgram(params string[] args)
        {
            // ExecuteAssembly runs on this thread, so its UI culture is saved and restored for the
            // tests that follow.
            CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
            AppDomain domain = AppDomain.CreateDomain("exe", null, new AppDomainSetup { ApplicationBase = ExeDir });
            try
            {
                // The Idle handler must be registered before ExecuteAssembly, which blocks until
                // the window is closed.
                domain.DoCallBack(LookAtWindow);
                domain.ExecuteAssembly(Path.Combine(ExeDir, "FAFWUpdateTool.exe"), args);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = culture;
            }
            // The domain is not unloaded, so callers can still read what LookAtWindow stored.
            return domain;
        }

        // Runs inside the exe's domain: notes what the main window shows once it is idle, then closes it.
        private static void LookAtWindow()
        {
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Unsubscribing first keeps the handler to a single run.
                Application.Idle -= idle;
                MainForm f = Application.OpenForms.OfType<MainForm>().First();
                AppDomain d = AppDomain.CurrentDomain;
                d.SetData("title", f.Text);
                foreach (string name in new[] { "lb_FormatMsg", "lb_DriveSel", "bt_Update" })
                {
                    d.SetData(name, Harness.Find(f, name).Text);
                    d.SetData(name + ".size", Harness.Find(f, name).Font.Size);
                }
                d.SetData("picture", ((PictureBox)Harness.Find(f, "pictureBox1")).Image.Size);
                d.SetData("icon", f.Icon.Size);
                d.SetData("rtl", f.RightToLeft == RightToLeft.Yes && f.RightToLeftLayout);
                // Written to the console so the /log test can find this line in the log.
                Console.WriteLine("from the window");
                f.Close();
            };
            Application.Idle += idle;
        }

        [Fact]
        public void StartOpensMainWindowWithItsTexts()
        {
            AppDomain exe = RunProgram();

            foreach (var text in new[] { new[] { "ID_APPNAME_FA", "title" }, new[] { "ID_FWUPDATE_MESSAGE_WIN_FA", "lb_FormatMsg" },
                                         new[] { "ID_DRIVE_SELECT_MESSAGE", "lb_DriveSel" }, new[] { "ID_BTUPDATE_MESSAGE", "bt_Update" } })
            {
                Assert.NotNull(exe.GetData(text[1]));
                Assert.Equal(Harness.Msg(text[0]), exe.GetData(text[1]));
            }
            // Expects a 128 by 128 picture, a 64 by 64 window icon and a left-to-right layout.
            Assert.Equal(new Size(128, 128), exe.GetData("picture"));
            Assert.Equal(new Size(64, 64), exe.GetData("icon"));
            Assert.Equal(false, exe.GetData("rtl"));
        }

        [Fact]
        public void LanguageFolderMirrorsArabicAndShrinksGreekFonts()
        {
            AppDomain normal = RunProgram();
            AppDomain arabic, greek;
            // An empty "ar" or "el" folder beside the exe is enough to change the run. Each is
            // deleted in finally, so later runs see none.
            Directory.CreateDirectory(Path.Combine(ExeDir, "ar"));
            try
            {
                arabic = RunProgram();
            }
            finally
            {
                Directory.Delete(Path.Combine(ExeDir, "ar"));
            }
            Directory.CreateDirectory(Path.Combine(ExeDir, "el"));
            try
            {
                greek = RunProgram();
            }
            finally
            {
                Directory.Delete(Path.Combine(ExeDir, "el"));
            }

            Assert.Equal(true, arabic.GetData("rtl"));
            // Example: if bt_Update uses 9 points normally, the Greek run must show 8, and
            // lb_DriveSel must show two points less, while lb_FormatMsg keeps its size.
            Assert.Equal((float)normal.GetData("bt_Update.size") - 1, greek.GetData("bt_Update.size"));
            Assert.Equal((float)normal.GetData("lb_DriveSel.size") - 2, greek.GetData("lb_DriveSel.size"));
            Assert.Equal(normal.GetData("lb_FormatMsg.size"), greek.GetData("lb_FormatMsg.size"));
        }

        [Fact]
        public void LogOptionAppendsToLogBesideExe()
        {
            string log = Path.Combine(ExeDir, "FAFWUpdateTool.log");
            File.WriteAllText(log, "earlier run\n");

            RunProgram("/log");

            string[] lines = File.ReadAllLines(log);
            // The log is deleted before asserting, so a failure does not leave it for the next
            // run.
            File.Delete(log);
            Assert.Equal("earlier run", lines[0]);
            Assert.Matches(@"^===== .+ =====$", lines[2]);
            Assert.Equal("from the window", lines[3]);
        }
    }
}

/*
 * Two WinForms dialog tests. One runs the reinsertion prompt modally and uses its own timer to
 * delete the config file partway through. The other shows progress dialogs with sleep suppression
 * on and reads their private timer fields by reflection.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FAFWUpdateTool.Tests
{
    // The reinsertion prompt, and job 7: the progress dialog keeps the card awake during the waits.
    public class DialogTests
    {
        [Fact]
        public void PromptEnablesOkOnlyOnceConfigIsGone()
        {
            string config = Path.GetTempFileName();
            var f = new SDCardInOutForm2("en", "/", "pull it out", "put it back", config);
            bool okWhileThere = true, okWhenGone = false;
            string textWhileThere = null, textWhenGone = null;
            int ticks = 0;
            // At 700 ms, tick 2 lands near 1.4 s, after the form's 500 ms poll has run with the
            // file present. Tick 4 lands near 2.8 s, after several polls with the file gone.
            var timer = new Timer { Interval = 700 };
            timer.Tick += (s, e) =>
            {
                ticks++;
                if (ticks == 2)
                {
                    okWhileThere = Harness.Find(f, "bt_OK").Enabled;
                    textWhileThere = Harness.Find(f, "lb_Message").Text;
                    File.Delete(config);
                }
                else if (ticks == 4)
                {
                    okWhenGone = Harness.Find(f, "bt_OK").Enabled;
                    textWhenGone = Harness.Find(f, "lb_Message").Text;
                    ((Button)Harness.Find(f, "bt_OK")).PerformClick();
                }
            };
            timer.Start();
            // ShowDialog returns only when the OK click on tick 4 closes the form, and the test
            // timer keeps ticking inside its modal loop.
            f.ShowDialog();
            timer.Dispose();

            Assert.False(okWhileThere);
            Assert.Equal("pull it out", textWhileThere);
            Assert.True(okWhenGone);
            Assert.Equal("put it back", textWhenGone);
            Assert.Equal("UPDATE_END", f.strParam);
        }

        [Fact]
        public void ProgressDialogRunsSleepTimerForDriveLetterAndClosesOnLinuxPath()
        {
            FieldInfo sleepTimer = typeof(FAProgressBarDialog).GetField("m_sleepTimer", BindingFlags.NonPublic | BindingFlags.Instance);
            FieldInfo timer = typeof(SDCardSleepSuppressTimer).GetField("m_Timer", BindingFlags.NonPublic | BindingFlags.Instance);
            Exception failure = null;
            System.Threading.ThreadExceptionEventHandler onError = (s, e) => failure = e.Exception;
            // Exceptions reported through Application.ThreadException during Show, Value or Close
            // are kept, and there must be none.
            Application.ThreadException += onError;
            // The temp folder and "E:\" are expected to differ: only the drive-letter path should
            // leave m_Timer set after Show.
            foreach (string drive in new[] { Path.GetTempPath(), "E:\\" })
            {
                var dlg = new FAProgressBarDialog { Maximum = 2, SDDrivePath = drive, SDSleepSuppress = true };
                dlg.Show();
                var running = (SDCardSleepSuppressTimer)sleepTimer.GetValue(dlg);
                bool started = timer.GetValue(running) != null;
                dlg.Value = 1;
                dlg.Close();

                Assert.Equal(drive == "E:\\", started);
                Assert.Null(timer.GetValue(running));
            }
            Application.ThreadException -= onError;
            Assert.Null(failure);
        }
    }
}

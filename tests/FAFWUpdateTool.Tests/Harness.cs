/*
 * Drives a shown MainForm as a user would, with a card folder under the temp directory that the
 * stubs/card script creates, removes and inserts. A 100 ms WinForms timer keeps calling Answer,
 * which takes the newest visible modal dialog not yet handled. Alerts are recorded and confirmed,
 * and the reinsertion prompt is led through remove, insert and OK, with hooks to cancel or to act
 * before insertion. A failure there is stored and checked by Update once the click returns. Tests
 * run one at a time because they share open forms, the exe folder and mounts.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FAFWUpdateTool.Tests
{
    // Drives MainForm as a user does, with the stand-in card of stubs/card: a WinForms timer answers
    // every dialog that the Update button opens (pull the card out, put it back, press OK).
    class Harness : IDisposable
    {
        public readonly string Card;
        public readonly MainForm Form;
        public readonly List<string> Alerts = new List<string>();
        public int Prompts;
        public string ConfirmWith = "bt_OK";   // "bt_OK", "bt_Cancel" or null to close the window
        /// <summary>
        /// Prompts count from 1, so the default 0 never cancels.
        /// </summary>
        public int CancelAtPrompt;
        public Action<int> BeforeInsert = prompt => { };

        private readonly Timer timer = new Timer { Interval = 100 };
        /// <summary>
        /// Forms already handled, so a later tick never clicks the same dialog again.
        /// </summary>
        private readonly HashSet<Form> answered = new HashSet<Form>();
        private Form prompt;
        private Exception failure;

        public Harness(string version)
        {
            Card = Path.Combine(Path.GetTempPath(), "fafw-" + Guid.NewGuid().ToString("N")) + "/";
            if (version != null)
            {
                CardCmd("new", version);
            }
            Form = new MainForm("en");
            Form.Show();
            timer.Tick += Answer;
            timer.Start();
        }

        public static string Msg(string id)
        {
            return StringManager.GetMessage(id);
        }

        public static Control Find(Control parent, string name)
        {
            return parent.Controls.Find(name, true)[0];
        }

        public Control this[string name]
        {
            get { return Find(Form, name); }
        }

        public string File(string path)
        {
            return Path.Combine(Card, path);
        }

        public string[] CardFiles()
        {
            return Directory.Exists(Card) ? Directory.GetFiles(Card, "*", SearchOption.AllDirectories) : new string[0];
        }

        public void Update(string drive)
        {
            // PerformClick runs the update synchronously, and any dialogs it opens run their own
            // modal loops, where the harness timer keeps answering.
            this["cb_Drive"].Text = drive;
            ((Button)this["bt_Update"]).PerformClick();
            Assert.Null(failure);
        }

        public void CardCmd(string cmd, params string[] args)
        {
            Run("bash", Stub, cmd, Card, string.Join(" ", args));
        }

        public static void Run(string file, params string[] args)
        {
            // Arguments are joined with spaces and not quoted, so callers quote anything that must
            // stay one argument.
            var p = Process.Start(new ProcessStartInfo(file, string.Join(" ", args)) { UseShellExecute = false });
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
        }

        // Mounts a file or folder read-only over itself while the action runs; root ignores the
        // read-only attribute.
        public static void ReadOnly(string path, Action action)
        {
            Run("mount", "--bind", path, path);
            Run("mount", "-o", "remount,ro,bind", path);
            try
            {
                action();
            }
            finally
            {
                Run("umount", path);
            }
        }

        private static string Stub
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up through parent folders from the test binaries until one holds
                // stubs/card.
                while (!System.IO.File.Exists(Path.Combine(dir, "stubs/card")))
                {
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                }
                return Path.Combine(dir, "stubs/card");
            }
        }

        private void Answer(object sender, EventArgs e)
        {
            Form dlg = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && f.Modal && !answered.Contains(f));
            try
            {
                if (dlg is UpdateStartForm)
                {
                    answered.Add(dlg);
                    Alerts.Add(Find(dlg, "lb_Message").Text);
                    // A one-button alert is always confirmed with OK. ConfirmWith applies only
                    // when Cancel is shown, and null closes the window, which leaves its default
                    // result.
                    string button = Find(dlg, "bt_Cancel").Visible ? ConfirmWith : "bt_OK";
                    if (button == null)
                    {
                        dlg.Close();
                    }
                    else
                    {
                        ((Button)Find(dlg, button)).PerformClick();
                    }
                }
                else if (dlg is SDCardInOutForm2)
                {
                    if (dlg != prompt)
                    {
                        prompt = dlg;
                        Prompts++;
                    }
                    if (Prompts == CancelAtPrompt)
                    {
                        answered.Add(dlg);
                        ((Button)Find(dlg, "bt_Cancel")).PerformClick();
                    }
                    else if (!Find(dlg, "bt_OK").Enabled)
                    {
                        // While OK is disabled, the card is removed once, and later ticks find the
                        // folder gone and wait for the prompt to notice.
                        if (Directory.Exists(Card))
                        {
                            CardCmd("remove");
                        }
                    }
                    else
                    {
                        answered.Add(dlg);
                        // Runs before insert and gets the prompt's number, so a test can change
                        // the card first.
                        BeforeInsert(Prompts);
                        CardCmd("insert");
                        ((Button)Find(dlg, "bt_OK")).PerformClick();
                    }
                }
            }
            catch (Exception ex)
            {
                failure = ex;
                // Closing the dialog ends its modal loop, so the click returns and Update can
                // report the stored failure.
                dlg.Close();
            }
        }

        public void Dispose()
        {
            // The timer is disposed first, so Answer cannot fire while the form and folders are
            // torn down.
            timer.Dispose();
            Form.Dispose();
            string card = Card.TrimEnd('/');
            foreach (string dir in new[] { card, card + ".removed" })
            {
                if (Directory.Exists(dir))
                {
                    foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                    {
                        // Attributes are reset so a read-only file cannot stop the recursive
                        // delete.
                        System.IO.File.SetAttributes(f, FileAttributes.Normal);
                    }
                    Directory.Delete(dir, true);
                }
            }
            System.IO.File.Delete(card + ".firmware");
        }
    }
}

/*
 * Drives the update form through a harness that stands in for a card folder, counts reinsertion
 * prompts and collects alerts. Tests steer a run through BeforeInsert, CancelAtPrompt and
 * ConfirmWith, which act on the card before a reinsertion or answer a dialog. Each test builds a
 * fresh Harness in a using block and calls Update with the card path. It then checks alerts,
 * prompt count, control texts and the files left on the card. Expected file contents come from the
 * embedded resources read by Resource.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace FAFWUpdateTool.Tests
{
    // Jobs 4 to 6: the version gate, the update with its three reinsertions, and a cancel at a prompt.
    public class UpdateTests
    {
        /// <summary>
        /// Card version below 00.04, the version a finished update writes into CONFIG, so the
        /// version gate lets the update go ahead.
        /// </summary>
        private const string OldCard = "F15DBW3BW4.00.03";

        [Fact]
        public void UpdateTakesOldCardToBundledVersionAndOkCloses()
        {
            using (var h = new Harness(OldCard))
            {
                // A longer image left at the root by an earlier, aborted run.
                File.WriteAllText(h.File("fwupdate.fbn"), Resource("fwupdate.fbn") + "VERSION=F15DBW3BW4.00.02\r\n");
                // Captured at prompt 2 from the folder the harness keeps for a removed card, so it
                // holds the image as written before the second reinsertion; it stays null if
                // prompt 2 never comes.
                string image = null;
                h.BeforeInsert = prompt =>
                {
                    if (prompt == 2)
                    {
                        image = File.ReadAllText(h.Card.TrimEnd('/') + ".removed/fwupdate.fbn");
                    }
                };
                h.Update(h.Card);

                Assert.Equal(new[] { Harness.Msg("ID_FARMWARE_UPDATE_MESSAGE") }, h.Alerts);
                Assert.Equal(3, h.Prompts);
                Assert.Equal(Harness.Msg("ID_FWUPDATE_END"), h["lb_FormatMsg"].Text);
                Assert.Equal(Harness.Msg("ID_OK"), h["bt_Update"].Text);
                // Equality rather than containment proves the longer stale image was replaced
                // whole; writing over it from the start would leave its extra VERSION line at the
                // end.
                Assert.Equal(Resource("fwupdate.fbn"), image);
                string config = File.ReadAllText(h.File("SD_WLAN/CONFIG"));
                Assert.Contains("VERSION=F15DBW3BW4.00.04\r\n", config);
                // After the third reinsertion the update command is gone from CONFIG and the image
                // is gone from the root.
                Assert.DoesNotContain("COMMAND=update", config);
                Assert.False(File.Exists(h.File("fwupdate.fbn")));

                // The second press lands on the button now labelled OK, so it closes the form
                // instead of starting another update.
                h.Update(h.Card);
                Assert.True(h.Form.IsDisposed);
            }
        }

        [Fact]
        public void FailedWriteOfUpdateFilesStopsBeforeSecondReinsertion()
        {
            using (var h = new Harness(OldCard))
            {
                // A read-only image left at the root by an earlier run.
                string image = h.File("fwupdate.fbn");
                File.WriteAllText(image, "VERSION=" + OldCard + "\r\n");
                // The image stays read-only for the whole run, so writing the update files fails
                // after the first reinsertion and no second prompt follows.
                Harness.ReadOnly(image, () => h.Update(h.Card));

                Assert.Equal(1, h.Prompts);
                Assert.Equal(new[] { Harness.Msg("ID_FARMWARE_UPDATE_MESSAGE"), Harness.Msg("ID_FAILURE_FILE_WITE") }, h.Alerts);
                // Both controls are enabled again so another card or another attempt can be
                // chosen.
                Assert.True(h["bt_Update"].Enabled && h["cb_Drive"].Enabled);
            }
        }

        [Fact]
        public void CardNotYetAtNewVersionIsAskedForFourthReinsertion()
        {
            using (var h = new Harness(OldCard))
            {
                string card = h.Card.TrimEnd('/');
                // Before prompts 1 to 3 the image the card should take is deleted, so its version
                // stays old. Before prompt 4 the .firmware file reports 00.04, and only then is
                // the update treated as finished.
                h.BeforeInsert = prompt =>
                {
                    if (prompt < 4)
                    {
                        File.Delete(card + ".removed/fwupdate.fbn");    // the card does not take the image yet
                    }
                    else
                    {
                        File.WriteAllText(card + ".firmware", "F15DBW3BW4.00.04\n");
                    }
                };
                h.Update(h.Card);

                Assert.Equal(4, h.Prompts);
                Assert.Equal(Harness.Msg("ID_FWUPDATE_END"), h["lb_FormatMsg"].Text);
                Assert.Equal(Harness.Msg("ID_OK"), h["bt_Update"].Text);
            }
        }

        [Fact]
        public void CancelAtFirstReinsertionRemovesPlacedFilesAndResetsConfig()
        {
            using (var h = new Harness(OldCard))
            {
                // Cancelling at the first prompt must undo what was placed on the card before it.
                h.CancelAtPrompt = 1;
                h.Update(h.Card);

                Assert.Equal(new[] { Harness.Msg("ID_FARMWARE_UPDATE_MESSAGE"), Harness.Msg("ID_FWUPDATE_ERROR") }, h.Alerts);
                Assert.False(File.Exists(h.File("00files.txt")));
                Assert.False(File.Exists(h.File("SD_WLAN/BCONFIG")));
                // CONFIG is rewritten to the bundled CONFIG3 content.
                Assert.Equal(Resource("CONFIG3"), File.ReadAllText(h.File("SD_WLAN/CONFIG")));
                Assert.True(h["bt_Update"].Enabled && h["cb_Drive"].Enabled);
                Assert.Equal("", h["cb_Drive"].Text);
            }
        }

        [Fact]
        public void ClosingOrCancellingConfirmationStartsNoUpdate()
        {
            // bt_Cancel answers with the cancel button and null closes the dialog; both count as a
            // refusal.
            foreach (string answer in new[] { "bt_Cancel", null })
            {
                using (var h = new Harness(OldCard))
                {
                    h.ConfirmWith = answer;
                    h.Update(h.Card);

                    Assert.Equal(new[] { Harness.Msg("ID_FARMWARE_UPDATE_MESSAGE"), Harness.Msg("ID_FWUPDATE_ERROR") }, h.Alerts);
                    // A single file on the card shows nothing was written before the refusal.
                    Assert.Single(h.CardFiles());
                    Assert.True(h["bt_Update"].Enabled);
                }
            }
        }

        [Fact]
        public void NewerCardIsAlreadyNewestAndOkCloses()
        {
            using (var h = new Harness("F15DBW3BW4.00.05"))
            {
                h.Update(h.Card);

                Assert.Empty(h.Alerts);
                Assert.Equal(Harness.Msg("ID_VERCHECK_NEW_FA"), h["lb_FormatMsg"].Text);
                Assert.Equal(Harness.Msg("ID_OK"), h["bt_Update"].Text);
                // The drive list is locked, so the only action left is closing with OK.
                Assert.False(h["cb_Drive"].Enabled);
                Assert.Single(h.CardFiles());

                h.Update(h.Card);
                Assert.True(h.Form.IsDisposed);
            }
        }

        [Fact]
        public void OlderCardGenerationsGetTheirAlerts()
        {
            // Each pair is a card version and the alert key its generation raises; none of them
            // writes a file.
            foreach (var card in new[] { new[] { "F24A6W3AW1.00.01", "ID_VERCHECK_V1" },
                                         new[] { "F19BAW3AW2.00.01", "ID_VERCHECK_V2" },
                                         new[] { "FA9CAW3AW3.00.01", "ID_VERCHECK_V3" } })
            {
                using (var h = new Harness(card[0]))
                {
                    h.Update(h.Card);

                    Assert.Equal(new[] { Harness.Msg(card[1]) }, h.Alerts);
                    Assert.Single(h.CardFiles());
                }
            }
        }

        [Fact]
        public void ConfigMissingOrWithoutVersionIsRepairedAndReadAfterReinsertion()
        {
            // null leaves no CONFIG at all; the other value has a section but no VERSION line.
            foreach (string config in new[] { null, "[Vendor]\r\n" })
            {
                using (var h = new Harness(OldCard))
                {
                    File.Delete(h.File("SD_WLAN/CONFIG"));
                    if (config != null)
                    {
                        File.WriteAllText(h.File("SD_WLAN/CONFIG"), config);
                    }
                    // Cancelling the confirmation ends the run after the version is read, so the
                    // one prompt counted is the reinsertion that reads the repaired CONFIG.
                    h.ConfirmWith = "bt_Cancel";
                    h.Update(h.Card);

                    Assert.Equal(1, h.Prompts);
                    Assert.Equal(Harness.Msg("ID_FARMWARE_UPDATE_MESSAGE"), h.Alerts.First());
                    Assert.Contains("VERSION=" + OldCard + "\r\n", File.ReadAllText(h.File("SD_WLAN/CONFIG")));
                }
            }
        }

        [Fact]
        public void PlainCardIsNotAWifiCardAfterThreeReinsertionsAndLeftEmpty()
        {
            using (var h = new Harness(null))
            {
                // The card folder is created empty, with no config at all.
                Directory.CreateDirectory(h.Card);
                h.Update(h.Card);

                Assert.Equal(3, h.Prompts);
                Assert.Equal(new[] { Harness.Msg("ID_VERCHECK_NOFA_FA") }, h.Alerts);
                // No SD_WLAN folder remains after the three failed attempts.
                Assert.False(Directory.Exists(h.File("SD_WLAN")));
            }
        }

        private static string Resource(string name)
        {
            // A resource name missing from the assembly gives a null stream, which makes the
            // StreamReader constructor throw and fails the test.
            using (var reader = new StreamReader(typeof(MainForm).Assembly.GetManifestResourceStream("FAFWUpdateTool." + name)))
            {
                return reader.ReadToEnd();
            }
        }
    }
}

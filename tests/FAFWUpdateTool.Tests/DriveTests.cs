/*
 * Checks that opening the drive list with no card prepared empties it, and that each kind of
 * unusable card raises its own alert and leaves the card untouched.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace FAFWUpdateTool.Tests
{
    // Jobs 2 and 3: the drive list, and the checks the Update button makes before it writes anything.
    public class DriveTests
    {
        [Fact]
        public void DropDownClearsListWhenNoCardDriveIsPresent()
        {
            using (var h = new Harness(null))
            {
                var cb = (ComboBox)h["cb_Drive"];
                cb.Items.Add("Z:\\");

                // OnDropDown is protected, so it is called by reflection to raise the DropDown
                // event without opening the list.
                typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(cb, new object[] { EventArgs.Empty });

                Assert.Empty(cb.Items);
            }
        }

        [Fact]
        public void UpdateAlertsAndWritesNothingForEachBadCard()
        {
            using (var h = new Harness("F15DBW3BW4.00.03"))
            {
                string card = h.Card.TrimEnd('/');
                string[] before = h.CardFiles();

                // In order: empty text, a missing folder, a relative path, and a card mounted
                // read-only. Each must produce the matching entry of the alert list below.
                h.Update("");
                h.Update(card + ".gone/");
                h.Update("card/");
                Harness.ReadOnly(card, () => h.Update(h.Card));
                // A full card: a small file system filled up.
                Harness.Run("bash", "-c", "\"truncate -s 1M " + card + ".img && mkfs.ext2 -q -F " + card + ".img && mount -o loop " + card + ".img " + card + "\"");
                try
                {
                    // The 1 MB image is mounted over the card folder, so this new card is made
                    // inside it and the original files stay hidden until umount.
                    h.CardCmd("new", "F15DBW3BW4.00.03");
                    // dd exits non-zero once the disk is full, and "; true" keeps that from
                    // failing Run.
                    Harness.Run("bash", "-c", "\"dd if=/dev/zero of=" + card + "/fill bs=4k 2>/dev/null; true\"");
                    h.Update(h.Card);
                    Assert.Equal(2, h.CardFiles().Length);
                }
                finally
                {
                    Harness.Run("umount", card);
                    File.Delete(card + ".img");
                }

                Assert.Equal(new[] {
                    Harness.Msg("ID_SELECT_SDCARD_DRIVE_WIN_FA"),
                    Harness.Msg("ID_NOFLASHAIR_WIN"),
                    Harness.Msg("ID_NOFLASHAIR_WIN"),
                    Harness.Msg("ID_FAILURE_FILE_WITE"),
                    Harness.Msg("ID_DISK_FULL") }, h.Alerts);
                Assert.Equal(before, h.CardFiles());
                Assert.Equal("VERSION=F15DBW3BW4.00.03\r\n", File.ReadAllText(h.File("SD_WLAN/CONFIG")));
            }
        }
    }
}

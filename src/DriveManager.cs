/*
 * Finds ready removable drives and checks a chosen card folder: whether its path is rooted and
 * present, whether a file can be written at its root, and whether the file system holding it has
 * room for every embedded resource. One shared instance comes from getInstance. init rebuilds
 * m_sdDrives, which callers then read, while the other checks take a path and keep no state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace FAFWUpdateTool
{
    // SDカードのドライブ一覧、カードの状態、空き容量を調べる。
    class DriveManager
    {
        /// <summary>
        /// Values 0 to 3 in declaration order. CheckDrvEnable returns the first one whose test
        /// fails, or CARD_WRITABLE.
        /// </summary>
        public enum CardStatus
        {
            CARD_WRITABLE = 0,      // 書込み可能
            CARD_WRITE_PROTECT,     // ライトプロテクト(ロック)
            CARD_INVALID,           // ドライブ名でない
            CARD_REMOVED,           // カードが抜かれた
        }

        /// <summary>
        /// Return codes of init. DRV_ERROR stays private, but callers still receive its value 1
        /// when drive enumeration throws.
        /// </summary>
        public const uint DRV_FOUND = 0;
        private const uint DRV_ERROR = 1;
        public const uint DRV_NOTHING = 10;

        private static DriveManager m_instance = new DriveManager();

        // リムーバブルドライブのルート名 ("E:\" など)
        public List<string> m_sdDrives = new List<string>();

        public static DriveManager getInstance()
        {
            return m_instance;
        }

        // 準備のできたリムーバブルドライブを m_sdDrives に集める。
        // 戻り値 0:1台以上 10:なし その他:ドライブ情報を読めなかった
        public uint init()
        {
            try
            {
                m_sdDrives = DriveInfo.GetDrives()
                    .Where(d => d.DriveType == DriveType.Removable && d.IsReady)
                    .Select(d => d.RootDirectory.FullName)
                    .ToList();
            }
            catch (Exception excpt)
            {
                Console.WriteLine("DriveManager.init() " + excpt.Message);
                // m_sdDrives keeps its previous list here, because the assignment above never
                // completed.
                return DRV_ERROR;
            }

            return (m_sdDrives.Count > 0) ? DRV_FOUND : DRV_NOTHING;
        }

        public CardStatus CheckDrvEnable(string drive)
        {
            try
            {
                // An empty or relative path such as "card/" fails here before the disk is touched,
                // and an ArgumentException from the check gives the same answer.
                if (!Path.IsPathRooted(drive))
                {
                    return CardStatus.CARD_INVALID;
                }
            }
            catch (ArgumentException)
            {
                return CardStatus.CARD_INVALID;
            }

            if (!Directory.Exists(drive))
            {
                return CardStatus.CARD_REMOVED;
            }

            // ルートにファイルを書けなければロックされたカード
            string testFile = Path.Combine(drive, Guid.NewGuid().ToString("N") + ".tmp");
            // A GUID file name cannot collide with a file already on the card, and a failure of
            // either the write or the delete counts as write protection.
            try
            {
                File.WriteAllText(testFile, "");
                File.Delete(testFile);
            }
            catch (Exception)
            {
                return CardStatus.CARD_WRITE_PROTECT;
            }

            return CardStatus.CARD_WRITABLE;
        }

        // 埋め込んだファイル(カードに書き込むファイルを含む)の合計サイズ以上の空きがあるか
        public bool isEnoughFreeSpace(string drive)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            long need = 0;
            foreach (string name in assembly.GetManifestResourceNames())
            {
                using (Stream strm = assembly.GetManifestResourceStream(name))
                {
                    need += strm.Length;
                }
            }

            // drive を含むドライブのうち、ルートの最も長いもの
            string full = WithSeparator(Path.GetFullPath(drive));
            // Example: for "/tmp/card/", the roots "/" and "/tmp/card/" both match once
            // normalized, and the longer one, the file system mounted at the card, wins. First
            // throws if nothing matches.
            DriveInfo drv = DriveInfo.GetDrives()
                .Where(d => full.StartsWith(WithSeparator(d.RootDirectory.FullName), StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.RootDirectory.FullName.Length)
                .First();

            return drv.AvailableFreeSpace >= need;
        }

        /// <summary>
        /// Adds exactly one trailing separator, so "E:" and "E:\" compare alike and "/mnt/a/"
        /// cannot match inside "/mnt/ab/".
        /// </summary>
        private static string WithSeparator(string path)
        {
            return path.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
        }
    }
}

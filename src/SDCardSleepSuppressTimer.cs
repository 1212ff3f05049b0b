/*
 * Repeatedly reads one 512-byte sector at a random position from a raw drive volume, and logs each
 * step to the console. Run starts a one-shot System.Threading.Timer that fires at once on a
 * thread-pool thread. RandomDataRead then opens the volume, seeks to a sector chosen by
 * SectorStartAddrGen, reads it, closes the handle and re-arms the timer for 8 seconds. It re-arms
 * only while the next read would still fall within the progressSec window. SDDriveName must be set
 * before Run. Stop, called from another thread, uses the shared lock and flag to wait out a read
 * in progress before it disposes the timer.
 */
using System;
using System.Linq;
using System.Management;
using System.Diagnostics;
using System.Runtime.InteropServices;

using System.Windows.Forms;

namespace FAFWUpdateTool
{
    // Use System.Threading.Timer Class.
    // The timer delegate executes on a ThreadPool thread, as opposed to the main application thread.
    // https://msdn.microsoft.com/ja-jp/library/system.threading.timer(v=vs.110).aspx

    internal class SDCardSleepSuppressTimer
    {
        [DllImport("kernel32")]
        static extern bool GetDiskFreeSpace(
                    string lpRootPathName,
                    out uint lpSectorsPerCluster,
                    out uint lpBytesPerSector,
                    out uint lpNumberOfFreeClusters,
                    out uint lpTotalNumberOfClusters);



        // SD random read
        [DllImport("kernel32", CharSet = CharSet.Unicode, ThrowOnUnmappableChar = true)]
        static extern IntPtr CreateFile(string FileName, uint DesiredAccess, uint ShareMode, uint SecurityAttributes, uint CreationDisposition, uint FlagsAndAttributes, int hTemplateFile);
        /// <summary>
        /// Takes raw pointers, so the caller must pin the buffer and the byte-count variable for
        /// the duration of the call.
        /// </summary>
        [DllImport("kernel32")]
        static unsafe extern bool ReadFile(IntPtr hFile, void* pBuffer, uint NumberOfBytesToRead, int* pNumberOfBytesRead, int Overlapped);
        [DllImport("kernel32")]
        static extern bool SetFilePointerEx(IntPtr hFile, ulong liDistanceToMove, out long lpNewFilePointer, uint dwMoveMethod);
        [DllImport("kernel32", SetLastError = true)]
        static extern bool CloseHandle(IntPtr hObject);


        const uint GENERIC_READ  = 0x80000000;  // from winbase.h
        const uint GENERIC_WRITE = 0x40000000;  // from winbase.h
        const uint FILE_SHARE_READ = 0x00000001;
        const uint FILE_SHARE_WRITE = 0x00000002;
        const uint OPEN_EXISTING = 3;
        const uint FILE_ATTRIBUTE_NORMAL = 0x00000080;


        // Set from user
        private char _sdDrvLtr = '\0';
        /// <summary>
        /// Deadline in milliseconds, measured from Run. While it stays 0 the re-arm check never
        /// passes, so only the first read happens.
        /// </summary>
        private long progressMillseconds = 0;

        /// <summary>
        /// Shared by the callback and Stop. It is reset to Zero after each close, so neither closes
        /// the same handle twice.
        /// </summary>
        IntPtr handle2 = IntPtr.Zero;
        private volatile bool runningReadProcess = false;
        private readonly object m_Lock = new object();
        /// <summary>
        /// Null when not running; Run checks this so that a second Run does not create a second
        /// timer.
        /// </summary>
        private System.Threading.Timer m_Timer;

        /// <summary>
        /// A due time of 0 makes the first read start as soon as Run returns.
        /// </summary>
        private const long DUE_TIME = 0;   // msec (start time)
        private const long PERIOD_SEC = 8;  // sec (period)
        private const long PERIOD_MILLSEC = PERIOD_SEC * 1000;  // msec (period)

        /// <summary>
        /// Shared by every instance and replaced by each Run, so all logged times and the deadline
        /// check count from the latest Run.
        /// </summary>
        static System.Diagnostics.Stopwatch stopwatch = null;


        /// <summary>
        /// Timer callback, which runs on a thread-pool thread and does one read per call.
        /// </summary>
        private unsafe void RandomDataRead(Object state)
        {
            long elapsedMilliseconds1 = stopwatch.ElapsedMilliseconds;
            Console.WriteLine();
            Console.WriteLine("[{0}] -- start {1}ms --", GetType().Name + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name, elapsedMilliseconds1);

            // The timer is one-shot and only re-armed at the end, so this flag mainly lets Stop
            // wait for a read in progress. Stop leaves it set, so a callback that starts after
            // Stop does nothing.
            lock (m_Lock)
            {
                if (runningReadProcess)
                {
                    // Returning here also skips the re-arm step, so no further callbacks are
                    // scheduled.
                    return;
                }

                runningReadProcess = true;
            }

            try
            {
                // ファイルシステムは関係なく、ドライブそのもののハンドルを取得する
                // ドライブにアクセスできるのはAdministratorsグループのメンバだけの設定なので
                // マネージャー管理者で実行すること。
                string sdDrvPath = String.Format(@"\\.\{0}:", _sdDrvLtr);
                // Read-only access to the whole volume, shared for reading and writing so other
                // handles to the same drive stay usable.
                handle2 = CreateFile(sdDrvPath, GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, 0, OPEN_EXISTING, FILE_ATTRIBUTE_NORMAL, 0);

                // CreateFile reports failure as INVALID_HANDLE_VALUE (-1), which is not a handle
                // to close.
                if (handle2 == IntPtr.Zero || handle2 == (IntPtr)(-1))
                {
                    // Cleared before throwing so that the finally block does not pass the failure
                    // value to CloseHandle.
                    handle2 = IntPtr.Zero;
                    throw new Exception("handle2 == INVALID_HANDLE_VALUE");
                }


                int istaddr = SectorStartAddrGen();
                Console.WriteLine("[SDSlpSupprTimer] istaddr = " + istaddr.ToString("##,#"));
                // The cast to ulong comes before the shift, because the largest sector index,
                // 14,680,063, times 512 is about 7.5 billion, beyond int. For example, sector
                // 1,000 gives byte offset 512,000.
                ulong staddr = (ulong)istaddr << 9; // Xsector * 512bytes
                Console.WriteLine("[SDSlpSupprTimer] staddr = " + staddr.ToString("##,#"));

                long newpt = 0;
                // The offset is a whole multiple of 512 and the read length is 512, so the access
                // stays sector-aligned on drives with 512-byte sectors.
                bool bret = SetFilePointerEx(handle2, staddr, out newpt, 0); // always FILE_BEGIN
                Console.WriteLine("[SDSlpSupprTimer] newpt = " + newpt.ToString("##,#"));
                Console.WriteLine("[SDSlpSupprTimer] bret = " + bret.ToString());
                if (bret == false)
                {
                    throw new Exception("bret == false");
                }

                // 512byteを読み込む
                // PC側のキャッシュが有効かどうかは不明
                byte[] rBuffer = new byte[512];
                int numberOfBytesRead;
                // Pinning keeps the array from moving while ReadFile writes through the raw
                // pointer.
                fixed (byte* lpBuf = rBuffer)
                {
                    bret = ReadFile(handle2, lpBuf, 512, &numberOfBytesRead, 0);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so a failed open or seek does not end the
                // process from the thread-pool thread, and the re-arm step below still runs.
                Console.WriteLine("[SDSlpSupprTimer] exp.Message: " + ex.Message);
            }
            finally
            {
                Console.WriteLine("[SDSlpSupprTimer] handle2 = {0}", handle2);
                // The handle is closed after every read, so none stays open between callbacks.
                if (handle2 != IntPtr.Zero)
                {
                    CloseHandle(handle2);
                    handle2 = IntPtr.Zero;
                }
            }


            long timerFlg = stopwatch.ElapsedMilliseconds;
            // With progressSec = 60, the deadline is 60,000. At 51,000 ms the check passes (51,000
            // + 8,000 ≤ 60,000) and the timer re-arms; at 59,100 ms, 67,100 exceeds it and reading
            // stops. The next read starts 8 s after this one finishes, not on a fixed grid.
            if (progressMillseconds >= (timerFlg + PERIOD_MILLSEC))
            {
                m_Timer.Change(PERIOD_MILLSEC, -1);   //  running only one time
            }

            // The flag is cleared only after re-arming. Stop waits on this flag, so it cannot
            // dispose m_Timer while Change is being called.
            runningReadProcess = false;

            Console.WriteLine("[{0}] -- end  {1}ms --", GetType().Name + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name, timerFlg);
            Console.WriteLine("  process mill seconds = {0}ms", timerFlg - elapsedMilliseconds1);
        }


        private int SectorStartAddrGen()
        {
            DateTime dt = DateTime.Now;
            // The seed is minute plus millisecond, 0 to 1,058, and only the first value drawn from
            // each generator is used.
            Random generator = new Random(dt.Minute + dt.Millisecond);
            // 7168 / 512 gives 14, and 14 × 1,048,576 gives 14,680,064 sectors, which is 7,168 MiB
            // at 512 bytes per sector.
            int SectorAccessArea = 7168 / 512 * 1024 * 1024;    // ex. 7,168MB
            int startaddr = generator.Next(SectorAccessArea);   // 0 ~ xxxM Sector

            return startaddr;
        }


        //
        // Property
        //

        //  SD Drive Name: "F:\\"
        public string SDDriveName
        {
            set
            {
                Console.WriteLine("[SDDrvName] value = " + value);
                // Only the first character is kept, and only if it is a letter. Null, empty or
                // non-letter input leaves the previous letter unchanged.
                if (value != null && value != "" && Char.IsLetter(value[0]))
                {
                    _sdDrvLtr = value[0];
                    Console.WriteLine("[SDDrvName] _sdDrvLtr = " + _sdDrvLtr);
                }
            }
        }


        public int progressSec
        {
            set
            {
                // Read again at every re-arm check, so setting it while running moves the
                // deadline.
                progressMillseconds = value * 1000;   // Sec -> milliSeconds
            }
        }


        // Start
        public void Run()
        {
            // Does nothing if a timer already exists or no drive letter has been set. After Stop
            // the flag stays set, so a new Run on the same instance gets callbacks that return
            // without reading.
            if (m_Timer == null && _sdDrvLtr != '\0')
            {
                System.Threading.TimerCallback taskLibCallback = new System.Threading.TimerCallback(RandomDataRead);
                // The stopwatch restarts here, so progressSec counts from this Run.
                stopwatch = new System.Diagnostics.Stopwatch();
                stopwatch.Start();

                m_Timer = new System.Threading.Timer(taskLibCallback, null, DUE_TIME, -1);
            }
        }


        // Called outside this processing of timer :
        public void Stop()
        {
            Console.WriteLine();
            Console.WriteLine("[{0}] -- start {1}ms --", GetType().Name + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name, (stopwatch == null) ? 0 : stopwatch.ElapsedMilliseconds);

            // Stop waits in 500 ms steps until any callback in progress has closed its handle, so
            // the timer is not disposed mid-read. It then keeps the flag set, so no callback
            // starts a read after this.
            lock (m_Lock)
            {
                // The lock is held while sleeping. A callback that fires meanwhile blocks at its
                // own lock, then sees the flag set by Stop and returns.
                while(runningReadProcess)
                {
                    Console.WriteLine("  Read process is running ({0}ms).", stopwatch.ElapsedMilliseconds);
                    System.Threading.Thread.Sleep(500);
                }
                runningReadProcess = true;
            }

            // By this point any callback has already closed its handle; this close covers a handle
            // that is still open.
            if (handle2 != IntPtr.Zero)
            {
                Console.WriteLine("  handle2 is open.");
                CloseHandle(handle2);
                handle2 = IntPtr.Zero;
            }

            if (m_Timer != null)
            {
                // Pending callbacks are disabled before Dispose, so none is queued after the timer
                // is released.
                m_Timer.Change(-1, -1);    // stop
                m_Timer.Dispose();         // release
                m_Timer = null;
            }

            if (stopwatch != null)
            {
                stopwatch.Stop();
            }

            Console.WriteLine("[{0}] -- end --", GetType().Name + ":" + System.Reflection.MethodBase.GetCurrentMethod().Name);
        }
    }
}

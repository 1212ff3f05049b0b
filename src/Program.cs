/*
 * Starts the application. An optional /log argument sends all console output to a log file beside
 * the executable. The UI language is taken from the first culture subfolder found next to the
 * executable. The main form is then built with that locale, a localized title and an embedded
 * icon. The log writer is closed only after the form's message loop ends, so output from any
 * thread during the run reaches the file.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Reflection;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Management;

namespace FAFWUpdateTool
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment on the UI thread for dialogs, the
        /// clipboard and COM-based controls.
        /// </summary>
        [STAThread]

        static void Main(string[] args)
        {
            // Every branch of the language chain below assigns this, and it is passed to MainForm
            // alongside the thread's UI culture.
            string locale = null;

            // check /log option
            string imagePath = Assembly.GetEntryAssembly().Location;
            // Directory of the executable; the culture subfolders are looked for under it.
            string exePath = Path.GetDirectoryName(imagePath);

            StreamWriter sw = null;
            foreach (string arg in args)
            {
                // The match ignores case, so "/LOG" also turns logging on; the break below means
                // only the first match counts.
                if (string.Compare(arg, "/log", true) == 0)
                {
                    // The log sits next to the executable with the same base name, e.g.
                    // C:\Tools\App.exe gives C:\Tools\App.log.
                    string logPath = Path.ChangeExtension(imagePath, "log");
                    try
                    {
                        // Append mode makes every run add to the same file; the dated header
                        // written below separates the runs.
                        sw = new StreamWriter(logPath, true, Encoding.UTF8);
                        // From here on every Console.WriteLine in the process goes to this file,
                        // including the timer's logging from thread-pool threads.
                        Console.SetOut(sw);
                    }
                    catch
                    {
                        // If the file cannot be opened, output stays on the original console, and
                        // the null writer means nothing is closed at exit.
                        sw = null;
                    }

                    Console.WriteLine();
                    Console.WriteLine("===== {0} =====", DateTime.Now.ToString());

                    break;
                }
            }


            // Both calls must come before any window is created; SetCompatibleTextRenderingDefault
            // throws once a window exists.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // check exist 日本語
            if (Directory.Exists(exePath + "\\ja"))
            {
                // The first existing subfolder in this fixed order wins. With both ja and de
                // present, Japanese is used, es beats es-mx, and fr beats fr-CA.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ja");
                locale = "ja";
            }
            else if (Directory.Exists(exePath + "\\ar"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ar");
                locale = "ar";
            }
            else if (Directory.Exists(exePath + "\\de"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
                locale = "de";
            }
            else if (Directory.Exists(exePath + "\\el"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("el");
                locale = "el";
            }
            else if (Directory.Exists(exePath + "\\en-gb"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-gb");
                locale = "en-gb";
            }
            else if (Directory.Exists(exePath + "\\es"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("es");
                locale = "es";
            }
            else if (Directory.Exists(exePath + "\\es-mx"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("es-mx");
                locale = "es-mx";
            }
            else if (Directory.Exists(exePath + "\\fr"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr");
                locale = "fr";
            }
            else if (Directory.Exists(exePath + "\\fr-CA"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-CA");
                locale = "fr-CA";
            }
            else if (Directory.Exists(exePath + "\\it"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("it");
                locale = "it";
            }
            else if (Directory.Exists(exePath + "\\ko"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ko");
                locale = "ko";
            }
            else if (Directory.Exists(exePath + "\\nl"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("nl");
                locale = "nl";
            }
            else if (Directory.Exists(exePath + "\\pl"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("pl");
                locale = "pl";
            }
            else if (Directory.Exists(exePath + "\\pt"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("pt");
                locale = "pt";
            }
            else if (Directory.Exists(exePath + "\\ru"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ru");
                locale = "ru";
            }
            else if (Directory.Exists(exePath + "\\tr"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("tr");
                locale = "tr";
            }
            else if (Directory.Exists(exePath + "\\zh-CHS"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CHS");
                locale = "zh-CHS";
            }
            else if (Directory.Exists(exePath + "\\zh-CHT"))
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh-CHT");
                locale = "zh-CHT";
            }
            else
            {
                // No listed culture subfolder exists, so English is used.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                locale = "en";
            }

            // The UI culture must be set before this point so that MainForm and StringManager
            // pick up the chosen language.
            MainForm form = new MainForm(locale);
            form.Text = StringManager.GetMessage("ID_APPNAME_FA");

            // Resolves to "FAFWUpdateTool.a_64.ico", the embedded resource name built from
            // Program's namespace.
            string resourceAddress = typeof(Program).Namespace + ".a_64.ico";
            form.MaximizeBox = false;  // add for hide the maximize button
            Assembly execAssembly = Assembly.GetExecutingAssembly();
            form.Icon = new Icon(execAssembly.GetManifestResourceStream(resourceAddress));

            // Blocks until the main form closes.
            Application.Run(form);

            // Closing flushes the buffered writer; without it the last log lines may never reach
            // the file.
            if (sw != null)
            {
                sw.Close();
                sw.Dispose();
            }
        }
    }
}

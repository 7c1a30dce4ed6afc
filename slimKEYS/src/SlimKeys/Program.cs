/*
 * Parses command-line switches, then allows one running instance per session unless the user
 * overrides this, and finally shows the main message form and runs a message loop. The /i and /r
 * switches set AllowMultipleInstances and RelativePath, and a single other argument becomes the
 * full path of the configuration file. A help request or any argument error prints the usage text
 * and exits. The main form's FormClosed handler and the application exit handler each clear the
 * static form reference first, so whichever runs first keeps the other from closing or exiting
 * again.
 */
using System;
using System.Windows.Forms;

namespace AlneNex.SlimKeys
{
    static class Program
    {
        static MainMessageForm mg_messageForm;

        internal static bool AllowMultipleInstances
        {
            get;
            set;
        }

        internal static string ConfigFileName
        {
            get;
            set;
        }

        internal static string RelativePath
        {
            get;
            set;
        }

        /// <summary>
        /// Handles the program's entry point
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                for (int index = 0; index < args.Length; index++)
                {
                    // Switches match case-insensitively, so /I works the same as /i.
                    string arg = args[index].ToLower();
                    // Help goes through the same catch as errors, with the version string as the
                    // message.
                    if (arg == "/?" || arg == "/h" || arg == "/help")
                        throw new ArgumentException("slimKEYS " + VersionInfo.StaticVersion);
                    else if (arg == "/i")
                        AllowMultipleInstances = true;
                    else if (arg == "/r")
                        RelativePath = System.IO.Directory.GetCurrentDirectory();
                    else
                    {
                        // Only one argument that is not a switch is accepted; a second one raises
                        // the too-many-parameters error.
                        if (!string.IsNullOrEmpty(ConfigFileName))
                            throw new ArgumentException("Too many command-line parameters.");

                        // A relative path is resolved against the current directory at startup.
                        ConfigFileName = System.IO.Path.GetFullPath(args[index]);
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    string value = Console.Title;   // force a possible exception to be raised

                    Console.WriteLine("{0}\n\nCommand-line arguments: [/i] [/r]\n   /i --> ignore other running instances of slimKEYS\n   /r --> use paths relative to the disk where slimKEYS is executed from",
                        ex.Message);
                }
                catch
                {
                    // Used when the console is unavailable, so the usage text still reaches the
                    // user.
                    System.Windows.Forms.MessageBox.Show(string.Format("{0}\n\nCommand-line arguments: [/i] [/r]\n   /i --> ignore other running instances of slimKEYS\n   /r --> use paths relative to the disk where slimKEYS is executed from", ex.Message),
                        "slimKEYS command-line options", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }

            bool created;
            // The Local\ prefix scopes the mutex to the current session. created is false when
            // another instance already has it.
            var instanceMutex = new System.Threading.Mutex(true, "Local\\alneNex.slimKEYS.exe", out created);

            // Thanks to short-circuiting, the question is asked only when another instance exists
            // and /i was not given.
            if (created || AllowMultipleInstances || MessageBox.Show("slimKEYS is already running. Hotkeys cannot be shared between different instances. Are you sure you wish to run this second instance?",
                "slimKEYS already running", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {

                // Make sure the current thread uses invariant settings
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.InvariantCulture;

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.ApplicationExit += new EventHandler(Application_ApplicationExit);

                mg_messageForm = new MainMessageForm();
                // The constructor closes the form when startup is cancelled or fails.
                if (mg_messageForm.IsDisposed)
                {
                    // The mutex is closed on the early return too.
                    instanceMutex.Close();
                    return;
                }
                mg_messageForm.FormClosed += new FormClosedEventHandler(MainMessageForm_FormClosed);
                mg_messageForm.Show();

                // run message loop
                Application.Run();
            }

            // Reached after the message loop ends, or at once if the user declined to run a second
            // instance.
            instanceMutex.Close();
        }

        static void MainMessageForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The reference is released before Application.Exit, so Application_ApplicationExit
            // finds it null and does not close the form again.
            ReleaseMainForm();
            Application.Exit();
        }

        static void Application_ApplicationExit(object sender, EventArgs e)
        {
            if (mg_messageForm != null)
            {
                MainMessageForm form = mg_messageForm;
                // Releasing first unhooks FormClosed, so closing the form here does not call
                // Application.Exit a second time.
                ReleaseMainForm();
                form.Close();
            }
        }

        static void ReleaseMainForm()
        {
            if (mg_messageForm != null)
            {
                // The removal works because delegates that wrap the same static method compare
                // equal.
                mg_messageForm.FormClosed -= new FormClosedEventHandler(MainMessageForm_FormClosed);
                mg_messageForm = null;
            }
        }
    }
}

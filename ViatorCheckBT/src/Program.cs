/*
 * Starts the application by first installing handlers that show any unhandled exception in a
 * message box. It then opens the main form as a modal dialog, but only when no other process
 * already holds the named mutex. The static fields hold state shared with other classes. CPM loads
 * the saved port mappings from the registry when the class's static fields are initialized.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

namespace ViatorCheckBT
{
    static class Program
    {
        public static bool Plus = true;
        public static bool ShowAllPorts = true;
        public static string ProgramName = "VIATORCheck";
        public static COM_PORT_MAPPING CPM = new COM_PORT_MAPPING();
        public static string registrationName = "Demo Version";
        public static string serialNumber = "Unregistered";
        /// <summary>
        /// Read by COM_PORT_MAPPING.addPortsToReg. Unless this is true, the COM filter is saved as
        /// disabled.
        /// </summary>
        public static bool comFilterEnabled = false;
        public const string PROGNAME = "VIATORCheck";
        public const bool NOREG = true;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Add the event handler for handling UI thread exceptions to the event
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
            // Set the unhandled exception mode to force all Windows Forms errors to go through
            // our handler
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            // Add the event handler for handling non-UI thread exceptions to the event. 
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            // Any error during startup, including one thrown while building the form, is shown in
            // an OK-only dialog, and Main then returns.
            try
            {
                // This must run before any window is created, which is why it comes before the
                // form is constructed.
                Application.SetCompatibleTextRenderingDefault(false);

                frmViatorCheckBT mainForm = new frmViatorCheckBT();
                UInt32 EXE_BEING_RUN_COUNT = Convert.ToUInt32("0004");
                Application.EnableVisualStyles();

                bool createdNew;
                // The Local\ prefix scopes the mutex to the current session. If another process
                // created it first, createdNew is false, nothing is shown, and Main returns.
                Mutex singleMutex = new Mutex(false, "Local\\" + PROGNAME, out createdNew);

                if (createdNew)
                {
                    mainForm.Text = ProgramName + " for Fabrikam";
                    // In debug mode the window is locked at 1165 by 670 and its title marks the
                    // mode. Otherwise it is locked at 735 by 670. Min, max and size are all equal,
                    // so the user cannot resize it.
                    if (mainForm.ViatorDebugEnabled)
                    {
                        mainForm.AutoScroll = true;
                        mainForm.AutoSize = true;
                        mainForm.Text = PROGNAME + "  !!DEBUG MODE!!";
                        mainForm.Size = new System.Drawing.Size(1165, 670);
                        mainForm.MaximumSize = new System.Drawing.Size(1165, 670);
                        mainForm.MinimumSize = new System.Drawing.Size(1165, 670);
                    }
                    else
                    {
                        mainForm.AutoScroll = false;
                        mainForm.AutoSize = false;
                        mainForm.Size = new System.Drawing.Size(735, 670);
                        mainForm.MaximumSize = new System.Drawing.Size(735, 670);
                        mainForm.MinimumSize = new System.Drawing.Size(735, 670);
                    }
                    // ShowDialog runs its own message loop, so Main blocks here until the form
                    // closes.
                    mainForm.ShowDialog();
                    // Keeps the mutex reachable until the form has closed, so it cannot be
                    // collected and released while the program is still running.
                    GC.KeepAlive(singleMutex);
                }
            }
            catch (Exception ex)
            {
                ShowThreadExceptionDialogAndLog(ex, MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Handles exceptions from non-UI threads. Only OK is offered because the runtime ends the
        /// process after this event in any case. If showing the dialog fails, a short fallback
        /// message is shown and Exit is requested.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            try
            {
                ShowThreadExceptionDialogAndLog((Exception)e.ExceptionObject, MessageBoxButtons.OK);
            }
            catch (Exception ex)
            {
                try
                {
                    MessageBox.Show("A fatal non-ui error occurred. Please contact the adminstrator. Reason: " + ex.Message,
                    System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                finally
                {
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Handles exceptions on the UI thread. Abort exits the application, while Retry or Ignore
        /// return and let the message loop continue. If the dialog itself throws, a fallback
        /// message is shown and Exit is requested.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            DialogResult result = DialogResult.Cancel;
            try
            {
                result = ShowThreadExceptionDialogAndLog(e.Exception, MessageBoxButtons.AbortRetryIgnore);
            }
            catch (Exception ex)
            {
                try
                {
                    MessageBox.Show("A fatal windows forms error occurred. Please contact the adminstrator. Reason: " + ex.Message,
                   System.Windows.Forms.Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                }
                finally
                {
                    Application.Exit();
                }
            }
            if (result == DialogResult.Abort)
            {
                Application.Exit();
            }
        }

        /// <summary>
        /// Builds one text from the exception message, the product version and the stack trace. It
        /// shows that text with the given buttons and returns the button pressed. Nothing is
        /// written anywhere else.
        /// </summary>
        private static DialogResult ShowThreadExceptionDialogAndLog(Exception e, MessageBoxButtons btn)
        {
            string errorMsg = "An application error occurred. Please contact the adminstrator with the following information:" + Environment.NewLine + Environment.NewLine;
            errorMsg = errorMsg + e.Message + Environment.NewLine + Environment.NewLine + "Software Version = " + Application.ProductVersion + Environment.NewLine + "Stack Trace:" + Environment.NewLine + e.StackTrace;

            return MessageBox.Show(errorMsg, Application.ProductName, btn, MessageBoxIcon.Stop);
        }
    }
}

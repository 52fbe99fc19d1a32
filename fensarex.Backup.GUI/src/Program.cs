/*
 * Entry point. It makes the UI culture match the current culture and sets up visual styles. It
 * routes both UI-thread and AppDomain-level unhandled exceptions to handleException, which logs
 * the exception and shows a message box. Then it runs the controller's main form.
 */
using System;
using System.Windows.Forms;

using fensarex.Backup.GUI.Properties;
using fensarex.Backup.Helper.Extensions;
using fensarex.Backup.GUI.Helper;
using fensarex.Backup.Helper;

namespace fensarex.Backup.GUI
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Resource lookups use CurrentUICulture, so this makes the localized strings follow
            // the current culture.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Windows.Forms.Application.CurrentCulture;
            System.Windows.Forms.Application.EnableVisualStyles();
            // WinForms requires this before any window is created, which is why it comes before
            // the controller is built.
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            // ThreadException covers exceptions on the UI message loop. UnhandledException covers
            // other threads and anything thrown before Run, such as inside the MainFormController
            // constructor.
            System.Windows.Forms.Application.ThreadException += applicationThreadException;
            AppDomain.CurrentDomain.UnhandledException += currentDomainUnhandledException;
            MainFormController controller = new MainFormController();

            System.Windows.Forms.Application.Run(controller.MainForm);
        }

        private static void applicationThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            handleException(e.Exception);
        }

        private static void currentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            handleException((Exception)e.ExceptionObject);
        }

        private static void handleException(Exception ex)
        {
            // Passing true captures file and line data. Frame 0 is the frame where the exception
            // was thrown. Without debug symbols its line number is 0, and lineNumberInfo stays
            // empty.
            System.Diagnostics.StackTrace stackTrace = new System.Diagnostics.StackTrace(ex, true);
            string lineNumberInfo = string.Empty;

            if (stackTrace.FrameCount > 0 && stackTrace.GetFrame(0) != null && stackTrace.GetFrame(0).GetFileLineNumber() > 0)
            {
                lineNumberInfo = string.Format(
                    "at: {0}\n{1} Line {2} Column {3}\n",
                    stackTrace.GetFrame(0).GetFileName(),
                    stackTrace.GetFrame(0).GetMethod().Name,
                    stackTrace.GetFrame(0).GetFileLineNumber(),
                    stackTrace.GetFrame(0).GetFileColumnNumber()
                    );
            }

            // The log gets the full message chain and stack trace. The user sees only ex.Message
            // inside the ErrorInApplication text.
            Logging.WriteCritical("{0}\n{1}\n{2}", ex.GetAllMessages(), ex.StackTrace, lineNumberInfo);
            string message = string.Format(Resources.ErrorInApplication, ex.Message);
            MessageBoxHandler.ShowErrorMessageBox(message);
        }
    }
}

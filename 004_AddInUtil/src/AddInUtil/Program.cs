/*
 * Runs as a one-shot setup tool: it configures file logging, makes the Office add-in load at
 * startup, and turns on user-level VSTO alert display and logging. It then reports success in a
 * message box, while any exception is logged and shown as a general error.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using MelneRia;
using AddinUtil.Properties;

namespace AddinUtil
{
    internal static class Program
    {
		public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		//---------------------------------------------------------------------------
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
			try
			{
				// Configured first so the log entries written below go to this file.
				Utils.ConfigureLoggerFileFullPath("AddInUtil.log", false);

				Logger.Info("Application started.");

				// show wait cursor
				Cursor.Current = Cursors.WaitCursor;

				// set add-in load behavior
				Utils.SetAddInLoadBehavior((int)OfficeAddinLoadBehavior.LoadAtStartup);

				// Sets the environment variables for the add-in runtime
				EnableVstoLogAndErrorMessages();

				// show success message box
				MessageBox.Show(Resources.OperationSucceededStartPowerPointNow, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);

				Logger.Info("Application finished.");
			}
			catch (Exception error)
			{
				// Passing the exception logs its full details, including the stack trace.
				Logger.Error("Error", error);

				MessageBox.Show(Resources.GeneralError, Resources.MsgBoxTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				// restore cursor
				Cursor.Current = Cursors.Default;
			}
		}

		//---------------------------------------------------------------------------
		private static void EnableVstoLogAndErrorMessages()
		{
			// User-target variables only reach processes started afterwards, such as a newly
			// launched PowerPoint.
			Environment.SetEnvironmentVariable("VSTO_SUPPRESSDISPLAYALERTS", "0", EnvironmentVariableTarget.User);
			Environment.SetEnvironmentVariable("VSTO_LOGALERTS", "1", EnvironmentVariableTarget.User);
			Environment.SetEnvironmentVariable("VSTO_EVENTLOGDISABLED", "0", EnvironmentVariableTarget.User);
		}
	}
}

/*
 * Startup installs a last-chance exception handler and copies the saved upload path into globals.
 * It points DataDirectory at the roaming application-data folder and loads tracker settings. Only
 * then does it run the Prism bootstrapper and store the dispatcher instance.
 */
using System.Windows;
using FenleRex.Helpers;
using System;
using FenleRex.Properties;
using Microsoft.Practices.Prism;

namespace FenleRex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static AppDispatcher Reminder { get; private set; }

        protected override void OnStartup(StartupEventArgs e) {

            base.OnStartup(e);
            // Any unhandled exception ends the process with exit code 1. A message box is shown
            // first only when the object is an Exception.
            AppDomain.CurrentDomain.UnhandledException += (s, ea) => {
                var exception = ea.ExceptionObject as Exception;
                if (exception != null) {
                    var content = exception.ToString();
                    //limit messagebox text to 2000 characters
                    if (content.Length > 2000) {
                        // Text longer than 2000 characters keeps its first 2000 and gains a
                        // trailing ellipsis.
                        content = content.Substring(0, 2000) + " ...";
                    }
                    MessageBox.Show(content, AppStrings.ErrorMessage);
                }
                Environment.Exit(1);
            };
            Globals.DefaultUploadPath = Settings.Default.Upload;
            AppDomain.CurrentDomain.SetData("DataDirectory", Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData));
            TrackerHelper.GetTrackerSettings();
            var bootstrapper = new Bootstrapper();
            bootstrapper.Run();
            Reminder = AppDispatcher.GetInstance();           
        }         
    }
}

/*
 * Provides the commands behind the shell's menu: most open a named view in the MainContent region
 * through Navigate, logout stops the reminder timer, removes the current user and brings back the
 * LoginView in MainContentRegion, and one command starts an external process. The region manager
 * comes from the service locator and stays null in design mode, which every navigation step
 * checks.
 */
using System;
using System.Windows.Input;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Views;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;

namespace FenleRex.ViewModels
{
    // Main ViewModel that provides ICommands to wire up to the Shell's menu items

    public class MainWindowViewModel
    {
        #region Instance members (fields, constructors, properties)

        private IRegionManager regionManager;

        /// <summary>
        /// Initializes a new instance of MainWindowViewModel
        /// </summary>
        public MainWindowViewModel()
        {
            AboutCommand = new DelegateCommand(ClickAbout);
            AdminCommand = new DelegateCommand(ClickAdmin);
            EmployeesCommand = new DelegateCommand(ClickEmployees);
            LinkCommand = new DelegateCommand<object>(ClickLink);
            LogoutCommand = new DelegateCommand(ClickLogout);
            MyAccountCommand = new DelegateCommand(ClickMyAccount);
            HyperlinkCommand = new DelegateCommand(ClickHyperlink);
            if (!AppHelper.IsInDesignMode)
            {
                regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            }
        }

        #endregion

        #region public properties
        public ICommand AboutCommand { get; private set; }
        public ICommand AdminCommand { get; private set; }
        public ICommand EmployeesCommand { get; private set; }
        public ICommand LinkCommand { get; private set; }
        public ICommand LogoutCommand { get; private set; }
        public ICommand MyAccountCommand{ get; private set; }
        public ICommand HyperlinkCommand { get; private set; }
        #endregion

        #region command execution logic

        private void ClickAbout()
        {
            Navigate("AboutView");
        }

        private void ClickAdmin()
        {
            Navigate("AdminView");
        }

        private void ClickEmployees()
        {
            Navigate("EmployeesView");
        }

        /// <summary>
        /// A parameter that is not a string becomes null, and Navigate then ignores it.
        /// </summary>
        private void ClickLink(object parameter)
        {
            var param = parameter as string;
            Navigate(param);
        }

        private void ClickLogout()
        {
            // The order matters: the timer stops and the user is removed before the login view is
            // shown again.
            App.Reminder.StopTimer();
            AppHelper.RemoveUser();
            GoToLoginView();
        }

        private void ClickMyAccount()
        {
            var param = new UriQuery();
            param.Add(AppStrings.id, AppHelper.CurrentUser.UserId);
            param.Add(AppStrings.mode, "Edit");
            // Prism's UriQuery renders with a leading question mark, so this yields EmployeeView
            // followed by the current user's id and an Edit mode as query values.
            var uri = new Uri(string.Format("{0}{1}", "EmployeeView", param), UriKind.Relative);
            Navigate(uri.ToString());
        }

        private void ClickHyperlink()
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.product-site.example");
            }
            catch (Exception)
            {
            }
        }

        private void GoToLoginView()
        {
            if (regionManager == null)
            {
                return;
            }

            var region = regionManager.Regions["MainContentRegion"];
            if (region == null)
            {
                return;
            }

            // Reuses the LoginView the Bootstrapper added under that name, creating and adding one
            // only when the region no longer holds it; Activate then shows it.
            var view = region.GetView("LoginView");
            if(view == null)
            {
               view = ServiceLocator.Current.GetInstance<LoginView>();
               region.Add(view, "LoginView");
            }
            region.Activate(view);
        }

        /// <summary>
        /// Empty or whitespace view names, and design mode, end the call without navigating.
        /// </summary>
        private void Navigate(string source)
        {
            if (string.IsNullOrWhiteSpace(source) || regionManager == null)
            {
                return;
            }
            regionManager.RequestNavigate("MainContent", source);
        }


        #endregion
    }
}

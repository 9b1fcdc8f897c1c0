/*
 * Backs a login form: it validates the user name and password, then on a background worker asks
 * the CRM domain context for a matching web user, sending a hash of the password. On success it
 * stores the user through AppHelper, overwrites the fields and uses Prism regions to show either a
 * registration view, when the unregistered trial counter has run out, or the main window, which it
 * fills with user details and dashboard settings. The isUserLoginInvalid flag links the validators
 * to the setters: a failed lookup sets it so the bad-credentials error shows, and editing either
 * field clears it.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Windows.Input;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using System.Windows;
using FenleRex.Views;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;

namespace FenleRex.ViewModels
{
    public class LoginViewModel : ViewModelBase<LoginViewModel>
    {
        /// <summary>
        /// Set only when the server lookup returns no user; the two conditional validators read it,
        /// so the same error shows on both fields until either one changes.
        /// </summary>
        private bool isUserLoginInvalid;
        public LoginViewModel()
        {
            this.OKCommand = new DelegateCommand(this.ClickOK);
            // In design mode no context is created, so ClickOK stops at its null check and no
            // query runs.
            if (!AppHelper.IsInDesignMode) this.DataContext = new CrmDomainContext();

            this.AddAllAttributeValidators();

            // These rules run alongside the attribute validators added above and put one shared
            // credentials message on both fields while the flag is set.
            this.AddValidationFor(() => this.UserName)
                .When(x => this.isUserLoginInvalid).Show(AppStrings.ErrorBadUserNameOrPassword);
            this.AddValidationFor(() => this.UserPassword)
                .When(x => this.isUserLoginInvalid).Show(AppStrings.ErrorBadUserNameOrPassword);
        }

        internal CrmDomainContext DataContext { get; set; }

        private bool isBusy;
        public bool IsBusy
        {
            get { return this.isBusy; }
            set
            {
                if (this.isBusy != value)
                {
                    this.isBusy = value;
                    this.OnPropertyChanged("IsBusy");
                }
            }
        }

        private string userName;
        [Required]
        [Display(Name = @"UserName", ResourceType = typeof(AppStrings))]
        [StringLength(60, ErrorMessageResourceName = "UserNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string UserName
        {
            get { return this.userName; }
            set
            {
                if (this.userName != value)
                {
                    this.userName = value;
                    // Editing the name clears the failed-login state, so the stale error is
                    // dropped at the next validation.
                    this.isUserLoginInvalid = false;
                    this.OnPropertyChanged(() => this.UserName);
                }
            }
        }

        private string userPassword;
        [Required]
        [Display(Name = @"UserPassword", ResourceType = typeof(AppStrings))]
        public string UserPassword
        {
            get { return this.userPassword; }
            set
            {
                if (this.userPassword != value)
                {
                    this.userPassword = value;
                    this.isUserLoginInvalid = false;
                    this.OnPropertyChanged(() => this.UserPassword);
                }
            }
        }

        public ICommand OKCommand { get; private set; }
        /// <summary>
        /// Validation must pass and a context must exist before the worker starts; from then on
        /// IsBusy stays true until the completion handler resets it, whatever the outcome.
        /// </summary>
        internal void ClickOK()
        {
            this.ValidateAll();
            if (this.HasErrors || this.DataContext == null)
                return;

            this.IsBusy = true;

            // Shared by both lambdas: written on the worker thread and read in the completion
            // handler, it stays null when no record matches.
            WebUserInfo webItem = null;

            // BackgroundWorker
            var bw = new BackgroundWorker();
            bw.DoWork += (s, e) =>
            {
                TrackerHelper.UpdateTracker(AppStrings.Users, AppStrings.authenticate);

                // The password is hashed locally before the query, and only the first matching
                // record is used.
                var userInfo = this.DataContext.GetWebUserInfo(this.UserName, AppHelper.GetPasswordHash(this.UserPassword)).FirstOrDefault();
                if (userInfo != null)
                    webItem = userInfo;
            };
            bw.RunWorkerCompleted += (s, e) =>
            {
                this.IsBusy = false;
                // An exception thrown in DoWork arrives here as e.Error and is shown in a message
                // box; the flag is not set, so no field error appears.
                if (e.Error != null)
                {
                    MessageBox.Show(e.Error.Message, "Login");
                    return;
                }
                if (webItem == null)
                {
                    // Setting the flag and then revalidating is what makes the two conditional
                    // rules report the error.
                    this.isUserLoginInvalid = true;
                    this.ValidateAll();
                    return;
                }

                // Save current user
                AppHelper.SaveUser(webItem);
                // These assignments run after SaveUser, and through the setters they also clear
                // isUserLoginInvalid.
                this.UserName = "enter user name";
                this.UserPassword = "password";

                this.GoToMainPage();
            };
            bw.RunWorkerAsync();

        }

        private void GoToMainPage()
        {
            var regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            // A missing region manager or region ends navigation silently, leaving the login view
            // in place.
            if (regionManager == null)
                return;

            var mainContentRegion = regionManager.Regions["MainContentRegion"];
            if (mainContentRegion == null)
                return;

            // An unregistered install whose Counter is below 1, for example 0, gets the expiry
            // message and the registration view; an existing view with that name is reused,
            // otherwise one is resolved and added.
            if (!TrackerHelper.IsRegistered && TrackerHelper.Counter < 1)
            {
                MessageBox.Show("Your 30-day trial period has expired.\nPlease visit www.crm-vendor.example to purchase a license.", "Login");
                object regView = mainContentRegion.GetView("RegistrationView");
                if (regView == null)
                {
                    regView = ServiceLocator.Current.GetInstance<RegistrationView>("RegistrationView");
                    mainContentRegion.Add(regView, "RegistrationView");
                }
                mainContentRegion.Activate(regView);
                return;
            }
            // Navigate to the Main page

            // find the MainWindow
            var view = mainContentRegion.GetView("MainWindow") as MainWindow;
            // The main window is resolved and added only once; later logins reuse the instance
            // already in the region.
            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<MainWindow>("MainWindow");
                mainContentRegion.Add(view, "MainWindow");
            }

            mainContentRegion.Activate(view);
            // SetupMainPage reads AppHelper.CurrentUser, which SaveUser set earlier in the
            // completion handler.
            this.SetupMainPage(regionManager, view);
        }
        private void SetupMainPage(IRegionManager regionManager, MainWindow view)
        {
            if (view == null)
                return;
            // setup welcome message
            view.txtWelcome.Text = string.Format(AppStrings.WelcomeMessage, AppHelper.CurrentUser.FullName);

            // setup button visibility
            if (AppHelper.CurrentUser.IsAdmin)
            {
                view.txtSeparator.Visibility = Visibility.Visible;
                view.btnAdmin.Visibility = Visibility.Visible;
            }
            else
            {
                view.txtSeparator.Visibility = Visibility.Collapsed;
                view.btnAdmin.Visibility = Visibility.Collapsed;
            }

            // register
            if (TrackerHelper.IsRegistered)
            {
                view.pnlTrial.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Counter 1 gives "1 day remaining.", Counter 3 gives "3 days remaining.".
                string msg = TrackerHelper.Counter + " day";
                if (TrackerHelper.Counter > 1)
                {
                    msg += "s";
                }
                msg += " remaining.";
                view.txtTrial.Text = msg;
            }

            // toggle dashlets on dashboard
            Dictionary<string, bool> dashlets = Globals.HomeDashlets;
            // The keys are copied to a list so the loop does not change the dictionary it is
            // enumerating.
            var keys = new List<string>(dashlets.Keys);
            foreach (string key in keys)
            {
                // Every dashlet starts hidden; only those whose stored preference says show are
                // turned back on by LoadHomeDashlets.
                dashlets[key] = false;
            }
            this.LoadHomeDashlets();

            // navigate to the main Home page
            var uri = new Uri("MainHomeView", UriKind.Relative);
            regionManager.RequestNavigate("MainContent", uri);
            this.StartTimer();
        }
        private void LoadHomeDashlets()
        {
            if (DataContext == null)
                return;

            // A new CrmDomainContext replaces the one used for login; the null check above means
            // nothing loads in design mode.
            DataContext = new CrmDomainContext();

            var dataQuery = DataContext.GetUserPreferenceItem(AppHelper.CurrentUser.UserId, "FenleRex_Home");
            if (dataQuery == null)
                return;

            var item = dataQuery.FirstOrDefault();
            if (item != null)
            {
                this.GetHomeDashlets(item.contents);
            }           

        }
        private void GetHomeDashlets(string contents)
        {
            Dictionary<string, bool> dashlets = Globals.HomeDashlets;
            // The stored contents pass through XmlHelper before parsing, and a parse failure
            // propagates to the caller.
            string xmlString = XmlHelper.ConvertFromPHP(contents);

            // find the "show" element and see if it is true
            XDocument xml_doc = XDocument.Parse(xmlString);
            // The root element is taken as the first node, and its dashlets child lists one
            // element per dashlet; names not present in Globals.HomeDashlets are ignored.
            XElement doc = (XElement)xml_doc.FirstNode;
            XElement d = doc.XPathSelectElement(@"dashlets");
            if (d == null) return;
            
            foreach (XElement dashlet in d.Elements())
            {
                var name = dashlet.Name.ToString();
                if (dashlets.ContainsKey(name))
                {
                    var show = dashlet.XPathSelectElement(@"show");
                    // A dashlet without a show element keeps the false value from the reset in
                    // SetupMainPage.
                    if (show != null)
                        dashlets[name] = XmlHelper.ConvertToBoolean(show.Value);
                }
            }

        }
        private void StartTimer()
        {
            App.Reminder.StartTimer();
        }
    }
}

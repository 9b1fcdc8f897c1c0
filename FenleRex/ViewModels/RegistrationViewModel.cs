/*
 * Registers the product: OK validates the two required fields, builds a version string from the
 * application version and checks that decrypting the product key with a key derived from the user
 * name and that string gives the same string back. On a match it stores the string in Base64 as
 * the default tracker setting, marks tracking as registered, confirms to the user, removes the
 * current user and returns to the login view.
 */
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Views;
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;

namespace FenleRex.ViewModels
{
    public class RegistrationViewModel : ViewModelBase<RegistrationViewModel>
    {
        private IRegionManager regionManager;
        private string userName;
        private string productKey;


        public RegistrationViewModel()
        {
            OKCommand = new DelegateCommand(ClickOK);
            // Sets up the validators that ValidateAll later runs, including the Required rules on
            // UserName and ProductKey.
            AddAllAttributeValidators();

            if (!AppHelper.IsInDesignMode)
            {
                regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            }
        }

        /// <summary>
        /// May be set from outside; when still null at registration, a new context is created.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }

        public ICommand OKCommand { get; private set; }

        [Required]
        [Display(Name = "UserName", ResourceType = typeof(AppStrings))]
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                OnPropertyChanged("UserName");
            }
        }

        [Required]
        [Display(Name = "ProductKey", ResourceType = typeof(AppStrings))]
        public string ProductKey
        {
            get { return productKey; }
            set
            {
                productKey = value;
                OnPropertyChanged("ProductKey");
            }
        }

        private void ClickOK()
        {
            // Any empty required field sets HasErrors and stops the command before any key check.
            ValidateAll();
            if (HasErrors)
            {
                return;
            }
            try
            {
                var versionNum = AppHelper.GetVersion();
                var param = string.Format("$${0}{1}{2}{3}$$", versionNum.Major, versionNum.Minor, versionNum.Build, versionNum.Revision);
                var key = AppHelper.GetHashKey(UserName, param);

                // A product key matches only when it decrypts to exactly that version string under
                // the key derived from this user name; on a mismatch nothing happens and the form
                // stays open.
                var value = AppHelper.Decrypt(key, ProductKey);
                // if user entered the right info
                if (param == value)
                {
                    // new domain with no authentication
                    if (DataContext == null)
                    {
                        DataContext = new CrmDomainContext();
                    }
                    // The Base64 form of the version string is what gets stored, not the product
                    // key.
                    value = XmlHelper.ToBase64String(param);
                    DataContext.InsertTrackerSetting("default", value);
                    TrackerHelper.IsRegistered = true;
                    MessageBox.Show("The Product has been registered successfully!", "Product Registration");
                    // The current user is removed before returning to the login view, the same
                    // sequence the logout command uses.
                    AppHelper.RemoveUser();
                    GoToLoginView();
                }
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

            var view = region.GetView("LoginView");
            if (view == null)
            {
                view = ServiceLocator.Current.GetInstance<LoginView>();
                region.Add(view, "LoginView");
            }
            region.Activate(view);
        }

    }
}

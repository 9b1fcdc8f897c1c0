/*
 * Backs the account form. It loads one account record into bindable properties, lets the user add,
 * edit or view it or confirm its deletion, and writes changes back through a CrmDomainContext.
 * NavigatedTo is the entry point: a mode and id start LoadItem, which calls SetupForm to reset the
 * layout and fields, then GetItem and GetEmail to copy the record in. A messageInfoType instead
 * hands a value picked in a selection view to GetMessage. On OK, delete mode submits at once;
 * other modes validate and, when dirty, Update writes audit rows, maps the form onto webItem
 * through MapToEntity and MapToEmailAddress, and calls Submit. formMode, webItem and DataContext
 * are the state these steps share, and auditing must come before mapping because mapping
 * overwrites the values it compares against.
 */
namespace FenleRex.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Regions;
    using FenleRex.Base;
    using FenleRex.Context;
    using FenleRex.Helpers;
    using FenleRex.Properties;
    using FenleRex.Web.Models;
    
    /// <summary>
    ///  ViewModel class for the viewer part of account maintenance.
    /// </summary>
    public class AccountViewModel : ViewModelBase<AccountViewModel>
    {
        #region Private Members

        /// <summary>
        /// Mode string taken from the navigation parameters. SetupForm, GetItem, ClickOK and Submit
        /// compare it with "Add", "Edit", "Delete" and "View". Any other value gets the full edit
        /// layout in SetupForm, but Submit then returns without sending anything.
        /// </summary>
        private string formMode;
        /// <summary>
        /// The record being shown or edited. It is null for a new account until MapToEntity creates
        /// one, and SetupForm sets it back to null on every load. CheckAudit compares its stored
        /// values with the form before MapToEntity overwrites them.
        /// </summary>
        private AccountItem webItem;
        /// <summary>
        /// True once GetItem has reported this record to TrackerHelper as open. OnViewClosing reads
        /// it to send the matching close call, then clears it.
        /// </summary>
        private bool isTracker;

        private string caption;
        private Visibility messageVisibility;
        /// <summary>
        /// The four grid flags are plain booleans, not Visibility values. SetupForm always sets all
        /// four together: true outside Delete and View modes, false inside them.
        /// </summary>
        private bool gridVisibility1;
        private bool gridVisibility2;
        private bool gridVisibility3;
        private bool gridVisibility4;
        private Visibility historyVisibility;
        private Visibility okButtonVisibility;
        private string cancelButtonContent;

        private string accountName;
        private string phoneOffice;
        private string website;
        private string phoneFax;
        private string tickerSymbol;
        private string phoneOther;
        private string memberOf;
        private string employees;
        private string ownership;
        private string rating;

        /// <summary>
        /// Choices for the industry combo, taken from Globals.Industries. Its first entry stands
        /// for no value: the Industry setter shows a blank as that entry, and MapToEntity stores
        /// that entry as null.
        /// </summary>
        private IEnumerable<string> industries;
        private string industry;
        private string sICCode;

        /// <summary>
        /// Choices for the account type combo, from Globals.AccountTypes. The first entry plays the
        /// same no-value role as the first industry.
        /// </summary>
        private IEnumerable<string> accountTypes;
        private string accountType;
        private string annualRevenue;
        private string assignedTo;

        private string billingStreet;
        private string billingCity;
        private string billingState;
        private string billingPostalCode;
        private string billingCountry;

        private string shippingStreet;
        private string shippingCity;
        private string shippingState;
        private string shippingPostalCode;
        private string shippingCountry;

        /// <summary>
        /// Two fixed email slots. Each is filled from one email bean in GetEmail and written back
        /// to a bean at the same position in MapToEmailAddress.
        /// </summary>
        private string emailAddress1;
        private bool primary1;
        private bool optedOut1;
        private bool invalid1;

        private string emailAddress2;
        private bool primary2;
        private bool optedOut2;
        private bool invalid2;

        private string description;

        /// <summary>
        /// Display strings built by AppHelper.GetFormatDate from a date and a user. They are filled
        /// only in GetItem, and neither Clear nor MapToEntity touches them.
        /// </summary>
        private string dateEntered;
        private string dateModified;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor for the account view model.
        /// </summary>
        public AccountViewModel()
        {
            // Empty until NavigatedTo supplies a mode. Until then Submit matches no case and sends
            // nothing.
            formMode = string.Empty;

            // Each button command calls one private handler below. None of them has a can-execute
            // condition, so the buttons are never disabled by the command itself.
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);
            SelectMemberOfCommand = new DelegateCommand(ClickSelectMemberOf);
            ClearMemberOfCommand = new DelegateCommand(ClickClearMemberOf);
            SelectAssignedToCommand = new DelegateCommand(ClickSelectAssignedTo);
            ClearAssignedToCommand = new DelegateCommand(ClickClearAssignedTo);
            CopyToRightCommand = new DelegateCommand(ClickCopyToRight);
            CopyToLeftCommand = new DelegateCommand(ClickCopyToLeft);

            // Default caption. SetupForm replaces it with a caption built from the mode on every
            // load.
            Caption = AppStrings.AccountCaption;

            // The grid flags are not set here, so they keep the bool default of false until
            // SetupForm runs.
            MessageVisibility = Visibility.Collapsed;
            HistoryVisibility = Visibility.Collapsed;
            OKButtonVisibility = Visibility.Visible;
            CancelButtonContent = AppStrings.CancelButton;

            // PopulateCombos must run before anything assigns Industry or AccountType. Their
            // setters call FirstOrDefault on the lists, and LINQ throws ArgumentNullException
            // while a list is null.
            PopulateCombos();
            AddAllAttributeValidators();

            // Besides the attribute-based validators, four rule-based checks are added: the two
            // combos through Globals.IsComboInvalid and the two emails through
            // Globals.IsEmailInvalid. Each shows its message when its check returns true.
            AddValidationFor(() => Industry)
                .When(x => Globals.IsComboInvalid(x.Industry))
                .Show(AppStrings.InvalidValue); 
            
            AddValidationFor(() => AccountType)
                .When(x => Globals.IsComboInvalid(x.AccountType))
                .Show(AppStrings.InvalidValue);
            
            // A null address is passed as an empty string, so the email check never receives null.
            // Whether an empty address counts as invalid is decided by Globals.IsEmailInvalid.
            AddValidationFor(() => EmailAddress1)
                .When(x => Globals.IsEmailInvalid(x.EmailAddress1 ?? string.Empty))
                .Show(AppStrings.EmailInvalid);

            AddValidationFor(() => EmailAddress2)
                .When(x => Globals.IsEmailInvalid(x.EmailAddress2 ?? string.Empty))
                .Show(AppStrings.EmailInvalid);
        }
        #endregion

        #region Data Context
        /// <summary>
        /// Replaced by a new context on every LoadItem. Update and Submit return without doing
        /// anything while it is null.
        /// </summary>
        internal CrmDomainContext DataContext { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// On-clicked method for the 'OK' button.
        /// </summary>
        public ICommand OKCommand { get; set; }

        /// <summary>
        /// On-clicked method for the 'Cancel' button.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// On-clicked method for the 'MemberOf Select' button.
        /// </summary>
        public ICommand SelectMemberOfCommand { get; set; }

        /// <summary>
        /// On-clicked method for the 'MemberOf Clear' button.
        /// </summary>
        public ICommand ClearMemberOfCommand { get; set; }

        /// <summary>
        /// On-clicked method for the 'AssignedTo Select' button.
        /// </summary>
        public ICommand SelectAssignedToCommand { get; set; }

        /// <summary>
        /// On-clicked method for the 'AssignedTo Clear' button.
        /// </summary>
        public ICommand ClearAssignedToCommand { get; set; }

        /// <summary>
        /// On-clicked method for the 'Copy To Right' button.
        /// </summary>
        public ICommand CopyToRightCommand { get; set; }

        /// <summary>
        /// On-clicked method for the 'Copy To Left' button.
        /// </summary>
        public ICommand CopyToLeftCommand { get; set; }
        
        #endregion

        #region View Properties
        /// <summary>
        /// ID of current item.
        /// </summary>
        public string AccountID { get; set; }

        /// <summary>
        /// Caption of the form.
        /// </summary>
        public string Caption
        {
            // Every bindable property below follows this pattern: store the value, then raise a
            // change notification naming the property. There is no equality check, so assigning
            // the same value again still notifies.
            get
            {
                return caption;
            }
            set
            {
                caption = value;
                OnPropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// Message panel visibility.
        /// </summary>
        public Visibility MessageVisibility
        {
            get
            {
                return messageVisibility;
            }
            set
            {
                messageVisibility = value;
                OnPropertyChanged(() => MessageVisibility);
            }
        }

        /// <summary>
        /// Grid1 panel visibility.
        /// </summary>
        public bool GridVisibility1
        {
            get
            {
                return gridVisibility1;
            }
            set
            {
                gridVisibility1 = value;
                OnPropertyChanged(() => GridVisibility1);
            }
        }

        /// <summary>
        /// Grid2 panel visibility.
        /// </summary>
        public bool GridVisibility2
        {
            get
            {
                return gridVisibility2;
            }
            set
            {
                gridVisibility2 = value;
                OnPropertyChanged(() => GridVisibility2);
            }
        }

        /// <summary>
        /// Grid3 panel visibility.
        /// </summary>
        public bool GridVisibility3
        {
            get
            {
                return gridVisibility3;
            }
            set
            {
                gridVisibility3 = value;
                OnPropertyChanged(() => GridVisibility3);
            }
        }

        /// <summary>
        /// Grid4 panel visibility.
        /// </summary>
        public bool GridVisibility4
        {
            get
            {
                return gridVisibility4;
            }
            set
            {
                gridVisibility4 = value;
                OnPropertyChanged(() => GridVisibility4);
            }
        }

        /// <summary>
        /// Visibility of the panel that contains history data.
        /// </summary>
        public Visibility HistoryVisibility
        {
            get
            {
                return historyVisibility;
            }
            set
            {
                historyVisibility = value;
                OnPropertyChanged(() => HistoryVisibility);
            }
        }

        /// <summary>
        /// Visibility of the 'OK' button.
        /// </summary>
        public Visibility OKButtonVisibility
        {
            get
            {
                return okButtonVisibility;
            }
            set
            {
                okButtonVisibility = value;
                OnPropertyChanged(() => OKButtonVisibility);
            }
        }

        /// <summary>
        /// Content of the 'Cancel' button.
        /// </summary>
        public string CancelButtonContent
        {
            get
            {
                return cancelButtonContent;
            }
            set
            {
                cancelButtonContent = value;
                OnPropertyChanged(() => CancelButtonContent);
            }
        }

        /// <summary>
        /// Account Name.        
        /// </summary>
        [Required]
        [StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
        public string AccountName
        {
            // Only AccountName carries [Required]. The other text fields may stay empty and are
            // limited only by their StringLength maximum, for example 150 characters here.
            get
            {
                return accountName;
            }
            set
            {
                accountName = value;
                OnPropertyChanged(() => AccountName);
            }
        }  

        /// <summary>
        /// Office phone.        
        /// </summary>
        [StringLength(25, ErrorMessageResourceName = "PhoneErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        public string PhoneOffice
        {
            get
            {
                return phoneOffice;
            }
            set
            {
                phoneOffice = value;
                OnPropertyChanged(() => PhoneOffice);
            }
        }

        /// <summary>
        /// Website.        
        /// </summary>
        [StringLength(255, ErrorMessageResourceName = "WebsiteErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Website", ResourceType = typeof(AppStrings))]
        public string Website
        {
            get
            {
                return website;
            }
            set
            {
                website = value;
                OnPropertyChanged(() => Website);
            }
        }  

        /// <summary>
        /// Fax.        
        /// </summary>
        [StringLength(25, ErrorMessageResourceName = "PhoneFaxErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "PhoneFax", ResourceType = typeof(AppStrings))]
        public string PhoneFax
        {
            get
            {
                return phoneFax;
            }
            set
            {
                phoneFax = value;
                OnPropertyChanged(() => PhoneFax);
            }
        }

        /// <summary>
        /// Ticker symbol.        
        /// </summary>
        [StringLength(10, ErrorMessageResourceName = "TickerSymbolErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "TickerSymbol", ResourceType = typeof(AppStrings))]
        public string TickerSymbol
        {
            get
            {
                return tickerSymbol;
            }
            set
            {
                tickerSymbol = value;
                OnPropertyChanged(() => TickerSymbol);
            }
        }  

        /// <summary>
        /// Other phone.        
        /// </summary>
        [StringLength(25, ErrorMessageResourceName = "PhoneErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Phone", ResourceType = typeof(AppStrings))]
        public string PhoneOther
        {
            // Reuses the "Phone" display name and the PhoneErrorMessage resource of PhoneOffice,
            // so both fields show the same label and error text.
            get
            {
                return phoneOther;
            }
            set
            {
                phoneOther = value;
                OnPropertyChanged(() => PhoneOther);
            }
        }

        /// <summary>
        /// Member of.        
        /// </summary>
        [Display(Name = "MemberOf", ResourceType = typeof(AppStrings))]
        [StringLength(150, ErrorMessageResourceName = "MemberOfErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string MemberOf
        {
            // Set from the account selection view through GetMessage and blanked by
            // ClickClearMemberOf. CheckAudit compares it with webItem.ParentId.
            get
            {
                return memberOf;
            }
            set
            {
                memberOf = value;
                OnPropertyChanged(() => MemberOf);
            }
        }  

        /// <summary>
        /// Employees.        
        /// </summary>
        [Display(Name = "Employees", ResourceType = typeof(AppStrings))]
        [StringLength(10, ErrorMessageResourceName = "EmployeesErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Employees
        {
            // Kept as a string, so the StringLength limit of 10 counts characters, not a numeric
            // range.
            get
            {
                return employees;
            }
            set
            {
                employees = value;
                OnPropertyChanged(() => Employees);
            }
        }

        /// <summary>
        /// Ownership.        
        /// </summary>
        [StringLength(100, ErrorMessageResourceName = "OwnershipErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Ownership", ResourceType = typeof(AppStrings))]
        public string Ownership
        {
            get
            {
                return ownership;
            }
            set
            {
                ownership = value;
                OnPropertyChanged(() => Ownership);
            }
        }  

        /// <summary>
        /// Rating.        
        /// </summary>
        [Display(Name = "Rating", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "RatingErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Rating
        {
            get
            {
                return rating;
            }
            set
            {
                rating = value;
                OnPropertyChanged(() => Rating);
            }
        }

        /// <summary>
        /// Industry items.        
        /// </summary>
        public IEnumerable<string> Industries
        {
            get
            {
                return industries;
            }
            set
            {
                industries = value;
                OnPropertyChanged(() => Industries);
            }
        }

        /// <summary>
        /// Industry.        
        /// </summary>
        public string Industry
        {
            get
            {
                return industry;
            }
            // A null, empty or whitespace value is replaced by the first industry, so the combo
            // shows an entry whenever the list has one. Example: Clear assigns string.Empty and
            // the field ends up as Industries' first element. If the list is empty, FirstOrDefault
            // gives null and the field stays null.
            set
            {
                industry = value;

                if (string.IsNullOrWhiteSpace(industry))
                {
                    industry = Industries.FirstOrDefault();
                }

                OnPropertyChanged(() => Industry);
            }
        }


        /// <summary>
        /// SIC Code.        
        /// </summary>
        [Display(Name = "SICCode", ResourceType = typeof(AppStrings))]
        [StringLength(10, ErrorMessageResourceName = "SICCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string SICCode
        {
            get
            {
                return sICCode;
            }
            set
            {
                sICCode = value;
                OnPropertyChanged(() => SICCode);
            }
        }  

        /// <summary>
        /// Account types        
        /// </summary>
        public IEnumerable<string> AccountTypes
        {
            get
            {
                return accountTypes;
            }
            set
            {
                accountTypes = value;
                OnPropertyChanged(() => AccountTypes);
            }
        }

        /// <summary>
        /// Account type.        
        /// </summary>
        public string AccountType
        {
            get
            {
                return accountType;
            }
            // Same substitution as Industry: a blank account type becomes the first entry of
            // AccountTypes, or null when that list is empty.
            set
            {
                accountType = value;

                if (string.IsNullOrWhiteSpace(accountType))
                {
                    accountType = AccountTypes.FirstOrDefault();
                }

                OnPropertyChanged(() => AccountType);
            }
        }

        /// <summary>
        /// Annual Revenue.        
        /// </summary>
        [StringLength(25, ErrorMessageResourceName = "AnnualRevenueErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "AnnualRevenue", ResourceType = typeof(AppStrings))]
        public string AnnualRevenue
        {
            get
            {
                return annualRevenue;
            }
            set
            {
                annualRevenue = value;
                OnPropertyChanged(() => AnnualRevenue);
            }
        } 

        /// <summary>
        /// Assigned To.        
        /// </summary>
        [Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
        [StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string AssignedTo
        {
            get
            {
                return assignedTo;
            }
            // Set from the user selection view through GetMessage and blanked by
            // ClickClearAssignedTo. A change to it produces an assigned_user_id audit row in
            // CheckAudit.
            set
            {
                assignedTo = value;
                OnPropertyChanged(() => AssignedTo);
            }
        }  

        /// <summary>
        /// Billing Street.        
        /// </summary>
        [StringLength(150, ErrorMessageResourceName = "StreetErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Street", ResourceType = typeof(AppStrings))]
        public string BillingStreet
        {
            get
            {
                return billingStreet;
            }
            set
            {
                billingStreet = value;
                OnPropertyChanged(() => BillingStreet);
            }
        }
        
        /// <summary>
        /// Billing City.        
        /// </summary>
        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string BillingCity
        {
            get
            {
                return billingCity;
            }
            set
            {
                billingCity = value;
                OnPropertyChanged(() => BillingCity);
            }
        }

        /// <summary>
        /// Billing State.        
        /// </summary>
        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string BillingState
        {
            get
            {
                return billingState;
            }
            set
            {
                billingState = value;
                OnPropertyChanged(() => BillingState);
            }
        }  

        /// <summary>
        /// Billing Postal Code.        
        /// </summary>
        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        public string BillingPostalCode
        {
            get
            {
                return billingPostalCode;
            }
            set
            {
                billingPostalCode = value;
                OnPropertyChanged(() => BillingPostalCode);
            }
        }  

        /// <summary>
        /// Billing Country.        
        /// </summary>
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        public string BillingCountry
        {
            get
            {
                return billingCountry;
            }
            set
            {
                billingCountry = value;
                OnPropertyChanged(() => BillingCountry);
            }
        }  

        /// <summary>
        /// Shipping Street.        
        /// </summary>
        [StringLength(150, ErrorMessageResourceName = "StreetErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Street", ResourceType = typeof(AppStrings))]
        public string ShippingStreet
        {
            get
            {
                return shippingStreet;
            }
            set
            {
                shippingStreet = value;
                OnPropertyChanged(() => ShippingStreet);
            }
        }

        /// <summary>
        /// Shipping City.        
        /// </summary>
        [Display(Name = "City", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "CityErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string ShippingCity
        {
            get
            {
                return shippingCity;
            }
            set
            {
                shippingCity = value;
                OnPropertyChanged(() => ShippingCity);
            }
        }  

        /// <summary>
        /// Shipping State.        
        /// </summary>
        [Display(Name = "State", ResourceType = typeof(AppStrings))]
        [StringLength(100, ErrorMessageResourceName = "StateErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string ShippingState
        {
            get
            {
                return shippingState;
            }
            set
            {
                shippingState = value;
                OnPropertyChanged(() => ShippingState);
            }
        }

        /// <summary>
        /// Shipping Postal Code.        
        /// </summary>
        [Display(Name = "PostalCode", ResourceType = typeof(AppStrings))]
        [StringLength(20, ErrorMessageResourceName = "PostalCodeErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string ShippingPostalCode
        {
            get
            {
                return shippingPostalCode;
            }
            set
            {
                shippingPostalCode = value;
                OnPropertyChanged(() => ShippingPostalCode);
            }
        }  

        /// <summary>
        /// Shipping Country.        
        /// </summary>
        [StringLength(255, ErrorMessageResourceName = "CountryErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        [Display(Name = "Country", ResourceType = typeof(AppStrings))]
        public string ShippingCountry
        {
            get
            {
                return shippingCountry;
            }
            set
            {
                shippingCountry = value;
                OnPropertyChanged(() => ShippingCountry);
            }
        }

        /// <summary>
        /// First email address.        
        /// </summary>
        [Display(Name = "Email", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "EmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string EmailAddress1
        {
            get
            {
                return emailAddress1;
            }
            set
            {
                emailAddress1 = value;
                OnPropertyChanged(() => EmailAddress1);
            }
        }

        /// <summary>
        /// Flag to indicate whether email address is primary or not.
        /// </summary>
        public bool Primary1
        {
            get
            {
                return primary1;
            }
            // Primary lives on the email bean, not on the address. GetEmail reads it from the
            // bean, and AddUpdateEmailAddress writes it back to the bean.
            set
            {
                primary1 = value;
                OnPropertyChanged(() => Primary1);
            }
        }
        
        /// <summary>
        /// Opted out flag.
        /// </summary>
        public bool OptedOut1
        {
            get
            {
                return optedOut1;
            }
            // OptedOut and Invalid, unlike Primary, are read from and written to the bean's first
            // address item.
            set
            {
                optedOut1 = value;
                OnPropertyChanged(() => OptedOut1);
            }
        }
        
        /// <summary>
        /// Invalid flag.
        /// </summary>
        public bool Invalid1
        {
            get
            {
                return invalid1;
            }
            set
            {
                invalid1 = value;
                OnPropertyChanged(() => Invalid1);
            }
        }

        /// <summary>
        /// Second email address.        
        /// </summary>
        [Display(Name = "Email", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "EmailErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string EmailAddress2
        {
            get
            {
                return emailAddress2;
            }
            set
            {
                emailAddress2 = value;
                OnPropertyChanged(() => EmailAddress2);
            }
        }

        /// <summary>
        /// Flag to indicate whether second email address is primary or not.
        /// </summary>
        public bool Primary2
        {
            get
            {
                return primary2;
            }
            set
            {
                primary2 = value;
                OnPropertyChanged(() => Primary2);
            }
        }

        /// <summary>
        /// Second email address opted out flag.
        /// </summary>
        public bool OptedOut2
        {
            get
            {
                return optedOut2;
            }
            set
            {
                optedOut2 = value;
                OnPropertyChanged(() => OptedOut2);
            }
        }

        /// <summary>
        /// Second email address, invalid flag.
        /// </summary>
        public bool Invalid2
        {
            get
            {
                return invalid2;
            }
            set
            {
                invalid2 = value;
                OnPropertyChanged(() => Invalid2);
            }
        }

        /// <summary>
        /// Description.        
        /// </summary>
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                OnPropertyChanged(() => Description);
            }
        }  
       
        /// <summary>
        /// Date entered.        
        /// </summary>
        public string DateEntered
        {
            get
            {
                return dateEntered;
            }
            set
            {
                dateEntered = value;
                OnPropertyChanged(() => DateEntered);
            }
        }  

        /// <summary>
        /// Date modified.        
        /// </summary>
        public string DateModified
        {
            get
            {
                return dateModified;
            }
            set
            {
                dateModified = value;
                OnPropertyChanged(() => DateModified);
            }
        }  
        #endregion

        #region Methods

        /// <summary>
        /// CLears the viewer part.            
        /// </summary>
        private void Clear()
        {
            // Clear assigns through the properties rather than the fields, so every binding gets a
            // change notification. AccountID, DateEntered and DateModified are not touched here.
            AccountName = string.Empty;
            PhoneOffice = string.Empty;
            Website = string.Empty;
            PhoneFax = string.Empty;
            TickerSymbol = string.Empty;
            PhoneOther = string.Empty;
            
            MemberOf = string.Empty;
            Employees = string.Empty;
            Ownership = string.Empty;
            Rating = string.Empty;

            // The combo setters turn these empty strings into the first entry of each list, not
            // into blanks.
            Industry = string.Empty;            
            SICCode = string.Empty;

            AccountType = string.Empty;
            AnnualRevenue = string.Empty;
            AssignedTo = string.Empty;

            BillingStreet = string.Empty;
            BillingCity = string.Empty;
            BillingState = string.Empty;
            BillingPostalCode = string.Empty;
            BillingCountry = string.Empty;

            ShippingStreet = string.Empty;
            ShippingCity = string.Empty;
            ShippingState = string.Empty;
            ShippingPostalCode = string.Empty;
            ShippingCountry = string.Empty;

            EmailAddress1 = string.Empty;
            // A blank form marks the first email slot as primary and the second as not.
            Primary1 = true;
            OptedOut1 = false;
            Invalid1 = false;

            EmailAddress2 = string.Empty;
            Primary2 = false;
            OptedOut2 = false;
            Invalid2 = false;

            Description = string.Empty;
        }

        /// <summary>
        /// On-clicked method for the Cancel button.        
        /// </summary>
        private void ClickCancel()
        {
            // Closes without saving anything. It passes false, where ClickOK passes true after its
            // submit path.
            CloseView("AccountsView", false);
        }

        /// <summary>
        /// On-clicked method for the OK button.        
        /// </summary>
        private void ClickOK()
        {
            // Delete mode submits the loaded record without validation or a dirty check, since its
            // grids are hidden. Submit does nothing when no record was loaded.
            if (formMode == "Delete")
            {
                Submit();

                // HasOpError is set inside the SubmitChanges callback in Submit, and SetupForm
                // reset it when this record was loaded.
                if (!HasOpError)
                {
                    CloseView("AccountsView", true);
                }
            }
            else
            {
                // All validators run first. With any error the view stays open, and nothing is
                // audited or saved.
                ValidateAll();

                if (!HasErrors)
                {
                    // An unchanged form skips Update but still closes, as long as HasOpError is
                    // false.
                    if (IsDirty)
                    {
                        Update();
                    }

                    if (!HasOpError)
                    {
                        CloseView("AccountsView", true);
                    }
                }
            }
        }

        /// <summary>
        /// On-clicked method for the MemberOf Select button.        
        /// </summary>
        private void ClickSelectMemberOf()
        {
            // Opens the account picker with this view as caller. The pick comes back through
            // NavigatedTo and GetMessage, which fill MemberOf.
            ExecuteCommand("SelectAccountView");
        }

        /// <summary>
        /// On-clicked method for the MemberOf Clear button.        
        /// </summary>
        private void ClickClearMemberOf()
        {
            MemberOf = string.Empty;
        }

        /// <summary>
        /// On-clicked method for the AssignedTo Select button.        
        /// </summary>
        private void ClickSelectAssignedTo()
        {
            // Opens the user picker. Its result reaches AssignedTo by the same NavigatedTo and
            // GetMessage route.
            ExecuteCommand("SelectUserView");
        }

        /// <summary>
        /// On-clicked method for the AssignedTo Clear button.        
        /// </summary>
        private void ClickClearAssignedTo()
        {
            AssignedTo = string.Empty;
        }

        /// <summary>
        /// On-clicked method for the Copy To Right button.        
        /// </summary>
        private void ClickCopyToRight()
        {
            // Copies the five billing fields onto the shipping fields one by one, each raising its
            // own notification. Blank billing values overwrite filled shipping ones.
            ShippingStreet = BillingStreet;
            ShippingCity = BillingCity;
            ShippingState = BillingState;
            ShippingPostalCode = BillingPostalCode;
            ShippingCountry = BillingCountry;
        }

        /// <summary>
        /// On-clicked method for the Copy To Left button.        
        /// </summary>
        private void ClickCopyToLeft()
        {
            // Mirror of ClickCopyToRight: the shipping fields overwrite the billing fields.
            BillingStreet = ShippingStreet;
            BillingCity = ShippingCity;
            BillingState = ShippingState;
            BillingPostalCode = ShippingPostalCode;
            BillingCountry = ShippingCountry;
        }

        /// <summary>
        /// Sets up the viewer part based on form mode.        
        /// </summary>
        private void SetupForm()
        {
            // The mode string is inserted into AccountCaptionFormat. Example: mode "Edit" gives
            // that format with "Edit" as its argument.
            Caption = string.Format(AppStrings.AccountCaptionFormat, formMode);
            // Cleared so that a failed submit on an earlier record does not stop ClickOK from
            // closing the view for this one.
            HasOpError = false;

            switch (formMode)
            {   
                // Delete and View also reach the reset below, so webItem and the field values
                // from an earlier record are dropped before GetItem fills in the loaded record.
                case "Delete":
                    // Delete shows the message panel instead of the data grids. OK stays visible
                    // so the user can confirm.
                    MessageVisibility = Visibility.Visible;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = false;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;

                case "View":
                    // View is read-only: the grids and the OK button are hidden, the history panel
                    // is shown, and Cancel gets a different caption string.
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = false;
                    HistoryVisibility = Visibility.Visible;
                    OKButtonVisibility = Visibility.Collapsed;
                    CancelButtonContent = AppStrings.CancelButtonContent;
                    break;

                // Add, Edit and any other mode show all four grids. Every mode then drops the
                // previous item and blanks every field, so nothing from an earlier record carries over.
                default:
                    MessageVisibility = Visibility.Collapsed;
                    GridVisibility1 = GridVisibility2 = GridVisibility3 = GridVisibility4 = true;
                    HistoryVisibility = Visibility.Collapsed;
                    OKButtonVisibility = Visibility.Visible;
                    CancelButtonContent = AppStrings.CancelButton;
                    break;
            }

            webItem = null;
            Clear();            
        }

        /// <summary>
        /// Loads an item based on ID parameter.        
        /// </summary>
        private void LoadItem()
        {
            // Order matters here. SetupForm drops the old record and blanks the fields first, then
            // a new context is made, and only then is the record fetched and copied in.
            SetupForm();

            // Made before the id check, so a form opened without an id, as for a new account,
            // still has a context for Update and Submit.
            DataContext = new CrmDomainContext();

            // Without an id the form stays blank for a new entry. This path returns before IsDirty
            // is reset.
            if (string.IsNullOrWhiteSpace(AccountID))
            {
                return;
            }

            // GetAccountItem returns a collection and only its first element is used. An empty
            // result leaves webItem null, which GetItem treats as nothing to show.
            var accountItems = DataContext.GetAccountItem(AccountID);

            if (accountItems == null)
            {
                return;
            }

            webItem = accountItems.FirstOrDefault();
            GetItem();

            // Reset after the copy, so ClickOK calls Update only if IsDirty has been set again
            // since loading.
            IsDirty = false;
        }
        
        /// <summary>
        /// Gets all the items to display in the view.
        /// </summary>
        private void GetItem()
        {
            // With no record, the blank values left by SetupForm stay in place.
            if (webItem == null)
            {
                return;
            }

            AccountName = webItem.AccountName;
            PhoneOffice = webItem.PhoneOffice;
            Website = webItem.Website;
            PhoneFax = webItem.PhoneFax;
            TickerSymbol = webItem.TickerSymbol;
            PhoneOther = webItem.PhoneOther;

            // The parent account's name is shown as MemberOf, and it is saved back to ParentId in
            // MapToEntity.
            MemberOf = webItem.ParentId;
            Employees = webItem.Employees;
            Ownership = webItem.Ownership;
            Rating = webItem.Rating;

            // A null or blank stored industry shows as the first list entry through the setter.
            // MapToEntity turns that entry back into null, and AccountType works the same way.
            Industry = webItem.Industry;
            SICCode = webItem.SICCode;

            AccountType = webItem.AccountType;
            AnnualRevenue = webItem.AnnualRevenue;
            AssignedTo = webItem.AssignedTo;

            BillingStreet = webItem.BillingStreet;
            BillingCity = webItem.BillingCity;
            BillingState = webItem.BillingState;
            BillingPostalCode = webItem.BillingPostalCode;
            BillingCountry = webItem.BillingCountry;

            ShippingStreet = webItem.ShippingStreet;
            ShippingCity = webItem.ShippingCity;
            ShippingState = webItem.ShippingState;
            ShippingPostalCode = webItem.ShippingPostalCode;
            ShippingCountry = webItem.ShippingCountry;

            Description = webItem.Description;

            // Each date is formatted together with the user who created or last changed the
            // record. These strings are shown only and never saved.
            DateEntered = AppHelper.GetFormatDate(webItem.DateEntered, webItem.CreatedByUser);
            DateModified = AppHelper.GetFormatDate(webItem.DateModified, webItem.ModifiedByUser);
            
            GetEmail();

            // Delete mode loads the record without registering it with TrackerHelper, so
            // OnViewClosing sends nothing for it.
            if (formMode != "Delete")
            {
                // The flag is set so OnViewClosing later sends the matching call with false for
                // this same record.
                isTracker = true;
                TrackerHelper.UpdateTracker(AppStrings.Accounts, webItem.Id, webItem.AccountName, AppStrings.editview, true);
            }
        }

        /// <summary>
        /// Gets the email for the item.
        /// </summary>
        private void GetEmail()
        {
            // Called only from GetItem, after webItem was checked for null. With no beans, the
            // email fields keep the values Clear gave them.
            if (webItem.EmailAddressBeans.Count() == 0)
            {
                return;
            }

            EmailAddressBeanItem bean;
            EmailAddressItem address; 

            // Slot 1 comes from the first bean and slot 2 from the second, and any further beans
            // are not shown. In each case only the bean's first address is used.
            if (webItem.EmailAddressBeans.Count() > 0)
            {
                bean = webItem.EmailAddressBeans.ElementAt(0);
                
                // A bean with no address items leaves its slot as Clear set it.
                if (bean.EmailAddresses.Count() > 0)
                {
                    address = bean.EmailAddresses.ElementAt(0);

                    EmailAddress1 = address.EmailAddress;
                    Primary1 = bean.Primary;
                    OptedOut1 = address.OptedOut;
                    Invalid1 = address.Invalid;
                }
            }

            if (webItem.EmailAddressBeans.Count() > 1)
            {
                bean = webItem.EmailAddressBeans.ElementAt(1);

                if (bean.EmailAddresses.Count() > 0)
                {
                    address = bean.EmailAddresses.ElementAt(0);

                    EmailAddress2 = address.EmailAddress;
                    Primary2 = bean.Primary;
                    OptedOut2 = address.OptedOut;
                    Invalid2 = address.Invalid;
                }
            }
        }

        /// <summary>
        /// Populates the combo boxes.        
        /// </summary>
        private void PopulateCombos()
        {
            // The lists must be set before the chained assignment below, because both setters read
            // them.
            Industries = Globals.Industries;
            AccountTypes = Globals.AccountTypes;

            // The chained assignment gives both properties string.Empty, the value of the inner
            // assignment, and each setter then swaps that for its list's first entry.
            Industry = AccountType = string.Empty;
        }

        /// <summary>
        /// Updates the database after a change.        
        /// </summary>
        private void Update()
        {
            // A null context means LoadItem has not run, so nothing is audited, mapped or saved.
            if (DataContext == null)
            {   
                return;
            }

            // One user id and one UTC timestamp are shared by the audit rows and the record's
            // modified fields, so both carry the same values.
            string userId = AppHelper.CurrentUser.UserId;
            DateTime dtUTC = DateTime.UtcNow;

            // CheckAudit must run before MapToEntity. It compares webItem's stored values with the
            // form, and MapToEntity overwrites those stored values.
            CheckAudit(userId, dtUTC);
            MapToEntity(userId, dtUTC);

            // Runs after MapToEntity, so webItem exists even for a new account, and its Id and
            // AccountName already hold the new values.
            TrackerHelper.SetTracker(DataContext, AppStrings.Accounts, webItem.Id, webItem.AccountName, AppStrings.save);
            // Submit picks insert, update or delete from formMode and sends all pending changes,
            // the audit rows included.
            Submit();
        }

        /// <summary>
        /// Checks which properties have been changed compared to the original item.
        /// Then adds the changed properties to the audit table.
        /// </summary>
        /// <param name="userId">ID of current users.</param>
        /// <param name="dtUTC">Date/Time in UTC format.</param>
        private void CheckAudit(string userId, DateTime dtUTC)
        {
            // When no record was loaded there are no previous values, so no audit rows are
            // written.
            if (webItem == null)
            {
                return;
            }

            // Only four fields are audited: name, assigned user, office phone and parent id. Each
            // change gets one row with a new Guid, the record id as parent_id, the before and
            // after strings, and the shared user and time. The != test is ordinal, so null and an
            // empty string count as a change.
            if (webItem.AccountName != AccountName)
            {
                accounts_audit auditItem1 = new accounts_audit();
                auditItem1.id = Guid.NewGuid().ToString();
                auditItem1.parent_id = webItem.Id;
                auditItem1.field_name = "name";
                auditItem1.data_type = "name";
                auditItem1.before_value_string = webItem.AccountName;
                auditItem1.after_value_string = AccountName;
                auditItem1.date_created = dtUTC;
                auditItem1.created_by = userId;
                DataContext.InsertAccounts_audit(auditItem1);
            }

            // The assigned user is recorded with data type "relate" under field name
            // assigned_user_id.
            if (webItem.AssignedTo != AssignedTo)
            {
                accounts_audit auditItem2 = new accounts_audit();
                auditItem2.id = Guid.NewGuid().ToString();
                auditItem2.parent_id = webItem.Id;
                auditItem2.field_name = "assigned_user_id";
                auditItem2.data_type = "relate";
                auditItem2.before_value_string = webItem.AssignedTo;
                auditItem2.after_value_string = AssignedTo;
                auditItem2.date_created = dtUTC;
                auditItem2.created_by = userId;
                DataContext.InsertAccounts_audit(auditItem2);
            }

            if (webItem.PhoneOffice != PhoneOffice)
            {
                accounts_audit auditItem3 = new accounts_audit();
                auditItem3.id = Guid.NewGuid().ToString();
                auditItem3.parent_id = webItem.Id;
                auditItem3.field_name = "phone_office";
                auditItem3.data_type = "phone";
                auditItem3.before_value_string = webItem.PhoneOffice;
                auditItem3.after_value_string = PhoneOffice;
                auditItem3.date_created = dtUTC;
                auditItem3.created_by = userId;
                DataContext.InsertAccounts_audit(auditItem3);
            }

            // MemberOf is compared with ParentId, the field MapToEntity saves it to, and the row
            // is stored under field name parent_id.
            if (webItem.ParentId != MemberOf)
            {
                accounts_audit auditItem4 = new accounts_audit();
                auditItem4.id = Guid.NewGuid().ToString();
                auditItem4.parent_id = webItem.Id;
                auditItem4.field_name = "parent_id";
                auditItem4.data_type = "id";
                auditItem4.before_value_string = webItem.ParentId;
                auditItem4.after_value_string = MemberOf;
                auditItem4.date_created = dtUTC;
                auditItem4.created_by = userId;
                DataContext.InsertAccounts_audit(auditItem4);
            }
        }

        /// <summary>
        /// Maps all the items from the viewer part to database entity.
        /// </summary>
        /// <param name="userId">ID of current user.</param>
        /// <param name="dtUTC">Date/Time in UTC format.</param>
        private void MapToEntity(string userId, DateTime dtUTC)
        {
            // With no loaded record this is a new account. It gets a new Guid id and the creating
            // user and time, while an existing record keeps its own.
            if (webItem == null)
            {
                webItem = new AccountItem()
                {
                    Id = Guid.NewGuid().ToString(),
                    CreatedBy = userId,
                    DateEntered = dtUTC
                };
            }

            // The modified user and time are set on every save, for new and existing records
            // alike.
            webItem.ModifiedUserId = userId;
            webItem.DateModified = dtUTC;

            webItem.AccountName = AccountName;
            webItem.PhoneOffice = PhoneOffice;
            webItem.Website = Website;
            webItem.PhoneFax = PhoneFax;
            webItem.TickerSymbol = TickerSymbol;
            webItem.PhoneOther = PhoneOther;
            
            webItem.ParentId = MemberOf;
            webItem.Employees = Employees;
            webItem.Ownership = Ownership;
            webItem.Rating = Rating;
            
            // The combo's first entry is saved as null, compared without regard to case. Industry
            // is not null here as long as Industries has an entry, because its setter replaces
            // blanks with that entry.
            webItem.Industry = Industry.Equals(Industries.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : Industry;
            webItem.SICCode = SICCode;

            // Same rule as the line above: the first account type is saved as null.
            webItem.AccountType = AccountType.Equals(AccountTypes.FirstOrDefault(), StringComparison.OrdinalIgnoreCase) ? null : AccountType;
            webItem.AnnualRevenue = AnnualRevenue;
            webItem.AssignedTo = AssignedTo;

            webItem.BillingStreet = BillingStreet;
            webItem.BillingCity = BillingCity;
            webItem.BillingState = BillingState;
            webItem.BillingPostalCode = BillingPostalCode;
            webItem.BillingCountry = BillingCountry;

            webItem.ShippingStreet = ShippingStreet;
            webItem.ShippingCity = ShippingCity;
            webItem.ShippingState = ShippingState;
            webItem.ShippingPostalCode = ShippingPostalCode;
            webItem.ShippingCountry = ShippingCountry;

            webItem.Description = Description;

            // Emails are mapped last, after webItem has its Id, because new beans take webItem.Id
            // as their BeanId.
            MapToEmailAddress();
        }

        /// <summary>
        /// Maps email addresses in the viewer part to database entity.        
        /// </summary>
        private void MapToEmailAddress()
        {
            // First, every bean's first address is blanked. A slot the user cleared then ends up
            // holding an empty address rather than its old one.
            for (int i = 0, n = webItem.EmailAddressBeans.Count(); i < n; i++)
            {
                EmailAddressBeanItem bean = webItem.EmailAddressBeans.ElementAt(i);

                if (bean.EmailAddresses.Count() > 0)
                {
                    EmailAddressItem address = bean.EmailAddresses.ElementAt(0);
                    address.EmailAddress = string.Empty;
                }
            }

            // index counts only non-blank addresses, so filled slots move to the front. Example:
            // slot 1 empty and slot 2 "b" write "b" into bean 0, and bean 1, if present, keeps the
            // blank set above.
            int index = 0;

            if (!string.IsNullOrWhiteSpace(EmailAddress1))
            {
                AddUpdateEmailAddress(index, EmailAddress1, Primary1, OptedOut1, Invalid1);                
                index++;
            }

            if (!string.IsNullOrWhiteSpace(EmailAddress2))
            {
                AddUpdateEmailAddress(index, EmailAddress2, Primary2, OptedOut2, Invalid2);
            }
        }

        /// <summary>        
        /// Adds or update an email address entity item.
        /// </summary>
        /// <param name="index">Index of the email address, usually 0 or 1</param>
        /// <param name="emailAddress">Email address.</param>
        /// <param name="primary">Flag if the email address is primary addresse.</param>
        /// <param name="optedOut">Opted out flag.</param>
        /// <param name="invalid">Invalid flag.</param>
        private void AddUpdateEmailAddress(int index, string emailAddress, bool primary, bool optedOut, bool invalid)
        {
            EmailAddressBeanItem bean;
            EmailAddressItem address;

            // A bean already at this position is reused and updated. Otherwise a new bean with its
            // own address is appended.
            if (webItem.EmailAddressBeans.Count() > index)
            {
                bean = webItem.EmailAddressBeans.ElementAt(index);
                bean.Primary = primary;

                if (bean.EmailAddresses.Count() > 0)
                {
                    address = bean.EmailAddresses.ElementAt(0);

                    address.EmailAddress = emailAddress;
                    address.OptedOut = optedOut;
                    address.Invalid = invalid;
                }
                else
                {   
                    // A bean with no address gets one only if its EmailAddresses collection is a
                    // List; with any other collection type nothing is added. The new address id is
                    // also stored on the bean as EmailAddressId, linking the two.
                    var addressList = bean.EmailAddresses as List<EmailAddressItem>;

                    if (addressList != null)
                    {
                        address = new EmailAddressItem();
                        address.Id = Guid.NewGuid().ToString();
                        bean.EmailAddressId = address.Id;
                        address.EmailAddress = emailAddress;
                        address.OptedOut = optedOut;
                        address.Invalid = invalid;

                        addressList.Add(address);
                    }
                }
            }
            else
            {
                // Appending a bean needs EmailAddressBeans to be a List. With any other collection
                // type no bean is added, and this address is not stored.
                var beanList = webItem.EmailAddressBeans as List<EmailAddressBeanItem>;

                if (beanList != null)
                {
                    address = new EmailAddressItem();
                    address.Id = Guid.NewGuid().ToString();
                    address.EmailAddress = emailAddress;
                    address.OptedOut = optedOut;
                    address.Invalid = invalid;

                    bean = new EmailAddressBeanItem();
                    // The new address, the bean's ids and its Primary flag are set only when the
                    // new bean's address list is a List.
                    var addressList = bean.EmailAddresses as List<EmailAddressItem>;

                    if (addressList != null)
                    {
                        bean.Id = Guid.NewGuid().ToString();
                        bean.BeanId = webItem.Id;
                        bean.EmailAddressId = address.Id;
                        bean.Primary = primary;

                        addressList.Add(address);
                    }

                    // The bean is appended after the check above. If that check failed, it is
                    // appended without its ids or address.
                    beanList.Add(bean);
                }
            }
        }

        /// <summary>
        /// Submits database changes.        
        /// </summary>
        internal void Submit()
        {
            // Needs a context from LoadItem and a record. For a new account, MapToEntity has
            // created webItem by this point.
            if (DataContext == null || webItem == null)
            {
                return;
            }

            // The mode picks the operation. View or any unknown mode returns without calling
            // SubmitChanges.
            switch (formMode)
            {
                case "Add":
                    DataContext.InsertAccountItem(webItem);
                    break;

                case "Edit":
                    DataContext.UpdateAccountItem(webItem);
                    break;

                case "Delete":
                    DataContext.DeleteAccountItem(webItem);
                    break;

                default:
                    return;
            }

            // The outcome arrives through the callback: HasOpError takes the operation's error
            // state, and any error is passed on to Globals.SendErrorMessage.
            DataContext.SubmitChanges((submitOp) =>
                {
                    HasOpError = submitOp.HasError;

                    if (HasOpError)
                    {
                        Globals.SendErrorMessage(submitOp.Error);
                    }
                });
        }


        /// <summary>
        /// Executes views (commands).        
        /// </summary>
        /// <param name="viewSource">Name of the view.</param>
        private void ExecuteCommand(string viewSource)
        {
            // Parameters are reset so that only the caller name goes to the selection view.
            // NavigatedTo uses the absence of a messageInfoType to tell a fresh open from a
            // returning pick.
            ClearParameters();
            AddParameter(AppStrings.caller, "AccountView");
            Redirect(viewSource);
        }

        /// <summary>
        /// Gets informations from the select form.        
        /// </summary>
        /// <param name="messageInfoType">Source of the selected items.</param>
        /// <param name="message">The message.</param>
        private void GetMessage(string messageInfoType, string message)
        {
            // A blank message changes nothing.
            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }  
            
            // Account picks go to MemberOf and user picks go to AssignedTo; any other type is
            // ignored. All other fields keep the user's edits, because this path does not reload.
            if (messageInfoType == AppStrings.Account)
            {
                MemberOf = message;
                return;
            }

            if (messageInfoType == AppStrings.User)
            {
                AssignedTo = message;
                return;
            }
        }

        /// <summary>
        /// Actions after view is closed.        
        /// </summary>
        protected override void OnViewClosing()
        {
            // Sends the close call that matches GetItem's UpdateTracker call with true for the
            // same record id and name, then clears the flag so it is sent only once.
            if (isTracker)
            {
                TrackerHelper.UpdateTracker(AppStrings.Accounts, webItem.Id, webItem.AccountName, AppStrings.editview, false);
                isTracker = false;
            }
        }
        #endregion     

        #region Navigation
        /// <summary>
        /// Navigation method.        
        /// </summary>
        /// <param name="navigationContext">Context of the navigation.</param>
        protected override void NavigatedTo(NavigationContext navigationContext)
        {            
            // A reload value of "0" returns at once and keeps the form exactly as it is, edits
            // included.
            string reload = navigationContext.Parameters[AppStrings.reload];

            if (reload == "0")
            {
                return;
            }

            string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];

            // No messageInfoType means a fresh open: mode and id are read, and LoadItem resets and
            // reloads everything. With a messageInfoType, only the picked value is applied through
            // GetMessage.
            if (string.IsNullOrWhiteSpace(messageInfoType))
            {   
                formMode = navigationContext.Parameters[AppStrings.mode];
                AccountID = navigationContext.Parameters[AppStrings.id];

                LoadItem();
            }
            else
            {
                string message = navigationContext.Parameters[AppStrings.msg];
                GetMessage(messageInfoType, message);
            }
        }
        #endregion                              
    }
}

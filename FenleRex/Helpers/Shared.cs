/*
 * Supplies the application's shared fixed data and small helpers: pick-lists for combo boxes,
 * label and content-type tables, a default currency, and helpers for validation, error display,
 * files in the upload folder, opening attachments and CSV export. Each list or table is built on
 * its first read, kept in a static field and returned as the same instance afterwards, so a change
 * one caller makes to it is seen by every later caller. Upload file helpers all resolve names
 * through UploadPath, which depends on DefaultUploadPath being set before its first read.
 * SendErrorMessage hands errors to a Prism region named "MainContent", and ExportData writes query
 * results to a CSV file the user picks.
 */
using FenleRex.Context;
using FenleRex.Properties;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace FenleRex.Helpers
{
    /// <summary>
    /// Static holder for process-wide state; every lazily built collection here lives until the
    /// process exits and is not rebuilt.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Placeholder entry put first in most pick-lists, so a combo can show "no choice" while
        /// IsComboInvalid still treats it as unset.
        /// </summary>
        public const string None = "---None---";
        /// <summary>
        /// Cached upload folder; an empty value means it is not resolved yet, so UploadPath tries
        /// again on its next read.
        /// </summary>
        private static string uploadPath = string.Empty;

        private static List<string> accountTypes;
        /// <summary>
        /// The first read fills the list and later reads return that same list; the pattern repeats
        /// for every lazily built collection below.
        /// </summary>
        public static List<string> AccountTypes
        {
            get
            {
                // Only a null field triggers the build, so items a caller adds or removes on the
                // returned list stay for the rest of the run.
                if (accountTypes == null)
                {
                    accountTypes = new List<string>();
                    accountTypes.Add(None);
                    accountTypes.Add("Analyst");
                    accountTypes.Add("Competitor");
                    accountTypes.Add("Customer");
                    accountTypes.Add("Integrator");
                    accountTypes.Add("Investor");
                    accountTypes.Add("Partner");
                    accountTypes.Add("Press");
                    accountTypes.Add("Prospect");
                    accountTypes.Add("Reseller");
                    accountTypes.Add("Other");
                }
                return accountTypes;
            }
        }

        private static List<string> ampmDesignators;
        /// <summary>
        /// Pairs with Hours to give a 12-hour time picker; it has no None entry, so a bound combo
        /// always carries "am" or "pm".
        /// </summary>
        public static List<string> AMPMDesignators
        {
            get
            {
                if (ampmDesignators == null)
                {
                    ampmDesignators = new List<string>();
                    ampmDesignators.Add("am");
                    ampmDesignators.Add("pm");
                }
                return ampmDesignators;
            }
        }

        private static List<string> bugPriorities;
        /// <summary>
        /// None sits at index 0, so Urgent is index 1 and Low is index 4 in this list.
        /// </summary>
        public static List<string> BugPriorities
        {
            get
            {
                if (bugPriorities == null)
                {
                    bugPriorities = new List<string>();
                    bugPriorities.Add(None);
                    bugPriorities.Add("Urgent");
                    bugPriorities.Add("High");
                    bugPriorities.Add("Medium");
                    bugPriorities.Add("Low");
                }
                return bugPriorities;
            }
        }

        private static List<string> bugResolutions;
        public static List<string> BugResolutions
        {
            get
            {
                if (bugResolutions == null)
                {
                    bugResolutions = new List<string>();
                    bugResolutions.Add(None);
                    bugResolutions.Add("Accepted");
                    bugResolutions.Add("Duplicate");
                    bugResolutions.Add("Fixed");
                    bugResolutions.Add("Out of Date");
                    bugResolutions.Add("Invalid");
                    bugResolutions.Add("Later");
                }
                return bugResolutions;
            }
        }

        private static List<string> bugSources;
        public static List<string> BugSources
        {
            get
            {
                if (bugSources == null)
                {
                    bugSources = new List<string>();
                    bugSources.Add(None);
                    bugSources.Add("Internal");
                    bugSources.Add("Forum");
                    bugSources.Add("Web");
                    bugSources.Add("InboundEmail");
                }
                return bugSources;
            }
        }
        
        private static List<string> bugStatuses;
        public static List<string> BugStatuses
        {
            get
            {
                if (bugStatuses == null)
                {
                    bugStatuses = new List<string>();
                    bugStatuses.Add(None);
                    bugStatuses.Add("New");
                    bugStatuses.Add("Assigned");
                    bugStatuses.Add("Closed");
                    bugStatuses.Add("Pending");
                    bugStatuses.Add("Rejected");
                }
                return bugStatuses;
            }
        }

        private static List<string> bugTypes;
        public static List<string> BugTypes
        {
            get
            {
                if (bugTypes == null)
                {
                    bugTypes = new List<string>();
                    bugTypes.Add(None);
                    bugTypes.Add("Defect");
                    bugTypes.Add("Feature");
                }
                return bugTypes;
            }
        }

        private static List<string> callDirections;
        /// <summary>
        /// No None entry here, unlike CallStatuses, so a call direction combo cannot be left on a
        /// placeholder.
        /// </summary>
        public static List<string> CallDirections
        {
            get
            {
                if (callDirections == null)
                {
                    callDirections = new List<string>();
                    callDirections.Add("Inbound");
                    callDirections.Add("Outbound");
                }
                return callDirections;
            }
        }

        private static List<string> callStatuses;
        public static List<string> CallStatuses
        {
            get
            {
                if (callStatuses == null)
                {
                    callStatuses = new List<string>();
                    callStatuses.Add(None);
                    callStatuses.Add("Planned");
                    callStatuses.Add("Held");
                    callStatuses.Add("Not Held");
                }
                return callStatuses;
            }
        }

        private static List<string> campaignStatuses;
        public static List<string> CampaignStatuses
        {
            get
            {
                if (campaignStatuses == null)
                {
                    campaignStatuses = new List<string>();
                    campaignStatuses.Add(None);
                    campaignStatuses.Add("Planning");
                    campaignStatuses.Add("Active");
                    campaignStatuses.Add("Inactive");
                    campaignStatuses.Add("Complete");
                    campaignStatuses.Add("In Queue");
                    campaignStatuses.Add("Sending");
                }
                return campaignStatuses;
            }
        }
        
        private static List<string> campaignTypes;
        public static List<string> CampaignTypes
        {
            get
            {
                if (campaignTypes == null)
                {
                    campaignTypes = new List<string>();
                    campaignTypes.Add(None);
                    campaignTypes.Add("Telesales");
                    campaignTypes.Add("Mail");
                    campaignTypes.Add("Email");
                    campaignTypes.Add("Print");
                    campaignTypes.Add("Web");
                    campaignTypes.Add("Radio");
                    campaignTypes.Add("Television");
                    campaignTypes.Add("Newsletter");
                }
                return campaignTypes;
            }
        }

        private static List<string> caseStatuses;
        public static List<string> CaseStatuses
        {
            get
            {
                if (caseStatuses == null)
                {
                    caseStatuses = new List<string>();
                    caseStatuses.Add(None);
                    caseStatuses.Add("New");
                    caseStatuses.Add("Assigned");
                    caseStatuses.Add("Closed");
                    caseStatuses.Add("Pending Input");
                    caseStatuses.Add("Rejected");
                    caseStatuses.Add("Duplicate");
                }
                return caseStatuses;
            }
        }

        private static List<string> caseTypes;
        public static List<string> CaseTypes
        {
            get
            {
                if (caseTypes == null)
                {
                    caseTypes = new List<string>();
                    caseTypes.Add(None);
                    caseTypes.Add("Administration");
                    caseTypes.Add("Product");
                    caseTypes.Add("User");
                }
                return caseTypes;
            }
        }

        private static ObservableCollection<KeyValueInfo> casePriorities;
        /// <summary>
        /// Unlike the plain string lists, each entry pairs a stored code (Key) with the text shown
        /// (Value), e.g. Key "P2" shows "Medium".
        /// </summary>
        public static ObservableCollection<KeyValueInfo> CasePriorities
        {
            get
            {
                if (casePriorities == null)
                {
                    casePriorities = new ObservableCollection<KeyValueInfo>();
                    // The placeholder carries an empty key, so choosing "---None---" stores an
                    // empty priority code rather than the placeholder text.
                    casePriorities.Add(new KeyValueInfo { Key = string.Empty, Value = None });
                    casePriorities.Add(new KeyValueInfo { Key = "P1", Value = "High" });
                    casePriorities.Add(new KeyValueInfo { Key = "P2", Value = "Medium" });
                    casePriorities.Add(new KeyValueInfo { Key = "P3", Value = "Low" });
                }
                return casePriorities;
            }
        }

        private static List<string> doNotCalls;
        public static List<string> DoNotCalls
        {
            get
            {
                if (doNotCalls == null)
                {
                    doNotCalls = new List<string>();
                    doNotCalls.Add(None);
                    doNotCalls.Add("Yes");
                    doNotCalls.Add("No");
                }
                return doNotCalls;
            }
        }

        private static List<string> durationIntervals;
        /// <summary>
        /// Minute choices in quarter-hour steps: "00", "15", "30", "45"; combined with an hour such
        /// as "02" this gives durations like 2:45.
        /// </summary>
        public static List<string> DurationIntervals
        {
            get
            {
                if (durationIntervals == null)
                {
                    durationIntervals = new List<string>();
                    durationIntervals.Add("00");
                    durationIntervals.Add("15");
                    durationIntervals.Add("30");
                    durationIntervals.Add("45");
                }
                return durationIntervals;
            }
        }

        private static List<string> employeeStatuses;
        public static List<string> EmployeeStatuses
        {
            get
            {
                if (employeeStatuses == null)
                {
                    employeeStatuses = new List<string>();
                    employeeStatuses.Add("Active");
                    employeeStatuses.Add("Terminated");
                    employeeStatuses.Add("Leave of Absence");
                }
                return employeeStatuses;
            }
        }

        private static List<string> hours;
        /// <summary>
        /// Twelve hours "01" through "12", zero-padded to two characters, matching the
        /// AMPMDesignators 12-hour format.
        /// </summary>
        public static List<string> Hours
        {
            get
            {
                if (hours == null)
                {
                    hours = new List<string>();
                    hours.Add("01");
                    hours.Add("02");
                    hours.Add("03");
                    hours.Add("04");
                    hours.Add("05");
                    hours.Add("06");
                    hours.Add("07");
                    hours.Add("08");
                    hours.Add("09");
                    hours.Add("10");
                    hours.Add("11");
                    hours.Add("12");
                }
                return hours;
            }
        }

        private static List<string> industries;
        public static List<string> Industries
        {
            get
            {
                if (industries == null)
                {
                    industries = new List<string>();
                    industries.Add(None);
                    industries.Add("Apparel");
                    industries.Add("Banking");
                    industries.Add("Biotechnology");
                    industries.Add("Chemicals");
                    industries.Add("Communications");
                    industries.Add("Construction");
                    industries.Add("Consulting");
                    industries.Add("Education");
                    industries.Add("Electronics");
                    industries.Add("Energy");
                    industries.Add("Engineering");
                    industries.Add("Entertainment");
                    industries.Add("Environmental");
                    industries.Add("Finance");
                    industries.Add("Government");
                    industries.Add("Healthcare");
                    industries.Add("Hospitality");
                    industries.Add("Insurance");
                    industries.Add("Machinery");
                    industries.Add("Manufacturing");
                    industries.Add("Media");
                    industries.Add("Not For Profit");
                    industries.Add("Recreation");
                    industries.Add("Retail");
                    industries.Add("Shipping");
                    industries.Add("Technology");
                    industries.Add("Telecommunications");
                    industries.Add("Transportation");
                    industries.Add("Utilities");
                    industries.Add("Other");
                }
                return industries;
            }
        }

        private static List<string> leadSources;
        public static List<string> LeadSources
        {
            get
            {
                if (leadSources == null)
                {
                    leadSources = new List<string>();
                    leadSources.Add(None);
                    leadSources.Add("Cold Call");
                    leadSources.Add("Existing Customer");
                    leadSources.Add("Self Generated");
                    leadSources.Add("Employee");
                    leadSources.Add("Partner");
                    leadSources.Add("Public Relations");
                    leadSources.Add("Direct Mail");
                    leadSources.Add("Conference");
                    leadSources.Add("Trade Show");
                    leadSources.Add("Web Site");
                    leadSources.Add("Word of mouth");
                    leadSources.Add("Email");
                    leadSources.Add("Campaign");
                    leadSources.Add("Other");
                }
                return leadSources;
            }
        }

        private static List<string> leadStatuses;
        public static List<string> LeadStatuses
        {
            get
            {
                if (leadStatuses == null)
                {
                    leadStatuses = new List<string>();
                    leadStatuses.Add(None);
                    leadStatuses.Add("New");
                    leadStatuses.Add("Assigned");
                    leadStatuses.Add("In Process");
                    leadStatuses.Add("Converted");
                    leadStatuses.Add("Recycled");
                    leadStatuses.Add("Dead");
                }
                return leadStatuses;
            }
        }

        private static List<string> messengerTypes;
        public static List<string> MessengerTypes
        {
            get
            {
                if (messengerTypes == null)
                {
                    messengerTypes = new List<string>();
                    messengerTypes.Add(None);
                    messengerTypes.Add("MSN");
                    messengerTypes.Add("Yahoo!");
                    messengerTypes.Add("AOL");
                }
                return messengerTypes;
            }
        }

        private static List<string> noteParentTypes;
        /// <summary>
        /// Same as ParentTypes plus "Call" and "Meeting", so notes can attach to two more record
        /// kinds than other child records.
        /// </summary>
        public static List<string> NoteParentTypes
        {
            get
            {
                if (noteParentTypes == null)
                {
                    noteParentTypes = new List<string>();
                    noteParentTypes.Add("Account");
                    noteParentTypes.Add("Bug Tracker");
                    noteParentTypes.Add("Call");
                    noteParentTypes.Add("Case");
                    noteParentTypes.Add("Contact");
                    noteParentTypes.Add("Lead");
                    noteParentTypes.Add("Meeting");
                    noteParentTypes.Add("Opportunity");
                    noteParentTypes.Add("Task");
                }
                return noteParentTypes;
            }
        }

        private static List<string> opportunityTypes;
        public static List<string> OpportunityTypes
        {
            get
            {
                if (opportunityTypes == null)
                {
                    opportunityTypes = new List<string>();
                    opportunityTypes.Add(None);
                    opportunityTypes.Add("Existing Business");
                    opportunityTypes.Add("New Business");
                }
                return opportunityTypes;
            }
        }

        private static List<string> parentTypes;
        /// <summary>
        /// Record kinds a child record can point at; unlike NoteParentTypes it has no "Call" or
        /// "Meeting" entry.
        /// </summary>
        public static List<string> ParentTypes
        {
            get
            {
                if (parentTypes == null)
                {
                    parentTypes = new List<string>();
                    parentTypes.Add("Account");
                    parentTypes.Add("Bug Tracker");
                    parentTypes.Add("Case");
                    parentTypes.Add("Contact");
                    parentTypes.Add("Lead");
                    parentTypes.Add("Opportunity");
                    parentTypes.Add("Task");
                }
                return parentTypes;
            }
        }

        private static List<string> productCategories;
        public static List<string> ProductCategories
        {
            get
            {
                if (productCategories == null)
                {
                    productCategories = new List<string>();
                    productCategories.Add(None);
                    productCategories.Add("Accounts");
                    productCategories.Add("Activities");
                    productCategories.Add("Bug Tracker");
                    productCategories.Add("Calendar");
                    productCategories.Add("Calls");
                    productCategories.Add("Campaigns");
                    productCategories.Add("Cases");
                    productCategories.Add("Contacts");
                    productCategories.Add("Currencies");
                    productCategories.Add("Dashboard");
                    productCategories.Add("Documents");
                    productCategories.Add("Emails");
                    productCategories.Add("Feeds");
                    productCategories.Add("Forecasts");
                    productCategories.Add("Help");
                    productCategories.Add("Home");
                    productCategories.Add("Leads");
                    productCategories.Add("Meetings");
                    productCategories.Add("Notes");
                    productCategories.Add("Opportunities");
                    productCategories.Add("Outlook Plugin");
                    productCategories.Add("Product Catalog");
                    productCategories.Add("Products");
                    productCategories.Add("Projects");
                    productCategories.Add("Quotes");
                    productCategories.Add("Releases");
                    productCategories.Add("RSS");
                    productCategories.Add("Studio");
                    productCategories.Add("Upgrade");
                    productCategories.Add("Users");
                }
                return productCategories;
            }
        }

        private static List<string> releaseStatuses;
        public static List<string> ReleaseStatuses
        {
            get
            {
                if (releaseStatuses == null)
                {
                    releaseStatuses = new List<string>();
                    releaseStatuses.Add("Active");
                    releaseStatuses.Add("Inactive");
                }
                return releaseStatuses;
            }
        }

        private static List<string> salesStages;
        public static List<string> SalesStages
        {
            get
            {
                if (salesStages == null)
                {
                    salesStages = new List<string>();
                    salesStages.Add(None);
                    salesStages.Add("Prospecting");
                    salesStages.Add("Qualification");
                    salesStages.Add("Needs Analysis");
                    salesStages.Add("Value Proposition");
                    salesStages.Add("Id. Decision Makers");
                    salesStages.Add("Perception Analysis");
                    salesStages.Add("Proposal/Price Quote");
                    salesStages.Add("Negotiation/Review");
                    salesStages.Add("Closed Won");
                    salesStages.Add("Closed Lost");
                }
                return salesStages;
            }
        }

        private static List<string> salutations;
        public static List<string> Salutations
        {
            get
            {
                if (salutations == null)
                {
                    salutations = new List<string>();
                    salutations.Add(None);
                    salutations.Add("Mr.");
                    salutations.Add("Ms.");
                    salutations.Add("Mrs.");
                    salutations.Add("Dr.");
                    salutations.Add("Prof.");
                }
                return salutations;
            }
        }

        private static List<string> taskPriorities;
        public static List<string> TaskPriorities
        {
            get
            {
                if (taskPriorities == null)
                {
                    taskPriorities = new List<string>();
                    taskPriorities.Add(None);
                    taskPriorities.Add("High");
                    taskPriorities.Add("Medium");
                    taskPriorities.Add("Low");
                }
                return taskPriorities;
            }
        }

        private static List<string> userStatuses;
        public static List<string> UserStatuses
        {
            get
            {
                if (userStatuses == null)
                {
                    userStatuses = new List<string>();
                    userStatuses.Add("Active");
                    userStatuses.Add("Inactive");
                }
                return userStatuses;
            }
        }

        private static CurrencyData defaultCurrency;
        /// <summary>
        /// A single shared CurrencyData built on first read; its conversion rate of 1.0 makes
        /// amounts in it equal their base amount.
        /// </summary>
        public static CurrencyData DefaultCurrency
        {
            get
            {
                if (defaultCurrency == null)
                {
                    // DisplayName for this instance reads "US Dollar: $".
                    defaultCurrency = new CurrencyData { Id = "-99", CurrencyName = "US Dollar", CurrencySymbol = "$", ConversionRate = 1.0 };
                }
                return defaultCurrency;
            }
        }

        private static ObservableCollection<KeyValueInfo> reminderTimeOptions;
        /// <summary>
        /// Key holds the reminder lead time in seconds as text and Value the label; e.g. "900" is
        /// 15 × 60 seconds and shows "15 minutes".
        /// </summary>
        public static ObservableCollection<KeyValueInfo> ReminderTimeOptions
        {
            get
            {
                if (reminderTimeOptions == null)
                {
                    reminderTimeOptions = new ObservableCollection<KeyValueInfo>();
                    // Keys are strings, so a caller needing a number must parse them; "3600"
                    // parses to 3600 seconds, one hour.
                    reminderTimeOptions.Add(new KeyValueInfo { Key = "60", Value = "1 minute" });
                    reminderTimeOptions.Add(new KeyValueInfo { Key = "300", Value = "5 minutes" });
                    reminderTimeOptions.Add(new KeyValueInfo { Key = "600", Value = "10 minutes" });
                    reminderTimeOptions.Add(new KeyValueInfo { Key = "900", Value = "15 minutes" });
                    reminderTimeOptions.Add(new KeyValueInfo { Key = "1800", Value = "30 minutes" });
                    reminderTimeOptions.Add(new KeyValueInfo { Key = "3600", Value = "1 hour" });
                }
                return reminderTimeOptions;
            }
        }

        private static Dictionary<string, string> auditFields;
        /// <summary>
        /// Maps a stored field name to the label shown beside it, e.g. "sales_stage" shows "Sales
        /// Stage:"; "campaign_type" and "opportunity_type" share the label "Type:".
        /// </summary>
        public static Dictionary<string, string> AuditFields
        {
            get
            {
                if (auditFields == null)
                {
                    // Dictionary.Add throws on a repeated key, so adding a duplicate field name
                    // here would make the first read of AuditFields throw.
                    auditFields = new Dictionary<string, string>();
                    auditFields.Add("name", "Name:");
                    auditFields.Add("assigned_user_id", "Assigned to:");
                    auditFields.Add("phone_office", "Phone Office:");
                    auditFields.Add("parent_id", "Parent Account ID:");
                    auditFields.Add("start_date", "Start Date:");
                    auditFields.Add("end_date", "End Date:");
                    auditFields.Add("campaign_type", "Type:");
                    auditFields.Add("status", "Status:");
                    auditFields.Add("sales_stage", "Sales Stage:");
                    auditFields.Add("probability", "Probability (%):");
                    auditFields.Add("amount_usdollar", "Amount USD:");
                    auditFields.Add("opportunity_type", "Type:");
                    auditFields.Add("date_closed", "Expected Close Date:");
                    auditFields.Add("do_not_call", "Do Not Call:");
                    auditFields.Add("phone_work", "Office Phone:");
                    auditFields.Add("lead_source", "Lead Source:");
                    auditFields.Add("priority", "Priority:");
                    auditFields.Add("account_id", "Account ID:");
                    auditFields.Add("subject", "Subject:");
                    auditFields.Add("resolution", "Resolution:");
                    auditFields.Add("found_in_release", "Found in Release:");
                    auditFields.Add("fixed_in_release", "Fixed in Release:");
                }
                return auditFields;
            }
        }

        private static Dictionary<string, bool> homeDashlets;
        /// <summary>
        /// Dashlet name to flag; all start false and, being one shared dictionary, a flag set by
        /// one caller stays set for the rest of the run.
        /// </summary>
        public static Dictionary<string, bool> HomeDashlets
        {
            get
            {
                if (homeDashlets == null)
                {
                    homeDashlets = new Dictionary<string, bool>();
                    homeDashlets.Add("MyCalendar", false);
                    homeDashlets.Add("MyAccounts", false);
                    homeDashlets.Add("MyCalls", false);
                    homeDashlets.Add("MyContacts", false);
                    homeDashlets.Add("MyMeetings", false);
                    homeDashlets.Add("MyTasks", false);
                    homeDashlets.Add("MyOpportunities", false);
                    homeDashlets.Add("MyBugs", false);
                    homeDashlets.Add("MyLeads", false);
                    homeDashlets.Add("MyCases", false);
                    homeDashlets.Add("MyCampaigns", false);
                }
                return homeDashlets;
            }
        }

        private static Dictionary<string, string> contentTypes;
        /// <summary>
        /// Private table read only by GetContentTypeByFileExt; it maps an extension without its dot
        /// to a MIME type.
        /// </summary>
        private static Dictionary<string, string> ContentTypes
        {
            get
            {
                if (contentTypes == null)
                {
                    // Keys are lower-case and dot-free, which GetContentTypeByFileExt relies on
                    // after it trims the leading dot.
                    contentTypes = new Dictionary<string, string>();
                    contentTypes.Add("pdf", "application/pdf");
                    contentTypes.Add("xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet");
                    contentTypes.Add("xls", "application/vnd.ms-excel");
                    contentTypes.Add("docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document");
                    contentTypes.Add("doc", "application/msword");
                    contentTypes.Add("rtf", "application/rtf");
                    contentTypes.Add("zip", "application/zip");
                    contentTypes.Add("gif", "image/gif");
                    contentTypes.Add("tiff", "image/tiff");
                    contentTypes.Add("bmp", "image/bmp");
                    contentTypes.Add("png", "image/png");
                    contentTypes.Add("htm", "text/html");
                    contentTypes.Add("html", "text/html");
                    contentTypes.Add("txt", "text/plain");
                }
                return contentTypes;
            }
        }

        private static string sessionId;
        /// <summary>
        /// One GUID string generated on the first read and returned unchanged for the rest of the
        /// process, giving every caller the same session id.
        /// </summary>
        public static string SessionId
        {
            get
            {
                // The field starts null, so the first read generates the GUID; a GUID string is
                // never empty, so it is not regenerated later.
                if (string.IsNullOrEmpty(sessionId))
                {
                    sessionId = Guid.NewGuid().ToString();
                }
                return sessionId;
            }
        }

        /// <summary>
        /// Unlike SessionId, returns a new GUID string on every call, so two calls never share an
        /// id.
        /// </summary>
        public static string GetMonitorId()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Reads a whole file into a new byte array; returns null for a null file or when any step
        /// throws, such as a missing file.
        /// </summary>
        public static byte[] GetFileData(FileInfo file)
        {
            byte[] attachment = null;
            if (file == null) return attachment;

            try
            {
                // The array is sized from FileInfo.Length, so a 2,048-byte file gives a
                // 2,048-element array and an empty file a zero-length one.
                attachment = new byte[file.Length];
                FileStream fileStream = file.OpenRead();
                fileStream.Read(attachment, 0, attachment.Length);
                fileStream.Close();
            }
            catch (Exception) { attachment = null; }

            return attachment;
        }

        /// <summary>
        /// Returns true only for non-blank text that fails the pattern; blank input counts as
        /// valid, so an empty optional field passes.
        /// </summary>
        public static bool IsEmailInvalid(string email)
        {
            if (string.IsNullOrWhiteSpace(email)) return false;
            return !Regex.IsMatch(email, "^[a-zA-Z][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$");
        }

        /// <summary>
        /// Extension method; unlike the other validators a blank value is invalid here, as is the
        /// None placeholder, so an unchosen combo fails.
        /// </summary>
        public static bool IsComboInvalid(this string value)
        {
            if (string.IsNullOrWhiteSpace(value) || value == None)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Blank counts as valid; other text is invalid when AppHelper.ConvertToDouble gives no
        /// value for it.
        /// </summary>
        public static bool IsDoubleInvalid(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) return false;
            return !AppHelper.ConvertToDouble(number).HasValue;
        }

        /// <summary>
        /// Same rule as IsDoubleInvalid, but using AppHelper.ConvertToInteger.
        /// </summary>
        public static bool IsIntegerInvalid(string number)
        {
            if (string.IsNullOrWhiteSpace(number)) return false;
            return !AppHelper.ConvertToInteger(number).HasValue;
        }

        /// <summary>
        /// Builds a text trace of an exception and its inner exceptions and navigates the
        /// "MainContent" region to ErrorView, passing the message and trace as query parameters.
        /// </summary>
        public static void SendErrorMessage(Exception errorException)
        {
            if (errorException == null) return;

            // The region manager comes from the service locator, so the locator must be set up
            // before this runs; a null result silently drops the error.
            IRegionManager regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            if (regionManager == null) return;

            // An exception that was never thrown has no stack trace, so this can be null;
            // appending to null still yields the appended text.
            string strTrace = errorException.StackTrace;
            // Each inner exception adds its message and stack; for an outer error wrapping one
            // inner error the trace is the outer stack, then "\nCaused by: " plus the inner
            // message, a blank line and the inner stack.
            for (Exception ex = errorException.InnerException; ex != null; ex = ex.InnerException)
            {
                strTrace += "\nCaused by: " + ex.Message + "\n\n" + ex.StackTrace;
            }

            // Parameter names come from the AppStrings resources, so ErrorView must read the same
            // names to get the message and trace back.
            UriQuery errParams = new UriQuery();
            errParams.Add(AppStrings.msg, errorException.Message);
            errParams.Add(AppStrings.data, strTrace ?? string.Empty);
            // The query string is appended straight to the view name, producing a relative URI
            // such as "ErrorView?…" that Prism resolves to the registered view.
            Uri errUri = new Uri("ErrorView" + errParams.ToString(), UriKind.Relative);
            regionManager.RequestNavigate("MainContent", errUri);
        }
        
        /// <summary>
        /// Picks a MIME type from a file name's extension; null for a blank name, and text/plain
        /// when the extension is absent or not in ContentTypes.
        /// </summary>
        public static string GetContentTypeByFileExt(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename)) return null;

            // The fallback is read from the table, so removing the "txt" entry would make this
            // line throw.
            string contentType = ContentTypes["txt"];    // Default to text file format.
            string ext = Path.GetExtension(filename);
            if (string.IsNullOrWhiteSpace(ext)) return contentType;

            // Path.GetExtension keeps the dot (".pdf"); trimming it gives "pdf", the form the keys
            // use.
            ext = ext.TrimStart(new char[] { '.' });
            string value;
            // Lookup uses the dictionary's default case-sensitive comparer, so "report.PDF" yields
            // "PDF", finds no key and returns text/plain.
            if (ContentTypes.TryGetValue(ext, out value))
            {
                return value;
            }

            return contentType;
        }

        private static string appPath;
        /// <summary>
        /// Folder of the running assembly, computed once and cached; UploadPath builds its fallback
        /// folder from it.
        /// </summary>
        public static string AppPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(appPath))
                {
                    appPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
                return appPath;
            }
        }

        /// <summary>
        /// Preferred upload folder; it is only consulted on the first successful read of
        /// UploadPath, so it must be set before that read to take effect.
        /// </summary>
        public static string DefaultUploadPath { get; set; }

        /// <summary>
        /// Resolves the folder used for uploaded files: DefaultUploadPath when that folder exists,
        /// otherwise an "Upload" folder beside the assembly, created if needed.
        /// </summary>
        public static string UploadPath
        {
            get
            {
                if (string.IsNullOrWhiteSpace(uploadPath))
                {
                    try
                    {
                        // A null or missing DefaultUploadPath fails Directory.Exists, which sends
                        // control to the fallback folder.
                        uploadPath = DefaultUploadPath;
                        if (!Directory.Exists(uploadPath))
                        {
                            // E.g. with the assembly in C:\App the fallback is C:\App\Upload.
                            uploadPath = Path.Combine(AppPath, "Upload");
                            if (!Directory.Exists(uploadPath))
                            {
                                Directory.CreateDirectory(uploadPath);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // On any failure the cache stays empty and this read returns "", so the
                        // next read tries both folders again.
                        uploadPath = string.Empty;
                    }
                }
                return uploadPath;
            }
        }

        /// <summary>
        /// Joins a stored file name to the upload folder; blank names give "". With an empty
        /// UploadPath, Path.Combine returns the name alone, and a rooted name replaces the folder
        /// part.
        /// </summary>
        public static string GetFileFullPath(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName)) return string.Empty;
            return Path.Combine(UploadPath, fileName);
        }

        /// <summary>
        /// Deletes a stored upload by name; blank names are ignored and any error from File.Delete
        /// is discarded, so the call never throws.
        /// </summary>
        public static void RemoveFile(string fileName)
        {
            if (string.IsNullOrWhiteSpace(fileName)) return;
            string fullPath = GetFileFullPath(fileName);
            try
            {
                // File.Delete does not throw when the file is absent, so removing an already
                // deleted file is a no-op.
                File.Delete(fullPath);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// fileName is the stored name in the upload folder, while attachment supplies the
        /// extension used to find the program; the program registered for that extension is
        /// launched with the stored file.
        /// </summary>
        public static void ViewAttachment(string fileName, string attachment)
        {
            if (string.IsNullOrWhiteSpace(fileName)) return;
            string fullPath = GetFileFullPath(fileName);
            // Nothing happens when the stored file is missing; the method gives no error to the
            // caller in any failing case.
            if (!File.Exists(fullPath)) return;

            // The extension keeps its dot, e.g. ".pdf", which is the form of the subkey names
            // under HKEY_CLASSES_ROOT.
            string extension = Path.GetExtension(attachment);
            if (string.IsNullOrWhiteSpace(extension)) return;

            // Get the program that handles this extension.
            RegistryKey hkcr = null;
            RegistryKey key = null;
            string progid = null;
            try
            {
                // The default value of HKEY_CLASSES_ROOT\<extension> names the file type (progid);
                // a missing key makes GetValue fail, which the catch absorbs, leaving progid null.
                hkcr = Registry.ClassesRoot;
                key = hkcr.OpenSubKey(extension);
                progid = key.GetValue(null).ToString();
            }
            catch (Exception) { }
            finally
            {
                if (key != null) key.Close();
            }
            // No registered file type means no program to run, so the method stops here.
            if (string.IsNullOrWhiteSpace(progid)) return;

            // Get the executable that handles this file type.
            string command = null;
            try
            {
                // hkcr from the first step is reused; the default value of
                // <progid>\shell\open\command holds the command line Windows uses to open this
                // type.
                key = hkcr.OpenSubKey(progid + "\\shell\\open\\command");
                command = key.GetValue(null).ToString();
            }
            catch (Exception) { }
            finally
            {
                if (key != null) key.Close();
            }
            // An empty or missing open command stops the method without launching anything.
            if (string.IsNullOrWhiteSpace(command)) return;

            // The "%1" placeholder (quoted or not) is removed, and the quoted full path is passed as
            // a separate argument instead; a program path left in quotes is unquoted. Any other
            // text in the registered command string stays part of the file name handed to
            // Process.Start.
            if (command.Contains("%1"))
            {
                command = command.Replace("\"%1\"", "").Replace("%1", "").Trim();
            }
            if (command.Length > 1 && command.StartsWith("\"") && command.EndsWith("\""))
                command = command.Trim('"');

            // Execute the handling program with the attachment.
            try
            {
                // E.g. a registered command "C:\Tools\viewer.exe" "%1" becomes
                // C:\Tools\viewer.exe, started with the quoted full path as its argument; launch
                // failures are discarded.
                System.Diagnostics.Process.Start(command, "\"" + fullPath + "\"");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fetches export rows for "Accounts" or "Contacts", asks the user for a target file and
        /// writes the rows as CSV with a header of property names.
        /// </summary>
        public static void ExportData(CrmDomainContext context, string source, string searchCriteria)
        {
            if (context == null) return;

            IEnumerable<object> exports = null;
            // Only these two source names produce data; any other value, including null, returns
            // before a dialog is shown.
            switch (source)
            {
                case "Accounts":
                    exports = context.GetAccountExport(searchCriteria);
                    break;

                case "Contacts":
                    exports = context.GetContactExport(searchCriteria);
                    break;

                default:
                    return;
            }
            // A null result from the context query also ends the method without a dialog.
            if (exports == null) return;

            // Configure save file dialog box.
            SaveFileDialog dlg = new SaveFileDialog();
            // The dialog opens in the user's Documents folder and restores the working directory
            // afterwards.
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.Filter = "CSV (Comma delimited) (*.csv)|*.csv|All Files (*.*)|*.*";
            // FilterIndex is 1-based, so 1 selects the CSV entry of the filter string.
            dlg.FilterIndex = 1;
            dlg.Title = "Save As";
            // The suggested file name is the source name, e.g. "Accounts".
            dlg.FileName = source;
            dlg.RestoreDirectory = true;

            // Save File
            bool? result = dlg.ShowDialog();
            // ShowDialog returns a nullable bool; only an explicit true means the user confirmed a
            // file.
            if (result == true && result.HasValue)
            {
                // OpenFile creates or overwrites the chosen file; the using block below disposes
                // the writer, which closes this stream.
                Stream stream = dlg.OpenFile();
                if (stream != null)
                {
                    // Any exception while enumerating or writing is discarded, so a partly written
                    // file can remain with no error reported.
                    using (StreamWriter writer = new StreamWriter(stream))
                    {
                        try
                        {
                            // The header row is written once, from the properties of the first
                            // exported object, just before its data row.
                            bool bHeader = true;
                            string delimeter = string.Empty;
                            foreach (var obj in exports)
                            {
                                // Columns come from reflection over each object's public
                                // properties, in the order GetProperties returns them.
                                PropertyInfo[] properties = obj.GetType().GetProperties();
                                if (bHeader)
                                {
                                    bHeader = false;
                                    foreach (PropertyInfo property in properties)
                                    {
                                        // Header cells hold quoted property names, e.g.
                                        // "Name","City".
                                        string str = string.Format("{0}\"{1}\"", delimeter, property.Name);
                                        writer.Write(str);
                                        delimeter = ",";
                                    }
                                    writer.WriteLine(string.Empty);
                                }

                                // The header loop leaves the delimiter as ",", so it is reset here
                                // or the first data cell would start with a stray comma.
                                delimeter = string.Empty;
                                foreach (PropertyInfo property in properties)
                                {
                                    // Each value is wrapped in double quotes, and a quote inside it
                                    // is doubled, so a quote or line break stays in its column; a
                                    // null value writes as "".
                                    string str = string.Format("{0}\"{1}\"", delimeter, Convert.ToString(property.GetValue(obj, null)).Replace("\"", "\"\""));
                                    // E.g. Name = Acme "East" and City = null write "Acme
                                    // ""East""","" for that row.
                                    writer.Write(str);
                                    delimeter = ",";
                                }
                                // Ends each record with the writer's newline, so every row, header
                                // included, sits on its own line.
                                writer.WriteLine(string.Empty);
                            }
                        }
                        catch (Exception) { }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plain pair of a priority id and its name, both strings.
    /// </summary>
    public class CasePriorityInfo
    {
        public string Id { get; set; }
        public string PriorityName { get; set; }
    }

    /// <summary>
    /// Currency record with an id, name, symbol and a conversion rate stored as a double.
    /// </summary>
    public class CurrencyData
    {
        public string Id { get; set; }
        public string CurrencyName { get; set; }
        public string CurrencySymbol { get; set; }
        public double ConversionRate { get; set; }
        /// <summary>
        /// Read-only label combining name and symbol, e.g. "Euro: €" for name "Euro" and symbol
        /// "€".
        /// </summary>
        public string DisplayName { get { return string.Format("{0}: {1}", CurrencyName, CurrencySymbol); } }
    }

    /// <summary>
    /// Plain key/text pair used by CasePriorities and ReminderTimeOptions, with Key the stored
    /// value and Value the shown text.
    /// </summary>
    public class KeyValueInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }
}

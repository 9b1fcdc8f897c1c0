/*
 * Builds and shows one of eleven CRM list reports inside a Prism navigation region. OnNavigatedTo
 * reads the navigation parameters, remembers the region and the calling view, and hands the report
 * id and search criteria to OpenReport. OpenReport queues the work on the UI dispatcher. LoadData
 * fills the list field for that id and NoDataLoaded checks it. GetDataTable rebuilds the shared
 * DataTable through the matching Get…List builder. The table and a XAML template read from a pack
 * URI are then merged into an XPS document for the viewer. The busy indicator is hidden whatever
 * the outcome, and the close button navigates the region back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using CodeReason.Reports;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.Views
{
    [System.ComponentModel.Composition.Export("ReportViewer")]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class ReportViewer : UserControl, INavigationAware
    {
        public ReportViewer()
        {
            this.InitializeComponent();
            // Each instance gets its own domain context, and all of LoadData's queries go through
            // it; the NonShared MEF policy means each import creates a new view.
            CrmDataContext = new CrmDomainContext();
        }

        internal CrmDomainContext CrmDataContext { get; set; }

        /// <summary>
        /// View name taken from the "caller" navigation parameter; btnClose_Click navigates the
        /// region back to it.
        /// </summary>
        private string caller;

        /// <summary>
        /// Only the list for the current report id is assigned by LoadData, and only that list is
        /// read afterwards; the others keep their earlier value, null until first used.
        /// </summary>
        private List<AccountInfo> accountList = null;
        private List<ContactInfo> contactList = null;
        private List<OpportunityInfo> opportunityList = null;
        private List<LeadInfo> leadList = null;
        private List<CampaignInfo> campaignList = null;
        private List<CaseInfo> caseList = null;
        private List<BugInfo> bugList = null;
        private List<CallInfo> callList = null;
        private List<MeetingInfo> meetingList = null;
        private List<TaskInfo> taskList = null;
        private List<NoteInfo> noteList = null;

        /// <summary>
        /// One table is reused for every report: GetDataTable resets it, a builder fills it, and
        /// OpenReport hands this same instance to the report data.
        /// </summary>
        private DataTable dt = new DataTable();
        /// <summary>
        /// The converters are called directly, always with target type string, parameter "Local"
        /// and a null culture, to turn date values into text for the string columns.
        /// </summary>
        private DateConverter dateConverter = new DateConverter();
        private DateTimeConverter dateTimeConverter = new DateTimeConverter();
        private TimeConverter timeConverter = new TimeConverter();

        private void OpenReport(string reportId, string searchCriteria)
        {
            // BeginInvoke returns at once, so OnNavigatedTo finishes before any data is fetched;
            // the queued work still runs on the UI thread once the dispatcher reaches idle
            // priority.
            this.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                try
                {
                    //Load Data
                    LoadData(reportId, searchCriteria);
                    // With no rows, nothing is rendered and the viewer keeps whatever document it
                    // already held. An unknown id loads nothing but still passes this check,
                    // because NoDataLoaded defaults to false.
                    if (!NoDataLoaded(reportId))
                    {
                        //Get Data Table
                        GetDataTable(reportId);
                        //Report Data
                        ReportData reportData = new ReportData();
                        // The table carries the name its builder set, for example "AccountList"
                        // for id "1".
                        reportData.DataTables.Add(dt);
                        // Stamped with the time the report is rendered, not the time the data was
                        // queried.
                        reportData.ReportDocumentValues.Add("PrintDate", DateTime.Now);

                        //Report Document
                        ReportDocument reportDocument = new ReportDocument();

                        // The relative pack URI refers to a XAML file compiled as a resource into
                        // the FenleRex.Modules.Core assembly. If that resource is missing, an
                        // exception is raised and reported by the catch block below.
                        StreamResourceInfo resourceInfo = Application.GetResourceStream(new Uri(this.GetResourceName(reportId), UriKind.Relative));

                        // If no stream is returned, XamlData is left unset and CreateXpsDocument
                        // is still called.
                        if (resourceInfo != null && resourceInfo.Stream != null)
                        {
                            // Disposing the reader also closes the resource stream after the whole
                            // template has been read.
                            using (StreamReader streamReader = new StreamReader(resourceInfo.Stream))
                            {
                                reportDocument.XamlData = streamReader.ReadToEnd();
                            }
                        }

                        XpsDocument doc = reportDocument.CreateXpsDocument(reportData);
                        this.documentViewer.Document = doc.GetFixedDocumentSequence();
                    }                    
                }
                catch (Exception ex)
                {
                    // The dialog shows the message and the stack trace, with the exception type's
                    // full name as its title; the error is handled here and not rethrown.
                    string message = ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace;
                    MessageBox.Show(message, ex.GetType().ToString(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Runs on success, on the no-data path and after an error, so the indicator
                    // never stays visible.
                    this.busyDecorator.IsBusyIndicatorHidden = true;
                }
            }));
        }

        /// <summary>
        /// Maps ids "1" to "11" to a template name inside the pack URI; for example "3" gives
        /// "/FenleRex.Modules.Core;component/Reports/OpportunityRpt.xaml". Any other id leaves
        /// reportName null, which string.Format writes as nothing, giving "…/Reports/.xaml".
        /// </summary>
        private string GetResourceName(string reportId)
        {
            string reportName = null;

            switch (reportId)
            {
                case "1":
                    reportName = "AccountRpt";
                    break;
                case "2":
                    reportName = "ContactRpt";
                    break;
                case "3":
                    reportName = "OpportunityRpt";
                    break;
                case "4":
                    reportName = "LeadRpt";
                    break;
                case "5":
                    reportName = "CampaignRpt";
                    break;
                case "6":
                    reportName = "CaseRpt";
                    break;
                case "7":
                    reportName = "BugRpt";
                    break;
                case "8":
                    reportName = "CallRpt";
                    break;
                case "9":
                    reportName = "MeetingRpt";
                    break;
                case "10":
                    reportName = "TaskRpt";
                    break;
                case "11":
                    reportName = "NoteRpt";
                    break;
            }

            return string.Format("/FenleRex.Modules.Core;component/Reports/{0}.xaml", reportName);
        }

        /// <summary>
        /// Runs the query that matches the id with the search criteria unchanged and copies the
        /// results into a new list, replacing any list from an earlier report of the same type. An
        /// unknown id does nothing.
        /// </summary>
        private void LoadData(string reportId, string searchCriteria)
        {
            // Id of the last contact kept; used only by the contact branch.
            string tmp = string.Empty;

            switch (reportId)
            {
                case "1":
                    this.accountList = new List<AccountInfo>(CrmDataContext.GetAccountInfo(searchCriteria));
                    break;
                case "2":
                    this.contactList = new List<ContactInfo>();
                    foreach (ContactInfo ci in CrmDataContext.GetContactInfo(searchCriteria))
                    {
                        // Only a contact whose Id matches the one directly before it is dropped,
                        // so just adjacent duplicates collapse: Ids A, A, B, A become A, B, A.
                        if (tmp != ci.Id)
                        {
                            tmp = ci.Id;
                            this.contactList.Add(ci);
                        }
                    }
                    break;
                case "3":
                    this.opportunityList = new List<OpportunityInfo>(CrmDataContext.GetOpportunityInfo(searchCriteria));
                    break;
                case "4":
                    this.leadList = new List<LeadInfo>(CrmDataContext.GetLeadInfo(searchCriteria));
                    break;
                case "5":
                    this.campaignList = new List<CampaignInfo>(CrmDataContext.GetCampaignInfo(searchCriteria));
                    break;
                case "6":
                    this.caseList = new List<CaseInfo>(CrmDataContext.GetCaseInfo(searchCriteria));
                    break;
                case "7":
                    this.bugList = new List<BugInfo>(CrmDataContext.GetBugInfo(searchCriteria));
                    break;
                case "8":
                    this.callList = new List<CallInfo>(CrmDataContext.GetCallInfo(searchCriteria));
                    break;
                case "9":
                    this.meetingList = new List<MeetingInfo>(CrmDataContext.GetMeetingInfo(searchCriteria));
                    break;
                case "10":
                    this.taskList = new List<TaskInfo>(CrmDataContext.GetTaskInfo(searchCriteria));
                    break;
                case "11":
                    this.noteList = new List<NoteInfo>(CrmDataContext.GetNoteInfo(searchCriteria));
                    break;
            }
        }

        /// <summary>
        /// Reports whether the list for the id is null or empty. Unknown ids return false.
        /// </summary>
        private bool NoDataLoaded(string reportId)
        {
            bool noData = false;

            switch (reportId)
            {
                case "1":
                    noData = (accountList == null || accountList.Count == 0);
                    break;
                case "2":
                    noData = (contactList == null || contactList.Count == 0);
                    break;
                case "3":
                    noData = (opportunityList == null || opportunityList.Count == 0);
                    break;
                case "4":
                    noData = (leadList == null || leadList.Count == 0);
                    break;
                case "5":
                    noData = (campaignList == null || campaignList.Count == 0);
                    break;
                case "6":
                    noData = (caseList == null || caseList.Count == 0);
                    break;
                case "7":
                    noData = (bugList == null || bugList.Count == 0);
                    break;
                case "8":
                    noData = (callList == null || callList.Count == 0);
                    break;
                case "9":
                    noData = (meetingList == null || meetingList.Count == 0);
                    break;
                case "10":
                    noData = (taskList == null || taskList.Count == 0);
                    break;
                case "11":
                    noData = (noteList == null || noteList.Count == 0);
                    break;
            }

            return noData;
        }

        private void GetDataTable(string reportId)
        {
            // Reset drops the columns as well as the rows. Without it, the builder's Columns.Add
            // would hit a column name already added by an earlier report and throw.
            this.dt.Reset();

            // Every builder sets the table name, adds columns by name only, which makes them
            // string columns, and then adds one row per loaded item.
            switch (reportId)
            {
                case "1":
                    this.GetAccountList();
                    break;
                case "2":
                    this.GetContactList();
                    break;
                case "3":
                    this.GetOpportunityList();
                    break;
                case "4":
                    this.GetLeadList();
                    break;
                case "5":
                    this.GetCampaignList();
                    break;
                case "6":
                    this.GetCaseList();
                    break;
                case "7":
                    this.GetBugList();
                    break;
                case "8":
                    this.GetCallList();
                    break;
                case "9":
                    this.GetMeetingList();
                    break;
                case "10":
                    this.GetTaskList();
                    break;
                case "11":
                    this.GetNoteList();
                    break;
            }
        }

        /// <summary>
        /// One row per account with name, city, phone and user; the column names are the ones the
        /// template is expected to read.
        /// </summary>
        private void GetAccountList()
        {
            this.dt.TableName = "AccountList";
            
            //Add Columns
            this.dt.Columns.Add("AccountName");
            this.dt.Columns.Add("City");
            this.dt.Columns.Add("Phone");
            this.dt.Columns.Add("User");
            
            //Add Rows
            DataRow dr;
            foreach (AccountInfo customer in this.accountList)
            {
                // Rows.Add with no values appends an empty row to the table, which is then filled
                // column by column.
                dr = this.dt.Rows.Add();
                dr["AccountName"] = customer.AccountName;
                dr["City"] = customer.City;
                dr["Phone"] = customer.Phone;
                dr["User"] = customer.User;
            }
        }

        /// <summary>
        /// Reads the contact list that LoadData has already thinned of adjacent duplicate Ids.
        /// </summary>
        private void GetContactList()
        {
            this.dt.TableName = "ContactList";

            //Add Columns
            this.dt.Columns.Add("FullName");
            this.dt.Columns.Add("Title");
            this.dt.Columns.Add("AccountName");
            this.dt.Columns.Add("EmailAddress");
            this.dt.Columns.Add("PhoneWork");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (ContactInfo contact in this.contactList)
            {
                dr = this.dt.Rows.Add();
                dr["FullName"] = contact.FullName;
                dr["Title"] = contact.Title;
                dr["AccountName"] = contact.AccountName;
                dr["EmailAddress"] = contact.EmailAddress;
                dr["PhoneWork"] = contact.PhoneWork;
                dr["User"] = contact.User;
            }
        }

        /// <summary>
        /// The row column is "Name" but it is filled from OpportunityName; the amount and close
        /// date are stored as preformatted text.
        /// </summary>
        private void GetOpportunityList()
        {
            this.dt.TableName = "OpportunityList";

            //Add Columns
            this.dt.Columns.Add("Name");
            this.dt.Columns.Add("AccountName");
            this.dt.Columns.Add("SalesStage");
            this.dt.Columns.Add("Amount");
            this.dt.Columns.Add("CloseDate");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (OpportunityInfo opportunity in this.opportunityList)
            {
                dr = this.dt.Rows.Add();
                dr["Name"] = opportunity.OpportunityName;
                dr["AccountName"] = opportunity.AccountName;
                dr["SalesStage"] = opportunity.SalesStage;
                // Formats with the current culture. 1234567.5 becomes "$1,234,567.50", but because
                // every integer digit is '#', 0.5 becomes "$.50" and zero becomes "$.00".
                dr["Amount"] = string.Format("${0:#,###,###.00}", opportunity.AmountUSD);
                // Through the date converter, as text; the same call is used for campaign end
                // dates and task due dates.
                dr["CloseDate"] = this.dateConverter.Convert(opportunity.CloseDate, typeof(string), "Local", null);
                dr["User"] = opportunity.User;
            }
        }

        private void GetLeadList()
        {
            this.dt.TableName = "LeadList";

            //Add Columns
            this.dt.Columns.Add("FullName");
            this.dt.Columns.Add("Status");
            this.dt.Columns.Add("AccountName");
            this.dt.Columns.Add("EmailAddress");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (LeadInfo lead in this.leadList)
            {
                dr = this.dt.Rows.Add();
                dr["FullName"] = lead.FullName;
                dr["Status"] = lead.Status;
                dr["AccountName"] = lead.AccountName;
                dr["EmailAddress"] = lead.EmailAddress;
                dr["User"] = lead.User;
            }
        }

        /// <summary>
        /// Same pattern as the other builders; the end date goes through the date converter.
        /// </summary>
        private void GetCampaignList()
        {
            this.dt.TableName = "CampaignList";

            //Add Columns
            this.dt.Columns.Add("CampaignName");
            this.dt.Columns.Add("Status");
            this.dt.Columns.Add("CampaignType");
            this.dt.Columns.Add("EndDate");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (CampaignInfo campaign in this.campaignList)
            {
                dr = this.dt.Rows.Add();
                dr["CampaignName"] = campaign.CampaignName;
                dr["Status"] = campaign.Status;
                dr["CampaignType"] = campaign.CampaignType;
                dr["EndDate"] = this.dateConverter.Convert(campaign.EndDate, typeof(string), "Local", null);
                dr["User"] = campaign.User;
            }
        }

        /// <summary>
        /// The case number is stored through ToString because every column is a string column.
        /// </summary>
        private void GetCaseList()
        {
            this.dt.TableName = "CaseList";

            //Add Columns
            this.dt.Columns.Add("CaseNumber");
            this.dt.Columns.Add("Subject");
            this.dt.Columns.Add("AccountName");
            this.dt.Columns.Add("Priority");
            this.dt.Columns.Add("Status");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (CaseInfo ci in this.caseList)
            {
                dr = this.dt.Rows.Add();
                dr["CaseNumber"] = ci.CaseNumber.ToString();
                dr["Subject"] = ci.Subject;
                dr["AccountName"] = ci.AccountName;
                dr["Priority"] = ci.Priority;
                dr["Status"] = ci.Status;
                dr["User"] = ci.User;
            }
        }

        /// <summary>
        /// As with cases, the bug number is turned into text; the other fields are copied as they
        /// are.
        /// </summary>
        private void GetBugList()
        {
            this.dt.TableName = "BugList";

            //Add Columns
            this.dt.Columns.Add("BugNumber");
            this.dt.Columns.Add("Subject");
            this.dt.Columns.Add("Status");
            this.dt.Columns.Add("BugType");
            this.dt.Columns.Add("Priority");
            this.dt.Columns.Add("FixedInRelease");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (BugInfo bi in this.bugList)
            {
                dr = this.dt.Rows.Add();
                dr["BugNumber"] = bi.BugNumber.ToString();
                dr["Subject"] = bi.Subject;
                dr["Status"] = bi.Status;
                dr["BugType"] = bi.BugType;
                dr["Priority"] = bi.Priority;
                dr["FixedInRelease"] = bi.FixedInRelease;
                dr["User"] = bi.User;
            }
        }

        /// <summary>
        /// Calls use the date-time converter for the start, unlike the date-only converter used for
        /// opportunities and campaigns; meetings and notes do the same.
        /// </summary>
        private void GetCallList()
        {
            this.dt.TableName = "CallList";

            //Add Columns
            this.dt.Columns.Add("Status");
            this.dt.Columns.Add("Direction");
            this.dt.Columns.Add("Subject");
            this.dt.Columns.Add("Contact");
            this.dt.Columns.Add("RelatedTo");
            this.dt.Columns.Add("StartDate");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (CallInfo ci in this.callList)
            {
                dr = this.dt.Rows.Add();
                dr["Status"] = ci.Status;
                dr["Direction"] = ci.Direction;
                dr["Subject"] = ci.Subject;
                dr["Contact"] = ci.Contact;
                dr["RelatedTo"] = ci.RelatedTo;
                dr["StartDate"] = this.dateTimeConverter.Convert(ci.StartDate, typeof(string), "Local", null);
                dr["User"] = ci.User;
            }
        }

        /// <summary>
        /// The same columns as calls, minus Direction.
        /// </summary>
        private void GetMeetingList()
        {
            this.dt.TableName = "MeetingList";

            //Add Columns
            this.dt.Columns.Add("Status");
            this.dt.Columns.Add("Subject");
            this.dt.Columns.Add("Contact");
            this.dt.Columns.Add("RelatedTo");
            this.dt.Columns.Add("StartDate");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (MeetingInfo mi in this.meetingList)
            {
                dr = this.dt.Rows.Add();
                dr["Status"] = mi.Status;
                dr["Subject"] = mi.Subject;
                dr["Contact"] = mi.Contact;
                dr["RelatedTo"] = mi.RelatedTo;
                dr["StartDate"] = this.dateTimeConverter.Convert(mi.StartDate, typeof(string), "Local", null);
                dr["User"] = mi.User;
            }
        }

        /// <summary>
        /// The one DueDate value fills two columns: the date converter produces DueDate and the
        /// time converter produces DueTime.
        /// </summary>
        private void GetTaskList()
        {
            this.dt.TableName = "TaskList";

            //Add Columns
            this.dt.Columns.Add("Status");
            this.dt.Columns.Add("Subject");
            this.dt.Columns.Add("Contact");
            this.dt.Columns.Add("RelatedTo");
            this.dt.Columns.Add("DueDate");
            this.dt.Columns.Add("DueTime");
            this.dt.Columns.Add("User");

            //Add Rows
            DataRow dr;
            foreach (TaskInfo ti in this.taskList)
            {
                dr = this.dt.Rows.Add();
                dr["Status"] = ti.Status;
                dr["Subject"] = ti.Subject;
                dr["Contact"] = ti.Contact;
                dr["RelatedTo"] = ti.RelatedTo;
                dr["DueDate"] = this.dateConverter.Convert(ti.DueDate, typeof(string), "Local", null);
                dr["DueTime"] = this.timeConverter.Convert(ti.DueDate, typeof(string), "Local", null);
                dr["User"] = ti.User;
            }
        }

        /// <summary>
        /// The only builder without a User column; its date column is LastModified.
        /// </summary>
        private void GetNoteList()
        {
            this.dt.TableName = "NoteList";

            //Add Columns
            this.dt.Columns.Add("Subject");
            this.dt.Columns.Add("Contact");
            this.dt.Columns.Add("RelatedTo");
            this.dt.Columns.Add("Attachment");
            this.dt.Columns.Add("LastModified");

            //Add Rows
            DataRow dr;
            foreach (NoteInfo ni in this.noteList)
            {
                dr = this.dt.Rows.Add();
                dr["Subject"] = ni.Subject;
                dr["Contact"] = ni.Contact;
                dr["RelatedTo"] = ni.RelatedTo;
                dr["Attachment"] = ni.Attachment;
                dr["LastModified"] = this.dateTimeConverter.Convert(ni.LastModified, typeof(string), "Local", null);
            }
        }

        /// <summary>
        /// Navigates only after OnNavigatedTo has stored the region manager, region name and
        /// caller. If the first navigation arrived with reload "0", none of these was set and the
        /// button does nothing.
        /// </summary>
        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            if (this.MainRegionManager != null && !string.IsNullOrWhiteSpace(RegionName) && !string.IsNullOrWhiteSpace(caller))
            {
                this.MainRegionManager.RequestNavigate(RegionName, caller);                
            }
        }

        /// <summary>
        /// Taken from the navigated region in OnNavigatedTo; used only to navigate back.
        /// </summary>
        private IRegionManager MainRegionManager { get; set; }

        private string RegionName { get; set; }

        /// <summary>
        /// Returning true makes Prism reuse this existing instance for any navigation to the view,
        /// so the lists, the table and the displayed document carry over between requests.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Reload "0" keeps the current document and the earlier region and caller values. A
            // missing parameter is not "0", so it reloads.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;

            IRegion region = navigationContext.NavigationService.Region;

            this.MainRegionManager = region.RegionManager;

            this.RegionName = region.Name;

            // Stored for btnClose_Click; it is not validated here.
            this.caller = navigationContext.Parameters[AppStrings.caller];

            // Expected to be "1" to "11"; other values fall through the switches as described in
            // OpenReport.
            string reportId = navigationContext.Parameters[AppStrings.id];

            // Passed unchanged to the domain context query chosen by the report id.
            string searchCriteria = navigationContext.Parameters["sc"];

            OpenReport(reportId, searchCriteria);
        }
    }
}

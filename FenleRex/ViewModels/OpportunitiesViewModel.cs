/*
 * Backs a searchable, paged opportunity list with two alternative sets of search fields.
 * SelectedIndex 0 uses the fields ending in 1 plus OnlyMyItems; any other value uses the fields
 * ending in 2. GetSearchCriteria turns the active set into an XML string. That string is stored in
 * the shared param object, and LoadData then runs the "GetOpportunityInfo" query through the paged
 * view. Row and toolbar commands rebuild the navigation parameters and redirect to the detail,
 * account picker, change log or report view. NavigatedTo either loads data or accepts an account
 * name returned from the picker.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using System.Xml.Linq;

namespace FenleRex.ViewModels
{
	public class OpportunitiesViewModel : ViewModelBase<OpportunitiesViewModel>
	{
		/// <summary>
		/// Paged results view; outside design mode it is the only source for Data, and each
		/// CollectionChanged re-raises Data so bindings refresh after a page load.
		/// </summary>
		private PagedCollectionView data;
		/// <summary>
		/// The single query parameter; its Value is overwritten in place before each load, so the
		/// next Load uses the new criteria without rebuilding the query.
		/// </summary>
		private Parameter param;
		/// <summary>
		/// Set by NavigatedTo and read by CanClickReport; it is false when the view is opened in
		/// only-my-items mode.
		/// </summary>
		private bool enableReport;

		/// <summary>
		/// Grid selection; the edit, delete, view and log commands read its Id and need it
		/// non-null.
		/// </summary>
		private OpportunityInfo selectedRow;
		private string opportunityName1;
		private IEnumerable<string> opportunityTypes;
		private string opportunityType;
		private string accountName1;
		private bool onlyMyItems;
		private string opportunityName2;
		private string amount;
		private string closeDate;
		private string probability;
		private string nextStep;
		private IEnumerable<string> leadSources;
		private string leadSource;
		private IEnumerable<string> salesStages;
		private string salesStage;
		private IEnumerable<SelectUserInfo> assignedTos;
		private string assignedTo;
		private string accountName2;

		#region Commands

		public ICommand SearchCommand { get; private set; }
		public ICommand ClearCommand { get; private set; }
		/// <summary>
		/// The suffix becomes the picker's target parameter, which GetMessage later uses to choose
		/// AccountName1 or AccountName2.
		/// </summary>
		public ICommand SelectAccountNameCommand1 { get; set; }
		public ICommand ClearAccountNameCommand1 { get; set; }
		public ICommand SelectAccountNameCommand2 { get; set; }
		public ICommand ClearAccountNameCommand2 { get; set; }

		public ICommand AddCommand { get; private set; }
		public ICommand EditCommand { get; private set; }
		public ICommand DeleteCommand { get; private set; }
		public ICommand ViewCommand { get; private set; }
		public ICommand LogCommand { get; private set; }
		public ICommand ReportCommand { get; private set; }

		#endregion

		#region Constructor

		public OpportunitiesViewModel()
		{
			SearchCommand = new DelegateCommand(ClickSearch);
			ClearCommand = new DelegateCommand(ClickClear);
			SelectAccountNameCommand1 = new DelegateCommand(ClickSelectAccountName1);
			ClearAccountNameCommand1 = new DelegateCommand(ClickClearAccountName1);
			SelectAccountNameCommand2 = new DelegateCommand(ClickSelectAccountName2);
			ClearAccountNameCommand2 = new DelegateCommand(ClickClearAccountName2);

			AddCommand = new DelegateCommand(ClickAdd);
			// CanClick checks selectedRow, and the SelectedRow setter re-raises CanExecuteChanged
			// for these four commands.
			EditCommand = new DelegateCommand(ClickEdit, CanClick);
			DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
			ViewCommand = new DelegateCommand(ClickView, CanClick);
			LogCommand = new DelegateCommand(ClickLog, CanClick);
			// Report availability depends on enableReport, not on the selection.
			ReportCommand = new DelegateCommand(ClickReport, CanClickReport);

			// In design mode neither the domain context nor the query is created, so data and
			// param stay null.
			if (!AppHelper.IsInDesignMode)
			{
				data = new PagedCollectionView();
				data.DomainContext = new CrmDomainContext();
				data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
				data.QueryName = "GetOpportunityInfo";
				// Starts empty; ClickSearch or NavigatedTo replace Value before loading.
				param = new Parameter { ParameterName = "searchCriteria", Value = "" };
				data.QueryParameters.Add(param);
				data.PageSize = 10;
				// After each load, the Opportunities index page is recorded through TrackerHelper.
				data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Opportunities, AppStrings.index);
			}

			PopulateCombos();

			// Besides the attribute validators, Amount and Probability get rules that show
			// AppStrings.InvalidValue whenever Globals.IsDoubleInvalid returns true for their
			// text.
			AddAllAttributeValidators();
			AddValidationFor(() => Amount)
				.When(x => Globals.IsDoubleInvalid(x.Amount))
				.Show(AppStrings.InvalidValue);
			AddValidationFor(() => Probability)
				.When(x => Globals.IsDoubleInvalid(x.Probability))
				.Show(AppStrings.InvalidValue);
		}

		#endregion

		#region Properties

		/// <summary>
		/// Exposed as a non-generic IEnumerable for binding; it is null in design mode.
		/// </summary>
		public IEnumerable Data
		{
			get { return data; }
		}

		public OpportunityInfo SelectedRow
		{
			get
			{
				return selectedRow;
			}
			// Re-raising CanExecuteChanged here makes the row buttons enable or disable as soon as
			// the selection changes.
			set
			{
				selectedRow = value;
				OnPropertyChanged(() => SelectedRow);
				((DelegateCommand)EditCommand).RaiseCanExecuteChanged();
				((DelegateCommand)DeleteCommand).RaiseCanExecuteChanged();
				((DelegateCommand)ViewCommand).RaiseCanExecuteChanged();
				((DelegateCommand)LogCommand).RaiseCanExecuteChanged();
			}
		}

		/// <summary>
		/// 0 selects the first criteria set in GetSearchCriteria, any other value the second;
		/// setting it raises no change notification.
		/// </summary>
		public int SelectedIndex { get; set; }

		[Display(Name = "OpportunityName", ResourceType = typeof(AppStrings))]
		[StringLength(50, ErrorMessageResourceName = "OpportunityNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
		public string OpportunityName1
		{
			get
			{
				// A null value reads back as empty, so the XML attributes built from it receive a
				// string rather than null.
				return opportunityName1 ?? string.Empty;
			}
			set
			{
				opportunityName1 = value;
				OnPropertyChanged(() => OpportunityName1);
			}
		}

		public IEnumerable<string> OpportunityTypes
		{
			get { return opportunityTypes; }
			set
			{
				opportunityTypes = value;
				OnPropertyChanged(() => OpportunityTypes);
			}
		}
		public string OpportunityType
		{
			get
			{
				return opportunityType;
			}
			// A blank value falls back to the first entry of OpportunityTypes, so that list must
			// be assigned before this setter runs.
			set
			{
				opportunityType = value;
				if (string.IsNullOrWhiteSpace(opportunityType))
				{
					opportunityType = OpportunityTypes.FirstOrDefault();
				}
				OnPropertyChanged(() => OpportunityType);
			}
		}

		[StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
		[Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
		public string AccountName1
		{
			get
			{
				return accountName1 ?? string.Empty;
			}
			set
			{
				accountName1 = value;
				OnPropertyChanged(() => AccountName1);
			}
		}

		public bool OnlyMyItems
		{
			get
			{
				return onlyMyItems;
			}
			set
			{
				onlyMyItems = value;
				OnPropertyChanged(() => OnlyMyItems);
			}
		}

		[StringLength(50, ErrorMessageResourceName = "OpportunityNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
		[Display(Name = "OpportunityName", ResourceType = typeof(AppStrings))]
		public string OpportunityName2
		{
			get
			{
				return opportunityName2 ?? string.Empty;
			}
			set
			{
				opportunityName2 = value;
				OnPropertyChanged(() => OpportunityName2);
			}
		}

		[Display(Name = "Amount", ResourceType = typeof(AppStrings))]
		public string Amount
		{
			get
			{
				return amount ?? string.Empty;
			}
			set
			{
				amount = value;
				OnPropertyChanged(() => Amount);
			}
		}

		[Display(Name = "CloseDate", ResourceType = typeof(AppStrings))]
		public string CloseDate
		{
			get
			{
				return closeDate;
			}
			set
			{
				closeDate = value;
				OnPropertyChanged(() => CloseDate);
			}
		}

		[Display(Name = "Probability", ResourceType = typeof(AppStrings))]
		public string Probability
		{
			get
			{
				return probability ?? string.Empty;
			}
			set
			{
				probability = value;
				OnPropertyChanged(() => Probability);
			}
		}

		[StringLength(100, ErrorMessageResourceName = "NextStepErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
		[Display(Name = "NextStep", ResourceType = typeof(AppStrings))]
		public string NextStep
		{
			get
			{
				return nextStep ?? string.Empty;
			}
			set
			{
				nextStep = value;
				OnPropertyChanged(() => NextStep);
			}
		}

		public IEnumerable<string> LeadSources
		{
			get { return leadSources; }
			set
			{
				leadSources = value;
				OnPropertyChanged(() => LeadSources);
			}
		}

		[Display(Name = "LeadSource", ResourceType = typeof(AppStrings))]
		public string LeadSource
		{
			get
			{
				return leadSource;
			}
			set
			{
				// Blank falls back to the first lead source, as with OpportunityType.
				leadSource = value;
				if (string.IsNullOrWhiteSpace(leadSource))
				{
					leadSource = LeadSources.FirstOrDefault();
				}
				OnPropertyChanged(() => LeadSource);
			}
		}

		public IEnumerable<string> SalesStages
		{
			get { return salesStages; }
			set
			{
				salesStages = value;
				OnPropertyChanged(() => SalesStages);
			}
		}

		[Display(Name = "SalesStage", ResourceType = typeof(AppStrings))]
		public string SalesStage
		{
			get
			{
				return salesStage;
			}
			set
			{
				// Blank falls back to the first sales stage, as with OpportunityType.
				salesStage = value;
				if (string.IsNullOrWhiteSpace(salesStage))
				{
					salesStage = SalesStages.FirstOrDefault();
				}
				OnPropertyChanged(() => SalesStage);
			}
		}

		public IEnumerable<SelectUserInfo> AssignedTos
		{
			get { return assignedTos; }
			set
			{
				assignedTos = value;
				OnPropertyChanged(() => AssignedTos);
			}
		}

		[StringLength(25, ErrorMessageResourceName = "AssignedToErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
		[Display(Name = "AssignedTo", ResourceType = typeof(AppStrings))]
		public string AssignedTo
		{
			get
			{
				return assignedTo ?? string.Empty;
			}
			set
			{
				assignedTo = value;
				OnPropertyChanged(() => AssignedTo);
			}
		}

		[Display(Name = "AccountName", ResourceType = typeof(AppStrings))]
		[StringLength(150, ErrorMessageResourceName = "AccountNameErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
		public string AccountName2
		{
			get
			{
				return accountName2 ?? string.Empty;
			}
			set
			{
				accountName2 = value;
				OnPropertyChanged(() => AccountName2);
			}
		}


		#endregion

		#region Event Handlers

		private void ClickSearch()
		{
			// Validation errors stop the search before param changes, so the grid keeps its
			// previous criteria.
			ValidateAll();
			if (HasErrors) return;

			param.Value = GetSearchCriteria();
			LoadData();
		}

		private void ClickClear()
		{
			// Text fields become empty, while the three combo-backed setters turn empty into the
			// first entry of their lists.
			OpportunityName1 = string.Empty;
			OpportunityType = string.Empty;
			AccountName1 = string.Empty;
			OnlyMyItems = false;

			OpportunityName2 = string.Empty;
			Amount = string.Empty;
			CloseDate = string.Empty;
			Probability = string.Empty;
			NextStep = string.Empty;
			LeadSource = string.Empty;
			SalesStage = string.Empty;
			AssignedTo = string.Empty;
			AccountName2 = string.Empty;
		}

		private void ClickSelectAccountName1()
		{
			// Opens the account picker with target "1"; the chosen name comes back through
			// NavigatedTo and GetMessage into AccountName1.
			ExecuteCommand("1");
		}

		private void ClickClearAccountName1()
		{
			AccountName1 = string.Empty;
		}

		private void ClickSelectAccountName2()
		{
			ExecuteCommand("2");
		}

		private void ClickClearAccountName2()
		{
			AccountName2 = string.Empty;
		}

		private void ClickAdd()
		{
			// An empty id with mode "Add" tells OpportunityView to create a record.
			ExecuteCommand(string.Empty, "Add");
		}

		private bool CanClick()
		{
			return selectedRow != null;
		}

		private void ClickEdit()
		{
			// Relies on CanClick having already checked that selectedRow is non-null.
			ExecuteCommand(selectedRow.Id, "Edit");
		}

		private void ClickDelete()
		{
			ExecuteCommand(selectedRow.Id, "Delete");
		}

		private void ClickView()
		{
			ExecuteCommand(selectedRow.Id, "View");
		}

		private void ClickLog()
		{
			// ClearParameters first removes parameters left from earlier navigations, then caller,
			// entity kind, id, caption and comment are passed to ChangeLogView.
			ClearParameters();
			AddParameter(AppStrings.caller, "OpportunitiesView");
			AddParameter(AppStrings.data, AppStrings.Opportunity);
			AddParameter(AppStrings.id, selectedRow.Id);
			AddParameter(AppStrings.caption, selectedRow.OpportunityName);
			AddParameter(AppStrings.comment, AppStrings.OpportunityLogComment);
			Redirect("ChangeLogView");
		}

		private void ClickReport()
		{
			ValidateAll();
			if (HasErrors) return;

			// Reports use the same XML criteria as the grid, passed under key "sc" with report id
			// "3"; param and the grid stay unchanged.
			string searchCriteria = GetSearchCriteria();

			ClearParameters();
			AddParameter(AppStrings.caller, "OpportunitiesView");
			AddParameter(AppStrings.id, "3");
			AddParameter("sc", searchCriteria);
			Redirect("ReportViewer");
		}

		private bool CanClickReport()
		{
			return enableReport;
		}

		/// <summary>
		/// Detail navigation passes only id and mode, without a caller.
		/// </summary>
		private void ExecuteCommand(string itemID, string mode)
		{
			ClearParameters();
			AddParameter(AppStrings.id, itemID);
			AddParameter(AppStrings.mode, mode);
			Redirect("OpportunityView");
		}

		private void ExecuteCommand(string target)
		{
			ClearParameters();
			AddParameter(AppStrings.caller, "OpportunitiesView");
			AddParameter(AppStrings.target, target);
			Redirect("SelectAccountView");
		}

		#endregion

		#region Public

		/// <summary>
		/// Does nothing when data is null; otherwise it loads using whatever param.Value currently
		/// holds.
		/// </summary>
		public void LoadData()
		{
			if (data != null) data.Load();
		}

		#endregion

		#region Private

		private void PopulateCombos()
		{
			// The lists are assigned before the chained assignment because each setter replaces
			// empty with FirstOrDefault of its list; the chained assignment gives string.Empty to
			// all three setters.
			OpportunityTypes = Globals.OpportunityTypes;
			LeadSources = Globals.LeadSources;
			SalesStages = Globals.SalesStages;

			OpportunityType = LeadSource = SalesStage = string.Empty;
		}

		/// <summary>
		/// Rebuilds the assignee list on each data navigation: a "---None---" entry with an empty
		/// Id comes first, then every user returned by GetSelectUserInfo(string.Empty), enumerated
		/// here.
		/// </summary>
		private void PopulateCombo()
		{
			ObservableCollection<SelectUserInfo> users = new ObservableCollection<SelectUserInfo>();
			users.Add(new SelectUserInfo { Id = string.Empty, FullName = "---None---" });

			CrmDomainContext dc = data.DomainContext as CrmDomainContext;
			if (dc != null)
			{
				IQueryable<SelectUserInfo> oi = dc.GetSelectUserInfo(string.Empty);
				if (oi != null)
				{
					foreach (var r in oi)
					{
						users.Add(r);
					}
				}
			}

			AssignedTos = users;
			AssignedTo = string.Empty;
		}

		/// <summary>
		/// Example: index 0, name "Acme", type "---None---", OnlyMyItems false gives Criteria/Data
		/// with SelectedIndex="0", OpportunityName="Acme", and empty OpportunityType, AccountName
		/// and UserID.
		/// </summary>
		private string GetSearchCriteria()
		{
			XDocument doc;
			if (SelectedIndex == 0)
			{
				doc = new XDocument(
	new XElement("Criteria",
		new XElement("Data",
			new XAttribute("SelectedIndex", SelectedIndex),
			new XAttribute("OpportunityName", OpportunityName1),
			new XAttribute("OpportunityType", (OpportunityType == "---None---") ? string.Empty : OpportunityType),
			new XAttribute("AccountName", AccountName1),
			new XAttribute("UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : string.Empty))));
			}
			else
			{
				doc = new XDocument(
	new XElement("Criteria",
		new XElement("Data",
			new XAttribute("SelectedIndex", SelectedIndex),
			new XAttribute("OpportunityName", OpportunityName2),
			new XAttribute("Amount", Amount),
			new XAttribute("CloseDate", AppHelper.GetFormatDate(CloseDate)),
			new XAttribute("Probability", Probability),
			new XAttribute("NextStep", NextStep),
			new XAttribute("LeadSource", (LeadSource == "---None---") ? string.Empty : LeadSource),
			new XAttribute("SalesStage", (SalesStage == "---None---") ? string.Empty : SalesStage),
			new XAttribute("UserID", AssignedTo),
			new XAttribute("AccountName", AccountName2))));
			}
			return doc.ToString();
		}

		/// <summary>
		/// Handles a value returned from the account picker. A blank message or a non-Account type
		/// is ignored, and a target other than "1" or "2" changes nothing.
		/// </summary>
		private void GetMessage(string messageInfoType, string message, string target)
		{
			if (string.IsNullOrWhiteSpace(message)) return;

			// account name
			if (messageInfoType == AppStrings.Account)
			{
				if (target == "1")
				{
					AccountName1 = message;
				}
				else if (target == "2")
				{
					AccountName2 = message;
				}
			}
		}

		#endregion

		protected override void NavigatedTo(NavigationContext navigationContext)
		{
			// A reload value of "0" leaves the fields and loaded results as they were.
			if (navigationContext.Parameters[AppStrings.reload] == "0")
			{
				return;
			}

			// With no message type this is a data navigation; otherwise it is a return that
			// carries a picked value.
			string messageInfoType = navigationContext.Parameters[AppStrings.messageInfoType];
			if (string.IsNullOrWhiteSpace(messageInfoType))
			{
				// data

				PopulateCombo();

				// The only-my-items path searches through ClickSearch and disables reporting.
				// OnlyMyItems reaches the criteria only when SelectedIndex is 0.
				if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
				{
					enableReport = false;
					OnlyMyItems = true;
					ClickSearch();
				}
				else
				{
					// Otherwise the criteria are reset to empty and all opportunities are loaded,
					// with reporting enabled.
					enableReport = true;
					OnlyMyItems = false;
					param.Value = "";
					LoadData();
				}

				((DelegateCommand)ReportCommand).RaiseCanExecuteChanged();
				return;
			}
			else
			{
				// interactivity

				string message = navigationContext.Parameters[AppStrings.msg];
				// The target is the "1" or "2" sent by the select-account commands, so GetMessage
				// writes into the matching account field.
				string target = navigationContext.Parameters[AppStrings.target];

				GetMessage(messageInfoType, message, target);
			}
		}
	}
}

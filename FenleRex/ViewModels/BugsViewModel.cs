/*
 * Drives a paged bug list that runs the GetBugInfo query through a CrmDomainContext, with one
 * "searchCriteria" parameter carrying an XML document built from either the simple or the advanced
 * search fields, chosen by SelectedIndex. The search and report commands validate first, then
 * either reload the list or redirect to a report viewer with the same XML. The row commands and
 * Add redirect to other views, passing values through the shared parameter list. The constructor
 * fills the fixed combo lists. NavigatedTo fills the user and release lists, decides whether
 * reporting is enabled, and loads the data.
 */
namespace FenleRex.ViewModels
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel.DataAnnotations;
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;
  using System.Windows.Input;
  using System.Xml.Linq;

  using FenleRex.Base;
  using FenleRex.Context;
  using FenleRex.Helpers;
  using FenleRex.Properties;
  using FenleRex.Web.Models;

  using Microsoft.Practices.Prism.Commands;
  using Microsoft.Practices.Prism.Regions;

  /// <summary>
  /// The four row commands (edit, delete, view, log) share CanClick, so they stay disabled until
  /// SelectedRow holds a row.
  /// </summary>
  public class BugsViewModel : ViewModelBase<BugsViewModel>
  {
    #region Variables

    /// <summary>
    /// The single query parameter shared with data; its Value is overwritten with fresh criteria
    /// XML before a load, so the next Load filters by it.
    /// </summary>
    private Parameter param;
    private PagedCollectionView data;

    /// <summary>
    /// Set only in NavigatedTo: false when the view opens in own-items mode, true otherwise; read
    /// by CanClickReport.
    /// </summary>
    private bool enableReport;

    private BugInfo selectedRow;

    /// <summary>
    /// Fields ending in 1 belong to the simple search (SelectedIndex 0); those ending in 2 and the
    /// list selections below belong to the advanced search.
    /// </summary>
    private string bugNumber1;
    private string subject1;
    private bool onlyMyItems;

    private string bugNumber2;
    private string subject2;
    private IEnumerable<string> resolutions;
    private string resolution;
    private IEnumerable<KeyValueInfo> releases;
    private string foundInRelease;
    private string fixedInRelease;
    private IEnumerable<string> bugTypes;
    private string bugType;
    private IEnumerable<string> statuses;
    private string status;
    private IEnumerable<SelectUserInfo> assignedTos;
    private string assignedTo;
    private IEnumerable<string> priorities;
    private string priority;
    #endregion Variables

    public BugsViewModel()
    {
      SearchCommand = new DelegateCommand(ClickSearch);
      ClearCommand = new DelegateCommand(ClickClear);
      AddCommand = new DelegateCommand(ClickAdd);
      EditCommand = new DelegateCommand(ClickEdit, CanClick);
      DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
      ViewCommand = new DelegateCommand(ClickView, CanClick);
      LogCommand = new DelegateCommand(ClickLog, CanClick);
      ReportCommand = new DelegateCommand(ClickReport, CanClickReport);

      if (!AppHelper.IsInDesignMode)
      {
        data = new PagedCollectionView();
        data.DomainContext = new CrmDomainContext();
        // Forwarding collection changes as a Data change lets bindings to Data refresh after each
        // page load.
        data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
        data.QueryName = "GetBugInfo";
        // Starts with an empty criteria string until a search or navigation writes XML into it.
        param = new Parameter() { ParameterName = "searchCriteria", Value = "" };
        data.QueryParameters.Add(param);
        data.PageSize = 10;
        // Each completed load updates the tracker with the Bugs screen entry.
        data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Bugs, AppStrings.index);
      }

      // The lists are assigned before their selections because a blank selection falls back to the
      // list's first item, which needs the list present.
      PopulateCombos();

      AddAllAttributeValidators();
      // Both bug number fields get an InvalidValue error whenever Globals.IsIntegerInvalid reports
      // their text, which blocks search and report.
      AddValidationFor(() => BugNumber1)
        .When(x => Globals.IsIntegerInvalid(x.BugNumber1))
        .Show(AppStrings.InvalidValue);

      AddValidationFor(() => BugNumber2)
        .When(x => Globals.IsIntegerInvalid(x.BugNumber2))
        .Show(AppStrings.InvalidValue);
    }

    #region Properties

    public ICommand SearchCommand { get; private set; }

    public ICommand ClearCommand { get; private set; }

    public ICommand AddCommand { get; private set; }

    public ICommand EditCommand { get; private set; }

    public ICommand DeleteCommand { get; private set; }

    public ICommand ViewCommand { get; private set; }

    public ICommand LogCommand { get; private set; }

    public ICommand ReportCommand { get; private set; }

    /// <summary>
    /// 0 selects the simple search fields in GetSearchCriteria; any other value selects the
    /// advanced ones.
    /// </summary>
    public int SelectedIndex { get; set; }

    /// <summary>
    /// Exposes the paged view untyped; it stays null in design mode.
    /// </summary>
    public System.Collections.IEnumerable Data
    {
      get { return data; }
    }

    public BugInfo SelectedRow
    {
      get { return this.selectedRow; }
      // CanClick reads selectedRow, so each row command must be told to re-query CanExecute
      // whenever the selection changes.
      set
      {
        this.selectedRow = value;
        this.OnPropertyChanged(() => this.SelectedRow);

        ((DelegateCommand)this.EditCommand).RaiseCanExecuteChanged();
        ((DelegateCommand)this.DeleteCommand).RaiseCanExecuteChanged();
        ((DelegateCommand)this.ViewCommand).RaiseCanExecuteChanged();
        ((DelegateCommand)this.LogCommand).RaiseCanExecuteChanged();
      }
    }

    #region Search Value
    public string BugNumber1
    {
      // These getters return empty rather than null, so GetSearchCriteria never hands XAttribute a
      // null value, which it rejects.
      get { return this.bugNumber1 ?? string.Empty; }
      set
      {
        this.bugNumber1 = value;
        this.OnPropertyChanged(() => this.BugNumber1);
      }
    }

    [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
    [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
    public string Subject1
    {
      get { return this.subject1 ?? string.Empty; }
      set
      {
        this.subject1 = value;
        this.OnPropertyChanged(() => this.Subject1);
      }
    }

    public bool OnlyMyItems
    {
      get { return this.onlyMyItems; }
      set
      {
        this.onlyMyItems = value;
        this.OnPropertyChanged(() => this.OnlyMyItems);
      }
    }
    #endregion Search Value

    #region Advanced Search
    public string BugNumber2
    {
      get { return this.bugNumber2 ?? string.Empty; }
      set
      {
        this.bugNumber2 = value;
        this.OnPropertyChanged(() => this.BugNumber2);
      }
    }

    [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
    [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
    public string Subject2
    {
      get { return this.subject2 ?? string.Empty; }
      set
      {
        this.subject2 = value;
        this.OnPropertyChanged(() => this.Subject2);
      }
    }

    public IEnumerable<string> Resolutions
    {
      get { return this.resolutions; }
      set
      {
        this.resolutions = value;
        this.OnPropertyChanged(() => this.Resolutions);
      }
    }

    public string Resolution
    {
      get { return this.resolution ?? string.Empty; }
      set
      {
        this.resolution = value;

        // A blank value is replaced by the first entry of Resolutions, so clearing reselects that
        // entry rather than leaving nothing chosen; the getter still returns empty if the list is
        // empty.
        if (string.IsNullOrWhiteSpace(resolution))
        {
          this.resolution = this.Resolutions.FirstOrDefault();
        }

        this.OnPropertyChanged(() => this.Resolution);
      }
    }

    public IEnumerable<KeyValueInfo> Releases
    {
      get { return this.releases; }
      set
      {
        this.releases = value;
        this.OnPropertyChanged(() => this.Releases);
      }
    }

    /// <summary>
    /// Holds a release Key; an empty value matches the none entry PopulateCombos2 puts first in
    /// Releases.
    /// </summary>
    public string FoundInRelease
    {
      get { return this.foundInRelease ?? string.Empty; }
      set
      {
        this.foundInRelease = value;
        this.OnPropertyChanged(() => this.FoundInRelease);
      }
    }

    public string FixedInRelease
    {
      get { return this.fixedInRelease ?? string.Empty; }
      set
      {
        this.fixedInRelease = value;
        this.OnPropertyChanged(() => this.FixedInRelease);
      }
    }

    public IEnumerable<string> BugTypes
    {
      get { return this.bugTypes; }
      set
      {
        this.bugTypes = value;
        this.OnPropertyChanged(() => this.BugTypes);
      }
    }

    [Display(Name = "Type", ResourceType = typeof(AppStrings))]
    public string BugType
    {
      get { return this.bugType ?? string.Empty; }
      set
      {
        this.bugType = value;

        if (string.IsNullOrWhiteSpace(bugType))
        {
          this.bugType = this.BugTypes.FirstOrDefault();
        }

        this.OnPropertyChanged(() => this.BugType);
      }
    }

    public IEnumerable<string> Statuses
    {
      get { return this.statuses; }
      set
      {
        this.statuses = value;
        this.OnPropertyChanged(() => this.Statuses);
      }
    }

    public string Status
    {
      get { return this.status ?? string.Empty; }
      set
      {
        this.status = value;

        if (string.IsNullOrWhiteSpace(status))
        {
          this.status = this.Statuses.FirstOrDefault();
        }

        this.OnPropertyChanged(() => this.Status);
      }
    }

    public IEnumerable<SelectUserInfo> AssignedTos
    {
      get { return this.assignedTos; }
      set
      {
        this.assignedTos = value;
        this.OnPropertyChanged(() => this.AssignedTos);
      }
    }

    /// <summary>
    /// Has no fallback; empty matches the none entry, whose Id is empty, that PopulateCombos2 puts
    /// first in AssignedTos.
    /// </summary>
    public string AssignedTo
    {
      get { return this.assignedTo ?? string.Empty; }
      set
      {
        this.assignedTo = value;
        this.OnPropertyChanged(() => this.AssignedTo);
      }
    }

    public IEnumerable<string> Priorities
    {
      get { return this.priorities; }
      set
      {
        this.priorities = value;
        this.OnPropertyChanged(() => this.Priorities);
      }
    }

    public string Priority
    {
      get { return this.priority ?? string.Empty; }
      set
      {
        this.priority = value;

        if (string.IsNullOrWhiteSpace(priority))
        {
          this.priority = this.Priorities.FirstOrDefault();
        }

        this.OnPropertyChanged(() => this.Priority);
      }
    }
    #endregion Advanced Search
    #endregion Properties

    #region Clicked Handled
    private void ClickSearch()
    {
      // Validation runs before the criteria are built, so invalid bug numbers or over-long
      // subjects leave the current list and param untouched.
      this.ValidateAll();

      if (this.HasErrors)
      {
        return;
      }

      // The criteria must be stored in param before LoadData so the load uses the current field
      // values.
      param.Value = GetSearchCriteria();
      LoadData();
    }

    private void ClickClear()
    {
      // The four list selections fall back to their first entries through their setters, so
      // clearing does not blank them; no reload is triggered.
      BugNumber1 = Subject1 = String.Empty;
      OnlyMyItems = false;

      BugNumber2 = Subject2 = String.Empty;
      Resolution = BugType = Status = Priority = AssignedTo = String.Empty;
      AssignedTo = FoundInRelease = FixedInRelease = String.Empty;
    }

    private void ClickAdd()
    {
      // Add passes an empty id because no bug exists yet.
      this.ExecuteCommand(string.Empty, "Add");
    }

    private bool CanClick()
    {
      return this.selectedRow != null;
    }

    private void ClickEdit()
    {
      // Needs a selected row; the CanClick check keeps the command disabled while selectedRow is
      // null.
      this.ExecuteCommand(this.selectedRow.Id, "Edit");
    }

    private void ClickDelete()
    {
      this.ExecuteCommand(this.selectedRow.Id, "Delete");
    }

    private void ClickView()
    {
      this.ExecuteCommand(this.selectedRow.Id, "View");
    }

    private void ClickLog()
    {
      // Parameters are cleared first so nothing left from a previous redirect reaches
      // ChangeLogView.
      this.ClearParameters();
      this.AddParameter(AppStrings.caller, "BugsView");
      this.AddParameter(AppStrings.data, AppStrings.Bug);
      this.AddParameter(AppStrings.id, this.selectedRow.Id);
      this.AddParameter(AppStrings.caption, this.selectedRow.Subject);
      this.AddParameter(AppStrings.comment, AppStrings.BugLogComment);
      this.Redirect("ChangeLogView");
    }
    #endregion Clicked Handled

    #region ClickReport
    private void ClickReport()
    {
      this.ValidateAll();

      if (this.HasErrors)
      {
        return;
      }

      // The criteria are built the same way as for searching, then passed to ReportViewer under
      // "sc" with a fixed id of "7".
      string searchCriteria = GetSearchCriteria();

      this.ClearParameters();
      this.AddParameter(AppStrings.caller, "BugsView");
      this.AddParameter(AppStrings.id, "7");
      this.AddParameter("sc", searchCriteria);
      this.Redirect("ReportViewer");
    }

    private bool CanClickReport()
    {
      return enableReport;
    }
    #endregion ClickReport

    #region ExecuteCommand
    /// <summary>
    /// Every bug screen action reaches BugView this way: the mode string tells that view what to do
    /// with the id.
    /// </summary>
    private void ExecuteCommand(string itemID, string mode)
    {
      this.ClearParameters();
      this.AddParameter(AppStrings.id, itemID);
      this.AddParameter(AppStrings.mode, mode);
      this.Redirect("BugView");
    }
    #endregion ExecuteCommand

    /// <summary>
    /// Does nothing in design mode, where data was never created.
    /// </summary>
    public void LoadData()
    {
      if (data != null)
        data.Load();
    }

    private void PopulateCombos()
    {
      this.Resolutions = Globals.BugResolutions;
      this.BugTypes = Globals.BugTypes;
      this.Statuses = Globals.BugStatuses;
      this.Priorities = Globals.BugPriorities;

      this.Resolution = BugType = Status = Priority = string.Empty;
    }

    /// <summary>
    /// Each list starts with a "---None---" entry whose key is empty, so an empty selection means
    /// no filter. If the context cast fails, the lists hold only that entry.
    /// </summary>
    private void PopulateCombos2()
    {
      ObservableCollection<SelectUserInfo> assignedTos = new ObservableCollection<SelectUserInfo>();
      assignedTos.Add(new SelectUserInfo() { Id = "", FullName = "---None---" });

      ObservableCollection<KeyValueInfo> releases = new ObservableCollection<KeyValueInfo>();
      releases.Add(new KeyValueInfo() { Key = "", Value = "---None---" });

      CrmDomainContext context = data.DomainContext as CrmDomainContext;

      if (context != null)
      {
        // Get Assigned To
        var assignedTos2 = context.GetSelectUserInfo(string.Empty);

        if (assignedTos2 != null)
        {
          foreach (var item in assignedTos2)
          {
            assignedTos.Add(item);
          }
        }

        // Get Release
        var releases2 = context.GetReleaseInfo();

        if (releases2 != null)
        {
          foreach (var item in releases2)
          {
            // skip inactive releases for found & fixed in release
            if (item.Status != "Inactive")
            {
              releases.Add(new KeyValueInfo() { Key = item.Id, Value = item.ReleaseName });
            }
          }
        }
      }

      this.AssignedTos = assignedTos;
      this.Releases = releases;

      // Resetting to empty selects the none entries of the freshly built lists.
      AssignedTo = FoundInRelease = FixedInRelease = String.Empty;
    }

    /// <summary>
    /// Example: SelectedIndex 0, BugNumber1 "12", empty Subject1, OnlyMyItems false gives a
    /// Criteria element holding a Data element with SelectedIndex="0" BugNumber="12" Subject=""
    /// UserID="".
    /// </summary>
    private string GetSearchCriteria()
    {
      XDocument doc;

      if (SelectedIndex == 0)
      {
        // Search Value
        doc = new XDocument(
              new XElement("Criteria",
                      new XElement("Data",
                      new XAttribute("SelectedIndex", SelectedIndex),
                      new XAttribute("BugNumber", BugNumber1),
                      new XAttribute("Subject", Subject1),
                      new XAttribute("UserID", OnlyMyItems ? AppHelper.CurrentUser.UserId : ""))));
      }
      else
      {
        // Advanced Search
        doc = new XDocument(
              new XElement("Criteria",
                      new XElement("Data",
                      new XAttribute("SelectedIndex", SelectedIndex),
                      new XAttribute("BugNumber", BugNumber2),
                      new XAttribute("Subject", Subject2),
                      new XAttribute("Resolution", Resolution == "---None---" ? "" : Resolution),
                      new XAttribute("FoundInRelease", this.FoundInRelease),
                      new XAttribute("FixedInRelease", this.FixedInRelease),
                      new XAttribute("BugType", BugType == "---None---" ? "" : BugType),
                      new XAttribute("Status", Status == "---None---" ? "" : Status),
                      new XAttribute("Priority", Priority == "---None---" ? "" : Priority),
                      new XAttribute("UserID", AssignedTo))));
      }

      return doc.ToString();
    }

    protected override void NavigatedTo(NavigationContext navigationContext)
    {
      // A reload value of "0" keeps the previous list, criteria and report state unchanged.
      if (navigationContext.Parameters[AppStrings.reload] == "0") return;

      PopulateCombos2();

      // Own-items mode disables reporting and runs a full search filtered to the current user;
      // validation errors stop that search from loading.
      if (navigationContext.Parameters[AppStrings.OnlyMyItems1] == "1")
      {
        enableReport = false;
        this.OnlyMyItems = true;
        ClickSearch();
      }
      else
      {
        enableReport = true;
        // If an earlier own-items visit left the filter on, it is switched off and the criteria
        // rebuilt so the reload shows everyone's bugs.
        if (this.OnlyMyItems)
        {
          this.OnlyMyItems = false;
          param.Value = GetSearchCriteria();
        }
        LoadData();
      }

      ((DelegateCommand)this.ReportCommand).RaiseCanExecuteChanged();
    }
  }
}

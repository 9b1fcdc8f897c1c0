/*
 * Lists notes page by page and drives search, report and navigation to a single note. Outside
 * design mode the constructor sets up a paged collection that runs the domain context query
 * "GetNoteInfo" with one "searchCriteria" parameter. Search validates the input fields, turns them
 * into an XML criteria string stored in that parameter, and reloads. Report builds the same string
 * but passes it to a report view instead. Add, Edit, Delete and View redirect to the note view
 * with an id and a mode, and the row-dependent commands are re-checked whenever SelectedRow
 * changes.
 */
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Web.Models;

namespace FenleRex.ViewModels
{
    public class NotesViewModel : ViewModelBase<NotesViewModel>
    {
        /// <summary>
        /// The one query parameter object shared with data; ClickSearch changes its Value in place,
        /// so later loads use the newest criteria without adding the parameter again.
        /// </summary>
        Parameter param;
        /// <summary>
        /// Stays null in design mode, which is why LoadData checks it before loading.
        /// </summary>
        PagedCollectionView data;

        NoteInfo selectedRow;

        bool enableReport = true;

        /// <summary>
        /// subject1 and contact feed the search when SelectedIndex is 0, subject2 and attachment
        /// feed it otherwise; see GetSearchCriteria.
        /// </summary>
        string subject1;
        string contact;
        string subject2;
        string attachment;

        public NotesViewModel()
        {
            this.SearchCommand = new DelegateCommand(ClickSearch);
            this.ClearCommand = new DelegateCommand(ClickClear);
            this.AddCommand = new DelegateCommand(ClickAdd);
            this.EditCommand = new DelegateCommand(ClickEdit, CanClick);
            this.DeleteCommand = new DelegateCommand(ClickDelete, CanClick);
            this.ViewCommand = new DelegateCommand(ClickView, CanClick);
            this.ViewAttachmentCommand = new DelegateCommand(ClickViewAttachment, CanClickViewAttachment);
            this.ReportCommand = new DelegateCommand(ClickReport, CanClickReport);

            // In the designer no domain context or paged view is created, so Data returns null
            // there.
            if (!AppHelper.IsInDesignMode)
            {
                this.data = new PagedCollectionView();
                this.data.DomainContext = new CrmDomainContext();
                // Reporting every collection change as a change of "Data" makes bindings re-read
                // the view after each load.
                this.data.CollectionChanged += (s, e) => { OnPropertyChanged("Data"); };

                this.data.QueryName = "GetNoteInfo";
                // Starts as an empty string, so a load before any search sends empty criteria.
                this.param = new Parameter() { ParameterName = "searchCriteria", Value = string.Empty };
                this.data.QueryParameters.Add(this.param);

                this.data.PageSize = 10;
                // After each load the tracker is updated with the Notes and index resource
                // strings.
                this.data.LoadedData += (s, e) => { TrackerHelper.UpdateTracker(AppStrings.Notes, AppStrings.index); };
            }

            this.AddAllAttributeValidators();
        }

        #region Commands

        public System.Windows.Input.ICommand SearchCommand { get; private set; }
        public System.Windows.Input.ICommand ClearCommand { get; private set; }
        public System.Windows.Input.ICommand AddCommand { get; private set; }
        public System.Windows.Input.ICommand EditCommand { get; private set; }
        public System.Windows.Input.ICommand DeleteCommand { get; private set; }
        public System.Windows.Input.ICommand ViewCommand { get; private set; }
        public System.Windows.Input.ICommand ViewAttachmentCommand { get; private set; }
        public System.Windows.Input.ICommand ReportCommand { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// Chooses which pair of search fields GetSearchCriteria serializes: 0 uses Subject1 and
        /// Contact, and any other value uses Subject2 and Attachment.
        /// </summary>
        public int SelectedIndex { get; set; }

        public System.Collections.IEnumerable Data
        {
            get
            {
                return this.data;
            }
        }

        /// <summary>
        /// The setter re-raises CanExecuteChanged on the four commands that need a row, so their
        /// buttons enable or disable as the selection changes; Search, Clear, Add and Report do not
        /// depend on it.
        /// </summary>
        public NoteInfo SelectedRow
        {
            get
            {
                return this.selectedRow;
            }
            set
            {
                this.selectedRow = value;
                OnPropertyChanged(() => SelectedRow);
                ((DelegateCommand)this.EditCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)this.DeleteCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)this.ViewCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)this.ViewAttachmentCommand).RaiseCanExecuteChanged();
            }
        }

        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject1
        {
            get
            {
                // These getters turn null into an empty string, because GetSearchCriteria passes
                // them to XAttribute, which throws on a null value.
                return this.subject1 ?? string.Empty;
            }
            set
            {
                this.subject1 = value;
                OnPropertyChanged(() => Subject1);
            }
        }

        public string Contact
        {
            get
            {
                return this.contact ?? string.Empty;
            }
            set
            {
                this.contact = value;
                OnPropertyChanged(() => Contact);
            }
        }

        [Display(Name = "Subject", ResourceType = typeof(AppStrings))]
        [StringLength(255, ErrorMessageResourceName = "SubjectErrorMessage", ErrorMessageResourceType = typeof(AppStrings))]
        public string Subject2
        {
            get
            {
                return this.subject2 ?? string.Empty;
            }
            set
            {
                this.subject2 = value;
                OnPropertyChanged(() => Subject2);
            }
        }

        public string Attachment
        {
            get
            {
                return this.attachment ?? string.Empty;
            }
            set
            {
                this.attachment = value;
                OnPropertyChanged(() => Attachment);
            }
        }

        #endregion

        void ClickSearch()
        {
            ValidateAll();
            // On validation errors the search stops, leaving the previous criteria and rows in
            // place.
            if (HasErrors) return;

            param.Value = GetSearchCriteria();

            LoadData();
        }

        void ClickClear()
        {
            // Only the fields are reset; nothing reloads, so the rows from the last search stay
            // until the next search.
            this.Subject1 = this.Contact = string.Empty;
            this.Subject2 = this.Attachment = string.Empty;
        }

        void ClickAdd()
        {
            // Add sends an empty id because there is no existing note yet.
            ExecuteCommand(string.Empty, "Add");
        }

        bool CanClick()
        {
            return this.selectedRow != null;
        }

        bool CanClickViewAttachment()
        {
            // Viewing an attachment also needs a selected row whose Attachment is not blank or
            // whitespace.
            return (this.selectedRow != null) && !string.IsNullOrWhiteSpace(this.selectedRow.Attachment);
        }

        void ClickEdit()
        {
            // Edit, Delete and View read selectedRow without a null check and rely on CanClick
            // keeping them disabled while nothing is selected.
            ExecuteCommand(this.selectedRow.Id, "Edit");
        }

        void ClickDelete()
        {
            ExecuteCommand(this.selectedRow.Id, "Delete");
        }

        void ClickView()
        {
            ExecuteCommand(this.selectedRow.Id, "View");
        }

        void ClickViewAttachment()
        {
            Globals.ViewAttachment(this.selectedRow.Id, this.selectedRow.Attachment);
        }

        /// <summary>
        /// Uses the same validation and XML criteria as search, but sends them under "sc", together
        /// with this view as caller and a fixed report id, to the ReportViewer view.
        /// </summary>
        void ClickReport()
        {
            ValidateAll();
            if (HasErrors) return;

            var value = GetSearchCriteria();

            // Clearing first keeps values from an earlier navigation out of this redirect.
            ClearParameters();
            AddParameter(AppStrings.caller, "NotesView");
            AddParameter(AppStrings.id, "11");
            AddParameter("sc", value);
            Redirect("ReportViewer");
        }

        bool CanClickReport()
        {
            return this.enableReport;
        }

        void ExecuteCommand(string itemID, string mode)
        {
            ClearParameters();
            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, mode);
            Redirect("NoteView");
        }

        /// <summary>
        /// Reloads with whatever criteria param currently holds; does nothing in design mode.
        /// </summary>
        public void LoadData()
        {
            if (this.data != null) this.data.Load();
        }

        /// <summary>
        /// Example: SelectedIndex 0, Subject1 "Budget" and an empty Contact give a Criteria root
        /// holding one Data element with SelectedIndex="0", Subject="Budget" and Contact="",
        /// returned as indented XML text.
        /// </summary>
        string GetSearchCriteria()
        {
            XDocument doc;

            if (this.SelectedIndex == 0)
            {
                doc = new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", this.SelectedIndex),
                            new XAttribute("Subject", this.Subject1),
                            new XAttribute("Contact", this.Contact))
                    ));
            }
            else
            {
                doc = new XDocument(
                    new XElement("Criteria",
                        new XElement("Data",
                            new XAttribute("SelectedIndex", this.SelectedIndex),
                            new XAttribute("Subject", this.Subject2),
                            new XAttribute("Attachment", this.Attachment))
                    ));
            }

            return doc.ToString();
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // A reload parameter of "0" keeps the current rows; any other value reloads with the
            // criteria already stored in param.
            if (navigationContext.Parameters[AppStrings.reload] == "0") return;
            LoadData();
        }

    }
}

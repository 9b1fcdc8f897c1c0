/*
 * Backs a paged list of releases with Add, Edit, Delete and View actions. Outside design mode, the
 * constructor creates a PagedCollectionView over a CrmDomainContext that uses the query
 * "GetReleaseInfo" and loads 10 rows per page. In design mode that view is never created, so Data
 * stays null and LoadData is a no-op. Each action records an id and a mode as parameters and then
 * redirects to "ReleaseView". Navigating here runs a new load unless the reload parameter is "0".
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Input;
using System.Windows.Data;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Web.Models;
using System.Linq.Expressions;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;
using FenleRex.Helpers;
using FenleRex.Properties;

namespace FenleRex.ViewModels
{
    public class ReleasesViewModel : ViewModelBase<ReleasesViewModel>
    {
        private PagedCollectionView data;
        private ReleaseInfo selectedRow;

        public ReleasesViewModel()
        {
            AddCommand = new DelegateCommand(this.ClickAdd);
            // CanClick gates Edit, Delete and View on a selected row; Add needs no selection.
            EditCommand = new DelegateCommand(this.ClickEdit, this.CanClick);
            DeleteCommand = new DelegateCommand(this.ClickDelete, this.CanClick);
            ViewCommand = new DelegateCommand(this.ClickView, this.CanClick);

            if (!AppHelper.IsInDesignMode)
            {
                // register domain service
                this.data = new PagedCollectionView();
                this.data.DomainContext = new CrmDomainContext();
                // Every collection change raises a Data notification, so bound grids pick up new
                // pages and loads.
                this.data.CollectionChanged += (s, e) => { OnPropertyChanged("Data"); };
                this.data.QueryName = "GetReleaseInfo";
                this.data.PageSize = 10;
                // When a load completes, the tracker for the releases index page is updated.
                this.data.LoadedData += (s, e) =>
                {
                    // update number of views in tracker of current page
                    TrackerHelper.UpdateTracker(AppStrings.Releases,AppStrings.index);
                };

            }
        }

        public ICommand AddCommand { get; private set; }
        public ICommand EditCommand { get; private set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand ViewCommand { get; private set; }
        /// <summary>
        /// SelectedIndex is a plain stored value with no change notification.
        /// </summary>
        public int SelectedIndex { get; set; }
        public IEnumerable Data
        {
            get { return this.data; }
        }
        public ReleaseInfo SelectedRow
        {
            get
            {
                return selectedRow;
            }
            set
            {
                // Changing the selection re-raises CanExecuteChanged on the three row commands;
                // without this, their bound buttons would not re-check CanClick.
                this.selectedRow = value;
                this.OnPropertyChanged(() => this.SelectedRow);

                ((DelegateCommand)this.EditCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)this.DeleteCommand).RaiseCanExecuteChanged();
                ((DelegateCommand)this.ViewCommand).RaiseCanExecuteChanged();
            }
        }
        void ClickAdd()
        {
            // No release exists yet for Add, so its id is an empty string.
            ExecuteCommand(string.Empty, "Add");
        }

        bool CanClick()
        {
            return selectedRow != null;
        }

        void ClickEdit()
        {
            ExecuteCommand(selectedRow.Id, "Edit");
        }

        void ClickDelete()
        {
            ExecuteCommand(selectedRow.Id, "Delete");
        }

        void ClickView()
        {
            ExecuteCommand(selectedRow.Id, "View");
        }
        private void ExecuteCommand(string itemID, string mode)
        {
            // Parameters are cleared before the id and mode are added, and the redirect to
            // ReleaseView comes last, after both values are set.
            ClearParameters();
            AddParameter(AppStrings.id, itemID);
            AddParameter(AppStrings.mode, mode);
            Redirect("ReleaseView");
        }

        public void LoadData()
        {
            // The null check covers design mode, where no view was created.
            if (data != null)
            {
                data.Load();
            }
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            // When reload is "0" the method returns and the list keeps its rows; any other value
            // reloads the data.
            if (navigationContext.Parameters[AppStrings.reload] == "0")
            {
                    return;
            }
            LoadData();
        }
    }
}

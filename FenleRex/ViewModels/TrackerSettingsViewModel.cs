/*
 * Edits two tracker settings: whether tracking is enabled and a day count held as text for
 * validation. Navigating to the view runs LoadData, which fills both values from the domain
 * context's tracker settings and then clears IsDirty. OK validates first, saves only if IsDirty is
 * set, and closes the view with true; Cancel closes it with false without saving. Update depends
 * on the DataContext that LoadData creates.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using FenleRex.Base;
using Microsoft.Practices.Prism.Commands;
using FenleRex.Helpers;
using FenleRex.Properties;
using FenleRex.Context;
using System.Linq.Expressions;
using FenleRex.Web.Models;
using System.ComponentModel.DataAnnotations;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    public class TrackerSettingsViewModel : ViewModelBase<TrackerSettingsViewModel>
    {
        bool trackerEnabled;
        string numberOfDays;

        public TrackerSettingsViewModel()
        {
            this.OKCommand = new DelegateCommand(this.ClickOK);
            this.CancelCommand = new DelegateCommand(this.ClickCancel);
            // ConvertToInteger returns a nullable, so for text like "abc" both comparisons in the
            // second rule are false and only this rule reports the error.
            this.AddValidationFor(() => this.NumberOfDays).When(x => Globals.IsIntegerInvalid(x.NumberOfDays)).Show(AppStrings.InvalidValue);
            // Accepts 1 to 180 inclusive: "0" and "181" fail here, while "180" passes.
            this.AddValidationFor(() => this.NumberOfDays).When(x => AppHelper.ConvertToInteger(x.NumberOfDays) < 1 || AppHelper.ConvertToInteger(x.NumberOfDays) > 180).Show(AppStrings.TrackerNumberOfDaysErrorMessage);
        }

        internal CrmDomainContext DataContext { get; set; }

        public ICommand OKCommand { get; set; }
        public ICommand CancelCommand { get; set; }

        public bool TrackerEnabled
        {
            get { return this.trackerEnabled; }
            set
            {
                this.trackerEnabled = value;
                this.OnPropertyChanged(() => this.TrackerEnabled);
            }
        }
        public string NumberOfDays
        {
            get { return this.numberOfDays; }
            set
            {
                this.numberOfDays = value;
                this.OnPropertyChanged(() => this.NumberOfDays);
            }
        }        

        private void ClickCancel()
        {
            this.CloseView("SystemSettingsView", false);
        }                

        private void ClickOK()
        {
            this.ValidateAll();
            if (!this.HasErrors)
            {
                if (this.IsDirty)
                    this.Update();
                this.CloseView("SystemSettingsView", true);
            }
        }

        private void LoadData()
        {            
            this.DataContext = new CrmDomainContext();

            // These defaults stay in place if the settings query returns null.
            this.TrackerEnabled = TrackerHelper.TrackerEnabled;
            this.NumberOfDays = "30";
            var result = this.DataContext.GetTrackerSettings();

            if (result == null)
                return;

            // The mere presence of an item named "Tracker" marks tracking as disabled, whatever
            // its value.
            bool disable = false;
            foreach (TrackerSettingsInfo item in result)
            {
                if (item.Name == "Tracker")
                    disable = true;
                else if (item.Name == "prune_interval")                
                    this.NumberOfDays = item.Value;                
            }
            // Replaces the value read from TrackerHelper.
            this.TrackerEnabled = !disable;
        }

        private void Update()
        {
            TrackerHelper.TrackerEnabled = this.TrackerEnabled;

            // If LoadData never ran, only the TrackerHelper flag is updated.
            if (this.DataContext == null)
                return;

            // Falls back to 30 if the text doesn't convert.
            this.DataContext.UpdateTrackerSettings(this.TrackerEnabled, AppHelper.ConvertToInteger(this.NumberOfDays) ?? 30);
            TrackerHelper.UpdateTracker(AppStrings.Trackers, AppStrings.trackersettings1);
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            this.LoadData();
            // Reset after loading so OK saves only when IsDirty is set again after this point.
            this.IsDirty = false;
        }
    }
}

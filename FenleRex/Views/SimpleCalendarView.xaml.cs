/*
 * Calendar view that navigates the "MainContent" region to CrmCalendarView when the user picks a
 * date, passing that date in the query string. Because of the NonShared policy, MEF creates a new
 * instance for each import.
 */
using System;
using System.Windows.Controls;
using FenleRex.Controls;
using System.ComponentModel.Composition;
using FenleRex.Helpers;
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Regions;
using CommonServiceLocator;

namespace FenleRex.Views
{
    [Export("SimpleCalendarView")]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public partial class SimpleCalendarView : AnimatedControl
    {
        IRegionManager regionManager;
        public SimpleCalendarView()
        {
            InitializeComponent();

            // The region manager is resolved only outside the designer, so in design mode it stays
            // null and date changes do nothing.
            if (!AppHelper.IsInDesignMode)
            {
                regionManager = ServiceLocator.Current.GetInstance<IRegionManager>();
            }
        }

        private void calendar1_SelectedDatesChanged(object sender, SelectionChangedEventArgs e)
        {
            //Change The Main Content to the selected Date
            if (regionManager == null || !calendar1.SelectedDate.HasValue)
                return;

            //Send the query as parameter
            UriQuery query = new UriQuery();
            // The date goes under the sd key as a short date string in the current culture, so its
            // format follows the user's settings.
            query.Add("sd", calendar1.SelectedDate.Value.ToShortDateString());

            Uri targetPage = new Uri("CrmCalendarView" + query.ToString(), UriKind.Relative);

            regionManager.RequestNavigate("MainContent", targetPage); 
        }
    }
}

/*
 * A templated control whose submit button reports the bound appointment. Clicking it raises
 * Updated when the AppointmentViewModel in DataContext has a non-blank ID, and raises Created
 * otherwise; either way the DataContext is passed as the sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Blacklight.Controls.Calendar.Controls
{
	public class AppointmentItem : Control
    {
        #region Private Properties
		private Button btnSubmit;
        #endregion

        #region Constructors
        public AppointmentItem()
        {
			this.DefaultStyleKey = typeof(AppointmentItem);
        }
        #endregion

        #region Public Properties
        #endregion

		#region Events
		public event EventHandler Created;
		public event EventHandler Updated;
		#endregion

        #region Public Methods
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must contain a Button named btnSubmit, or the cast or the subscription
            // on the next line fails.
            btnSubmit = (Button)GetTemplateChild("btnSubmit");
			btnSubmit.Click += new RoutedEventHandler(btnSubmit_Click);
        }
        #endregion

        #region Non-Public Methods
		void btnSubmit_Click(object sender, RoutedEventArgs e)
		{
			// DataContext must be an AppointmentViewModel. If it has an ID but nothing handles
			// Updated, control falls through and raises Created instead.
			if (!String.IsNullOrWhiteSpace((this.DataContext as Blacklight.Controls.Calendar.ViewModels.AppointmentViewModel).ID) && Updated != null)
			{
				Updated(this.DataContext, null);
				return;
			}

			if (Created != null)
			{
				Created(this.DataContext, null);
			}
		}

        #endregion
    }
}

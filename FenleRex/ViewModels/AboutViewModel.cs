/*
 * Builds the state for the About screen: a four-part version string from AppHelper.GetVersion, a
 * command that opens a fixed web address, and an OK command whose button is hidden once
 * TrackerHelper reports registration. Each property setter raises a change notification so bound
 * views refresh.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Windows;
using FenleRex.Base;
using FenleRex.Helpers;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
	public class AboutViewModel : ViewModelBase<AboutViewModel>
	{
		#region Fields
		string appVersion;
		Visibility okCommandVisibility;
		#endregion

		#region ViewModelBase Overrides
		public AboutViewModel()
		{
			Version appVer = AppHelper.GetVersion();
			AppVersion = string.Format("Version {0}.{1}.{2}.{3}", appVer.Major, appVer.Minor, appVer.Build, appVer.Revision);

			HyperlinkCommand = new DelegateCommand(ClickHyperlink);
			OKCommand = new DelegateCommand(ClickOK);

			// In design mode the TrackerHelper check is skipped and the OK button stays visible.
			if (AppHelper.IsInDesignMode)
			{
				OKCommandVisibility = Visibility.Visible;
				return;
			}

			OKCommandVisibility = TrackerHelper.IsRegistered ? Visibility.Collapsed : Visibility.Visible;
		}
		#endregion
		#region Commands
	
		public System.Windows.Input.ICommand HyperlinkCommand { get; private set; }
		public System.Windows.Input.ICommand OKCommand { get; private set; }		
		#endregion

		#region Properties

		public string AppVersion
		{
			get { return appVersion; }
			set
			{
				appVersion = value;
				OnPropertyChanged("AppVersion");
			}
		}
		public Visibility OKCommandVisibility
		{
			get { return okCommandVisibility; }
			set
			{
				okCommandVisibility = value;
				OnPropertyChanged("OKCommandVisibility");
			}
		}

		#endregion

		#region Methods

		void ClickHyperlink()
		{
			// Any failure to launch the address is swallowed, so nothing reaches the user.
			try
			{
				Process.Start("http://www.crmvendor.example");
			}
			catch (Exception) { }
		}
		void ClickOK()
		{
			// Closes the view named RegistrationView and passes true to CloseView.
			CloseView("RegistrationView", true);
		}
		#endregion
	}
}

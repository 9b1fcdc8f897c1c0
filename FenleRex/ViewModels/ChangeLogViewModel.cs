/*
 * Shows a paged audit history for one record. The constructor sets up a PagedCollectionView over a
 * CrmDomainContext with a single "parentId" query parameter and a page size of 10. Each navigation
 * fills in the query name, the parameter value, the caption and the comment from the navigation
 * parameters, then loads. Collection changes re-raise Data, and each finished load updates the
 * tracker.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.Design;
using FenleRex.Base;
using System.Windows;
using System.Windows.Data;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;
using MessageBox = System.Windows.MessageBox;
using System.Windows.Input;

namespace FenleRex.ViewModels
{
	public class ChangeLogViewModel : ViewModelBase<ChangeLogViewModel>
	{
		#region Fields
		/// <summary>
		/// This is kept so GetData can change its Value on each navigation without rebuilding the
		/// parameter list.
		/// </summary>
		Parameter param;

		PagedCollectionView data;
		/// <summary>
		/// This holds the view name taken from navigation, which ClickCancel passes to CloseView.
		/// </summary>
		string caller;
		string caption;
		string comment;
		#endregion

		#region ViewModelBase Overrides
		public ChangeLogViewModel()
		{
			CancelCommand = new DelegateCommand(ClickCancel);

			// In design mode data stays null, and LoadData checks for that.
			if (AppHelper.IsInDesignMode) return;

			data = new PagedCollectionView { DomainContext = new CrmDomainContext() };
			// This re-raises Data so bindings pick up each newly loaded page.
			data.CollectionChanged += (s, e) => OnPropertyChanged("Data");
			// The value is empty until GetData sets it to the record id.
			param = new Parameter { ParameterName = "parentId", Value = "" };
			data.QueryParameters.Add(param);
			data.PageSize = 10;
			data.LoadedData += (s, e) => TrackerHelper.UpdateTracker(AppStrings.Audit, AppStrings.popup);
		}
		public ICommand CancelCommand { get; private set; }
		#endregion

		#region Properties
		public System.Collections.IEnumerable Data
		{
			get { return data; }
		}

		public string Caption
		{
			get { return caption; }
			set
			{
				caption = value;
				OnPropertyChanged(() => Caption);
			}
		}

		public string Comment
		{
			get { return comment; }
			set
			{
				comment = value;
				OnPropertyChanged(() => Comment);
			}
		}
		#endregion
		#region Methods
		void ClickCancel()
		{
			CloseView(caller, false);
		}
		/// <summary>
		/// The data parameter selects both the caption format and the query name. For example,
		/// "Lead" gives the query "GetLeadAuditInfo" and LeadAuditCaptionFormat. Any other value
		/// leaves the format empty, so Caption keeps its previous text, but the query name is still
		/// built from that value.
		/// </summary>
		void GetData(NavigationContext navigationContext)
		{
			string context = navigationContext.Parameters[AppStrings.data];

			string format = string.Empty;
			switch (context)
			{
				case "Account":
					format = AppStrings.AccountAuditCaptionFormat;
					break;
				case "Bug":
					format = AppStrings.BugAuditCaptionFormat;
					break;
				case "Campaign":
					format = AppStrings.CampaignAuditCaptionFormat;
					break;
				case "Case":
					format = AppStrings.CaseAuditCaptionFormat;
					break;
				case "Contact":
					format = AppStrings.ContactAuditCaptionFormat;
					break;
				case "Lead":
					format = AppStrings.LeadAuditCaptionFormat;
					break;
				case "Opportunity":
					format = AppStrings.OpportunityAuditCaptionFormat;
					break;
			}

			caller = navigationContext.Parameters[AppStrings.caller];
			data.QueryName = string.Format("Get{0}AuditInfo", context);
			param.Value = navigationContext.Parameters[AppStrings.id];

			if (!string.IsNullOrWhiteSpace(format))
				Caption = string.Format(format, navigationContext.Parameters[AppStrings.caption]);
			// Comment is set on every call, even when no caption format matched.
			Comment = string.Format(AppStrings.ChangeLogComment, navigationContext.Parameters[AppStrings.comment]);
		}
		void LoadData()
		{
			if (data != null)
				data.Load();
		}
		protected override void NavigatedTo(NavigationContext navigationContext)
		{
			// A reload value of "0" keeps the current query and rows and skips both the update and
			// the load.
			if (navigationContext.Parameters[AppStrings.reload] == "0")
				return;

			// GetData must run first so that Load uses the new query name and id.
			GetData(navigationContext);
			LoadData();
		}
		#endregion
	}
}

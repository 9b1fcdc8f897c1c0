/*
 * Exposes a single command that calls the base class's ClearParameters and then Redirect with
 * "TrackerSettingsView", so this view model leads to the tracker settings screen.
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
    public class SystemSettingsViewModel : ViewModelBase<SystemSettingsViewModel>
    {
        public SystemSettingsViewModel()
        {
            // Built without a can-execute delegate, so the command is always enabled.
            this.TrackerCommand = new DelegateCommand(this.ClickTracker);
        }        

        public ICommand TrackerCommand { get; set; }

        private void ClickTracker()
        {
            this.ClearParameters();
            this.Redirect("TrackerSettingsView");
        }
       
    }
}

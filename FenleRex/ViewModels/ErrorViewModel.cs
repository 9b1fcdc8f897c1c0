using FenleRex.Base;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// View model of ErrorView: shows the message and the trace that Globals.SendErrorMessage
    /// sends as the msg and data parameters.
    /// </summary>
    public class ErrorViewModel : ViewModelBase<ErrorViewModel>
    {
        string message;
        string data;

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged(() => Message);
            }
        }

        public string Data
        {
            get { return data; }
            set
            {
                data = value;
                OnPropertyChanged(() => Data);
            }
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            Message = navigationContext.Parameters[AppStrings.msg];
            Data = navigationContext.Parameters[AppStrings.data];
        }
    }
}

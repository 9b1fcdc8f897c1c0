using System.Windows.Input;
using FenleRex.Base;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// View model of MessageView: asks the question sent as data, and on OK returns to the caller
    /// with messageInfoType Message, msg "OK" and the id it was given; Cancel returns without reload.
    /// </summary>
    public class MessageViewModel : ViewModelBase<MessageViewModel>
    {
        string caller;
        string id;
        string message;

        public MessageViewModel()
        {
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);
        }

        public ICommand OKCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
                OnPropertyChanged(() => Message);
            }
        }

        void ClickOK()
        {
            ClearParameters();
            AddParameter(AppStrings.messageInfoType, AppStrings.Message);
            AddParameter(AppStrings.msg, "OK");
            AddParameter(AppStrings.id, id);
            Redirect(caller);
        }

        void ClickCancel()
        {
            CloseView(caller, false);
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            caller = navigationContext.Parameters[AppStrings.caller];
            id = navigationContext.Parameters[AppStrings.id];
            Message = navigationContext.Parameters[AppStrings.data];
        }
    }
}

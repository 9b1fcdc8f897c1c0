/*
 * Changes a user's password from a form that another view opens, passing caller and id. The
 * validation rules in the constructor require all three fields and a confirmation that matches the
 * new password. ClickOK sends hashes of the old and new passwords to the domain context, and a
 * false result sets a flag that another rule shows as a wrong old password. NavigatedTo must run
 * before OK, because it creates the context and stores the caller and the user id. Both OK and
 * Cancel end in ReturnToCaller.
 */
using System;
using System.Windows.Input;
using FenleRex.Base;
using FenleRex.Context;
using FenleRex.Helpers;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.ViewModels
{
    /// <summary>
    /// Change password, opened by UserView and EmployeeView with caller and id. The old password
    /// must match the stored hash and the new one must be typed twice alike. Both OK and Cancel
    /// go back to the caller with a messageInfoType, so the caller keeps its form as it was.
    /// </summary>
    public class ChangePasswordViewModel : ViewModelBase<ChangePasswordViewModel>
    {
        string caller;
        string userId;
        string oldPassword;
        string newPassword;
        string confirmPassword;
        /// <summary>
        /// Set only when the server call rejects the old password. It is cleared on each OK and
        /// whenever OldPassword changes, so the error disappears once the user edits that field.
        /// </summary>
        bool oldPasswordWrong;

        public ChangePasswordViewModel()
        {
            OKCommand = new DelegateCommand(ClickOK);
            CancelCommand = new DelegateCommand(ClickCancel);

            AddValidationFor(() => OldPassword)
                .When(x => string.IsNullOrWhiteSpace(x.OldPassword))
                .Show(AppStrings.RequiredMessage);
            AddValidationFor(() => OldPassword)
                .When(x => x.oldPasswordWrong)
                .Show(AppStrings.OldPasswordErrorMessage);
            AddValidationFor(() => NewPassword)
                .When(x => string.IsNullOrWhiteSpace(x.NewPassword))
                .Show(AppStrings.RequiredMessage);
            AddValidationFor(() => ConfirmPassword)
                .When(x => string.IsNullOrWhiteSpace(x.ConfirmPassword))
                .Show(AppStrings.RequiredMessage);
            // Example: new password "abc" with confirmation "abd" fails this rule even though both
            // are filled.
            AddValidationFor(() => ConfirmPassword)
                .When(x => x.NewPassword != x.ConfirmPassword)
                .Show(AppStrings.PasswordErrorMessage);
        }

        internal CrmDomainContext DataContext { get; set; }

        public ICommand OKCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }

        public string OldPassword
        {
            get { return oldPassword; }
            set
            {
                oldPassword = value;
                oldPasswordWrong = false;
                OnPropertyChanged(() => OldPassword);
            }
        }

        public string NewPassword
        {
            get { return newPassword; }
            set
            {
                newPassword = value;
                OnPropertyChanged(() => NewPassword);
            }
        }

        public string ConfirmPassword
        {
            get { return confirmPassword; }
            set
            {
                confirmPassword = value;
                OnPropertyChanged(() => ConfirmPassword);
            }
        }

        private void ClickOK()
        {
            oldPasswordWrong = false;
            ValidateAll();
            // A null context means NavigatedTo has not run yet, so nothing is sent.
            if (HasErrors || DataContext == null)
                return;

            // Only the hashes are passed, together with the current user's id and the UTC time. A
            // false return is treated as a wrong old password.
            if (!DataContext.ChangeUserPassword(userId, AppHelper.GetPasswordHash(OldPassword), AppHelper.GetPasswordHash(NewPassword),
                AppHelper.CurrentUser.UserId, DateTime.UtcNow))
            {
                oldPasswordWrong = true;
                // Validating again with the flag set puts OldPasswordErrorMessage on the old
                // password field.
                ValidateAll();
                return;
            }

            // Any submit error is passed to Globals.SendErrorMessage.
            DataContext.SubmitChanges(submitOp =>
            {
                HasOpError = submitOp.HasError;
                if (HasOpError)
                    Globals.SendErrorMessage(submitOp.Error);
            });

            if (!HasOpError)
                ReturnToCaller();
        }

        private void ClickCancel()
        {
            ReturnToCaller();
        }

        private void ReturnToCaller()
        {
            ClearParameters();
            // Both paths send only this messageInfoType back to the caller.
            AddParameter(AppStrings.messageInfoType, "ChangePasswordView");
            Redirect(caller);
        }

        protected override void NavigatedTo(NavigationContext navigationContext)
        {
            caller = navigationContext.Parameters[AppStrings.caller];
            userId = navigationContext.Parameters[AppStrings.id];
            // A fresh context is made on each visit, and the fields are reset to empty.
            DataContext = new CrmDomainContext();
            HasOpError = false;
            OldPassword = NewPassword = ConfirmPassword = string.Empty;
            // Cleared after the fields are reset, so the blank form starts as unchanged.
            IsDirty = false;
        }
    }
}

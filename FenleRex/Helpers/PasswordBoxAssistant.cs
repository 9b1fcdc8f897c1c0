using System.Windows;
using System.Windows.Controls;

namespace FenleRex.Helpers
{
    /// <summary>
    /// This is an Attached Behavior that allows you to bind a PasswordBox.
    /// </summary>
    public static class PasswordBoxAssistant
    {
        /// <summary>
        /// Holds the password text for binding; changes flow into the box only while BindPassword
        /// is true.
        /// </summary>
        public static readonly DependencyProperty BoundPassword =
            DependencyProperty.RegisterAttached("BoundPassword", typeof(string),
                                                typeof(PasswordBoxAssistant),
                                                new PropertyMetadata(string.Empty,
                                                    OnBoundPasswordChanged));

        /// <summary>
        /// Setting this to true hooks PasswordChanged so typing flows back into BoundPassword.
        /// </summary>
        public static readonly DependencyProperty BindPassword =
            DependencyProperty.RegisterAttached("BindPassword", typeof(bool),
                                                typeof(PasswordBoxAssistant),
                                                new PropertyMetadata(false,
                                                    OnBindPasswordChanged));

        /// <summary>
        /// A private flag that is true while the box itself is pushing its text into BoundPassword,
        /// to stop it being written back.
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword =
            DependencyProperty.RegisterAttached("UpdatingPassword", typeof(bool),
                                                typeof(PasswordBoxAssistant),
                                                new PropertyMetadata(false));

        private static void OnBoundPasswordChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            PasswordBox box = d as PasswordBox;

            // only handle this event when the property is attached to a PasswordBox
            // and when the BindPassword attached property has been set to true

            // avoid recursive updating by ignoring the box's changed event
            if (d == null || !GetBindPassword(d))
                return;

            // The handler is detached while the box is set, so setting Password does not raise a
            // write back into BoundPassword.
            box.PasswordChanged -= HandlePasswordChanged;

            string newPassword = (string)e.NewValue;

            // When the change came from the box, its Password already holds this value, and
            // setting it again would move the caret.
            if (!GetUpdatingPassword(box))
            {
                box.Password = newPassword;
            }

            // It is reattached after setting, so the box stays hooked exactly once.
            box.PasswordChanged += HandlePasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject dp,
            DependencyPropertyChangedEventArgs e)
        {
            // when the BindPassword attached property is set on a PasswordBox,
            // start listening to its PasswordChanged event

            var box = dp as PasswordBox;

            if (box == null)
                return;

            // Unhooking the old subscription first keeps the handler from being added twice.
            bool wasBound = (bool)(e.OldValue);
            bool needToBind = (bool)(e.NewValue);

            if (wasBound)
                box.PasswordChanged -= HandlePasswordChanged;

            if (needToBind)
                box.PasswordChanged += HandlePasswordChanged;
        }

        private static void HandlePasswordChanged(object sender, RoutedEventArgs e)
        {
            var box = sender as PasswordBox;

            // set a flag to indicate that we're updating the password
            SetUpdatingPassword(box, true);

            // push the new password into the BoundPassword property
            SetBoundPassword(box, box.Password);

            SetUpdatingPassword(box, false);
        }

        public static void SetBindPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static bool GetBindPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(BindPassword);
        }

        public static string GetBoundPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, string value)
        {
            dp.SetValue(BoundPassword, value);
        }

        private static bool GetUpdatingPassword(DependencyObject dp)
        {
            return (bool)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, bool value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}

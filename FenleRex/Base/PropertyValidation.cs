using System;

namespace FenleRex.Base
{
    /// <summary>
    /// One validation rule of a view model property: the property is invalid when the condition
    /// given to When holds, and then shows the message given to Show.
    /// </summary>
    public class PropertyValidation<T> where T : ViewModelBase<T>
    {
        private Func<T, bool> condition;
        private string message;

        public PropertyValidation(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }

        public PropertyValidation<T> When(Func<T, bool> condition)
        {
            this.condition = condition;
            return this;
        }

        public PropertyValidation<T> Show(string message)
        {
            this.message = message;
            return this;
        }

        public bool IsInvalid(T viewModel)
        {
            return condition != null && condition(viewModel);
        }

        public string GetErrorMessage()
        {
            return message ?? string.Empty;
        }
    }
}

/*
 * Provides a generic base for view models that combines change notification, per-property
 * validation and Prism region navigation. Raising a property change marks the model dirty and,
 * through a handler attached in the constructor, reruns the validations registered for that
 * property. The first failing message is stored where the IDataErrorInfo indexer can report it.
 * Validations are registered fluently with AddValidationFor or generated from data-annotation
 * attributes, and ValidateAll runs them in bulk. OnNavigatedTo records the hosting region manager
 * and region name, which Redirect and CloseView need before they can navigate to another view with
 * the collected query parameters.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using System.Reflection;
using FenleRex.Properties;
using Microsoft.Practices.Prism.Regions;

namespace FenleRex.Base
{
    /// <summary>
    /// All view models should inherit from this ViewModelBase
    /// </summary>
    public abstract class ViewModelBase<T> : INotifyPropertyChanged, IDataErrorInfo, INavigationAware where T : ViewModelBase<T>
    {

        #region Validation

        /// <summary>
        /// Holds at most one message per property name; HasErrors and the indexer read only this
        /// map.
        /// </summary>
        private Dictionary<string, string> validationErrors = new Dictionary<string, string>();
        /// <summary>
        /// Starts as an empty delegate so it can be invoked without a null check even when nobody
        /// has subscribed.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent = (a, b) => { };


        public event PropertyChangedEventHandler PropertyChanged
        {
            add { PropertyChangedEvent += value; }
            remove { PropertyChangedEvent -= value; }
        }

        public bool HasErrors
        {
            get { return validationErrors.Count > 0; }
        }

        private bool isDirty;
        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                // Only a real change raises the notification, so setting the same value twice
                // raises it once.
                if (isDirty != value)
                {
                    isDirty = value;
                    OnPropertyChanged("IsDirty");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Any other property change marks the model dirty, so on a first change of "Name" the
            // "IsDirty" notification is raised before the "Name" notification.
            if (propertyName != "IsDirty")
                this.IsDirty = true;

            PropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Calls to this method are kept only in builds that define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private void VerifyProperty(string propertyName)
        {
            // Verify that the property name matches a real, 
            // public, instance property on this object.
            Type type = this.GetType();
            var prop = type.GetProperty(propertyName);

            if (prop == null)
            {
                string msg = "OnPropertyChanged was invoked with invalid property name {0}. " +
                    "{0} is not a public property of {1}.";
                msg = String.Format(msg, propertyName, type.FullName);
            }
        }

        protected void OnPropertyChanged(Expression<Func<object>> expression)
        {
            OnPropertyChanged(GetPropertyName(expression));
        }

        /// <summary>
        /// Resolves a lambda such as () =&gt; Name to the string "Name", so callers avoid literal
        /// property names.
        /// </summary>
        protected static string GetPropertyName(Expression<Func<object>> expression)
        {
            if (expression == null)
                throw new ArgumentNullException("expression");

            MemberExpression body;
            // A value-type property such as an int is boxed to object by a Convert node wrapping
            // the member access, so that node is unwrapped first.
            if (expression.Body is UnaryExpression)
                body = ((UnaryExpression)expression.Body).Operand as MemberExpression;
            else
                body = expression.Body as MemberExpression;

            if (body == null) throw new ArgumentException("The expression is not a member access expression", "expression");
            var property = body.Member as PropertyInfo;
            if (property == null) throw new ArgumentException("The member access expression does not access a property", "expression");
            // Passing true finds the getter even when it is not public, so non-public getters are
            // accepted and only static properties are rejected.
            var getMethod = property.GetGetMethod(true);
            if (getMethod.IsStatic) throw new ArgumentException("The referenced property is a static property", "expression");

            return body.Member.Name;
        }

        public void AddError(string columnName, string error)
        {
            // The first error recorded for a column is kept; later messages for it are ignored
            // until RemoveError clears it.
            if (!validationErrors.ContainsKey(columnName))
            {
                validationErrors[columnName] = error;

            }
        }
        public void RemoveError(string columnName)
        {
            if (validationErrors.ContainsKey(columnName))
            {
                validationErrors.Remove(columnName);
            }
        }



        /// <summary>
        /// This property return the error message of corresponding object
        /// </summary>
        public string Error
        {
            // Always empty, so only per-property messages from the indexer are reported.
            get { return string.Empty; }
        }


        public string this[string columnName]
        {
            get
            {
                var error = string.Empty;
                // An empty string tells the binding that the property has no error.
                if (validationErrors.ContainsKey(columnName))
                    error = validationErrors[columnName];
                return error;
            }
        }

        protected ViewModelBase()
        {
            PropertyChanged += (s, e) =>
                {
                    // Skipping the base's own HasErrors and IsDirty notifications means only
                    // ordinary properties trigger validation, and the dirty flag raised on every
                    // change does not cause extra validation passes.
                    if (e.PropertyName != "HasErrors" && e.PropertyName != "IsDirty")
                    {
                        ValidateProperty(e.PropertyName);
                    }
                };
        }

        /// <summary>
        /// Several entries may share a property name; they run in registration order.
        /// </summary>
        private readonly List<PropertyValidation<T>> validations = new List<PropertyValidation<T>>();

        protected PropertyValidation<T> AddValidationFor(Expression<Func<object>> expression)
        {
            return AddValidationFor(GetPropertyName(expression));
        }

        /// <summary>
        /// Returns the new rule so the caller can chain When and Show on it.
        /// </summary>
        protected PropertyValidation<T> AddValidationFor(string propertyName)
        {
            var propertyValidation = new PropertyValidation<T>(propertyName);
            validations.Add(propertyValidation);
            return propertyValidation;
        }


        /// <summary>
        /// Calling this more than once registers each attribute rule again.
        /// </summary>
        protected void AddAllAttributeValidators()
        {
            var properies = GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (var property in properies)
            {
                var valiationAttributes = Attribute.GetCustomAttributes(property, typeof(ValidationAttribute), true);

                foreach (var valiationAttribute in valiationAttributes)
                {
                    // A per-iteration copy keeps each closure bound to its own property rather
                    // than to a loop variable shared across iterations.
                    var tmpProperty = property;
                    var validationAttribute = valiationAttribute as ValidationAttribute;

                    if (validationAttribute == null)
                        throw new NotSupportedException("validationAttribute variable should be inherited from ValidationAttribute type");

                    // A DisplayAttribute name, when present, replaces the property name in the
                    // message, for example "Last name" instead of LastName.
                    var displayName = property.Name;
                    var displayAttribute =
                        Attribute.GetCustomAttributes(property, typeof(DisplayAttribute)).FirstOrDefault() as
                        DisplayAttribute;
                    if (displayAttribute != null)
                        displayName = displayAttribute.GetName();

                    // The message is formatted once here, not each time the rule runs.
                    var errorMessage = validationAttribute.FormatErrorMessage(displayName);

                    this.AddValidationFor(property.Name).When(x =>
                        {
                            // The value is read from this instance through reflection when the
                            // rule runs, so the check sees the current value rather than the one
                            // at registration.
                            var value = tmpProperty.GetValue(this, null);
                            var result = validationAttribute.GetValidationResult(value,
                                new ValidationContext(this, null, null)
                                {
                                    MemberName = tmpProperty.Name
                                });
                            // The When condition means "invalid", so it returns true whenever the
                            // attribute reports anything other than Success.
                            return !object.Equals(result, ValidationResult.Success);
                        }).Show(errorMessage);
                }
            }
        }

        protected void ClearValidations()
        {
            validations.Clear();
        }

        public void ValidateAll()
        {
            // Errors are not cleared before the rules run here, so a property that already has a
            // message keeps it.
            validations.ForEach(PerformValidation);
            if (HasErrors)
            {
                // Raising a change for each validated property reruns ValidateProperty for it
                // through the constructor handler and makes bindings query the indexer again; it
                // also marks the model dirty. A property with several rules is raised several
                // times.
                validations.ForEach(v => OnPropertyChanged(v.PropertyName));
            }
        }

        public void ValidateProperty(Expression<Func<object>> expression)
        {
            string propertyName = GetPropertyName(expression);
            ValidateProperty(propertyName);
        }

        private void ValidateProperty(string propertyName)
        {
            //Llimpiamos errores de esta propiedad
            RemoveError(propertyName);

            // Clearing first and then running every rule for the name means the stored message is
            // that of the first failing rule in registration order.
            validations.Where(v => v.PropertyName == propertyName).ToList().ForEach(PerformValidation);
        }

        private void PerformValidation(PropertyValidation<T> validation)
        {
            // The cast requires the runtime instance to be a T; a subclass declared with another
            // type argument would throw InvalidCastException here.
            if (validation.IsInvalid((T)this))
            {
                this.AddError(validation.PropertyName, validation.GetErrorMessage());
            }
        }

        protected IRegionManager MainRegionManager { get; private set; }

        protected string RegionName { get; private set; }
        #endregion

        #region Region Navigation

        /// <summary>
        /// Returning true lets Prism reuse this existing instance for any navigation request to its
        /// view.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            NavigatedFrom(navigationContext);
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            var region = navigationContext.NavigationService.Region;

            // These two values are set only here, so Redirect does nothing until the view has been
            // navigated to once.
            MainRegionManager = region.RegionManager;
            RegionName = region.Name;

            NavigatedTo(navigationContext);
        }

        protected virtual void NavigatedFrom(NavigationContext navigationContext)
        {

        }

        protected virtual void NavigatedTo(NavigationContext navigationContext)
        {
        }

        #endregion

        #region Redirection

        protected bool HasOpError{get;set;}

        // By default, all views will be reloaded (inherited views can change this).
        protected void CloseView(string viewSource, bool reload = true)
        {
            // Parameters left over from earlier calls are dropped, so only the reload flag, if
            // any, is sent.
            ClearParameters();
            if (!reload)
                AddParameter(AppStrings.reload, "0");

            Redirect(viewSource);
        }

        /// <summary>
        /// Filled by AddParameter and turned into the query string by Redirect; Redirect does not
        /// clear them, so they carry over to the next Redirect unless ClearParameters is called.
        /// </summary>
        private Dictionary<string, string> parameters = new Dictionary<string, string>();

        protected void AddParameter(string key, string value)
        {
            // Dictionary.Add throws ArgumentException when the key has already been added.
            parameters.Add(key, value);
        }

        protected void ClearParameters()
        {
            parameters.Clear();
        }

        protected void Redirect(string viewSource)
        {
            // Navigation silently does nothing without a region manager and region name from
            // OnNavigatedTo, or with a blank view source.
            if (MainRegionManager != null && !string.IsNullOrWhiteSpace(RegionName) && !string.IsNullOrWhiteSpace(viewSource))
            {
                // Derived classes get this hook before the navigation request is made.
                OnViewClosing();

                var query = new Microsoft.Practices.Prism.UriQuery();
                foreach (var parameter in parameters)
                {
                    // A null value is sent as an empty string.
                    query.Add(parameter.Key, parameter.Value ?? string.Empty);
                }

                var viewUri = new Uri(viewSource + query.ToString(), UriKind.Relative);

                // Navigation targets the same region this view model was shown in.
                MainRegionManager.RequestNavigate(RegionName, viewUri);
            }
        }

        protected virtual void OnViewClosing()
        {
        }

        #endregion
    }
}

// Stand-in for Blacklight.Controls.Base.ViewModelBase (the Blacklight control library is served by no
// registry): a view model base that raises PropertyChanged for a property named by a lambda.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Blacklight.Controls.Base
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;

            OnPropertyChanged(((MemberExpression)body).Member.Name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

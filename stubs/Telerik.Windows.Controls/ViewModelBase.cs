/*
 * Stand-in for Telerik's ViewModelBase: raises PropertyChanged for the property an expression
 * names. It touches no WPF type.
 */
using System.ComponentModel;
using System.Linq.Expressions;

namespace Telerik.Windows.Controls;

public abstract class ViewModelBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged<T>(Expression<Func<T>> propertyExpression)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)propertyExpression.Body).Member.Name));
    }
}

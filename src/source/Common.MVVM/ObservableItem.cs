/*
 * Base for view models: setters raise PropertyChanged by name, or by a lambda such as () => Title
 * whose member name is read.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Common.MVVM
{
	public abstract class ObservableItem : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
		{
			// The cast throws InvalidCastException unless the lambda body is a plain member
			// access.
			RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
		}
	}
}

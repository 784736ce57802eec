// Stand-in for Prism.Core's DelegateCommand (Prism.Core is not served here): an ICommand that runs its action.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
	public class DelegateCommand : ICommand
	{
		private readonly Action _executeMethod;

		public DelegateCommand(Action executeMethod)
		{
			// No null check here, unlike Prism, which throws ArgumentNullException for null.
			_executeMethod = executeMethod;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter) => true;

		public void Execute(object parameter) => _executeMethod();
	}

	public class DelegateCommand<T> : ICommand
	{
		private readonly Action<T> _executeMethod;

		public DelegateCommand(Action<T> executeMethod)
		{
			_executeMethod = executeMethod;
		}

		public event EventHandler CanExecuteChanged { add { } remove { } }

		public bool CanExecute(object parameter) => true;

		public void Execute(object parameter) => _executeMethod((T)parameter);
	}
}

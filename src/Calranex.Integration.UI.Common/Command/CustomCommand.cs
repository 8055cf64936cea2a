/*
 * Wraps a delegate as a WPF-style command whose availability is a settable flag, and raises
 * CanExecuteChanged whenever that flag actually changes.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace Calranex.Integration.UI.Common.Command
{
	public class CustomCommand : ICommand
	{
		protected Action<object> _execute;

		public event EventHandler CanExecuteChanged;

		private bool canExecute;

		public bool CanExecute
		{
			get
			{
				return canExecute;
			}
			set
			{
				// Setting the same value again raises no event.
				if (canExecute != value)
				{
					canExecute = value;
					// Copying the event to a local first means a handler removed between the null
					// check and the call cannot cause a null invocation.
					EventHandler canExecuteChanged = this.CanExecuteChanged;
					if (canExecuteChanged != null)
					{
						canExecuteChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// The command parameter is discarded, so the parameterless action ignores what the binding
		/// passes.
		/// </summary>
		public CustomCommand(Action execute, bool canExecute = true)
			: this((Action<object>)delegate
			{
				execute();
			}, canExecute)
		{
		}

		public CustomCommand(Action<object> execute, bool canExecute = true)
		{
			_execute = execute;
			this.canExecute = canExecute;
		}

		[DebuggerStepThrough]
		bool ICommand.CanExecute(object parameter)
		{
			// The parameter plays no part; only the flag decides.
			return canExecute;
		}

		void ICommand.Execute(object parameter)
		{
			_execute(parameter);
		}
	}
}

using System;
using System.Windows.Input;
using System.Windows.Threading;

namespace Velvenor.ZenveVik.Management.ZenveVikBA.Framework
{
    /// <summary>
    /// A command whose sole purpose is to relay its functionality to other objects by invoking delegates.
    /// The default return value for the CanExecute method is 'true'.  <see cref="RaiseCanExecuteChanged"/> needs
    /// to be called whenever you want to re-evaluate the CanExecute status of the command. (See: http://msdn.microsoft.com/en-us/library/windows/apps/ff447607.aspx)
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExectue;
        private EventHandler _internalCanExecuteChanged;

        /// <summary>
        ///  Instantiates a new <see cref="RelayCommand"/>.
        /// </summary>
        /// <param name="execute">Execute delegate.</param>
        public RelayCommand(Action<object> execute) : this(execute, null)
        {
        }

        /// <summary>
        ///  Instantiates a new <see cref="RelayCommand"/>.
        /// </summary>
        /// <param name="execute">Execute delegate.</param>
        /// <param name="canExecute">CanExecute delegate.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                // The null check covers only execute; canExecute may be null and then always
                // allows the command.
                throw new ArgumentException("execute");
            }
            _execute = execute;
            _canExectue = canExecute;
        }

        /// <summary>
        ///  Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="parameter">Data used by the <see cref="ICommand"/>. If the <see cref="ICommand"/> does
        /// not need to pass data, this object can be set to null.</param>
        /// <returns>True if this <see cref="ICommand"/> can be executed; otherwise, false.</returns>
        public bool CanExecute(object parameter)
        {
            return _canExectue == null || _canExectue(parameter);
        }

        /// <summary>
        /// Occurs when changes occur that affect whether or not the command should execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                _internalCanExecuteChanged += value;
                // Handlers also go to RequerySuggested, so WPF re-queries the command on its own
                // input events as well as through RaiseCanExecuteChanged.
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                _internalCanExecuteChanged -= value;
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <summary>
        /// Defines the method to be called when the <see cref="ICommand"/> is invoked.
        /// </summary>
        /// <param name="parameter">Data used by the <see cref="ICommand"/>. If the <see cref="ICommand"/> does
        /// not need to pass data, this object can be set to null.
        /// </param>
        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        /// <summary>
        /// Manually marks the CanExecute method as being re-executed.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            // Without a predicate, CanExecute is always true, so no event is raised.
            if(_canExectue != null)
                OnCanExecuteChanged();
        }

        /// <summary>
        /// Raises the CanExecuteChanged event.
        /// </summary>
        protected virtual void OnCanExecuteChanged()
        {
            var handler = _internalCanExecuteChanged;
            if (handler != null)
            {
                // The event is queued on the dispatcher of the thread that calls this, not run at
                // once. Called from a worker thread, it goes to that thread's dispatcher, not the
                // UI one.
                Dispatcher.CurrentDispatcher.BeginInvoke(handler, this, EventArgs.Empty);
            }
        }
    }
}

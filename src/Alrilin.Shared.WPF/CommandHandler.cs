using System;
using System.Windows.Input;

namespace Alrilin.Shared.WPF
{
    /// <summary>
    /// A command made from an execute action and a can-execute function. WPF's CommandManager
    /// re-queries it, so bound buttons follow the state the function reads.
    /// </summary>
    public class CommandHandler : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public CommandHandler(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}

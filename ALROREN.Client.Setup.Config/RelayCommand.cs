/*
 * Wraps a parameterless action as an ICommand for button binding. CanExecute is always true, and
 * CanExecuteChanged is forwarded to CommandManager.RequerySuggested so that WPF's own requery
 * cycle notifies subscribers.
 */
using System;
using System.Windows.Input;

namespace ALROREN.Client.Setup.Config
{
    /// <summary>
    /// 把一个无参方法包装成命令 (按钮绑定用)，总是可以执行
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;

        public RelayCommand(Action execute)
        {
            // A null action is rejected here so Execute never has to check it.
            if (execute == null)
                throw new ArgumentNullException("execute");
            _execute = execute;
        }

        /// <summary>
        /// 命令总是可以执行，交给 WPF 的 CommandManager 重新查询
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            _execute();
        }
    }
}

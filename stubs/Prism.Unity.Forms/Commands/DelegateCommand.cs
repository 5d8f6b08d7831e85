// Stand-in for Prism's DelegateCommand: a command whose CanExecute can follow view model properties.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute) : this(execute, () => true)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute ?? throw new ArgumentNullException(nameof(canExecute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute() => _canExecute();

        public void Execute() => _execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();

        void ICommand.Execute(object parameter) => Execute();

        /// <summary>
        /// The event is raised on the calling thread here; Prism's command posts it to the
        /// synchronization context it was created on when the caller is elsewhere.
        /// </summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Raises CanExecuteChanged whenever the property's owner reports that property changed.
        /// </summary>
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> propertyExpression)
        {
            var member = (MemberExpression)propertyExpression.Body;
            var owner = (INotifyPropertyChanged)Expression.Lambda(member.Expression).Compile().DynamicInvoke();
            owner.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == member.Member.Name)
                {
                    RaiseCanExecuteChanged();
                }
            };
            return this;
        }
    }
}

// Stand-in for Prism.Commands: DelegateCommand and DelegateCommand<T>, with ObservesCanExecute and ObservesProperty.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows.Input;

namespace Prism.Commands
{
    public abstract class DelegateCommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);

        public abstract bool CanExecute(object parameter);

        public abstract void Execute(object parameter);
    }

    public class DelegateCommand : DelegateCommandBase
    {
        private readonly Action _execute;
        private Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        public void Execute() => _execute();

        public override void Execute(object parameter) => _execute();

        public override bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

        // The property read by the expression becomes the condition; its change notification re-queries it.
        public DelegateCommand ObservesCanExecute(Expression<Func<bool>> canExecute)
        {
            _canExecute = canExecute.Compile();
            return ObservesProperty(canExecute);
        }

        // The property's change notification re-queries the condition.
        public DelegateCommand ObservesProperty<T>(Expression<Func<T>> property)
        {
            // Only the last member on its owner is watched here, while Prism also follows nested
            // paths such as A.B.
            if (property.Body is MemberExpression member && member.Expression != null
                && Expression.Lambda(member.Expression).Compile().DynamicInvoke() is INotifyPropertyChanged owner)
            {
                owner.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == member.Member.Name)
                        RaiseCanExecuteChanged();
                };
            }
            return this;
        }
    }

    public class DelegateCommand<T> : DelegateCommandBase
    {
        private readonly Action<T> _execute;

        public DelegateCommand(Action<T> execute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        /// <summary>
        /// A parameter of another type runs the action with default here, where Prism's cast
        /// throws.
        /// </summary>
        public override void Execute(object parameter) => _execute(parameter is T value ? value : default);

        public override bool CanExecute(object parameter) => true;
    }
}

// Part of a stand-in for Prism 8 (Prism.Core/Prism.Wpf/Prism.Unity), written for this project.
// Command that runs an action with the command parameter cast to T; it can always execute.
using System.Windows.Input;

namespace Prism.Commands;

public class DelegateCommand<T> : ICommand
{
    private readonly Action<T> executeMethod;

    public DelegateCommand(Action<T> executeMethod)
    {
        this.executeMethod = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
    }

    // CanExecute never changes, so the event is never raised.
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => executeMethod((T)parameter);
}

// Stand-in for the host program's framework assembly (namespace FenlevioAutomation.RSLogix5000), which is not
// here: only the members that src/ calls, doing the plain work they name. Not the host's own code.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace FenlevioAutomation.RSLogix5000
{
    /// <summary>How a reported message is shown.</summary>
    public enum MessageStyle
    {
        Ok,
        Information,
        Error,
        CriticalError,
        ContinueCancel
    }

    /// <summary>Shows an error message to the user.</summary>
    public interface IErrorPresenter
    {
        void ReportError(string message, MessageStyle style, string helpTopic);
    }

    /// <summary>Offers the user to try an operation again (no member is used by the library).</summary>
    public interface IRetryPresenter
    {
    }

    /// <summary>A command that runs the given action at once.</summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || this.canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            this.execute(parameter);
        }
    }

    /// <summary>One language of a translated text.</summary>
    public class LanguageVM : INotifyPropertyChanged
    {
        private string name;
        private string translation;
        private bool isDefault;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return this.name; }
            set { this.name = value; this.OnPropertyChanged("Name"); }
        }

        public string Translation
        {
            get { return this.translation; }
            set { this.translation = value; this.OnPropertyChanged("Translation"); }
        }

        public bool IsDefault
        {
            get { return this.isDefault; }
            set { this.isDefault = value; this.OnPropertyChanged("IsDefault"); }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

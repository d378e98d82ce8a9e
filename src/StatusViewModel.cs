using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows.Input;  
using System.Windows.Media;
using FenlevioAutomation.RSLogix5000; //IErrorPresenter, RelayCommand
using Logix5000.DataLog.ViewModel.Model; //IDataLogStatusModel, IDataLoggingSummaryModel
using Logix5000.DataLog.ViewModel.Properties; //Resources

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// Represents the status of a data log.
    /// </summary>
    public sealed class StatusViewModel : DataLogViewModel, IStatusViewModel
    {

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusViewModel"/> class by setting its 
        /// relation to the model.
        /// </summary>
        /// <param name="statusModel">The data-presentation model for the data log status.</param>
        /// <param name="summaryModel">The data-presentation model for the data logging controller</param>
        /// <param name="errorPresenter">The object responsible for presenting errors.</param>
        /// <exception cref="ArgumentNullException">statusModel or errorPresenter is null.</exception>
        public StatusViewModel(IDataLogStatusModel statusModel, IDataLoggingSummaryModel summaryModel, IErrorPresenter errorPresenter)
        {
            // summaryModel is not checked here, yet every percentage, IsOnline and the Can-execute
            // tests read it, so a null summary model fails on first use rather than at
            // construction.
            if (statusModel == null)
            {
                throw new ArgumentNullException("statusModel");
            }

            if (errorPresenter == null)
            {
                throw new ArgumentNullException("errorPresenter");
            }

            this.statusModel = statusModel;
            this.summaryModel = summaryModel;
            this.errorPresenter = errorPresenter;

            // Dependencies are registered before the commands exist, so bindings are wired to the
            // model before any command can be queried.
            AddDependencies();
            InitializeCommands();
        }

        #endregion

        #region events

        /// <summary>
        /// Raised when the user requests to switch to the configuration tab.
        /// </summary>
        public event EventHandler NavigationToConfigurationRequested;

        #endregion

        #region properties

        /// <summary>
        /// Gets the command that enables this log.
        /// </summary>
        public ICommand Enable { get; private set; }

        /// <summary>
        /// Gets the command that disables this log.
        /// </summary>
        public ICommand Disable { get; private set; }

        /// <summary>
        /// Gets the command that toggles the log's enabled state.
        /// </summary>
        public ICommand ToggleEnableState { get; private set; }

        /// <summary>
        /// Gets the command that requests navigation 
        /// to this log's configuration.
        /// </summary>
        public ICommand OpenConfiguration { get; private set; }

        /// <summary>
        /// Gets the name of the data log.
        /// </summary>
        /// <value>A string scope-qualifed name such as ::Program:CounterTask.CounterLog.</value>
        public string Name
        {
            get
            {
                return this.statusModel.Name;
            }
        }

        /// <summary>
        /// Gets the state of the data log.
        /// </summary>
        public DataLogState State
        {
            get
            {
                return this.statusModel.State;
            }
        }

        /// <summary>
        /// Gets a number between 0 and 100 indicating the percantage of the controller's
        /// total bulk logging collection rate allotted by this log. A value of less than 
        /// 0 indicates an error occurred in calculating the percentage.
        /// </summary>
        public double AllottedCapacity
        {
            // Worked example: a collection rate of 250 against a controller limit of 1000 gives
            // 100 * 250 / 1000 = 25.
            get
            {
                // Prevent divison by 0 if the controller does not support data logging
                if (this.statusModel.CollectionRate == 0)
                {
                    // A zero rate returns 0 before the limit is read, so a log with no collection
                    // shows 0 even when the controller limit is 0 or negative.
                    return 0;
                }

                // A negative rate or a limit that is zero or below yields -1, which the contract
                // treats as a calculation error rather than a percentage.
                if (this.statusModel.CollectionRate < 0 ||
                    this.summaryModel.ControllerLimitRate <= 0)
                {
                    return -1;
                }

                // Multiplying by 100d first forces floating-point division, so integer operands do
                // not truncate the result to 0.
                return (100d * this.statusModel.CollectionRate) /
                        this.summaryModel.ControllerLimitRate;
            }
        }

        /// <summary>
        /// Gets a number between 0 and 100 indicating the percantage of the controller's total 
        /// logging storage reserved by this log. A value of less than 0 indicates an error occurred
        /// in calculating the percentage
        /// </summary>
        public double StorageReservedOfTotal
        {
            // Worked example: 512 reserved out of a capacity of 2048 gives 100 * 512 / 2048 = 25.
            get
            {
                // Prevent divison by 0 if the controller does not support data logging
                if (this.statusModel.ReservedStorage == 0)
                {
                    // Zero reservation short-circuits to 0 without consulting the capacity, so a
                    // zero capacity only reports -1 when something is reserved.
                    return 0;
                }

                if (this.statusModel.ReservedStorage < 0 ||
                    this.summaryModel.ControllerStorageCapacity <= 0)
                {
                    return -1;
                }

                return (100d * this.statusModel.ReservedStorage) /
                        this.summaryModel.ControllerStorageCapacity;
            }
        }

        /// <summary>
        /// Gets a number between 0 and 100 indicating the percantage of the controller's total 
        /// logging storage capacity currently in use by this log. A value of less than 0 
        /// indicates an error occurred in calculating the percentage.
        /// </summary>
        public double StorageUsedOfTotal
        {
            // Worked example: 300 used out of a capacity of 1200 gives 100 * 300 / 1200 = 25.
            get
            {
                // Prevent divison by 0 if the controller does not support data logging
                if (this.statusModel.UsedStorage == 0)
                {
                    return 0;
                }

                // Negative usage or a capacity of zero or below gives -1; the result is not
                // clamped, so usage above capacity returns more than 100.
                if (this.statusModel.UsedStorage < 0 ||
                    this.summaryModel.ControllerStorageCapacity <= 0)
                {
                    return -1;
                }

                return (100d * this.statusModel.UsedStorage) /
                        this.summaryModel.ControllerStorageCapacity;
            }
        }

        /// <summary>
        /// Gets a value indicating whether collection for this log is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.statusModel.IsEnabled;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data-logging controller associated with this log is online.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return this.summaryModel.IsOnline;
            }
        }

        /// <summary>
        /// Gets or sets a brush containing the color and opacity normally used by this log's swatch.
        /// </summary>
        public Brush ColorBrush
        {
            get
            {
                return this.swatchBrush;
            }

            set
            {
                // Reference comparison: assigning the same brush instance raises no change
                // notification, while an equal but distinct brush does.
                if (value == this.swatchBrush)
                {
                    return;
                }

                this.swatchBrush = value;
                OnPropertyChanged(PropertyHelper.ExpressionToPropertyName(() => this.ColorBrush));
            }
        }

        #endregion

        #region methods

        #region command methods
        /// <summary>
        /// Tells whether this component is able to publish its <see cref="Enable"/> command.
        /// </summary>
        /// <value>True if this component is online and the log is not enabled. False if offline 
        /// or the log is enabled.</value>
        private bool CanExecuteEnable(object parameter)
        {
            // All three conditions must hold; CanUserEnable gates the command independently of the
            // online and enabled state.
            return this.summaryModel.IsOnline &&
                this.statusModel.CanUserEnable && 
                !this.statusModel.IsEnabled;
        }

        /// <summary>
        /// Executes the <see cref="Enable"/> command.
        /// </summary>
        /// <remarks>If this component is not online, this method has no effect.</remarks>
        private void ExecuteEnable(object parameter)
        {
            // Collect any errors resulting from this method call.
            ErrorInfo error = this.statusModel.Enable();

            // A null result from the model means success; any returned ErrorInfo is shown to the
            // user with the log name.
            if (error != null)
            {
                string generalErrorMessage = string.Format(
                    CultureInfo.CurrentCulture, 
                    Resources.Error_CouldNotEnable, 
                    statusModel.Name);
                this.PresentError(generalErrorMessage, error);
            }
        }

        /// <summary>
        /// Tells whether this component is able to publish its <see cref="Disable"/> command.
        /// </summary>
        /// <value>True if this component is online and the log is enabled. False if offline or the log is disabled.</value>
        private bool CanExecuteDisable(object parameter)
        {
            // Mirrors CanExecuteEnable with IsEnabled inverted, so at most one of Enable and
            // Disable is executable at a time.
            return this.summaryModel.IsOnline && 
                this.statusModel.CanUserEnable && 
                this.statusModel.IsEnabled;
        }

        /// <summary>
        /// Executes the <see cref="Disable"/> command.
        /// </summary>
        /// <remarks>If this component is offline or disabled, this method has no effect.</remarks>
        private void ExecuteDisable(object parameter)
        {
            // Collect any errors resulting from this method call.
            ErrorInfo error = this.statusModel.Disable();

            if (error != null)
            {
                string generalErrorMessage = string.Format(
                    CultureInfo.CurrentCulture, 
                    Resources.Error_CouldNotDisable,
                    statusModel.Name);
                this.PresentError(generalErrorMessage, error);
            }
        }

        /// <summary>
        /// Toggle is available whenever either direction is, which means online and CanUserEnable,
        /// whatever the enabled state.
        /// </summary>
        private bool CanExecuteToggleEnableStateCommand(object parameter)
        {
            return CanExecuteDisable(parameter) || CanExecuteEnable(parameter);
        }

        private void ExecuteToggleEnableStateCommand(object parameter)
        {
            // The direction is chosen from the model's current state at execution time, not from
            // the state when CanExecute was last evaluated.
            bool enableLog = !this.statusModel.IsEnabled;
            if (enableLog)
            {
                // ExecuteEnable does not recheck CanExecuteEnable, so the model call goes through
                // even if the state changed since the command was queried.
                this.ExecuteEnable(parameter);
            }
            else
            {
                this.ExecuteDisable(parameter);
            }
        }

        /// <summary>
        /// Executes the <see cref="OpenConfiguration"/> command.
        /// </summary>
        private void ExecuteOpenConfigurationCommand(object parameter)
        {
            OnNavigationToConfigurationRequested();
        }
        #endregion

        /// <summary>
        /// Raises the <see cref="NavigationToConfigurationRequested"/> event.
        /// </summary>
        private void OnNavigationToConfigurationRequested()
        {
            // The handler is invoked directly from the field without copying it first, so the null
            // check and the call are not atomic.
            if (this.NavigationToConfigurationRequested != null)
            {
                this.NavigationToConfigurationRequested(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// error must be non-null; both callers check this before calling.
        /// </summary>
        private void PresentError(string generalErrorMessage, ErrorInfo error)
        {
            string message;
            // The help section and its blank-line separator appear only when a help message
            // exists, so no empty trailing block is shown.
            if (string.IsNullOrEmpty(error.HelpMessage))
            {
                message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}\n{1}",
                    generalErrorMessage, error.ErrorMessage);
            }
            else
            {
                message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}\n{1}\n\n{2}",
                    generalErrorMessage,
                    error.ErrorMessage,
                    error.HelpMessage);
            }

            // The error is reported with continue and cancel choices and the model's help topic.
            this.errorPresenter.ReportError(
                message,
                MessageStyle.ContinueCancel,
                error.HelpTopic);
        }

        /// <summary>
        /// Sets up the dependencies between the model and this view-model.
        /// </summary>
        private void AddDependencies()
        {
            // Status model
            AddPropertyDependency(() => this.Name, statusModel, () => statusModel.Name);
            // Each percentage depends on one status value here and on one summary value below, so
            // a change on either side refreshes the displayed figure.
            AddPropertyDependency(() => this.State, this.statusModel, () => this.statusModel.State);
            AddPropertyDependency(() => this.AllottedCapacity, this.statusModel, () => this.statusModel.CollectionRate);
            AddPropertyDependency(() => this.StorageReservedOfTotal, this.statusModel, () => this.statusModel.ReservedStorage);
            AddPropertyDependency(() => this.StorageUsedOfTotal, this.statusModel, () => this.statusModel.UsedStorage);
            AddPropertyDependency(() => this.IsEnabled, this.statusModel, () => this.statusModel.IsEnabled);
            // Command availability is not a bound property, so WPF must be told to requery
            // CanExecute whenever an input to it changes.
            AddActionDependency(CommandManager.InvalidateRequerySuggested, this.statusModel, () => this.statusModel.CanUserEnable);
            // IsEnabled drives both the displayed property above and command availability, hence
            // the second, action-style dependency.
            AddActionDependency(CommandManager.InvalidateRequerySuggested, this.statusModel, () => this.statusModel.IsEnabled);
            
            // Summary model
            AddPropertyDependency(() => this.AllottedCapacity, this.summaryModel, () => this.summaryModel.ControllerLimitRate);
            AddPropertyDependency(() => this.StorageReservedOfTotal, this.summaryModel, () => this.summaryModel.ControllerStorageCapacity);
            // Both storage percentages share the capacity denominator, so a capacity change must
            // refresh both.
            AddPropertyDependency(() => this.StorageUsedOfTotal, this.summaryModel, () => this.summaryModel.ControllerStorageCapacity);
            AddPropertyDependency(() => this.IsOnline, this.summaryModel, () => this.summaryModel.IsOnline);
            // Going online or offline changes whether any enable or disable command can run.
            AddActionDependency(CommandManager.InvalidateRequerySuggested, this.summaryModel, () => this.summaryModel.IsOnline);
        }

        /// <summary>
        /// Initializes the status's display commands.
        /// </summary>
        private void InitializeCommands()
        {
            // Commands are created once and the properties are private-set, so bindings see one
            // instance for the object's lifetime.
            Enable = new RelayCommand(ExecuteEnable, CanExecuteEnable);
            Disable = new RelayCommand(ExecuteDisable, CanExecuteDisable);
            ToggleEnableState = new RelayCommand(ExecuteToggleEnableStateCommand, CanExecuteToggleEnableStateCommand);
            // Configuration can always be opened; no CanExecute predicate is supplied, unlike the
            // enable commands.
            OpenConfiguration = new RelayCommand(ExecuteOpenConfigurationCommand);
        }
        #endregion

        #region fields

        /// <summary>
        /// A brush containing the color and opacity of the swatch used to identify the data logging configuration 
        /// in data visualization components.
        /// </summary>
        private Brush swatchBrush;

        /// <summary>
        /// The data-presentation model for the data log status.
        /// </summary>
        private IDataLogStatusModel statusModel;

        /// <summary>
        /// The data-presentation model for the data logging controller.
        /// </summary>
        private IDataLoggingSummaryModel summaryModel;

        /// <summary>
        /// The object responsible for presenting errors.
        /// </summary>
        private IErrorPresenter errorPresenter;
        #endregion
    }
}

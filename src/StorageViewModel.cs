/*
 * Presents a data log's storage settings to the UI: capture size, queue strategies, and
 * storage-usage percentages derived from the storage model. It also exposes a Clear command and an
 * interface state that follows the collection type and stop trigger. The constructor first
 * registers dependencies that re-raise change notifications or re-run refresh actions when the
 * data log, project, trigger or storage models change. It then builds the state selector and the
 * command, and finally seeds the cached error and availability fields. Most values are read live
 * from the models; only error levels, error messages and capture availability are cached here.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;

using Logix5000DataLogInterop;
using Logix5000.DataLog.ViewModel.Internal;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000.DataLog.ViewModel.Properties;
using FenlevioAutomation.RSLogix5000;



namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// Editable capture settings pass straight through to the storage model, so the model owns
    /// their values and validation. Percentages and error state are derived or cached here.
    /// </summary>
    public sealed class StorageViewModel : ConfigPageViewModel, IStorageViewModel
    {
        /// <summary>
        /// Every dependency except dirtyAggregator is null-checked before anything is registered.
        /// The four init calls then run in order: dependencies, state selector, command, then
        /// initial values. The last step fills the cached fields, which otherwise keep their
        /// defaults of NoError, null and false until a model change fires a refresh.
        /// </summary>
        public StorageViewModel(IDataLogModel dataLogModel, IProjectModel projectModel, IDataLogTriggersModel triggersModel, IDataLogStorageModel storageModel,
            IErrorPresenter errorPresenter, IChoicePresenter choicePresenter, ICommittable committer, IDirtyStateAggregator dirtyAggregator)
            : base(dataLogModel, projectModel, committer, dirtyAggregator)
        {
            if(dataLogModel == null)
                throw new ArgumentNullException("dataLogModel");

            if(projectModel == null)
                throw new ArgumentNullException("projectModel");

            if(triggersModel == null)
                throw new ArgumentNullException("triggersModel");

            if(storageModel == null)
                throw new ArgumentNullException("storageModel");

            if(errorPresenter == null)
                throw new ArgumentNullException("errorPresenter");

            if(choicePresenter == null)
                throw new ArgumentNullException("choicePresenter");

            if(committer == null)
                throw new ArgumentNullException("committer");

            this.dataLogModel = dataLogModel;
            this.projectModel = projectModel;
            this.triggersModel = triggersModel;
            this.storageModel = storageModel;
            this.errorPresenter = errorPresenter;
            this.choicePresenter = choicePresenter;

            AddDependencies();
            InitializeStateSelector();
            InitializeCommands();
            InitializeValues();
        }


        public DataCollectionType CollectionType
        {
            get { return dataLogModel.DataCollectionType; }
        }


        public SampleEventType SampleEvent
        {
            get { return dataLogModel.SampleEventType; }
        }


        /// <summary>
        /// Setting the quantity writes to the storage model. The view hears about the change
        /// through the dependency registered in AddDependencies rather than from this setter.
        /// </summary>
        public int CaptureSizeQuantity
        {
            get { return storageModel.CaptureSizeQuantity; }
            set { storageModel.CaptureSizeQuantity = value; }
        }


        public PeriodUnit CaptureSizeUnit
        {
            get { return storageModel.CaptureSizeUnit; }
            set { storageModel.CaptureSizeUnit = value; }
        }


        public int CaptureSizeInSamples
        {
            get { return storageModel.CaptureSizeInSamples; }
        }


        /// <summary>
        /// A new read-only wrapper over the shared static list is returned on each read, so
        /// bindings cannot change the list.
        /// </summary>
        public ReadOnlyCollection<PeriodUnitPair> CaptureSizeUnits
        {
            get { return captureSizeUnits.AsReadOnly(); }
        }


        public QueueType CaptureType
        {
            get { return storageModel.CaptureType; }
            set { storageModel.CaptureType = value; }
        }


        public ReadOnlyCollection<QueueTypePair> CaptureTypes
        {
            get { return captureTypes.AsReadOnly(); }
        }


        public QueueType CaptureQueueManagementType
        {
            get { return storageModel.CaptureQueueManagementType; }
            set { storageModel.CaptureQueueManagementType = value; }
        }


        public ReadOnlyCollection<QueueTypePair> CaptureQueueManagementTypes
        {
            get { return captureQueueManagementTypes.AsReadOnly(); }
        }


        public bool IsOnline
        {
            get { return projectModel.IsOnline; }
        }


        public override string HelpTopic
        {
            get { return "21041"; }
        }


        public double ReservedStorage
        {
            get
            {
                // Zero is tested before the capacity check, so a zero reservation reports 0% even
                // when capacity is unknown or zero.
                if(storageModel.ReservedStorage == 0)
                    return 0;

                // -1 marks a value that cannot be shown: a negative reservation, or no positive
                // capacity to divide by.
                if(storageModel.ReservedStorage < 0 || storageModel.ControllerStorageCapacity <= 0)
                    return -1;

                // Example: 250 reserved out of a 1000 capacity gives (100.0 * 250) / 1000 = 25.0
                // percent. The 100.0 makes the division floating point.
                return (100.0 * storageModel.ReservedStorage) / storageModel.ControllerStorageCapacity;
            }
        }


        public ErrorLevel ReservedStorageErrorLevel
        {
            get { return reservedStorageErrorLevel; }
            private set
            {
                // Change is raised only on a real transition, so repeated refreshes with the same
                // severity stay silent.
                if(value == reservedStorageErrorLevel)
                    return;

                reservedStorageErrorLevel = value;
                OnPropertyChanged(() => ReservedStorageErrorLevel);
            }
        }


        public string ReservedStorageErrorMessage
        {
            get { return reservedStorageErrorMessage; }
            private set
            {
                // The first refresh replaces the initial null with either a message or
                // string.Empty.
                if(value == reservedStorageErrorMessage)
                    return;

                reservedStorageErrorMessage = value;
                OnPropertyChanged(() => ReservedStorageErrorMessage);
            }
        }


        public double UsedOfReserved
        {
            get
            {
                // Same pattern as ReservedStorage, with the reservation as denominator. Zero used
                // storage reports 0 before the reservation is checked.
                if(storageModel.UsedStorage == 0)
                    return 0;

                if(storageModel.UsedStorage < 0 || storageModel.ReservedStorage <= 0)
                    return -1;

                // Example: 30 used of 120 reserved gives 3000 / 120 = 25.0 percent.
                return (100.0 * storageModel.UsedStorage) / storageModel.ReservedStorage;
            }
        }


        public ErrorLevel UsedOfReservedErrorLevel
        {
            get { return usedOfReservedErrorLevel; }
            private set
            {
                if(value == usedOfReservedErrorLevel)
                    return;

                usedOfReservedErrorLevel = value;
                OnPropertyChanged(() => UsedOfReservedErrorLevel);
            }
        }


        public string UsedOfReservedErrorMessage
        {
            get { return usedOfReservedErrorMessage; }
            private set
            {
                if(value == usedOfReservedErrorMessage)
                    return;

                usedOfReservedErrorMessage = value;
                OnPropertyChanged(() => UsedOfReservedErrorMessage);
            }
        }


        public bool IsUsedOfLatestCaptureAvailable
        {
            get { return isUsedOfLatestCaptureAvailable; }
            // Set only by RefreshIsUsedOfLatestCaptureAvailable.
            private set
            {
                if(value == isUsedOfLatestCaptureAvailable)
                    return;

                isUsedOfLatestCaptureAvailable = value;
                OnPropertyChanged(() => IsUsedOfLatestCaptureAvailable);
            }
        }


        public double UsedOfLatestCapture
        {
            get
            {
                // Measures how much of the configured capture size the previous capture filled. It
                // returns 0 when nothing was used and -1 when the count is negative or the capture
                // size is not positive.
                if(storageModel.SamplesUsedByPreviousCapture == 0)
                    return 0;

                if(storageModel.SamplesUsedByPreviousCapture < 0 || storageModel.CaptureSizeInSamples <= 0)
                    return -1;

                // Example: 50 samples used with a capture size of 200 samples gives 5000 / 200 =
                // 25.0 percent.
                return (100.0 * storageModel.SamplesUsedByPreviousCapture) / storageModel.CaptureSizeInSamples;
            }
        }


        /// <summary>
        /// Assigned once in InitializeCommands.
        /// </summary>
        public ICommand Clear { get; private set; }


        /// <summary>
        /// Recomputed by the state selector from the collection type and stop trigger type
        /// registered in InitializeStateSelector.
        /// </summary>
        public ConfigurationInterfaceState InterfaceState
        {
            get { return stateSelector.State; }
        }


        protected override string NakedDisplayName
        {
            get { return Resources.Storage_Title; }
        }


        /// <summary>
        /// The selector is disposed before the base class, releasing what it holds on dataLogModel
        /// and triggersModel from its dependencies.
        /// </summary>
        protected override void OnDispose()
        {
            stateSelector.Dispose();
            base.OnDispose();
        }


        /// <summary>
        /// Clearing needs all three: the log disabled, the model allowing a user clear, and the
        /// project online. CanExecute is re-queried through the InvalidateRequerySuggested actions
        /// in AddDependencies.
        /// </summary>
        private bool CanExecuteClear(object parameter)
        {
            return !dataLogModel.IsEnabled && dataLogModel.CanUserClear && projectModel.IsOnline;
        }


        private void ExecuteClear(object parameter)
        {
            // The data log's name is placed into the localized prompt.
            string message = string.Format(CultureInfo.CurrentCulture, Resources.Prompt_ClearValues, dataLogModel.Name);
            string response = choicePresenter.PresentChoice(new Choice
            {
                Message = message,
                HelpTopic = "78482",
                Options = new[] { Resources.CommandButton_Yes, Resources.CommandButton_No },
                DefaultOption = Resources.CommandButton_No,
                CancelOption = Resources.CommandButton_No,
                IconType = SystemIconType.Warning
            });

            // Anything other than Yes returns without clearing, including the dialog's default and
            // cancel option, which are both No.
            if(response != Resources.CommandButton_Yes)
                return;

            // A null result means the clear succeeded. Otherwise the returned details are shown
            // under a general "could not clear" heading.
            ErrorInfo error = dataLogModel.Clear();

            if(error != null)
            {
                string generalErrorMessage = string.Format(CultureInfo.CurrentCulture, Resources.Error_CouldNotClear, dataLogModel.Name);
                PresentError(generalErrorMessage, error);
            }
        }


        private void PresentError(string generalErrorMessage, ErrorInfo error)
        {
            string message;

            // With no help text, the message is the heading and the error on two lines. With help
            // text, a blank line separates it, e.g. "Could not clear X\nreason\n\nhelp".
            if(string.IsNullOrEmpty(error.HelpMessage))
                message = string.Format(CultureInfo.CurrentCulture, "{0}\n{1}", generalErrorMessage, error.ErrorMessage);
            else
                message = string.Format(CultureInfo.CurrentCulture, "{0}\n{1}\n\n{2}", generalErrorMessage, error.ErrorMessage, error.HelpMessage);

            // The error's own help topic goes with the report, not this page's topic.
            errorPresenter.ReportError(message, MessageStyle.CriticalError, error.HelpTopic);
        }


        private void RefreshReservedStorageErrorLevel()
        {
            // The property name comes from an expression, so it follows a rename of
            // ReservedStorage. Level and message are looked up by the same name with the same
            // NoError filter, so the pair stays consistent.
            string propertyName = PropertyHelper.ExpressionToPropertyName(() => storageModel.ReservedStorage);
            ErrorInfo error = storageModel.GetErrorInfo(ErrorLevel.NoError, propertyName);
            ReservedStorageErrorLevel = (error != null) ? error.Severity : ErrorLevel.NoError;
        }


        private void RefreshReservedStorageErrorMessage()
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(() => storageModel.ReservedStorage);
            ErrorInfo error = storageModel.GetErrorInfo(ErrorLevel.NoError, propertyName);
            ReservedStorageErrorMessage = (error != null) ? error.ToErrorHelpString() : string.Empty;
        }


        private void RefreshUsedOfReservedErrorLevel()
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(() => storageModel.UsedStorage);
            ErrorInfo error = storageModel.GetErrorInfo(ErrorLevel.NoError, propertyName);
            UsedOfReservedErrorLevel = (error != null) ? error.Severity : ErrorLevel.NoError;
        }


        private void RefreshUsedOfReservedErrorMessage()
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(() => storageModel.UsedStorage);
            ErrorInfo error = storageModel.GetErrorInfo(ErrorLevel.NoError, propertyName);
            UsedOfReservedErrorMessage = (error != null) ? error.ToErrorHelpString() : string.Empty;
        }


        private void RefreshIsUsedOfLatestCaptureAvailable()
        {
            // The latest-capture figure is offered only when online and collecting periodically.
            // Both inputs, plus the trigger model's presampling quantity, re-run this method.
            IsUsedOfLatestCaptureAvailable = projectModel.IsOnline && dataLogModel.DataCollectionType == DataCollectionType.Periodic;
        }


        private void AddDependencies()
        {
            // Each registration ties a view property to a model property so the view raises change
            // notification when the model value changes. The boolean flags control how each link
            // behaves in the base class.
            AddPropertyDependency(() => CollectionType, dataLogModel, () => dataLogModel.DataCollectionType, true, false, false, false);
            AddPropertyDependency(() => SampleEvent, dataLogModel, () => dataLogModel.SampleEventType, true, false, false, false);

            AddPropertyDependency(() => CaptureSizeQuantity, storageModel, () => storageModel.CaptureSizeQuantity, true, true, true, true);
            AddPropertyDependency(() => CaptureSizeUnit, storageModel, () => storageModel.CaptureSizeUnit, true, true, true, true);
            AddPropertyDependency(() => CaptureSizeInSamples, storageModel, () => storageModel.CaptureSizeInSamples, true, false, false, false);

            AddPropertyDependency(() => CaptureType, storageModel, () => storageModel.CaptureType, true, true, true, true);
            AddPropertyDependency(() => CaptureQueueManagementType, storageModel, () => storageModel.CaptureQueueManagementType, true, true, true, true);

            AddPropertyDependency(() => IsOnline, projectModel, () => projectModel.IsOnline, true, false, false, false);

            AddDependency(storageModel, () => storageModel.ReservedStorage, true, true);

            // The derived percentages have one registration per input. ReservedStorage, for
            // example, refreshes when either the reservation or the capacity changes.
            AddPropertyDependency(() => ReservedStorage, storageModel, () => storageModel.ReservedStorage, true, false, false, false);
            AddPropertyDependency(() => ReservedStorage, storageModel, () => storageModel.ControllerStorageCapacity, true, false, false, false);
            AddPropertyDependency(() => UsedOfReserved, storageModel, () => storageModel.UsedStorage, true, false, false, false);
            AddPropertyDependency(() => UsedOfReserved, storageModel, () => storageModel.ReservedStorage, true, false, false, false);

            AddPropertyDependency(() => UsedOfLatestCapture, storageModel, () => storageModel.SamplesUsedByPreviousCapture, true, false, false, false);
            AddPropertyDependency(() => UsedOfLatestCapture, storageModel, () => storageModel.CaptureSizeInSamples, true, false, false, false);

            AddActionDependency(RefreshIsUsedOfLatestCaptureAvailable, projectModel, () => projectModel.IsOnline, true, false, false);
            AddActionDependency(RefreshIsUsedOfLatestCaptureAvailable, dataLogModel, () => dataLogModel.DataCollectionType, true, false, false);
            AddActionDependency(RefreshIsUsedOfLatestCaptureAvailable, triggersModel, () => triggersModel.PresamplingQuantity, true, false, false);

            // Error level and message are refreshed as separate actions on the same model
            // property, so both track the same error.
            AddActionDependency(RefreshReservedStorageErrorLevel, storageModel, () => storageModel.ReservedStorage, false, true, false);
            AddActionDependency(RefreshReservedStorageErrorMessage, storageModel, () => storageModel.ReservedStorage, false, true, false);

            AddActionDependency(RefreshUsedOfReservedErrorLevel, storageModel, () => storageModel.UsedStorage, false, true, false);
            AddActionDependency(RefreshUsedOfReservedErrorMessage, storageModel, () => storageModel.UsedStorage, false, true, false);

            // Tells WPF to re-evaluate command availability, including Clear, when the log state
            // or the online state changes.
            AddActionDependency(CommandManager.InvalidateRequerySuggested, dataLogModel, () => dataLogModel.IsEnabled, true, false, false);
            AddActionDependency(CommandManager.InvalidateRequerySuggested, dataLogModel, () => dataLogModel.DataCollectionType, true, false, false);
            AddActionDependency(CommandManager.InvalidateRequerySuggested, dataLogModel, () => dataLogModel.CanUserClear, true, false, false);
            AddActionDependency(CommandManager.InvalidateRequerySuggested, projectModel, () => projectModel.IsOnline, true, false, false);
        }


        private void InitializeStateSelector()
        {
            // The integer keys tag the two inputs the selector watches. The conditions below refer
            // to the same keys to read their current values.
            stateSelector.AddDependency(stateSelector.CreateDependency(DataCollectionTypeState, dataLogModel, "DataCollectionType", () => dataLogModel.DataCollectionType));
            stateSelector.AddDependency(stateSelector.CreateDependency(StopTriggerTypeState, triggersModel, "StopTriggerType", () => triggersModel.StopTriggerType));

            // Continuous and SingleShot each depend only on collection type. The two trigger
            // states both require Periodic and are told apart by whether a stop trigger is set.
            // Example: Periodic with stop trigger None satisfies the StartTrigger conditions.
            stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.Continuous, stateSelector.CreateCondition(DataCollectionTypeState, v => (DataCollectionType)v == DataCollectionType.Continuous));
            stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.SingleShot, stateSelector.CreateCondition(DataCollectionTypeState, v => (DataCollectionType)v == DataCollectionType.SingleShot));
            stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartStopTrigger, stateSelector.CreateCondition(DataCollectionTypeState, v => (DataCollectionType)v == DataCollectionType.Periodic));
            stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartStopTrigger, stateSelector.CreateCondition(StopTriggerTypeState, v => (TriggerType)v != TriggerType.None));
            stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartTrigger, stateSelector.CreateCondition(DataCollectionTypeState, v => (DataCollectionType)v == DataCollectionType.Periodic));
            stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartTrigger, stateSelector.CreateCondition(StopTriggerTypeState, v => (TriggerType)v == TriggerType.None));

            // Any change reported by the selector is re-raised as a change of InterfaceState for
            // bindings.
            stateSelector.PropertyChanged += (s, o) => OnPropertyChanged(() => InterfaceState);
        }


        private void InitializeCommands()
        {
            Clear = new RelayCommand(ExecuteClear, CanExecuteClear);
        }


        /// <summary>
        /// Runs the same refresh actions the dependencies trigger later, so the initial values
        /// match the models at construction.
        /// </summary>
        private void InitializeValues()
        {
            RefreshReservedStorageErrorLevel();
            RefreshReservedStorageErrorMessage();
            RefreshUsedOfReservedErrorLevel();
            RefreshUsedOfReservedErrorMessage();
            RefreshIsUsedOfLatestCaptureAvailable();
        }



        /// <summary>
        /// Keys into the state selector. They must stay distinct, or the two inputs' conditions
        /// would read the same value.
        /// </summary>
        private const int DataCollectionTypeState = 1;
        private const int StopTriggerTypeState = 2;


        /// <summary>
        /// Shared by all instances. Resource text is read once, when the type is initialized.
        /// </summary>
        private static readonly List<QueueTypePair> captureTypes = new List<QueueTypePair>
        {
            new QueueTypePair(QueueType.Circular, Resources.SampleQueue_Strategy_Circular),
            new QueueTypePair(QueueType.Linear, Resources.SampleQueue_Strategy_Linear)
        };


        private static readonly List<QueueTypePair> captureQueueManagementTypes = new List<QueueTypePair>
        {
            new QueueTypePair(QueueType.Circular, Resources.CaptureQueue_Strategy_Circular),
            new QueueTypePair(QueueType.Linear, Resources.CaptureQueue_Strategy_Linear)
        };


        /// <summary>
        /// Time units come from microseconds to days, then a sample-count unit. This order is the
        /// order the choices are offered.
        /// </summary>
        private static readonly List<PeriodUnitPair> captureSizeUnits = new List<PeriodUnitPair>
        {
            new PeriodUnitPair(PeriodUnit.Microseconds, Resources.Period_Microseconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Milliseconds, Resources.Period_Milliseconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Seconds, Resources.Period_Seconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Minutes, Resources.Period_Minutes_Uppercase),
            new PeriodUnitPair(PeriodUnit.Hours, Resources.Period_Hours_Uppercase),
            new PeriodUnitPair(PeriodUnit.Days, Resources.Period_Days_Uppercase),
            new PeriodUnitPair(PeriodUnit.SamplingPeriods, Resources.Period_Samples_Uppercase),
        };


        /// <summary>
        /// Assigned once in the constructor after null checks.
        /// </summary>
        private IDataLogModel dataLogModel;
        private IProjectModel projectModel;
        private IDataLogTriggersModel triggersModel;
        private IDataLogStorageModel storageModel;
        private IErrorPresenter errorPresenter;
        private IChoicePresenter choicePresenter;
        /// <summary>
        /// Created with the instance and disposed in OnDispose.
        /// </summary>
        private readonly StateSelector<ConfigurationInterfaceState, int> stateSelector = new StateSelector<ConfigurationInterfaceState, int>();
        /// <summary>
        /// Cache of the last refreshed severity, so change notifications fire only on a real
        /// change.
        /// </summary>
        private ErrorLevel reservedStorageErrorLevel;
        private string reservedStorageErrorMessage;
        private ErrorLevel usedOfReservedErrorLevel;
        private string usedOfReservedErrorMessage;
        private bool isUsedOfLatestCaptureAvailable;
    }
}

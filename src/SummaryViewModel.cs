using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Windows.Media;
using FenlevioAutomation.RSLogix5000;
using Logix5000.DataLog.ViewModel.Model;

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// Manages the Data logging summary report in the Data log scheduler
    /// </summary>
    public sealed class SummaryViewModel : DataLogViewModel, ISummaryViewModel
    {
        #region Fields

        private OneWayCollectionSynchronizer<IDataLogStatusModel, IStatusViewModel> logSummariesSynchronizer;
        private ObservableCollection<IStatusViewModel> logSummaries = new ObservableCollection<IStatusViewModel>();
        private ReadOnlyObservableCollection<IStatusViewModel> logSummariesReadOnly;
        private IStatusViewModel selectedSummary;
        private IDataLoggingSummaryModel summaryModel;
        private IErrorPresenter errorPresenter;
        private string availableStorageErrorMessage;
        private ErrorLevel availableStorageErrorLevel;
        private string availableRateErrorMessage;
        private ErrorLevel availableRateErrorLevel;
        private bool isValidEstimate = true;

        private readonly List<Color> colorPalette = new List<Color>
                                                        {
                                                            Color.FromRgb(255, 255, 255),
                                                            Color.FromRgb(51, 78, 177),
                                                            Color.FromRgb(216, 40, 8),
                                                            Color.FromRgb(32, 132, 56),
                                                            Color.FromRgb(248, 152, 0),
                                                            Color.FromRgb(136, 100, 32),
                                                            Color.FromRgb(134, 180, 24),
                                                            Color.FromRgb(40, 164, 176),
                                                            Color.FromRgb(112, 64, 160),
                                                            Color.FromRgb(36, 55, 121),
                                                            Color.FromRgb(141,35,18),
                                                            Color.FromRgb(14, 97, 33),
                                                            Color.FromRgb(190,116,0),
                                                            Color.FromRgb(88, 66, 28),
                                                            Color.FromRgb(92,116, 29),
                                                            Color.FromRgb(52, 114,123),
                                                            Color.FromRgb(79,55,104),
                                                            Color.FromRgb(97,130,252),
                                                            Color.FromRgb(250,87,58),
                                                            Color.FromRgb(51,179, 81),
                                                            Color.FromRgb(246, 181, 79),
                                                            Color.FromRgb(172, 140, 81),
                                                            Color.FromRgb(171, 209, 78),
                                                            Color.FromRgb(83, 198, 209),
                                                            Color.FromRgb(152,115, 190),
                                                            Color.FromRgb(166,200,255),
                                                            Color.FromRgb(255,154,136),
                                                            Color.FromRgb(100,227,129),
                                                            Color.FromRgb(252, 203, 126),
                                                            Color.FromRgb(203, 177, 129),
                                                            Color.FromRgb(213,238,109),
                                                            Color.FromRgb(120,227,237),
                                                            Color.FromRgb(199,161,237)
                                                        };

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SummaryViewModel"/> class
        /// </summary>
        /// <param name="summaryModel">An <see cref="IDataLoggingSummaryModel"/> containing summary data.</param>
        /// <param name="errorPresenter">An <see cref="IErrorPresenter"/> used to present errors.</param>
        public SummaryViewModel(IDataLoggingSummaryModel summaryModel, IErrorPresenter errorPresenter)
        {
            // Both arguments are required. Every property reads summaryModel, and child view
            // models receive errorPresenter.
            if (summaryModel == null)
            {
                throw new ArgumentNullException("summaryModel");
            }

            if (errorPresenter == null)
            {
                throw new ArgumentNullException("errorPresenter");
            }

            this.summaryModel = summaryModel;
            this.errorPresenter = errorPresenter;
            // The handler is attached before the synchronizer starts. That way the items added
            // during the first fill get their colours and subscriptions.
            logSummaries.CollectionChanged += HandleLogSummariesChanged;
            AddDependencies();
            // The synchronizer must exist before InitializeValues runs, because
            // RefreshIsValidEstimate reads the log summaries it fills.
            StartCollectionSynchronizers();
            InitializeValues();
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when Data log navigation has been requested. The request is handled at a higher level.
        /// </summary>
        public event EventHandler<DataLogNavigationRequestEventArgs> DataLogNavigationRequest;

        #endregion

        #region Properties

        /// <summary>
        /// Available colors for logs series
        /// </summary>
        public ReadOnlyCollection<Color> CustomColorPalette
        {
            get
            {
                // Each read returns a new read-only wrapper over the same list, so callers cannot
                // change the palette.
                return new ReadOnlyCollection<Color>(colorPalette);
            }
        }

        /// <summary>
        /// Gets number of configured Data logs
        /// </summary>
        public int ConfiguredLogCount
        {
            get
            {
                return this.summaryModel.ConfiguredLogCount;
            }
        }

        /// <summary>
        /// Gets number of configured enabled Data logs
        /// </summary>
        public int EnabledLogCount
        {
            get
            {
                return this.summaryModel.EnabledLogCount;
            }
        }

        /// <summary>
        /// Gets a value that indicates if the device is connected
        /// </summary>
        public bool IsOnline
        {
            get
            {
                return this.summaryModel.IsOnline;
            }
        }

        /// <summary>
        /// Gets the total Data log collection rate between all Data logs
        /// </summary>
        public int CollectionRate
        {
            get
            {
                return this.summaryModel.TotalCollectionRate;
            }
        }

        /// <summary>
        /// Gets the total log collection rate limit
        /// </summary>
        public int CollectionRateLimit
        {
            get
            {
                return this.summaryModel.ControllerLimitRate;
            }
        }

        /// <summary>
        /// Gets a value that indicates whether the summary report is valid.
        /// </summary>
        /// <remarks>
        /// If any data log is off, the report can be invalid.
        /// </remarks>
        public bool IsValidEstimate
        {
            get { return isValidEstimate; }
            private set
            {
                if (value == this.isValidEstimate)
                {
                    return;
                }

                this.isValidEstimate = value;
                OnPropertyChanged(() => this.IsValidEstimate);
            }
        }

        /// <summary>
        /// Gets the percentage of the total controller storage capacity that has been reserved. 
        /// A value of 0 represents that the total reserved value is 0, 
        /// whereas -1 represents that the information is unavailable. 
        /// </summary>
        public double ReservedStorage
        {
            get
            {
                // Zero is checked before the capacity, so a zero total shows as 0 even when the
                // capacity is unknown or zero. A negative total, or a capacity of zero or less,
                // gives -1 for unavailable. Example: 250 reserved of 1000 capacity gives 25.0.
                if (this.summaryModel.TotalReservedStorage == 0)
                {
                    return 0;
                }

                // The capacity check also guards the division below against a zero divisor.
                if (this.summaryModel.TotalReservedStorage < 0 || this.summaryModel.ControllerStorageCapacity <= 0)
                {
                    return -1;
                }

                // Multiplying by 100.0 first forces floating-point division, so integer values are
                // not truncated. 1 of 3 gives about 33.33, not 0.
                return 100.0 * this.summaryModel.TotalReservedStorage / this.summaryModel.ControllerStorageCapacity;
            }
        }

        /// <summary>
        /// Gets the percentage of the total controller storage capacity that has been used. 
        /// A value of 0 represents that the total reserved value is 0, 
        /// whereas -1 represents that the information is unavailable. 
        /// </summary>
        public double UsedStorage
        {
            get
            {
                // Same rules as ReservedStorage: 0 for a zero total, -1 for a negative total or a
                // capacity of zero or less. Example: 300 used of 1200 gives 25.0.
                if (this.summaryModel.TotalUsedStorage == 0)
                {
                    return 0;
                }

                if (this.summaryModel.TotalUsedStorage < 0 || this.summaryModel.ControllerStorageCapacity <= 0)
                {
                    return -1;
                }

                return 100.0 * this.summaryModel.TotalUsedStorage / this.summaryModel.ControllerStorageCapacity;
            }
        }

        /// <summary>
        /// Gets the percentage of the total controller storage capacity that is available. 
        /// A value of 0 represents that the total reserved value is 0, 
        /// whereas -1 represents that the information is unavailable. 
        /// </summary>
        public double AvailableStorage
        {
            get
            {
                // Same rules as the other storage percentages, applied to the available storage
                // the model reports.
                if (this.summaryModel.AvailableStorage == 0)
                {
                    return 0;
                }

                if (this.summaryModel.AvailableStorage < 0
                    || this.summaryModel.ControllerStorageCapacity <= 0)
                {
                    return -1;
                }

                return 100.0 * this.summaryModel.AvailableStorage / this.summaryModel.ControllerStorageCapacity;
            }
        }

        /// <summary>
        /// Gets an error message information about the Available Storage property.
        /// </summary>
        public string AvailableStorageErrorMessage
        {
            get { return this.availableStorageErrorMessage; }
            private set
            {
                if (value == this.availableStorageErrorMessage)
                {
                    return;
                }

                this.availableStorageErrorMessage = value;
                OnPropertyChanged(() => this.AvailableStorageErrorMessage);
            }
        }

        /// <summary>
        /// Gets the error level of the available storage.
        /// </summary>
        public ErrorLevel AvailableStorageErrorLevel
        {
            get { return this.availableStorageErrorLevel; }
            private set
            {
                if (value == this.availableStorageErrorLevel)
                {
                    return;
                }

                this.availableStorageErrorLevel = value;
                OnPropertyChanged(() => this.AvailableStorageErrorLevel);
            }
        }

        /// <summary>
        /// Gets the percentage of allotted rate for log collection. 
        /// The total log collection rate expressed as a percentage of the Data logging capacity.
        /// A value of 0 represents that the total reserved value is 0, 
        /// whereas -1 represents that the information is unavailable. 
        /// </summary>
        public double AllottedCapacity
        {
            get
            {
                // Zero rate gives 0 even when the limit is unknown. A negative rate or a limit of
                // zero or less gives -1. Example: a rate of 150 against a limit of 600 gives 25.0.
                if (this.summaryModel.TotalCollectionRate == 0)
                {
                    return 0;
                }

                if (this.summaryModel.TotalCollectionRate < 0 || this.summaryModel.ControllerLimitRate <= 0)
                {
                    return -1;
                }

                return 100.0 * this.summaryModel.TotalCollectionRate / this.summaryModel.ControllerLimitRate;
            }
        }

        /// <summary>
        /// Gets the remaining collection rate available for Data logging. 
        /// This value will be shown as 0 if the available rate is a negative number. 
        /// </summary>
        public int AvailableRate
        {
            get
            {
                // Negative available rates are clamped to 0 for display. AvailableCapacity below
                // still returns -1 for the same input.
                return this.summaryModel.AvailableRate >= 0 ? this.summaryModel.AvailableRate : 0;
            }
        }

        /// <summary>
        /// Gets the percentage of the rate available for log collection. 
        /// A value of 0 represents that the total reserved value is 0, 
        /// whereas -1 represents that the information is unavailable. 
        /// </summary>
        public double AvailableCapacity
        {
            get
            {
                // Unlike AvailableRate, a negative available rate is not clamped here and is
                // reported as -1. Example: 450 available of 600 gives 75.0.
                if (this.summaryModel.AvailableRate == 0)
                {
                    return 0;
                }

                if (this.summaryModel.AvailableRate < 0 || this.summaryModel.ControllerLimitRate <= 0)
                {
                    return -1;
                }

                return 100.0 * this.summaryModel.AvailableRate / this.summaryModel.ControllerLimitRate;
            }
        }

        /// <summary>
        /// Gets an error message about the Available Rate property.
        /// </summary>
        public string AvailableRateErrorMessage
        {
            get { return this.availableRateErrorMessage; }
            private set
            {
                if (value == this.availableRateErrorMessage)
                {
                    return;
                }

                this.availableRateErrorMessage = value;
                OnPropertyChanged(() => this.AvailableRateErrorMessage);
            }
        }

        /// <summary>
        /// Gets the error level of the available rate.
        /// </summary>
        public ErrorLevel AvailableRateErrorLevel
        {
            get { return this.availableRateErrorLevel; }
            private set
            {
                if (value == this.availableRateErrorLevel)
                {
                    return;
                }

                this.availableRateErrorLevel = value;
                OnPropertyChanged(() => this.AvailableRateErrorLevel);
            }
        }

        /// <summary>
        /// Gets a collection of <see cref="IStatusViewModel"/> view models that are children view models contained in the summary report.
        /// </summary>
        public ReadOnlyObservableCollection<IStatusViewModel> LogSummaries
        {
            get
            {
                // One wrapper is made and reused. Callers see live changes but cannot change the
                // collection.
                if (this.logSummariesReadOnly == null)
                {
                    this.logSummariesReadOnly = new ReadOnlyObservableCollection<IStatusViewModel>(this.logSummaries);
                }

                return this.logSummariesReadOnly;
            }
        }

        /// <summary>
        /// Gets or sets the selected log summary. This property also mirror in the ListView to keep the Selected Data Collection Log synchronized.
        /// </summary>
        public IStatusViewModel SelectedLogSummary
        {
            get
            {
                return this.selectedSummary;
            }

            set
            {
                // The check against LogSummaries uses the current collection. A value that is not
                // present, null included, clears the selection rather than keeping the old one.
                if (this.selectedSummary == value)
                {
                    return;
                }

                // we only allow items which exist in the log summaries collection
                if (!this.LogSummaries.Contains(value))
                {
                    this.selectedSummary = null;
                }
                else
                {
                    this.selectedSummary = value;
                }

                // The change is raised even when a missing value leaves the field unchanged, for
                // example when it was already null. This keeps the bound view in step with the
                // stored selection.
                OnPropertyChanged(PropertyHelper.ExpressionToPropertyName(() => this.SelectedLogSummary));
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// When a Dispose() method is called, the Dispose(Boolean) overridden method if the Dispose() method
        /// is called on an instance of a class or a structure inside an instance of a class that implements the
        /// IDisposable interface the Dispose(Boolean) overridden method if is overridden in a derived class.
        ///</summary>
        protected override void OnDispose()
        {
            // Synchronizing is stopped first so that no item is added while handlers are being
            // detached below.
            this.logSummariesSynchronizer.StopSynchronizing();
            // The collection handler is removed before the items, so later changes no longer reach
            // this view model.
            this.logSummaries.CollectionChanged -= HandleLogSummariesChanged;
            foreach (var logSummary in this.logSummaries)
            {
                // Each child's handlers are detached so a child that lives on does not keep this
                // view model alive or call into it after disposal.
                logSummary.PropertyChanged -= HandleLogSummaryPropertyChanged;
                logSummary.NavigationToConfigurationRequested -= HandleNavigationRequest;
                logSummary.Dispose();
            }

            base.OnDispose();
        }

        private void HandleLogSummariesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Colours and the validity flag are recomputed before the per-item subscriptions below
            // are changed. Every change to the collection can shift positions, so all brushes are
            // reassigned, not only those of new items.
            AssignColorBrushesToLogSummaries();
            RefreshIsValidEstimate();

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (IStatusViewModel statusVM in e.NewItems)
                    {
                        statusVM.PropertyChanged += HandleLogSummaryPropertyChanged;
                        statusVM.NavigationToConfigurationRequested += HandleNavigationRequest;
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (IStatusViewModel statusVM in e.OldItems)
                    {
                        statusVM.PropertyChanged -= HandleLogSummaryPropertyChanged;
                        statusVM.NavigationToConfigurationRequested -= HandleNavigationRequest;
                    }

                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (IStatusViewModel statusVM in e.NewItems)
                    {
                        statusVM.PropertyChanged += HandleLogSummaryPropertyChanged;
                        statusVM.NavigationToConfigurationRequested += HandleNavigationRequest;
                    }

                    foreach (IStatusViewModel statusVM in e.OldItems)
                    {
                        statusVM.PropertyChanged -= HandleLogSummaryPropertyChanged;
                        statusVM.NavigationToConfigurationRequested -= HandleNavigationRequest;
                    }

                    break;
                // A reset carries no old items, so no handlers can be removed here. Handlers are
                // attached to every item still in the collection. If an item was already
                // subscribed it gets a second handler, and its events are then handled twice.
                case NotifyCollectionChangedAction.Reset:
                    var sourceCollection = sender as ObservableCollection<IStatusViewModel>;
                    if (sourceCollection != null)
                    {
                        foreach (IStatusViewModel statusVM in sourceCollection)
                        {
                            statusVM.PropertyChanged += HandleLogSummaryPropertyChanged;
                            statusVM.NavigationToConfigurationRequested += HandleNavigationRequest;
                        }
                    }

                    break;
                // Move is not handled and throws, so the synchronizer must never move items within
                // this collection.
                default:
                    throw new InvalidOperationException("Only Add / Remove / Replace / Reset are supported operations on this collection.");
            }
        }

        private void HandleLogSummaryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var statusVM = (IStatusViewModel)sender;
            // Only the two child properties read by RefreshIsValidEstimate trigger a recheck.
            // Other property changes are ignored to avoid needless work.
            if (e.PropertyName == PropertyHelper.ExpressionToPropertyName(() => statusVM.AllottedCapacity)
                || e.PropertyName == PropertyHelper.ExpressionToPropertyName(() => statusVM.StorageReservedOfTotal))
            {
                RefreshIsValidEstimate();
            }
        }

        private void HandleNavigationRequest(object sender, EventArgs e)
        {
            var datalog = sender as IStatusViewModel;
            if (datalog == null)
            {
                return;
            }

            // Only requests from logs still in this summary are forwarded. A stale item that
            // raises an event after removal is ignored.
            if (!this.LogSummaries.Contains(datalog))
            {
                return;
            }

            // Navigation is passed on by log name and always asks for the Properties view.
            OnDataLogNavigationRequested(new DataLogNavigationRequestEventArgs(datalog.Name, DataLogNavigationRequestType.Properties));
        }

        private void OnDataLogNavigationRequested(DataLogNavigationRequestEventArgs args)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the check and the call cannot cause a null call.
            var handler = this.DataLogNavigationRequest;
            handler?.Invoke(this, args);
        }

        private void AssignColorBrushesToLogSummaries()
        {
            for (int i = 0; i < this.LogSummaries.Count; i++)
            {
                // Colours start at palette index 1, so the first log never gets the white entry at
                // index 0. With 33 entries, log 0 gets entry 1 and log 31 gets entry 32. Log 32
                // wraps to entry 0 and gets white. Colours follow the position in the list, so any
                // add, remove or reset can recolour every later log.
                this.LogSummaries[i].ColorBrush = new SolidColorBrush(colorPalette[(i+1) % colorPalette.Count]);
            }
        }

        /// <summary>
        /// Refreshes the value for <see cref="IsValidEstimate"/> based on the condition of the DAQ scheduler and all children data logs.
        /// </summary>
        private void RefreshIsValidEstimate()
        {
            // When the device is online the estimate is always valid, whatever the child logs
            // report.
            if (IsOnline)
            {
                IsValidEstimate = true;
                return;
            }

            // Offline, one child with a negative allotted capacity or negative reserved storage
            // marks the whole estimate as invalid. Negative values mean the figure is unavailable.
            foreach (var logSummary in logSummaries)
            {
                if (logSummary.AllottedCapacity < 0 || logSummary.StorageReservedOfTotal < 0)
                {
                    IsValidEstimate = false;
                    return;
                }
            }

            IsValidEstimate = true;
        }

        private void RefreshAvailableStorageErrorMessage()
        {
            // The error is looked up by the name of the model's AvailableStorage property. With no
            // error info the message is empty.
            var errorInfo = this.summaryModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.summaryModel.AvailableStorage));
            this.AvailableStorageErrorMessage = errorInfo != null ? errorInfo.ToErrorHelpString() : string.Empty;
        }

        private void RefreshAvailableStorageErrorLevel()
        {
            var errorInfo = this.summaryModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.summaryModel.AvailableStorage));
            // With no error info the level falls back to NoError, so the level and the message
            // stay in step.
            this.AvailableStorageErrorLevel = errorInfo != null ? errorInfo.Severity : ErrorLevel.NoError;
        }

        private void RefreshAvailableRateErrorMessage()
        {
            // Same lookup as the storage case, keyed on the model's AvailableRate property.
            var errorInfo = this.summaryModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.summaryModel.AvailableRate));
            this.AvailableRateErrorMessage = errorInfo != null ? errorInfo.ToErrorHelpString() : string.Empty;
        }

        private void RefreshAvailableRateErrorLevel()
        {
            var errorInfo = this.summaryModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.summaryModel.AvailableRate));
            this.AvailableRateErrorLevel = errorInfo != null ? errorInfo.Severity : ErrorLevel.NoError;
        }

        /// <summary>
        /// Each derived property is listed once for every model property it reads. A percentage
        /// therefore depends on both its numerator and its divisor, and is raised again when either
        /// one changes.
        /// </summary>
        private void AddDependencies()
        {
            AddPropertyDependency(() => ConfiguredLogCount, this.summaryModel, () => summaryModel.ConfiguredLogCount);
            AddPropertyDependency(() => EnabledLogCount, this.summaryModel, () => summaryModel.EnabledLogCount);
            AddPropertyDependency(() => IsOnline, this.summaryModel, () => summaryModel.IsOnline);
            AddPropertyDependency(() => CollectionRate, this.summaryModel, () => summaryModel.TotalCollectionRate);
            AddPropertyDependency(() => CollectionRateLimit, this.summaryModel, () => summaryModel.ControllerLimitRate);
            AddPropertyDependency(() => ReservedStorage, this.summaryModel, () => this.summaryModel.TotalReservedStorage);
            AddPropertyDependency(() => ReservedStorage, this.summaryModel, () => summaryModel.ControllerStorageCapacity);
            AddPropertyDependency(() => UsedStorage, this.summaryModel, () => this.summaryModel.TotalUsedStorage);
            AddPropertyDependency(() => UsedStorage, this.summaryModel, () => summaryModel.ControllerStorageCapacity);
            AddPropertyDependency(() => AvailableStorage, this.summaryModel, () => summaryModel.AvailableStorage);
            AddPropertyDependency(() => AvailableStorage, this.summaryModel, () => summaryModel.ControllerStorageCapacity);
            AddPropertyDependency(() => AllottedCapacity, this.summaryModel, () => summaryModel.TotalCollectionRate);
            AddPropertyDependency(() => AllottedCapacity, this.summaryModel, () => summaryModel.ControllerLimitRate);
            AddPropertyDependency(() => AvailableRate, this.summaryModel, () => summaryModel.AvailableRate);
            AddPropertyDependency(() => AvailableCapacity, this.summaryModel, () => summaryModel.AvailableRate);
            AddPropertyDependency(() => AvailableCapacity, this.summaryModel, () => summaryModel.ControllerLimitRate);

            // Going online or offline changes whether child validity counts, so the estimate is
            // rechecked.
            AddActionDependency(RefreshIsValidEstimate, this.summaryModel, () => summaryModel.IsOnline);
            // The extra flags apply to the error refresh actions only. Their meaning lies in
            // AddActionDependency.
            AddActionDependency(RefreshAvailableRateErrorLevel, this.summaryModel, () => summaryModel.AvailableRate, false, true);
            AddActionDependency(RefreshAvailableRateErrorMessage, this.summaryModel, () => summaryModel.AvailableRate, false, true);
            AddActionDependency(RefreshAvailableStorageErrorLevel, this.summaryModel, () => summaryModel.AvailableStorage, false, true);
            AddActionDependency(RefreshAvailableStorageErrorMessage, this.summaryModel, () => summaryModel.AvailableStorage, false, true);
        }

        private void StartCollectionSynchronizers()
        {
            // Each model status gets a new StatusViewModel that shares this summary model and
            // error presenter. The synchronizer keeps logSummaries in step with DataLogStatuses in
            // one direction only.
            this.logSummariesSynchronizer = new OneWayCollectionSynchronizer<IDataLogStatusModel, IStatusViewModel>(
                        this.summaryModel.DataLogStatuses,
                        this.logSummaries,
                        (model) => new StatusViewModel(model, this.summaryModel, this.errorPresenter));

            this.logSummariesSynchronizer.StartSynchronizing();
        }

        private void InitializeValues()
        {
            // The action dependencies run only when something changes, so the initial state is
            // computed once here.
            RefreshIsValidEstimate();
            RefreshAvailableStorageErrorLevel();
            RefreshAvailableStorageErrorMessage();
            RefreshAvailableRateErrorLevel();
            RefreshAvailableRateErrorMessage();
        }

        #endregion
    }
}

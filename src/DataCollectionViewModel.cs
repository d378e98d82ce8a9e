/*
 * Backs the data-collection configuration page: most of its properties read and write straight
 * through to three injected models (data log, triggers, storage), while a few derived values (the
 * presampling and postsampling summary texts, whether those controls are enabled, and whether the
 * maximum capture count can be set) are recomputed whenever the model properties they depend on
 * change. The start and stop trigger expressions are special: while the user is editing one, typed
 * text is held in a per-expression cache and only pushed to the triggers model when editing ends.
 * A state selector turns the collection type and stop trigger type into an interface state for the
 * view. The constructor must register dependencies before computing the initial derived values.
 */
namespace Logix5000.DataLog.ViewModel {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using Logix5000.DataLog.ViewModel.Internal;
    using Logix5000.DataLog.ViewModel.Model;
    using FenlevioAutomation.RSLogix5000;

    /// <summary>
    /// The view model for configuring the behavior of the Data Collection instruction.
    /// </summary>
    public sealed class DataCollectionViewModel : ConfigPageViewModel, IDataCollectionViewModel {
        #region Fields

        /// <summary>
        /// Lowercase unit labels used only to word the presampling and postsampling summary texts.
        /// Unlike the lists offered for selection, this one also covers days, so a duration unit
        /// reported by the triggers model can still find a label when it is larger than any
        /// selectable unit.
        /// </summary>
        private static readonly List<PeriodUnitPair> TimePeriodUnits = new List<PeriodUnitPair> {
            new PeriodUnitPair(PeriodUnit.Microseconds, Properties.Resources.Period_Microseconds_Lowercase),
            new PeriodUnitPair(PeriodUnit.Milliseconds, Properties.Resources.Period_Milliseconds_Lowercase),
            new PeriodUnitPair(PeriodUnit.Seconds, Properties.Resources.Period_Seconds_Lowercase),
            new PeriodUnitPair(PeriodUnit.Minutes, Properties.Resources.Period_Minutes_Lowercase),
            new PeriodUnitPair(PeriodUnit.Hours, Properties.Resources.Period_Hours_Lowercase),
            new PeriodUnitPair(PeriodUnit.Days, Properties.Resources.Period_Days_Lowercase),
            new PeriodUnitPair(PeriodUnit.SamplingPeriods, Properties.Resources.Period_Samples_Lowercase),
        };

        /// <summary>
        /// Units offered for the presampling and postsampling quantities. It covers microseconds up
        /// to hours plus sampling periods, but not days.
        /// </summary>
        private static readonly List<PeriodUnitPair> PreAndPostPeriodUnits = new List<PeriodUnitPair> {
            new PeriodUnitPair(PeriodUnit.Microseconds, Properties.Resources.Period_Microseconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Milliseconds, Properties.Resources.Period_Milliseconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Seconds, Properties.Resources.Period_Seconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Minutes, Properties.Resources.Period_Minutes_Uppercase),
            new PeriodUnitPair(PeriodUnit.Hours, Properties.Resources.Period_Hours_Uppercase),
            new PeriodUnitPair(PeriodUnit.SamplingPeriods, Properties.Resources.Period_Samples_Uppercase),
        };

        /// <summary>
        /// Units offered for the sample period itself. It is limited to microseconds through
        /// minutes and has no sampling-period entry, because a period cannot be expressed in
        /// samples of itself.
        /// </summary>
        private static readonly List<PeriodUnitPair> DataLogSamplePeriodUnits = new List<PeriodUnitPair> {
            new PeriodUnitPair(PeriodUnit.Microseconds, Properties.Resources.Period_Microseconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Milliseconds, Properties.Resources.Period_Milliseconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Seconds, Properties.Resources.Period_Seconds_Uppercase),
            new PeriodUnitPair(PeriodUnit.Minutes, Properties.Resources.Period_Minutes_Uppercase),
        };

        /// <summary>
        /// Each pair couples an enumeration value with its localized display label, and the same
        /// instance is shared by every list that includes it.
        /// </summary>
        private static readonly SampleEventTypePair SampleEventPeriodic = new SampleEventTypePair(SampleEventType.Periodic, Properties.Resources.EventType_Periodic);
        private static readonly SampleEventTypePair SampleEventProgrammatic = new SampleEventTypePair(SampleEventType.Programmatic, Properties.Resources.EventType_Programmatic);
        
        /// <summary>
        /// Shared trigger type choices. The per-collection-type lists below are built from these
        /// three instances.
        /// </summary>
        private static readonly TriggerTypePair TriggerTypeNone = new TriggerTypePair(TriggerType.None, Properties.Resources.TriggerType_None);
        private static readonly TriggerTypePair TriggerTypeProgrammatic = new TriggerTypePair(TriggerType.Programmatic, Properties.Resources.TriggerType_Programmatic);
        private static readonly TriggerTypePair TriggerTypeBooleanExpression = new TriggerTypePair(TriggerType.BooleanExpression, Properties.Resources.TriggerType_Boolean);

        /// <summary>
        /// Continuous collection offers only "none" for both triggers, so neither trigger can be
        /// configured in that mode.
        /// </summary>
        private static readonly List<TriggerTypePair> ContinuousStartTriggerTypes = new List<TriggerTypePair> {
            TriggerTypeNone,
        };
        private static readonly List<TriggerTypePair> ContinuousStopTriggerTypes = new List<TriggerTypePair> {
            TriggerTypeNone,
        };

        /// <summary>
        /// Single-shot collection has no "none" start choice, so a single-shot log always has a
        /// start trigger. Its stop trigger, below, can only be "none".
        /// </summary>
        private static readonly List<TriggerTypePair> SingleShotStartTriggerTypes = new List<TriggerTypePair>
                                                                               {
                                                                                   TriggerTypeBooleanExpression,
                                                                                   TriggerTypeProgrammatic,
                                                                               };

        private static readonly List<TriggerTypePair> SingleShotStopTriggerTypes = new List<TriggerTypePair> {
            TriggerTypeNone,
        };

        /// <summary>
        /// Periodic collection allows every trigger type for both start and stop. Whether the stop
        /// trigger is "none" decides the interface state, postsampling availability and whether the
        /// capture count can be configured.
        /// </summary>
        private static readonly List<TriggerTypePair> PeriodicStartTriggerTypes = new List<TriggerTypePair>
                                                                         {
                                                                             TriggerTypeNone,
                                                                             TriggerTypeBooleanExpression,
                                                                             TriggerTypeProgrammatic,
                                                                         };

        private static readonly List<TriggerTypePair> PeriodicStopTriggerTypes = new List<TriggerTypePair>
                                                                        {
                                                                            TriggerTypeNone,
                                                                            TriggerTypeBooleanExpression,
                                                                            TriggerTypeProgrammatic,
                                                                        };

        /// <summary>
        /// Sample event choices are the same for every collection type.
        /// </summary>
        private static readonly List<SampleEventTypePair> DataLogSampleEventTypes = new List<SampleEventTypePair> {
            SampleEventPeriodic,
            SampleEventProgrammatic,
        };

        /// <summary>
        /// Maps the collection type (dependency key 1) and the stop trigger type (dependency key 2)
        /// to a ConfigurationInterfaceState. It is set up in InitializeStateSelector and disposed
        /// in OnDispose.
        /// </summary>
        private readonly StateSelector<ConfigurationInterfaceState, int> stateSelector = new StateSelector<ConfigurationInterfaceState, int>();

        /// <summary>
        /// True while the view reports that the matching trigger expression is being edited.
        /// Expression setters then write to the cache instead of the triggers model.
        /// </summary>
        private bool isUserEditingStartTrigger;
        private bool isUserEditingStopTrigger;
        /// <summary>
        /// Set when an edit has been cached but not yet pushed to the triggers model. While it is
        /// set, the expression getter returns the cached text rather than the model's value.
        /// </summary>
        private bool isCachedStartTriggerExpressionDirty;
        /// <summary>
        /// Holds the start expression being edited. It is seeded from the model when editing begins
        /// and written back when editing ends, if dirty.
        /// </summary>
        private string cachedStartTriggerExpression;
        private bool isCachedStopTriggerExpressionDirty;
        private string cachedStopTriggerExpression;
        /// <summary>
        /// The three models this page writes through to. They are assigned once in the constructor
        /// after null checks.
        /// </summary>
        private IDataLogModel dataLogModel;
        private IDataLogTriggersModel triggersModel;
        private IDataLogStorageModel storageModel;
        private IDataItemContext currentScope;
        /// <summary>
        /// Derived display values. They are kept in fields so their private setters can raise
        /// change notifications only when the value actually differs.
        /// </summary>
        private string presamplingText;
        private string postsamplingText;
        private bool isPresamplingEnabled;
        private bool isPostsamplingEnabled;
        private bool isMaxCapturesCountConfigurable;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCollectionViewModel"/> class.
        /// </summary>
        /// <param name="dataLogModel">The data log model</param>
        /// <param name="projectModel">The project model</param>
        /// <param name="triggersModel">The triggers model.</param>
        /// <param name="storageModel">The storage model</param>
        /// <param name="scope">The tag scope to be used when collecting data.</param>
        /// <param name="errorPresenter">The provider of the retry dialog.</param>
        /// <param name="committer">The collection viewmodel to commit the changes.</param>
        /// <param name="dirtyAggregator">The dirty state aggregator.</param>
        /// <param name="retrySynchronizationContext">Retrying synchronization property for operation.</param>
        public DataCollectionViewModel(IDataLogModel dataLogModel, IProjectModel projectModel, IDataLogTriggersModel triggersModel, IDataLogStorageModel storageModel, IDataItemContext scope, IRetryPresenter errorPresenter, ICommittable committer, IDirtyStateAggregator dirtyAggregator, RetryParameters retrySynchronizationContext)
            : base(dataLogModel, projectModel, committer, dirtyAggregator) {
            // The argument checks run after the base constructor has already received
            // dataLogModel, projectModel and committer. They guarantee that every model field used
            // by the property accessors and refresh methods is non-null.
            if (null == dataLogModel) {
                throw new ArgumentNullException("dataLogModel");
            }

            if (null == projectModel) {
                throw new ArgumentNullException("projectModel");
            }

            if (null == triggersModel) {
                throw new ArgumentNullException("triggersModel");
            }

            if (null == storageModel) {
                throw new ArgumentNullException("storageModel");
            }

            if (null == scope) {
                throw new ArgumentNullException("scope");
            }

            if (null == errorPresenter) {
                throw new ArgumentNullException("errorPresenter");
            }

            if (null == committer) {
                throw new ArgumentNullException("committer");
            }

            if (null == retrySynchronizationContext) {
                throw new ArgumentNullException("retrySynchronizationContext");
            }

            // Fields must be assigned before AddDependencies and InitializeStateSelector, because
            // both capture these models in lambdas and register against them.
            this.dataLogModel = dataLogModel;
            this.triggersModel = triggersModel;
            this.storageModel = storageModel;
            this.currentScope = scope;
            this.ErrorPresenter = errorPresenter;

            // Dependencies are registered before the initial values are computed, so changes to
            // the models after this point keep the derived values current.
            this.AddDependencies();

            this.InitializeStateSelector();

            // The refresh methods are otherwise only invoked through the action dependencies
            // registered above. This initial pass makes the texts and flags reflect the models'
            // starting configuration rather than field defaults (null text, false flags).
            this.RetrySynchronizationContext = retrySynchronizationContext;

            // initialize the values
            this.InitializeValues();
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the provider of retry dialog when synchronization against controller fails
        /// </summary>
        public IRetryPresenter ErrorPresenter { get; private set; }

        /// <summary>
        /// Gets the retry context needed for retry when synchronization against controller fails
        /// </summary>
        public RetryParameters RetrySynchronizationContext { get; private set; }

        /// <summary>
        /// Gets the current interface state as determined by the state selector model.
        /// </summary>
        public ConfigurationInterfaceState InterfaceState {
            // Reads the state selected from the conditions registered in InitializeStateSelector.
            // Changes to it are announced through the selector's PropertyChanged handler.
            get { return this.stateSelector.State; }
        }

        /// <summary>
        /// Gets or sets the sample event.
        /// </summary>
        public SampleEventType SampleEvent {
            // Simple pass-through to the data log model. The matching change notification comes
            // from the property dependency registered in AddDependencies.
            get { return this.dataLogModel.SampleEventType; }
            set { this.dataLogModel.SampleEventType = value; }
        }

        /// <summary>
        /// Gets the collection type.
        /// </summary>
        public DataCollectionType CollectionType {
            // Read-only here. It drives the trigger type lists, the enabled flags, the
            // capture-count flag and the interface state.
            get { return this.dataLogModel.DataCollectionType; }
        }

        /// <summary>
        /// Gets or sets the sample period quantity.
        /// </summary>
        public int Period {
            // Quantity and unit are stored separately. SamplePeriodUnits lists the units the view
            // may offer for this value.
            get { return this.dataLogModel.SamplePeriodQuantity; }
            set { this.dataLogModel.SamplePeriodQuantity = value; }
        }

        /// <summary>
        /// Gets or sets the sample period unit.
        /// </summary>
        public PeriodUnit PeriodUnit {
            get { return this.dataLogModel.SamplePeriodUnit; }
            set { this.dataLogModel.SamplePeriodUnit = value; }
        }

        /// <summary>
        /// Gets or sets the presampling quantity.
        /// </summary>
        public int PresamplingQuantity {
            // Presampling and postsampling quantity and unit pass straight to the triggers model.
            // The summary texts are driven by the model's derived duration and sample-count
            // properties instead.
            get { return this.triggersModel.PresamplingQuantity; }
            set { this.triggersModel.PresamplingQuantity = value; }
        }

        /// <summary>
        /// Gets or sets the presampling unit.
        /// </summary>
        public PeriodUnit PresamplingUnit {
            get { return this.triggersModel.PresamplingUnit; }
            set { this.triggersModel.PresamplingUnit = value; }
        }

        /// <summary>
        /// Gets or sets the postsampling quantity.
        /// </summary>
        public int PostsamplingQuantity {
            get { return this.triggersModel.PostsamplingQuantity; }
            set { this.triggersModel.PostsamplingQuantity = value; }
        }

        /// <summary>
        /// Gets or sets the postsampling unit.
        /// </summary>
        public PeriodUnit PostsamplingUnit {
            get { return this.triggersModel.PostsamplingUnit; }
            set { this.triggersModel.PostsamplingUnit = value; }
        }

        /// <summary>
        /// Gets or sets the start trigger type.
        /// </summary>
        public TriggerType StartTriggerType {
            // Changing the trigger type triggers refreshes of the presampling, postsampling and
            // capture-count flags through the action dependencies. A stop type change also feeds
            // the state selector.
            get { return this.triggersModel.StartTriggerType; }
            set { this.triggersModel.StartTriggerType = value; }
        }

        /// <summary>
        /// Gets or sets the start trigger expression value.
        /// </summary>
        public string StartTriggerExpression {
            // A pending (dirty) cached edit wins over the model value, so the view keeps showing
            // what the user typed until editing ends.
            get { return this.isCachedStartTriggerExpressionDirty ? this.cachedStartTriggerExpression : this.triggersModel.StartTriggerExpression; }
            set {
                // While editing, each keystroke only marks the page dirty and updates the cache.
                // The triggers model is untouched until IsUserEditingStartTrigger is set back to
                // false.
                if (this.IsUserEditingStartTrigger) {
                    this.IsGuiDirty = true;
                    this.cachedStartTriggerExpression = value;
                    this.isCachedStartTriggerExpressionDirty = true;
                }
                else {
                    // Outside of an edit session, values go directly to the triggers model.
                    this.triggersModel.StartTriggerExpression = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the stop trigger type.
        /// </summary>
        public TriggerType StopTriggerType {
            get { return this.triggersModel.StopTriggerType; }
            set { this.triggersModel.StopTriggerType = value; }
        }

        /// <summary>
        /// Gets or sets the stop trigger expression value.
        /// </summary>
        public string StopTriggerExpression {
            // Mirrors StartTriggerExpression, using the separate stop-trigger cache and flags so
            // the two expressions can be edited independently.
            get { return this.isCachedStopTriggerExpressionDirty ? this.cachedStopTriggerExpression : this.triggersModel.StopTriggerExpression; }
            set {
                if (this.IsUserEditingStopTrigger) {
                    this.IsGuiDirty = true;
                    this.cachedStopTriggerExpression = value;
                    this.isCachedStopTriggerExpressionDirty = true;
                }
                else {
                    this.triggersModel.StopTriggerExpression = value;
                }
            }
        }

        /// <summary>
        /// Gets prompt presampling text.
        /// </summary>
        public string PresamplingText {
            get { return this.presamplingText; }

            private set {
                // Skipping equal values avoids redundant PropertyChanged events, because the
                // refresh methods assign these texts on every dependent model change.
                if (value == this.presamplingText) {
                    return;
                }

                this.presamplingText = value;
                this.OnPropertyChanged(() => this.PresamplingText);
            }
        }

        /// <summary>
        /// Gets prompt postsampling text.
        /// </summary>
        public string PostsamplingText {
            get { return this.postsamplingText; }

            private set {
                if (value == this.postsamplingText) {
                    return;
                }

                this.postsamplingText = value;
                this.OnPropertyChanged(() => this.PostsamplingText);
            }
        }

        /// <summary>
        /// Gets whether the presampling controls are enabled.
        /// </summary>
        public bool IsPresamplingEnabled {
            get { return this.isPresamplingEnabled; }

            private set {
                if (value == this.isPresamplingEnabled) {
                    return;
                }

                this.isPresamplingEnabled = value;
                this.OnPropertyChanged(() => this.IsPresamplingEnabled);
            }
        }

        /// <summary>
        /// Gets whether the postsampling controls are enabled.
        /// </summary>
        public bool IsPostsamplingEnabled {
            get { return this.isPostsamplingEnabled; }

            private set {
                if (value == this.isPostsamplingEnabled) {
                    return;
                }

                this.isPostsamplingEnabled = value;
                this.OnPropertyChanged(() => this.IsPostsamplingEnabled);
            }
        }

        /// <summary>
        /// Gets the sample period units.
        /// </summary>
        public ReadOnlyCollection<PeriodUnitPair> SamplePeriodUnits {
            // Each read wraps the shared static list in a new read-only wrapper. Callers cannot
            // modify the list, but they get a different collection instance each time.
            get { return new ReadOnlyCollection<PeriodUnitPair>(DataCollectionViewModel.DataLogSamplePeriodUnits); }
        }

        /// <summary>
        /// Gets the presample and post sample period units.
        /// </summary>
        public ReadOnlyCollection<PeriodUnitPair> PrePostPeriodUnits {
            get { return new ReadOnlyCollection<PeriodUnitPair>(DataCollectionViewModel.PreAndPostPeriodUnits); }
        }

        /// <summary>
        /// Gets the available start trigger types.
        /// </summary>
        public ReadOnlyCollection<TriggerTypePair> StartTriggerTypes {
            get {
                // Chooses the start trigger list for the current collection type. The view is
                // notified to re-read it whenever DataCollectionType changes, through the
                // dependency registered in AddDependencies.
                switch (this.dataLogModel.DataCollectionType) {
                    case DataCollectionType.Continuous:
                        return new ReadOnlyCollection<TriggerTypePair>(DataCollectionViewModel.ContinuousStartTriggerTypes);
                    case DataCollectionType.SingleShot:
                        return new ReadOnlyCollection<TriggerTypePair>(DataCollectionViewModel.SingleShotStartTriggerTypes);
                    case DataCollectionType.Periodic:
                        return new ReadOnlyCollection<TriggerTypePair>(DataCollectionViewModel.PeriodicStartTriggerTypes);
                    default:
                        break;
                }

                // Reached only for a collection type other than the three handled above, in which
                // case no list is offered.
                return null;
            }
        }

        /// <summary>
        /// Gets the available stop trigger types.
        /// </summary>
        public ReadOnlyCollection<TriggerTypePair> StopTriggerTypes {
            get {
                switch (this.dataLogModel.DataCollectionType) {
                    case DataCollectionType.Continuous:
                        return new ReadOnlyCollection<TriggerTypePair>(DataCollectionViewModel.ContinuousStopTriggerTypes);
                    case DataCollectionType.SingleShot:
                        return new ReadOnlyCollection<TriggerTypePair>(DataCollectionViewModel.SingleShotStopTriggerTypes);
                    case DataCollectionType.Periodic:
                        return new ReadOnlyCollection<TriggerTypePair>(DataCollectionViewModel.PeriodicStopTriggerTypes);
                    default:
                        break;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the available sample event types.
        /// </summary>
        public ReadOnlyCollection<SampleEventTypePair> SampleEventTypes {
            get { return new ReadOnlyCollection<SampleEventTypePair>(DataCollectionViewModel.DataLogSampleEventTypes); }
        }

        /// <summary>
        /// Gets the help file topic for the CPV's instruction.
        /// </summary>
        public override string HelpTopic {
            get { return "19533"; }
        }

        /// <summary>
        /// Gets whether the max collections count is configurable.
        /// </summary>
        public bool IsMaxCapturesCountConfigurable {
            get { return this.isMaxCapturesCountConfigurable; }

            private set {
                // Compares against the property getter, which returns the same backing field, so a
                // repeated value raises no event.
                if (value == this.IsMaxCapturesCountConfigurable) {
                    return;
                }

                this.isMaxCapturesCountConfigurable = value;
                this.OnPropertyChanged(() => this.IsMaxCapturesCountConfigurable);
            }
        }

        /// <summary>
        /// Gets or sets and maintains the configured value of maxmimum captures count.
        /// </summary>
        public int MaxCapturesCount {
            // Pass-through to the storage model. The view can use IsMaxCapturesCountConfigurable
            // to decide whether this value is shown.
            get { return this.storageModel.MaxCapturesCount; }
            set { this.storageModel.MaxCapturesCount = value; }
        }

        /// <summary>
        /// Gets the current scope for User Tag Browser
        /// </summary>
        public IDataItemContext CurrentScope {
            get { return this.currentScope; }
        }

        /// <summary>
        /// Gets or sets whether the user is currently editing the start trigger expression.
        /// </summary>
        public bool IsUserEditingStartTrigger {
            get { return this.isUserEditingStartTrigger; }
            set {
                if (value == this.isUserEditingStartTrigger) {
                    return;
                }

                // Captures the currently visible expression (cache or model) so that, after the
                // switch, a change event is raised only if the visible text actually changed.
                string lastValue = this.StartTriggerExpression;

                if (value) {
                    // Entering edit mode seeds the cache with the model's value. The cache is not
                    // used for reads until a setter marks it dirty, but seeding keeps it
                    // consistent with the model.
                    this.cachedStartTriggerExpression = this.triggersModel.StartTriggerExpression;
                }
                else {
                    if (this.isCachedStartTriggerExpressionDirty) {
                        // Leaving edit mode commits a pending edit to the triggers model. For
                        // example, if the user typed "B" over "A", the model receives "B" here. If
                        // nothing was typed, the model is not written at all.
                        this.triggersModel.StartTriggerExpression = this.cachedStartTriggerExpression;
                    }
                }

                // The dirty flag is cleared on both transitions. A fresh edit session therefore
                // starts by reading the model, and a finished session reads the model that was
                // just updated.
                this.isCachedStartTriggerExpressionDirty = false;
                this.isUserEditingStartTrigger = value;

                // In the "A" to "B" example, the visible value was "B" before and after, so no
                // expression event is raised here. The model write above can still produce its own
                // notification through the registered dependency.
                if (lastValue != this.StartTriggerExpression) {
                    this.OnPropertyChanged(() => this.StartTriggerExpression);
                }

                this.OnPropertyChanged(() => this.IsUserEditingStartTrigger);
            }
        }

        /// <summary>
        /// Gets or sets whether the user is currently editing the stop trigger expression.
        /// </summary>
        public bool IsUserEditingStopTrigger {
            get { return this.isUserEditingStopTrigger; }
            set {
                if (value == this.isUserEditingStopTrigger) {
                    return;
                }

                // Same sequence as the start trigger: capture the visible value, seed or commit
                // the cache, clear the dirty flag, then notify only on a visible change.
                string lastValue = this.StopTriggerExpression;

                if (value) {
                    this.cachedStopTriggerExpression = this.triggersModel.StopTriggerExpression;
                }
                else {
                    // Only a dirty cache is pushed, so ending a session without typing leaves the
                    // stop expression in the triggers model unchanged.
                    if (this.isCachedStopTriggerExpressionDirty) {
                        this.triggersModel.StopTriggerExpression = this.cachedStopTriggerExpression;
                    }
                }

                this.isCachedStopTriggerExpressionDirty = false;
                this.isUserEditingStopTrigger = value;

                if (lastValue != this.StopTriggerExpression) {
                    this.OnPropertyChanged(() => this.StopTriggerExpression);
                }

                this.OnPropertyChanged(() => this.IsUserEditingStopTrigger);
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Gets the UI display name for this config tab.
        /// </summary>
        protected override string NakedDisplayName {
            get { return Properties.Resources.Collection_Title; }
        }

        /// <summary>
        /// Override to revert our expression caches before passing along to the triggers model.
        /// </summary>
        /// <param name="committer">The object issuing the event.</param>
        /// <param name="e">Event arguments.</param>
        protected override void OnPreviewCommitted(ICommittable committer, EventArgs e) {
            string lastValue;

            // The cache is overwritten with the model's value before the base class passes the
            // commit along. The pending-edit flag is not changed here, so while it stays set the
            // getter now returns the model's expression instead of the typed text.
            lastValue = this.StartTriggerExpression;
            this.cachedStartTriggerExpression = this.triggersModel.StartTriggerExpression;

            // Raises a change event only when that overwrite changed the visible text, for example
            // when an uncommitted edit "B" is replaced by the model's "A".
            if (lastValue != this.StartTriggerExpression) {
                this.OnPropertyChanged(() => this.StartTriggerExpression);
            }

            // Same treatment for the stop expression cache, done independently of the start
            // expression.
            lastValue = this.StopTriggerExpression;
            this.cachedStopTriggerExpression = this.triggersModel.StopTriggerExpression;

            if (lastValue != this.StopTriggerExpression) {
                this.OnPropertyChanged(() => this.StopTriggerExpression);
            }

            // Called last so that the base class's commit handling runs after both caches match
            // the triggers model.
            base.OnPreviewCommitted(committer, e);
        }

        /// <summary>
        /// Disposes of managed resources.
        /// </summary>
        protected override void OnDispose() {
            // The state selector is owned by this view model and is released before the base class
            // disposes its own resources.
            this.stateSelector.Dispose();

            base.OnDispose();
        }

        /// <summary>
        /// Updates the short presampling text that describes what will be collected based on the current configuration.
        /// </summary>
        private void RefreshPresamplingText() {
            string presamplingUnits = null;
            // Looks up the lowercase label for the model's presampling duration unit. If there is
            // no match, the label stays null and is replaced by an empty string in the formatted
            // text.
            PeriodUnitPair foundUnit = TimePeriodUnits.FirstOrDefault(pair => pair.Item1 == this.triggersModel.PresamplingDurationUnit);

            if (null != foundUnit) {
                presamplingUnits = foundUnit.Item2;
            }

            // Fetches error information for the presampling quantity and for the model's computed
            // duration quantity. The text is shown only when both are clear.
            ErrorInfo preSampleError = this.triggersModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.triggersModel.PresamplingQuantity));
            ErrorInfo preSampleDurationError = this.triggersModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.triggersModel.PresamplingDurationQuantity));

            // A zero quantity means no presampling, so the text is blanked. With, say, a nonzero
            // quantity and no errors, the resource format receives the model's sample count,
            // duration quantity and unit label, such as "days" when the duration unit is Days.
            if (0 != this.triggersModel.PresamplingQuantity && preSampleError.IsClear && preSampleDurationError.IsClear) {
                this.PresamplingText = string.Format(CultureInfo.InvariantCulture, Properties.Resources.Infotip_PreSampling, this.triggersModel.PresamplingSamples, this.triggersModel.PresamplingDurationQuantity, presamplingUnits ?? string.Empty);
            }
            else {
                // An error on either property also blanks the text, so a summary built from
                // invalid numbers is never shown.
                this.PresamplingText = string.Empty;
            }
        }

        /// <summary>
        /// Updates whether presampling controls should be enabled for editing.
        /// </summary>
        private void RefreshIsPresamplingEnabled() {
            // Presampling needs a start trigger. Continuous collection, and any other type, always
            // disables it. Because single-shot offers no "none" start choice, single-shot
            // presampling is enabled for any start type chosen from its list.
            switch (this.dataLogModel.DataCollectionType) {
                case DataCollectionType.Periodic:
                case DataCollectionType.SingleShot:
                    this.IsPresamplingEnabled = this.triggersModel.StartTriggerType != TriggerType.None;
                    break;
                default:
                    this.IsPresamplingEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Updates the short postsampling text that describes what will be collected based on the current configuration.
        /// </summary>
        private void RefreshPostsamplingText() {
            // Works like RefreshPresamplingText but for the postsampling properties. Its format
            // call uses the current culture where the presampling text uses the invariant culture.
            string postsamplingUnits = null;
            PeriodUnitPair foundUnit = TimePeriodUnits.FirstOrDefault(pair => pair.Item1 == this.triggersModel.PostsamplingDurationUnit);

            if (null != foundUnit) {
                postsamplingUnits = foundUnit.Item2;
            }

            ErrorInfo postSampleError = this.triggersModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.triggersModel.PostsamplingQuantity));
            ErrorInfo postSampleDurationError = this.triggersModel.GetErrorInfo(ErrorLevel.NoError, PropertyHelper.ExpressionToPropertyName(() => this.triggersModel.PostsamplingDurationQuantity));

            // Postsampling text appears only for a nonzero quantity with both the quantity and the
            // duration quantity free of errors. Otherwise it is empty.
            if (0 != this.triggersModel.PostsamplingQuantity && postSampleError.IsClear && postSampleDurationError.IsClear) {
                this.PostsamplingText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.Infotip_PostSampling, this.triggersModel.PostsamplingSamples, this.triggersModel.PostsamplingDurationQuantity, postsamplingUnits ?? string.Empty);
            }
            else {
                this.PostsamplingText = string.Empty;
            }
        }

        /// <summary>
        /// Updates whether postsampling controls should be enabled for editing.
        /// </summary>
        private void RefreshIsPostsamplingEnabled() {
            // Postsampling follows whichever trigger ends a capture: for single-shot the start
            // trigger decides it (single-shot has no stop trigger choice other than "none"), and
            // for periodic the stop trigger decides it.
            switch (this.dataLogModel.DataCollectionType) {
                case DataCollectionType.SingleShot:
                    this.IsPostsamplingEnabled = this.triggersModel.StartTriggerType != TriggerType.None;
                    break;
                case DataCollectionType.Periodic:
                    // For example, periodic collection with a Boolean-expression stop trigger
                    // enables postsampling, while periodic with stop "none" disables it.
                    this.IsPostsamplingEnabled = this.triggersModel.StopTriggerType != TriggerType.None;
                    break;
                default:
                    this.IsPostsamplingEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// Updates a flag indicateing if the max collections count pane should be visible.
        /// </summary>
        private void RefreshIsMaxCapturesCountConfigurable() {
            // Single-shot always allows a capture count. Periodic allows it only when a stop
            // trigger exists, which is the same stop-type condition the state selector uses for
            // StartStopTrigger.
            switch (this.dataLogModel.DataCollectionType) {
                case DataCollectionType.SingleShot:
                    this.IsMaxCapturesCountConfigurable = true;
                    break;
                case DataCollectionType.Periodic:
                    this.IsMaxCapturesCountConfigurable = (this.triggersModel.StopTriggerType != TriggerType.None);
                    break;
                default:
                    this.IsMaxCapturesCountConfigurable = false;
                    break;
            }
        }

        /// <summary>
        /// Sets up any property or action dependencies.
        /// </summary>
        private void AddDependencies() {
            // First, the properties
            this.AddPropertyDependency(() => this.CollectionType, this.dataLogModel, () => this.dataLogModel.DataCollectionType);
            // Each pairing links a view-model property to the model property it mirrors, so a
            // model change is re-announced under this class's property name.
            this.AddPropertyDependency(() => this.Period, this.dataLogModel, () => this.dataLogModel.SamplePeriodQuantity);
            this.AddPropertyDependency(() => this.PeriodUnit, this.dataLogModel, () => this.dataLogModel.SamplePeriodUnit);

            this.AddPropertyDependency(() => this.StartTriggerType, this.triggersModel, () => this.triggersModel.StartTriggerType);
            this.AddPropertyDependency(() => this.StartTriggerExpression, this.triggersModel, () => this.triggersModel.StartTriggerExpression);

            this.AddPropertyDependency(() => this.PresamplingQuantity, this.triggersModel, () => this.triggersModel.PresamplingQuantity);
            this.AddPropertyDependency(() => this.PresamplingUnit, this.triggersModel, () => this.triggersModel.PresamplingUnit);
            this.AddPropertyDependency(() => this.SampleEvent, this.dataLogModel, () => this.dataLogModel.SampleEventType);
            // These model properties have no matching view-model property. They are registered on
            // their own and are used by the action dependencies below to refresh the summary
            // texts.
            this.AddDependency(this.triggersModel, () => this.triggersModel.PresamplingDurationQuantity);
            this.AddDependency(this.triggersModel, () => this.triggersModel.PresamplingDurationUnit);
            this.AddDependency(this.triggersModel, () => this.triggersModel.PresamplingSamples);

            this.AddPropertyDependency(() => this.StopTriggerType, this.triggersModel, () => this.triggersModel.StopTriggerType);
            this.AddPropertyDependency(() => this.StopTriggerExpression, this.triggersModel, () => this.triggersModel.StopTriggerExpression);

            this.AddPropertyDependency(() => this.PostsamplingQuantity, this.triggersModel, () => this.triggersModel.PostsamplingQuantity);
            this.AddPropertyDependency(() => this.PostsamplingUnit, this.triggersModel, () => this.triggersModel.PostsamplingUnit);
            this.AddDependency(this.triggersModel, () => this.triggersModel.PostsamplingDurationQuantity);
            this.AddDependency(this.triggersModel, () => this.triggersModel.PostsamplingDurationUnit);
            this.AddDependency(this.triggersModel, () => this.triggersModel.PostsamplingSamples);

            this.AddPropertyDependency(() => this.MaxCapturesCount, this.storageModel, () => this.storageModel.MaxCapturesCount); // max collections size

            // The trigger type lists depend only on the collection type, so a collection type
            // change prompts the view to fetch a new list.
            this.AddPropertyDependency(() => this.StartTriggerTypes, this.dataLogModel, () => this.dataLogModel.DataCollectionType);
            this.AddPropertyDependency(() => this.StopTriggerTypes, this.dataLogModel, () => this.dataLogModel.DataCollectionType);

            // Next, the actions
            this.AddActionDependency(this.RefreshPresamplingText, this.triggersModel, () => this.triggersModel.PresamplingQuantity);
            // Each input of the presampling text (quantity, computed duration quantity and unit,
            // and sample count) triggers a refresh, because any of them can change the formatted
            // result.
            this.AddActionDependency(this.RefreshPresamplingText, this.triggersModel, () => this.triggersModel.PresamplingDurationQuantity);
            this.AddActionDependency(this.RefreshPresamplingText, this.triggersModel, () => this.triggersModel.PresamplingDurationUnit);
            this.AddActionDependency(this.RefreshPresamplingText, this.triggersModel, () => this.triggersModel.PresamplingSamples);
            this.AddActionDependency(this.RefreshPostsamplingText, this.triggersModel, () => this.triggersModel.PostsamplingQuantity);
            this.AddActionDependency(this.RefreshPostsamplingText, this.triggersModel, () => this.triggersModel.PostsamplingDurationQuantity);
            this.AddActionDependency(this.RefreshPostsamplingText, this.triggersModel, () => this.triggersModel.PostsamplingDurationUnit);
            this.AddActionDependency(this.RefreshPostsamplingText, this.triggersModel, () => this.triggersModel.PostsamplingSamples);
            // The enabled flags and the capture-count flag are refreshed on every input their
            // switch statements read, matching the conditions in the three Refresh methods.
            this.AddActionDependency(this.RefreshIsPresamplingEnabled, this.dataLogModel, () => this.dataLogModel.DataCollectionType);
            this.AddActionDependency(this.RefreshIsPresamplingEnabled, this.triggersModel, () => this.triggersModel.StartTriggerType);
            this.AddActionDependency(this.RefreshIsPostsamplingEnabled, this.dataLogModel, () => this.dataLogModel.DataCollectionType);
            this.AddActionDependency(this.RefreshIsPostsamplingEnabled, this.triggersModel, () => this.triggersModel.StartTriggerType);
            this.AddActionDependency(this.RefreshIsPostsamplingEnabled, this.triggersModel, () => this.triggersModel.StopTriggerType);
            this.AddActionDependency(this.RefreshIsMaxCapturesCountConfigurable, this.dataLogModel, () => this.dataLogModel.DataCollectionType);
            this.AddActionDependency(this.RefreshIsMaxCapturesCountConfigurable, this.triggersModel, () => this.triggersModel.StopTriggerType);
        }

        /// <summary>
        /// Initialize our state selector model.
        /// </summary>
        private void InitializeStateSelector() {
            // Registers the values the state conditions test. The integer keys 1 and 2 are what
            // CreateCondition refers to below.
            this.stateSelector.AddDependency(this.stateSelector.CreateDependency(1, this.dataLogModel, "DataCollectionType", () => this.dataLogModel.DataCollectionType));
            this.stateSelector.AddDependency(this.stateSelector.CreateDependency(2, this.triggersModel, "StopTriggerType", () => this.triggersModel.StopTriggerType));

            // Each state lists the conditions necessary for it. Continuous and SingleShot test
            // only the collection type.
            this.stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.Continuous, this.stateSelector.CreateCondition(1, v => (DataCollectionType)v == DataCollectionType.Continuous));
            this.stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.SingleShot, this.stateSelector.CreateCondition(1, v => (DataCollectionType)v == DataCollectionType.SingleShot));
            // Periodic collection is split by the stop trigger: a stop trigger other than "none"
            // maps to StartStopTrigger.
            this.stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartStopTrigger, this.stateSelector.CreateCondition(1, v => (DataCollectionType)v == DataCollectionType.Periodic));
            this.stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartStopTrigger, this.stateSelector.CreateCondition(2, v => (TriggerType)v != TriggerType.None));
            // Periodic with stop trigger "none" maps to StartTrigger. For example, Periodic with
            // stop None fails the second StartStopTrigger condition and meets both StartTrigger
            // conditions.
            this.stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartTrigger, this.stateSelector.CreateCondition(1, v => (DataCollectionType)v == DataCollectionType.Periodic));
            this.stateSelector.AddNecessaryCondition(ConfigurationInterfaceState.StartTrigger, this.stateSelector.CreateCondition(2, v => (TriggerType)v == TriggerType.None));
            // Any change reported by the selector is forwarded as an InterfaceState change, so the
            // view re-reads the state.
            this.stateSelector.PropertyChanged += (s, o) => this.OnPropertyChanged(() => this.InterfaceState);
        }

        /// <summary>
        /// Initializes the values derived from the current configuration.
        /// </summary>
        private void InitializeValues() {
            // Runs each refresh once in the same groups the dependencies use: presampling,
            // postsampling, then capture count. No refresh reads another's result, so the order
            // does not change the outcome.
            this.RefreshPresamplingText();
            this.RefreshIsPresamplingEnabled();

            this.RefreshPostsamplingText();
            this.RefreshIsPostsamplingEnabled();

            this.RefreshIsMaxCapturesCountConfigurable();
        }

        #endregion Methods
    }
}

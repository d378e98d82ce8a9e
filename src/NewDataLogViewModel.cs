namespace Logix5000.DataLog.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq.Expressions;
    using System.Windows.Input;
    using FenlevioAutomation.RSLogix5000;

    /// <summary>
    /// Expresses the user interface and validation logic for editing a new or existing <see cref="DataLog"/>.
    /// </summary>
    public sealed class NewDataLogViewModel : DataLogViewModel, INewDataLogViewModel
    {
        /// <summary>
        /// The order of these entries is the order the user sees the units offered; the same shared
        /// instance backs every view model.
        /// </summary>
        private static readonly Collection<PeriodUnitPair> DataLogSamplePeriodUnits =
            new Collection<PeriodUnitPair>
            {
                new PeriodUnitPair(PeriodUnit.Microseconds, Properties.Resources.Period_Microseconds_Uppercase),
                new PeriodUnitPair(PeriodUnit.Milliseconds, Properties.Resources.Period_Milliseconds_Uppercase),
                new PeriodUnitPair(PeriodUnit.Seconds, Properties.Resources.Period_Seconds_Uppercase),
                new PeriodUnitPair(PeriodUnit.Minutes, Properties.Resources.Period_Minutes_Uppercase)
            };

        /// <summary>
        /// Starts from the value read at construction and is written back only after a successful
        /// commit.
        /// </summary>
        private bool openConfigurationOnClose;
        private DataLogRegistry registry;

        private Model.IDataLogModel dataLogModel;
        private ICommittable committer;
        private IErrorPresenter errorPresenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewDataLogViewModel" /> class.
        /// </summary>
        /// <param name="dataLogModel">A <see cref="Model.IDataLogModel"/> interface to the model to edit.</param>
        /// <param name="errorPresenter">An <see cref="IErrorPresenter"/> interface for presenting error messages to the user.</param>
        /// <param name="committer">An <see cref="ICommittable"/> interface to the associated commit command.</param>
        /// <exception cref="ArgumentNullException">The value of one or more arguments is <see langword="null"/>.</exception>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Member", Justification = @"A literal is to be used for the name of the event.")]
        public NewDataLogViewModel(
            Model.IDataLogModel dataLogModel,
            IErrorPresenter errorPresenter,
            ICommittable committer)
            : base(committer)
        {
            if (dataLogModel == null)
            {
                throw new ArgumentNullException("dataLogModel");
            }

            if (errorPresenter == null)
            {
                throw new ArgumentNullException("errorPresenter");
            }

            if (committer == null)
            {
                throw new ArgumentNullException("committer");
            }

            // Fields are assigned only after every argument has been checked, so a rejected call
            // leaves nothing half-built.
            this.dataLogModel = dataLogModel;
            this.errorPresenter = errorPresenter;
            this.committer = committer;

            // Initialize service attributes.
            this.registry = new DataLogRegistry();

            // Initialize local properties and commands, then add dependencies.
            this.OpenConfigurationOnClose = this.registry.ReadOpenConfigOnCreate();
            // Dependencies are added before the commands exist, so the Commit command is null
            // until the next step runs.
            this.AddDependencies();
            this.InitializeCommands();
        }

        #region Events.
        /// <summary>
        /// An event that is raised just before a view model is committed.
        /// </summary>
        /// <remarks>
        /// <para>
        /// This event is specifically <b>not</b> part of the <see cref="IViewModel"/> interface.
        /// </para>
        /// <para>
        /// This event is provided for convenience to enable a view to perform certain actions
        /// prior to the model being committed and this view is therefore a UI-owner for the
        /// model. An example of such an action is control-owned data round-tripping that must
        /// occur just prior to a model being committed. This round-tripping must occur after any
        /// changes to data have occurred, but before committing has actually completed. Since
        /// the commit process may be initiated by control requests, breakpoints, or other events,
        /// there is not a single straightforward place for its occurrence. This event allows
        /// the view to be notified and to perform any required actions (including any extra
        /// validation) prior to the commit occurring.
        /// </para>
        /// </remarks>
        public event EventHandler<EventArgs> PreviewCommitted;
        #endregion

        /// <summary>
        /// Gets the command that implements the action required to commit the underlying 
        /// data log object.
        /// </summary>
        public ICommand Commit { get; private set; }

        #region INewDataLogViewModel Members
        /// <summary>
        /// Gets and sets the value of the data log name.
        /// </summary>
        public string Name
        {
            // Name, Description, Period and PeriodUnit hold no local state; the model is the
            // single owner of their values.
            get { return this.dataLogModel.Name; }
            set { this.dataLogModel.Name = value; }
        }

        /// <summary>
        /// Gets and sets the value of the data log description.
        /// </summary>
        public string Description
        {
            get { return this.dataLogModel.Description; }
            set { this.dataLogModel.Description = value; }
        }

        /// <summary>
        /// Gets and sets the value of the data log period quantity.
        /// </summary>
        public int Period
        {
            get { return this.dataLogModel.SamplePeriodQuantity; }
            set { this.dataLogModel.SamplePeriodQuantity = value; }
        }

        /// <summary>
        /// Gets and sets the value of the data log period unit.
        /// </summary>
        public PeriodUnit PeriodUnit
        {
            get { return this.dataLogModel.SamplePeriodUnit; }
            set { this.dataLogModel.SamplePeriodUnit = value; }
        }

        /// <summary>
        /// Gets the available period units from which the user can choose.
        /// </summary>
        public ReadOnlyCollection<PeriodUnitPair> SamplePeriodUnits
        {
            // Wraps the shared static list each time, so callers cannot add or remove units
            // through this property.
            get { return new ReadOnlyCollection<PeriodUnitPair>(NewDataLogViewModel.DataLogSamplePeriodUnits); }
        }

        /// <summary>
        /// Gets the maximum allowable length for data log names that users may enter.
        /// </summary>
        public int MaxNameLength
        {
            // Limits for the view to apply while the user types; nothing in this class enforces
            // them on the model.
            get { return DataLogServices.MaxNameLength; }
        }

        /// <summary>
        /// Gets the maximum allowable length for data log descriptions that users may enter.
        /// </summary>
        public int MaxDescriptionLength
        {
            get { return DataLogServices.MaxDescriptionLength; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the create data log configuration will be opened after committing occurs.
        /// </summary>
        /// <value>If <see langword="true"/>, the create data log configuration will be opened after create data committing occurs.</value>
        public bool OpenConfigurationOnClose
        {
            get
            {
                return this.openConfigurationOnClose;
            }

            set
            {
                // Skipping unchanged values keeps bindings from raising PropertyChanged when the
                // value has not moved.
                if (this.openConfigurationOnClose == value)
                {
                    return;
                }

                this.openConfigurationOnClose = value;
                this.OnPropertyChanged(() => this.OpenConfigurationOnClose);
            }
        }

        /// <summary>
        /// Gets the display name for this view model.
        /// </summary>
        /// <value>A display-appropriate name for this view model.</value>
        public string DisplayName
        {
            get { return Properties.Resources.NewDataLog_Title; }
        }

        /// <summary>
        /// Gets the help topic for this view model.
        /// </summary>
        /// <value>A help file-relative help topic URL fragment.</value>
        /// <remarks>
        /// This property may return <see langword="null"/> if no help topic is associated
        /// with this view model.
        /// </remarks>
        public string HelpTopic
        {
            get { return "19618"; }
        }
        #endregion

        /// <summary>
        /// Called when the view model is being disposed to release any contained resources.
        /// </summary>
        protected override void OnDispose()
        {
            base.OnDispose();
        }
        #region Implementation
        /// <summary>
        /// Presents an error to the user.
        /// </summary>
        /// <param name="generalErrorMessage">The associated general error message.</param>
        /// <param name="error">A <see cref="ErrorInfo"/> instance containing the error.</param>
        private void PresentError(string generalErrorMessage, ErrorInfo error)
        {
            string message;
            // A null or empty help message drops the trailing blank line and help text, giving two
            // lines instead of four.
            if (string.IsNullOrEmpty(error.HelpMessage))
            {
                message = string.Format(
                    CultureInfo.CurrentCulture,
                    "{0}\n{1}",
                    generalErrorMessage,
                    error.ErrorMessage);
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

            // The help topic of the error itself is passed on, not the topic of this dialog.
            this.errorPresenter.ReportError(
                message,
                MessageStyle.Error,
                error.HelpTopic);
        }
        #region Commit command callbacks.
        /// <summary>
        /// Implements the command that executes the action required to commit a data log.
        /// </summary>
        /// <param name="parameter">An optional parameter of type <see cref="CommitCommandExecuteParameter"/>
        /// passed to the command by the consumer..</param>
        private void ExecuteCommit(object parameter)
        {
            // A missing or wrongly typed parameter is replaced, so Handled and Error can still be
            // read after the commit runs.
            var actualParameter = parameter as CommitCommandExecuteParameter ?? new CommitCommandExecuteParameter();
            // Raised before the commit so the view can push pending control data into the model
            // first.
            this.OnPreviewCommitted(EventArgs.Empty);

            this.committer.Commit.Execute(actualParameter);

            // Handled means success; only then is the open-configuration choice remembered for
            // next time.
            if (actualParameter.Handled)
            {
                // On a successful commit, write the create log configuration setting to the registry.
                this.registry.WriteOpenConfigOnCreate(this.openConfigurationOnClose);
                return;
            }

            // A failed commit with no error attached still gets a generic unknown-error message.
            var error = actualParameter.Error ?? new ErrorInfo(
                string.Empty,
                Properties.Resources.Error_Unknown,
                string.Empty,
                string.Empty,
                ErrorLevel.Error);

            // Context is applied to the error before its text is shown.
            this.SetContext(error);

            // Uses the name as it stands after the failed commit, inside the general failure text.
            var generalErrorMessage = string.Format(
                CultureInfo.CurrentCulture,
                Properties.Resources.Error_CouldNotCreate,
                this.Name);

            this.PresentError(generalErrorMessage, error);
        }

        /// <summary>
        /// Raises the <see cref="PreviewCommitted"/> event.
        /// </summary>
        /// <param name="e">Data associated with this event.</param>
        private void OnPreviewCommitted(EventArgs e)
        {
            // Copies the delegate first so a handler removed on another thread cannot leave a null
            // between check and call.
            var handlers = this.PreviewCommitted;
            if (handlers != null)
            {
                handlers(this, e);
            }
        }
        #endregion
        #region Constructor utilities.
        /// <summary>
        /// Adds project-specific view model dependencies.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses",
            Justification = "The compiler sees the following method as an instantiation that it apparently cannot see.")]
        private void AddDependencies()
        {
            // Each entry makes a change to the model property raise change notification for the
            // matching view model property.
            this.AddPropertyDependency(() => this.Name, this.dataLogModel, () => this.dataLogModel.Name);
            this.AddPropertyDependency(() => this.Description, this.dataLogModel, () => this.dataLogModel.Description);
            this.AddPropertyDependency(() => this.Period, this.dataLogModel, () => this.dataLogModel.SamplePeriodQuantity);
            this.AddPropertyDependency(() => this.PeriodUnit, this.dataLogModel, () => this.dataLogModel.SamplePeriodUnit);
        }

        /// <summary>
        /// Initializes the default set of commands.
        /// </summary>
        private void InitializeCommands()
        {
            this.Commit = new RelayCommand(this.ExecuteCommit);
        }
        #endregion
        #endregion
    }
}

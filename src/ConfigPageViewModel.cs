namespace Logix5000.DataLog.ViewModel
{
    using System;
    using System.Globalization;

    using Logix5000.DataLog.ViewModel.Model;


    public abstract class ConfigPageViewModel : DataLogViewModel, IConfigPageViewModel
    {
        #region Constants and Fields

        /// <summary>
        /// The format to indicate that the given name's contents are dirty.
        /// Ex. "* Name"
        /// </summary>
        private const string DirtyMarkFormat = "* {0}";

        #endregion Constants and Fields

        #region Fields

        /// <summary>
        /// Specifies whether the values contained in this instance are editable.
        /// </summary>
        private bool isEditable;

        /// <summary>
        /// The data log model.
        /// </summary>
        private IDataLogModel dataLogModel;

        /// <summary>
        /// The project model.
        /// </summary>
        private IProjectModel projectModel;

        /// <summary>
        /// Aggregator of <see cref="IModel"/> dirty states.
        /// </summary>
        private IDirtyStateAggregator dirtyAggregator;

        #endregion Fields

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the ConfigPageViewModel class.
        /// </summary>
        /// <param name="dataLogModel">
        /// The data log model.
        /// </param>
        /// <param name="projectModel">
        /// Provides access to the <see cref="IProjectModel"/>.
        /// </param>
        /// <param name="committer">
        /// The committer.
        /// </param>
        /// <param name="dirtyAggregator">
        /// The dirty state aggregator.
        /// </param>
        /// <exception cref="ArgumentNullException">If any element is null.</exception>
        protected ConfigPageViewModel(
            IDataLogModel dataLogModel, IProjectModel projectModel, ICommittable committer, IDirtyStateAggregator dirtyAggregator)
            : base(committer)
        {
            if (dataLogModel == null)
            {
                throw new ArgumentNullException("dataLogModel");
            }

            if (projectModel == null)
            {
                throw new ArgumentNullException("projectModel");
            }

            if (committer == null)
            {
                throw new ArgumentNullException("committer");
            }

            if (dirtyAggregator == null)
            {
                throw new ArgumentNullException("dirtyAggregator");
            }

            this.dataLogModel = dataLogModel;
            this.projectModel = projectModel;
            this.dirtyAggregator = dirtyAggregator;
            // Any dirty change across aggregated models can change editability while online, so it
            // is recalculated on every aggregator notification.
            this.dirtyAggregator.DirtyStateChanged += (o, e) => this.RefreshIsEditable();
            // Dependencies are registered before the initial values are computed so later model
            // changes keep IsEditable current.
            this.AddDependencies();
            this.InitializeValues();
        }

        #endregion Constructors and Destructor

        #region Public Properties

        #region Help
        /// <summary>
        /// Gets the help topic used when opening help.
        /// </summary>
        public abstract string HelpTopic { get; }

        #endregion

        #region ConfigPage

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        public string DisplayName
        {
            get
            {
                // Example: with NakedDisplayName "Log1" and unsaved edits, the page title is "*
                // Log1".
                return !this.IsDirty ? this.NakedDisplayName : MarkDisplayNameDirty(this.NakedDisplayName);
            }
        }

        /// <summary>
        /// Gets the naked display name, without the dirty mark.
        /// </summary>
        protected abstract string NakedDisplayName { get; }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the values are editable.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                return this.isEditable;
            }

            protected set
            {
                if (this.isEditable == value)
                {
                    return;
                }

                this.isEditable = value;
                this.OnPropertyChanged(PropertyHelper.ExpressionToPropertyName(() => this.IsEditable));
            }
        }

        #region GetErrorInfo

        /// <summary>
        /// Gets any ErrorInfo, with a severity at least as high as the severity given.
        /// </summary>
        /// <param name="minSeverity">The minimum severity to report.</param>
        /// <returns>The first matching error, or null if there is none.</returns>
        public virtual ErrorInfo GetErrorInfo(ErrorLevel minSeverity)
        {
            return GetErrorInfoFromModel(minSeverity);
        }

        #endregion

        #endregion Public Properties

        #region Methods

        /// <summary>
        /// Notifies of property value change.
        /// </summary>
        /// <param name="propertyName">
        /// The property that changed.
        /// </param>
        protected override void OnPropertyChanged(string propertyName)
        {
            // DisplayName depends on IsDirty, so every IsDirty notification also raises one for
            // DisplayName.
            if (PropertyHelper.ExpressionToPropertyName(() => this.IsDirty) == propertyName)
            {
                this.OnPropertyChanged(() => this.DisplayName);
            }

            base.OnPropertyChanged(propertyName);
        }

        /// <summary>
        /// Marks a given display name as dirty.
        /// </summary>
        /// <param name="displayName">The name to mark as dirty.</param>
        /// <returns>The dirty marked version of the given display name.</returns>
        private static string MarkDisplayNameDirty(string displayName)
        {
            // A null name becomes an empty string, giving "* ".
            return String.Format(CultureInfo.CurrentCulture, DirtyMarkFormat, displayName ?? String.Empty);
        }
        
        /// <summary>
        /// Calculates if the Data Log instance can be edited, and notifies of any changes.
        /// </summary>
        private void RefreshIsEditable()
        {
            // Editable only if the user may modify it and either the project is offline, the data
            // log is disabled, or something other than this data log's Tags property is already
            // dirty.
            this.IsEditable = this.dataLogModel.CanUserModify &&
                      (!this.projectModel.IsOnline || !this.dataLogModel.IsEnabled ||
                       this.dirtyAggregator.GetIsAnythingDirtyExcluding(
                           this.dataLogModel.InstanceId, PropertyHelper.ExpressionToPropertyName(() => this.dataLogModel.Tags)));
        }

        /// <summary>
        /// Adds the dependencies for this view model.
        /// </summary>
        private void AddDependencies()
        {
            // The flags left out are on, so the refresh runs on value, validation and dirty changes.
            this.AddActionDependency(this.RefreshIsEditable, this.dataLogModel, () => this.dataLogModel.CanUserModify, true);
            this.AddActionDependency(this.RefreshIsEditable, this.dataLogModel, () => this.dataLogModel.IsEnabled, true);
            this.AddActionDependency(this.RefreshIsEditable, this.projectModel, () => this.projectModel.IsOnline, true);
        }

        /// <summary>
        /// Calculates initial view model state.
        /// </summary>
        private void InitializeValues()
        {
            this.RefreshIsEditable();
        }
        #endregion Methods
    }
}

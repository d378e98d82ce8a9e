using System;
using System.Linq.Expressions;
using Logix5000.DataLog.ViewModel.Model;
using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// Represents a tag as a concrete data type.
    /// </summary>
    public sealed class TagViewModel : DataLogViewModel, ITagViewModel
    {
        #region events


        /// <summary>
        /// Occurs when the data structure has been modified by this component.
        /// </summary>
        public event EventHandler Modified;
        #endregion
        #region fields

        /// <summary>
        /// The tag part of this view model.
        /// </summary>
        private Tag tag;

        /// <summary>
        /// A temporary backup of the tag to restore if the view model begins editing the data value.
        /// </summary>
        private Tag tagBackup;

        /// <summary>
        /// Whether or not the tag editing has stemmed from the user or the model (false).
        /// </summary>
        private bool inTransaction;

        /// <summary>
        /// A temporary backup of the value of the flag IsGuiDirty.
        /// </summary>
        /// <remarks>Before the view model begins editing the data value, store 
        /// the value of the flag IsGuiDirty. When the user ends the transaction,
        /// restore the value of the flag to its original value. This is necessary
        /// because the transaction creates a temporarily divergence from the bound 
        /// model, which raise PropertyChanged inside the view model and 
        /// incorrectly sets the flag IsGuiDirty used by calling applications to 
        /// determine whether or not to pursue confirmation of changes during operations
        /// such as browsing to another dialog.</remarks>
        private bool isGuiDirtyBackup;

        /// <summary>
        /// A flag indicating whether or not this object is accepting a new value string.
        /// </summary>
        /// <remarks>This variable serves the purpose of preventing notifications of property changed
        /// from incorrectly dirtying the ViewModel when the model is updating
        /// it with a new value. Done to make the ViewModel truly read-only when updated in response
        /// to a model change in the model view.
        /// </remarks>
        private bool acceptingIdString;

        /// <summary>
        /// The formatted error message for errors associated with this object.
        /// </summary>
        private string errorHelpMessage;

        /// <summary>
        /// The most severe error that is associated with this object.
        /// </summary>
        private ErrorLevel severity;

        /// <summary>
        /// The model for this tag.
        /// </summary>
        private IDataLogTagModel tagModel;

        /// <summary>
        /// The model for the project containing this tag.
        /// </summary>
        private IProjectModel projectModel;
        #endregion
        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TagViewModel"/> class.
        /// </summary>
        /// <param name="tagModel">The model for this tag.</param>
        /// <param name="projectModel">The model for the project containing this tag.</param>
        /// <param name="errorPresenter">Reports errors encountered during modification of this component and its clients.</param>
        /// <param name="committer">The object whose required behavior is to commit model changes as defined by the <see cref="ICommittable"/> interface.</param>
        /// <param name="retrySynchronizationContext">Additional parameters governing the behavior of the modifier as it attempts to synchronize to the modeled entity.</param>
        /// <exception cref="ArgumentNullException">Any argument is null.</exception>
        public TagViewModel(
            IDataLogTagModel tagModel, 
            IProjectModel projectModel, 
            IRetryPresenter errorPresenter, 
            ICommittable committer,
            RetryParameters retrySynchronizationContext)
            : base(committer)
        {
            // Every argument is required; the retry context is reported under the name
            // "retrySynchronization".
            if (tagModel == null)
            {
                throw new ArgumentNullException("tagModel");
            }

            if (projectModel == null)
            {
                throw new ArgumentNullException("projectModel");
            }

            if (errorPresenter == null)
            {
                throw new ArgumentNullException("errorPresenter");
            }

            if (committer == null)
            {
                throw new ArgumentNullException("committer");
            }

            if (retrySynchronizationContext == null)
            {
                throw new ArgumentNullException("retrySynchronization");
            }

            this.tagModel = tagModel;
            this.projectModel = projectModel;
            // The error presenter and retry context are stored but not used by code in this class.
            this.ErrorPresenter = errorPresenter;
            this.RetrySynchronizationContext = retrySynchronizationContext;

            AddDependencies();
            // InitializeValues runs after AddDependencies, so the tag field stays null until then
            // and anything reading Name or Scope in between would fail.
            InitializeValues();
        }
        #endregion
        #region properties
        /// <summary>
        /// Gets the object responsible for reporting errors associated with this component.
        /// </summary>
        public IRetryPresenter ErrorPresenter { get; private set; }

        /// <summary>
        /// Gets two numbers setting the upper and lower bounds of the amount of time in 
        /// milliseconds this component allows to pass when attempting to synchronize with 
        /// the modeled object.
        /// </summary>
        public RetryParameters RetrySynchronizationContext { get; private set; }
        
        /// <summary>
        /// The unique identifier of the tag model.
        /// </summary>
        public uint Uid
        {
            get
            {
                return this.tagModel.Uid;
            }
        }

        /// <summary>
        /// Gets a copy of the tag.
        /// </summary>
        public Tag Tag
        {
            get
            {
                // During an edit the pre-edit backup is returned, so callers see the committed tag
                // and not the half-typed one.
                if (!this.inTransaction)
                {
                    // Always returns a copy, so changes by callers never reach this view model's
                    // state.
                    return new Tag(tag);
                }

                return new Tag(tagBackup);
            }
        }
        
        /// <summary>
        /// Gets the formatted error help message for the errors associated with this tag.
        /// </summary>
        public string ErrorHelpMessage
        {
            get
            {
                return this.errorHelpMessage;
            }

            private set
            {
                if (value == this.errorHelpMessage)
                {
                    return;
                }

                this.errorHelpMessage = value;
                this.OnPropertyChanged(() => this.ErrorHelpMessage);
            }
        }

        /// <summary>
        /// Gets the severity of the most severe error associated with this tag.
        /// </summary>
        public ErrorLevel Severity
        {
            get
            {
                return this.severity;
            }

            private set
            {
                if (value == this.severity)
                {
                    return;
                }

                this.severity = value;
                this.OnPropertyChanged(() => this.Severity);
            }
        }

        /// <summary>
        /// Gets or sets the controller-scoped name of the tag.
        /// </summary>
        public string Name
        {
            get
            {
                return this.tag.Name;
            }

            set
            {
                // Do nothing if the name has not changed.
                if (value == this.tag.Name)
                {
                    return;
                }

                this.tag.Name = value;
                this.OnPropertyChanged(() => this.Name);
                // Changes applied from the model while accepting an ID string do not mark the view
                // as dirty; only user edits do.
                if (!this.acceptingIdString)
                {
                    this.IsGuiDirty = true;
                }
            }
        }

        /// <summary>
        /// Gets or sets a formatted string containing the controller-delegated but fully-qualified name of the 
        /// tag, including scope but not including the name of this tag.
        /// </summary>
        /// <value>String containing the absolute access path components of a tag, 
        /// including program and routine context.</value>
        /// <example>::Program:MainProgram.MainRoutine.</example>
        public string Scope
        {
            get
            {
                // The displayed scope drops the controller prefix and trailing dot; FullScope
                // returns the raw value.
                return this.tag.GetTrimmedScopeString(this.projectModel.ControllerName);
            }

            private set
            {
                // Do nothing if the scope has not changed.
                if (this.tag.Scope == value)
                {
                    return;
                }

                this.tag.Scope = value;
                this.OnPropertyChanged(() => this.Scope);
            }
        }

        /// <summary>
        /// Gets a formatted string containing the relative tag (minus the name of the actual tag) 
        /// as the controller understands the tag.
        /// </summary>
        public string FullScope
        {
            get
            {
                return this.tag.Scope;
            }
        }

        /// <summary>
        /// Gets a formatted string describing the data type of the tag.
        /// </summary>
        /// <value>String containing the atomic or structured data type of the tag.</value>
        public string DataType
        {
            get
            {
                return this.tagModel.DataType;
            }
        }

        /// <summary>
        /// Gets an whose value is the 
        /// memory size of the tag.
        /// </summary>
        /// <value>The memory size of the tag normalized to the size of an Int32</value>
        public int Size
        {
            get
            {
                return this.tagModel.Size;
            }
        }

        /// <summary>
        /// Gets an informative textual description of the tag, if one exists.
        /// </summary>
        public string Description
        {
            get
            {
                return tagModel.Description;
            }
        }

        /// <summary>
        /// Gets a formatted string containing the fully-qualified name of the tag relative to the controller scope.
        /// </summary>
        /// <value><para>A null value indicates an error has occurred while 
        /// formatting the DIB scope.</para>
        /// <para>An empty string is a valid value and indicates the DIB scope is empty
        /// or unavailable.</para></value>
        public IDataItemContext DibContext
        {
            get
            {
                // A new context object is built on every read, combining the "::"-prefixed
                // controller name with the scope and name.
                return new DataItemContext(projectModel, Tag.Prefix + projectModel.ControllerName)
                                                   {
                                                       Scope = this.tag.Scope + this.tag.Name,
                                                   };
            }
        }
        #endregion

        #region methods

         /// <summary>
        /// Gets the error information reported by the model at or above the given severity.
        /// </summary>
        /// <returns>The error info instance.</returns>
        public ErrorInfo GetErrorInfo(ErrorLevel minSeverity)
        {
            return this.GetErrorInfoFromModel(minSeverity);
        }

        /// <summary>
        /// Converts the tag to its fully-qualified string form.
        /// </summary>
        /// <returns>A string containing the scope and name of the tag.</returns>
        public string ToFullyQualifiedString()
        {
            return this.tag.ToFullyQualifiedString();
        }


        #region IEditableObject implementation

        public void BeginEdit()
        {
            // Repeated BeginEdit calls are ignored, so the first backup and dirty flag survive
            // nested edit requests.
            if (!this.inTransaction)
            {
                // The dirty flag is saved so CancelEdit can restore it after edits raise property
                // changes that would mark the view dirty.
                this.isGuiDirtyBackup = this.IsGuiDirty;
                this.inTransaction = true;
                tagBackup = new Tag(tag);
            }
        }

        public void CancelEdit()
        {
            if (this.inTransaction)
            {
                // The flag is cleared before restoring so that the Tag getter and AcceptIdString
                // see the live tag again.
                this.inTransaction = false;
                this.InitializeFromTag(this.tagBackup);
                this.tagBackup = null;
                // Restored last, because InitializeFromTag raises changes that may set the flag
                // again.
                this.IsGuiDirty = this.isGuiDirtyBackup;
            }
        }

        public void EndEdit()
        {
            if (this.inTransaction)
            {
                this.inTransaction = false;
                // The typed name is requalified against the current scope, so a relative or
                // partial entry becomes a full name before comparison.
                Tag newTag = Tag.FromUserString(Name, this.projectModel.ControllerName, tag.Scope);
                // Update model if any aspect of the user-supplied tag does not 
                // match the pre-existing view state.
                if (this.tagBackup.Name != newTag.Name ||
                    this.tagBackup.Scope != newTag.Scope)
                {
                    this.InitializeFromTag(newTag);
                    this.OnPropertyChanged(() => this.DibContext);
                    // Listeners are notified before the model is written, so they see the new view
                    // state before any model-driven refresh.
                    this.OnModified();

                    // Update model without enforcing dirty flag; the flag is restored below.
                    this.tagModel.Name = this.ToFullyQualifiedString();
                }
                else
                {
                    // Restoring the backup drops cosmetic differences such as a relative form that
                    // qualifies to the same tag.
                    this.InitializeFromTag(this.tagBackup);
                }

                // Release the backup value.
                this.tagBackup = null;
                this.IsGuiDirty = this.isGuiDirtyBackup;
            }
        }
    #endregion
    


    /// <summary>
    /// Converts this tag to its fully-qualified string form.
    /// </summary>
    /// <returns>String containing the scope and name of this tag.
    /// </returns>
    public override string ToString()
    {
        return tag.ToFullyQualifiedString();
    }

    #endregion
    #region protected methods

    protected override void OnDispose()
    {
        base.OnDispose();
    }

        /// <summary>
        /// Raises the <see cref="Modified"/> event.
        /// </summary>
        private void OnModified()
        {
            if (this.Modified != null)
            {
                this.Modified(this, EventArgs.Empty);
            }
        }
        #endregion
        #region private methods
        /// <summary>
        /// Initializes all the members of this instance to the values of a source tag.
        /// </summary>
        /// <param name="source">The source tag to be copied.</param>
        /// <remarks>Note if a modification of any member is successful, the corresponding property changed 
        /// event is raised to reflect the change.</remarks>
        private void InitializeFromTag(Tag source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            
            // Name is written through the field rather than the property so restoring or
            // initializing never sets IsGuiDirty.
            if (this.tag.Name != source.Name)
            {
                this.tag.Name = source.Name;
                this.OnPropertyChanged(() => this.Name);
            }

            // Goes through the Scope setter, which raises its notice only when the raw scope
            // differs.
            this.Scope = source.Scope;
        }

        /// <summary>
        /// Sets the tag and describing properties to those represented by the given ID string.
        /// </summary>
        /// <param name="idString">The ID string the property is bound to.</param>
        /// <remarks>This method is called in response to a change in the model object whose relationship
        /// to this ViewModel is governed by <see cref="ViewModelBase"/>. Marking property changed notifications
        /// as originating from this method keeps this ViewModel read-only when updating its dependencies.
        /// Properties bound to this ViewModel will not receive a double notification because <see cref="ViewModelBase"/> 
        /// will suppress notifications originating from active actions.
        /// </remarks>
        private void AcceptIdString(string idString)
        {
            try
            {
                // The flag is cleared in the finally block, so an exception while parsing cannot
                // leave later user edits unmarked as dirty.
                this.acceptingIdString = true;
                Tag acceptedTag = Tag.FromFullyQualifiedString(idString);

                // Commit changes to the tag struct.
                if (!this.inTransaction)
                {
                    if (this.tag.Name != acceptedTag.Name)
                    {
                        this.tag.Name = acceptedTag.Name;
                        this.OnPropertyChanged(() => this.Name);
                    }

                    this.Scope = acceptedTag.Scope;
                }
                // Cache the change to be committed on transaction end.
                else
                {
                    // tagBackup is non-null here because inTransaction is only true between
                    // BeginEdit and EndEdit or CancelEdit.
                    this.tagBackup.Name = acceptedTag.Name;
                    this.tagBackup.Scope = acceptedTag.Scope;
                }


                this.OnPropertyChanged(() => this.DibContext);
            }
            finally
            {
                this.acceptingIdString = false;
            }
        }

        /// <summary>
        /// Updates the view component to reflect the error information contained in the model.
        /// </summary>
        /// <remarks>The error information is taken from the model's name property.</remarks>
        private void RefreshErrorHelpMessage()
        {
            // Errors are looked up against the model's Name property, because that is the property
            // the tag text writes to.
            string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.tagModel.Name);
            this.ErrorHelpMessage = this.tagModel.GetErrorInfo(
                ErrorLevel.NoError, propertyName).ToErrorHelpString();
        }

        private void RefreshSeverity()
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.tagModel.Name);
            this.Severity = this.tagModel.GetErrorInfo(
                ErrorLevel.NoError, propertyName).Severity;
        }

        /// <summary>
        /// Sets up the dependencies between the model and this view-model.
        /// </summary>
        private void AddDependencies()
        {
            // Relays model's ID string to this view model's properties Name, Scope and Fully Scoped.
            this.AddPropertyDependency(() => this.Name, this.tagModel, () => this.tagModel.Name, false, true, true, true);
            // The flag arguments differ from the Name dependency above; this action parses the
            // model string into name and scope.
            this.AddActionDependency(() => this.AcceptIdString(this.tagModel.Name), this.tagModel, () => this.tagModel.Name, true, false, false);

            // Relays model's DataType property to the view model's DataType property.
            this.AddPropertyDependency(() => this.DataType, this.tagModel, () => this.tagModel.DataType);

            // Relays model's Size property to the view model's Size property.
            this.AddPropertyDependency(() => this.Size, this.tagModel, () => this.tagModel.Size);

            // Relays model's Description property to the view model's Description property.
            this.AddPropertyDependency(() => this.Description, this.tagModel, () => this.tagModel.Description);
            
            // Dependencies that do not directly expose model properties for synchronization.
            this.AddPropertyDependency(() => this.Scope, this.projectModel, () => this.projectModel.ControllerName);

            //DibContext is just a convenience wrapper for the Scope, and Name so this 
            //object needs to be notified when these change.
            this.AddPropertyDependency(() => DibContext, this.projectModel, () => this.projectModel.ControllerName);

            // View-model properties are action-dependent on model properties.
            this.AddActionDependency(this.RefreshErrorHelpMessage, this.tagModel, () => this.tagModel.Name);
            this.AddActionDependency(this.RefreshSeverity, this.tagModel, () => this.tagModel.Name);
        }

        /// <summary>
        /// Initializes all the variants to default values representing the most general
        /// knowledge possible about the data structure at the time this instance is constructed.
        /// </summary>
        /// <remarks>Any object initialized with this method can count on always having a fully-defined
        /// built-in property set. Do not confuse built-in (primitive) properties with value-added
        /// (view-model specific) properties like swatches and query strings.</remarks>
        private void InitializeValues()
        {
            // The error state is read before the tag is parsed; neither refresh reads the tag
            // field.
            this.RefreshErrorHelpMessage();
            this.RefreshSeverity();

            // Format the fully-qualified tag name into a the controller-ready (view component) components.
            tag = Tag.FromFullyQualifiedString(tagModel.Name);
        }
        #endregion
    }
}

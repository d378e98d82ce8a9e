using System;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Logix5000.DataLog.ViewModel.Model;
using Logix5000.DataLog.ViewModel.Properties;
using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// A view model that represents the Tags configuration page.
    /// </summary>
    public sealed class TagsViewModel : ConfigPageViewModel, ITagsViewModel
    {
        /// <summary>
        /// Owned by this view model and changed only by tagsSynchronizer. Outside code gets a
        /// read-only wrapper through Tags.
        /// </summary>
        private readonly ObservableCollection<ITagViewModel> tags = new ObservableCollection<ITagViewModel>();
        private ReadOnlyObservableCollection<ITagViewModel> tagsReadOnly;
        private ITagViewModel selectedTag;
        private string tagToAdd;
        private IDataLogModel dataLogModel;
        private IProjectModel projectModel;
        private IDataItemContext currentScope;
        private OneWayCollectionSynchronizer<IDataLogTagModel, ITagViewModel> tagsSynchronizer;
        private ErrorLevel sampleSetSizeErrorLevel;
        private string sampleSetSizeErrorMessage;

        /// <summary>
        /// Creates a new instance of the <c>TagsViewModel</c> class.
        /// </summary>
        /// <param name="dataLogModel">The model that this view model represents.</param>
        /// <param name="projectModel">The Project that the model is under.</param>
        /// <param name="scope">The data item context that defaults to a tag scope, or name.</param>
        /// <param name="errorPresenter">The presenter to display errors with.</param>
        /// <param name="committer">The method to call to commit changes to the model.</param>
        /// <param name="dirtyAggregator">The aggregator object that determines if
        /// any of the child view models in this view model heirarchy are dirty.</param>
        /// <param name="retrySynchronizationContext">The command to start retrying the
        /// synchronization of the host with the controller.</param>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="dataLogModel"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="projectModel"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="scope"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="errorPresenter"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="committer"/> is <c>null</c>.</exception>
        /// <exception cref="T:System.ArgumentNullException"><paramref name="retrySynchronizationContext"/> is <c>null</c>.</exception>
        public TagsViewModel(IDataLogModel dataLogModel, IProjectModel projectModel, IDataItemContext scope, IRetryPresenter errorPresenter, ICommittable committer, IDirtyStateAggregator dirtyAggregator, RetryParameters retrySynchronizationContext)
            : base(dataLogModel, projectModel, committer, dirtyAggregator)
        {
            if (dataLogModel == null)
            {
                throw new ArgumentNullException("dataLogModel");
            }

            if (projectModel == null)
            {
                throw new ArgumentNullException("projectModel");
            }

            if (scope == null)
            {
                throw new ArgumentNullException("scope");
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
                throw new ArgumentNullException("retrySynchronizationCommand");
            }

            this.dataLogModel = dataLogModel;
            this.projectModel = projectModel;
            this.currentScope = scope;
            this.ErrorPresenter = errorPresenter;
            // Subscribe before the synchronizer starts, so the tags it adds on startup are hooked
            // for Modified and PropertyChanged like any tag added later.
            this.tags.CollectionChanged += this.HandleTagsCollectionChanged;

            // Dependencies and commands are set up before synchronizing.
            // RetrySynchronizationContext is set before StartCollectionSynchronizers, because the
            // factory passes it to every TagViewModel it creates.
            this.AddDependencies();
            this.InitializeCommands();
            this.RetrySynchronizationContext = retrySynchronizationContext;
            this.StartCollectionSynchronizers(committer);
            // Runs last, so the initial sample-set-size error state reflects the fully initialised
            // model.
            this.InitializeValues();
        }

        /// <summary>
        /// Gets a reference to the presenter that will display errors to the user.
        /// </summary>
        public IRetryPresenter ErrorPresenter { get; private set; } 

        /// <summary>
        /// Gets an instance of a command for adding a tag to the data log.
        /// </summary>
        public ICommand AddTag { get; private set; }

        /// <summary>
        /// Gets an instance of a command that will remove a tag from the data log.
        /// </summary>
        public ICommand RemoveTag { get; private set; }

        /// <summary>
        /// Gets a command to retry synchronization of this object's model to the controller.
        /// </summary>
        public RetryParameters RetrySynchronizationContext { get; private set; }

        /// <summary>
        /// Gets a value indicating whether a user can ignore this data log in the event
        /// that there are conflicts with other Data Logs.
        /// </summary>
        public bool CanUserModify
        {
            get { return this.dataLogModel.CanUserModify; }
        }

        /// <summary>
        /// Gets ther size of the sample set for each tag in this data log.
        /// </summary>
        public int SampleSetSize
        {
            get { return this.dataLogModel.SampleSetSize; }
        }

        /// <summary>
        /// Gets a read-only collection of tags that should be logged in this data log.
        /// </summary>
        public ReadOnlyObservableCollection<ITagViewModel> Tags
        {
            // Every read returns the same wrapper around the tags collection, made at the first
            // read. Change notifications still come from the underlying tags collection.
            get { return this.tagsReadOnly ?? (this.tagsReadOnly = new ReadOnlyObservableCollection<ITagViewModel>(this.tags)); }
        }

        /// <summary>
        /// Gets or sets the currently selected tag.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException"><paramref name="value"/> is non-null and does not exist within the Tags collection.</exception>
        public ITagViewModel SelectedTag
        {
            get { return this.selectedTag; }
            set
            {
                // Setting the current value again does nothing and raises no change.
                if (this.selectedTag == value)
                {
                    return;
                }

                // Null clears the selection. Any other value must already be in tags, which keeps
                // RemoveTag from acting on a tag that is no longer listed.
                if (value != null && !this.tags.Contains(value))
                {
                    throw new InvalidOperationException(
                        "A tag that is not in the Data Log cannot be selected.");
                }
                
                this.selectedTag = value;
                this.OnPropertyChanged(() => this.SelectedTag);
            }
        }

        /// <summary>
        /// Gets the data item context for the scope that tags are planned to be added to.
        /// </summary>
        public IDataItemContext CurrentScope
        {
            get { return this.currentScope; }
        }

        /// <summary>
        /// Gets or sets the name of the tag to add to this data log.
        /// </summary>
        public string TagToAdd
        {
            get { return this.tagToAdd; }
            set
            {
                if (this.tagToAdd == value)
                {
                    return;
                }

                this.tagToAdd = value;
                this.OnPropertyChanged(() => this.TagToAdd);
            }
        }

        /// <summary>
        /// Gets a message describing the error that is associated with 
        /// <see cref="SampleSetSizeErrorLevel"/>.
        /// </summary>
        public string SampleSetSizeErrorMessage
        {
            get { return this.sampleSetSizeErrorMessage; }
            private set
            {
                // Setting an equal message raises no change.
                if (value == this.sampleSetSizeErrorMessage)
                {
                    return;
                }

                this.sampleSetSizeErrorMessage = value;
                this.OnPropertyChanged(() => this.SampleSetSizeErrorMessage); 
            }
        }

        /// <summary>
        /// Gets an indicator of how or whether to present the 
        /// <see cref="SampleSetSizeErrorMessage"/> message.
        /// </summary>
        public ErrorLevel SampleSetSizeErrorLevel
        {
            get { return this.sampleSetSizeErrorLevel; }
            private set
            {
                // Setting an equal level raises no change.
                if (value == this.sampleSetSizeErrorLevel)
                {
                    return;
                }

                this.sampleSetSizeErrorLevel = value;
                this.OnPropertyChanged(() => this.SampleSetSizeErrorLevel);
            }
        }

        /// <summary>
        /// Gets a value specifying the topic to display in help.
        /// </summary>
        public override string HelpTopic
        {
            get { return "19534"; }
        }

        /// <summary>
        /// Gets the Display name for this control or screen without the
        /// IsDirty indicator.
        /// </summary>
        protected override string NakedDisplayName
        {
            get { return Resources.Tags_Title; }
        }

        /// <summary>
        /// The error info for this view model or any child/dependent view models
        /// that this view model may encapsulate.
        /// </summary>
        /// <param name="minSeverity">The minimum error level that the error info
        /// should include.</param>
        /// <returns>An instance of <see cref="ErrorInfo"/> if there is an error,
        /// or <c>null</c> if there is no error.</returns>
        public override ErrorInfo GetErrorInfo(ErrorLevel minSeverity)
        {
            // Tag errors come before the page's own errors: the first tag with an error at or
            // above minSeverity wins, in collection order.
            foreach (ITagViewModel tag in this.tags)
            {
                ErrorInfo tagError = tag.GetErrorInfo(minSeverity);
                if (tagError != null)
                {
                    return tagError;
                }
            }

            return base.GetErrorInfo(minSeverity);
        }

        /// <summary>
        /// Sets the context that the parent view of this view model should be in
        /// based on this child view model's context.
        /// </summary>
        /// <param name="errorInfo">The error associated with this context.</param>
        /// <returns><c>true</c> if this view model sets the context of any of its
        /// child dependent view models, <c>false</c> if it does not. If this returns
        /// false the view model should set the context to itself.</returns>
        public override bool SetContext(ErrorInfo errorInfo)
        {
            // The first tag that accepts the context stops the search. The base is used only when
            // no tag accepts it.
            foreach (ITagViewModel tag in this.tags)
            {
                if (tag.SetContext(errorInfo))
                {
                    return true;
                }
            }

            return base.SetContext(errorInfo);
        }

        /// <summary>
        /// Causes the <see cref="ConfigPageViewModel.IsDirty"/> property to recalculate. This
        /// also causes the <see cref="M:Logix5000.DataLog.ViewModel.ConfigPageViewModel.IsDirtyChanged"/> method to be called if the calculation results
        /// in a different value.
        /// </summary>
        protected override void RefreshIsDirty()
        {
            // The page counts as dirty if the model, the GUI state or any single tag is dirty.
            this.IsDirty = this.GetIsModelDirty() || this.IsGuiDirty || this.tags.Any(tag => tag.IsDirty);
        }

        /// <summary>
        /// Performs object-defined tasks associated with freeing, releasing, 
        /// or resetting unmanaged resources.
        /// </summary>
        protected override void OnDispose()
        {
            try
            {
                // Stop the synchronizer first, so the collection no longer changes while handlers
                // are detached and tags are disposed.
                this.tagsSynchronizer.StopSynchronizing();
                this.tags.CollectionChanged -= this.HandleTagsCollectionChanged;
                foreach (ITagViewModel tag in this.tags)
                {
                    // Detach both handlers from every remaining tag, because they were attached in
                    // HandleTagsCollectionChanged and would otherwise keep this instance
                    // referenced.
                    tag.Modified -= this.HandleTagModified;
                    tag.PropertyChanged -= this.HandleTagPropertyChanged;
                    tag.Dispose();
                }
            }
            finally
            {
                // Runs even if an earlier step throws.
                base.OnDispose();
            }
        }

        /// <summary>
        /// Determines whether, based on the command's state, the AddTag command
        /// can execute.
        /// </summary>
        /// <param name="parameter">An instance of <see cref="AddTagCommandParameter"/> 
        /// that will be populated based on the execution of this command.</param>
        /// <returns><c>true</c> if the command can execute, <c>false</c> if it cannot.</returns>
        private bool CanExecuteAddTag(object parameter)
        {
            // An empty or null TagToAdd disables the command. Whitespace still counts as input.
            return !string.IsNullOrEmpty(this.TagToAdd);
        }

        /// <summary>
        /// Executes an update to the AddTag command's state.
        /// </summary>
        /// <param name="parameter">An instance of <see cref="AddTagCommandParameter"/> 
        /// that will be populated based on the execution of this command.</param>
        private void ExecuteAddTag(object parameter)
        {
            // The parameter is both input and output: the caller reads AlreadyExists and AddedTag
            // back from it after execution.
            AddTagCommandParameter addTagParameter = parameter as AddTagCommandParameter;
            if (addTagParameter == null)
            {
                throw new ArgumentException("Must be of type AddTagCommandParameter.", "parameter");
            }

            // The command is checked again here because Execute can be called without CanExecute
            // having been consulted.
            if (this.AddTag.CanExecute(null))
            {
                // The text is copied before parsing because TagToAdd is cleared further down.
                string toAdd = this.TagToAdd;
                try
                {
                    Tag addedTag = null;
                    // An empty scope falls back to the context's Root, so a name the user types
                    // without a scope resolves against the root.
                    string scope = this.CurrentScope.Scope;
                    if (string.IsNullOrEmpty(scope))
                    {
                        scope = this.CurrentScope.Root;
                    }

                    addedTag = Tag.FromUserString(toAdd, this.projectModel.ControllerName, scope);

                    // A duplicate is matched by equivalence rather than by string, so it is
                    // reported through AlreadyExists and never added to the model a second time.
                    ITagViewModel existingTag = this.GetDuplicateTag(addedTag);
                    if (existingTag != null)
                    {
                        addTagParameter.AlreadyExists = true;
                    }
                    else
                    {
                        addTagParameter.AlreadyExists = false;
                        // Only the model is changed here. The new TagViewModel appears in tags
                        // later, through the synchronizer.
                        this.dataLogModel.AddTag(addedTag.ToFullyQualifiedString());    
                    }

                    // AddedTag is set for both a new tag and a duplicate, so the caller can select
                    // either one.
                    addTagParameter.AddedTag = addedTag;

                    // The scope parsed from the user's text becomes the default scope for the next
                    // tag.
                    if (!string.IsNullOrEmpty(addedTag.Scope))
                    {
                        this.CurrentScope.Scope = addedTag.Scope;
                    }

                    // The input is cleared only on success, which also disables AddTag until new
                    // text is entered.
                    this.TagToAdd = null;
                }
                catch (ArgumentException)
                {
                    // Input that fails to parse leaves TagToAdd unchanged and reports nothing
                    // added.
                    addTagParameter.AlreadyExists = false;
                    addTagParameter.AddedTag = null;
                }
            }
        }

        /// <summary>
        /// Finds and returns a tag with the same scope and local tag parts of the
        /// passed in tag object.
        /// </summary>
        /// <param name="tag">The tag we are looking for.</param>
        /// <returns>The tag in the list or <c>null</c>.</returns>
        private ITagViewModel GetDuplicateTag(Tag tag)
        {
            foreach (ITagViewModel tagModel in this.tags)
            {
                // Returns the first equivalent tag, or null when the collection is empty.
                if (Tag.IsEquivalent(tagModel.Tag, tag))
                {
                    return tagModel;
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether, based on the command's state, the RemoveTag command
        /// can execute.
        /// </summary>
        /// <param name="parameter">Parameter that is unused.</param>
        /// <returns><c>true</c> if the command can execute, <c>false</c> if it cannot.</returns>
        private bool CanExecuteRemoveTag(object parameter)
        {
            return this.SelectedTag != null;
        }

        /// <summary>
        /// Executes an update to the RemoveTag command's state.
        /// </summary>
        /// <param name="parameter">Parameter that is unused.</param>
        private void ExecuteRemoveTag(object parameter)
        {
            // The tag is captured before the selection is cleared, then the selection is cleared
            // before the model removal. The synchronizer can then remove the view model without
            // leaving SelectedTag pointing outside tags.
            var tagModel = this.SelectedTag;
            this.SelectedTag = null;
            this.dataLogModel.RemoveTag(tagModel.Uid);
        }

        /// <summary>
        /// Handles a change to the tags collection.
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="e">Event data pertaining to this event.</param>
        private void HandleTagsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // NewItems and OldItems are each null for actions that do not carry them, such as
            // Reset. A Reset therefore attaches and detaches nothing.
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    var tag = (ITagViewModel)item;
                    tag.Modified += this.HandleTagModified;
                    tag.PropertyChanged += this.HandleTagPropertyChanged;
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    var tag = (ITagViewModel)item;
                    tag.Modified -= this.HandleTagModified;
                    tag.PropertyChanged -= this.HandleTagPropertyChanged;
                }
            }

            // The dirty state is recalculated after every collection change, because adding or
            // removing a dirty tag changes the result.
            this.RefreshIsDirty();
        }

        /// <summary>
        /// Handles a change to any of the tags within this view model.
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="args">Event data pertaining to this event.</param>
        private void HandleTagModified(object sender, EventArgs args)
        {
            ITagViewModel tag = (ITagViewModel)sender;
            // Only a non-empty scope replaces the current one, so an edit to an unscoped tag keeps
            // the previous scope.
            if (!string.IsNullOrEmpty(tag.FullScope))
            {
                this.CurrentScope.Scope = tag.FullScope;
            }
        }

        /// <summary>
        /// Handles a change to any of the property in this tag view model.
        /// </summary>
        /// <param name="sender">The object invoking this method.</param>
        /// <param name="args">Event data pertaining to this event.</param>
        private void HandleTagPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            ITagViewModel tagModel = (ITagViewModel)sender;
            // The property name is compared against the name taken from the expression, so
            // renaming IsDirty keeps this check in step.
            if (args.PropertyName == PropertyHelper.ExpressionToPropertyName(() => tagModel.IsDirty))
            {
                // A tag becoming clean needs a full recalculation, because other sources may still
                // be dirty. A tag becoming dirty is enough to set the page dirty at once.
                if (tagModel.IsDirty == false)
                {
                    this.RefreshIsDirty();
                }
                else
                {
                    this.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Refreshes the value of <see cref="SampleSetSizeErrorMessage"/>.
        /// </summary>
        private void RefreshSampleSetSizeErrorMessage()
        {
            // The lookup is limited to errors on the SampleSetSize property, and NoError is used
            // as the minimum severity. With no error, the message becomes an empty string rather
            // than null.
            ErrorInfo errorInfo = 
                this.dataLogModel.GetErrorInfo(
                    ErrorLevel.NoError, 
                    PropertyHelper.ExpressionToPropertyName(()=>this.dataLogModel.SampleSetSize));
            this.SampleSetSizeErrorMessage = errorInfo != null ? errorInfo.ToErrorHelpString() : string.Empty;
        }

        /// <summary>
        /// Refreshes the value of <see cref="SampleSetSizeErrorLevel"/>.
        /// </summary>
        private void RefreshSampleSetSizeErrorLevel()
        {
            ErrorInfo errorInfo =
                this.dataLogModel.GetErrorInfo(
                    ErrorLevel.NoError,
                    PropertyHelper.ExpressionToPropertyName(() => this.dataLogModel.SampleSetSize));
            // With no error, the level is NoError.
            this.SampleSetSizeErrorLevel = errorInfo != null ? errorInfo.Severity : ErrorLevel.NoError;
        }

        /// <summary>
        /// Adds in the dependencies between properties on this object and other
        /// properties on other objects. Ensures that when one property changes
        /// the other properties are informed so they can also clear their caches
        /// and notify other listeners.
        /// </summary>
        private void AddDependencies()
        {
            // CanUserModify is read-only and only re-raised from the model.
            this.AddPropertyDependency(
                () => this.CanUserModify,
                this.dataLogModel,
                () => this.dataLogModel.CanUserModify,
                true,
                false,
                false,
                false);
            this.AddPropertyDependency(
                () => this.SampleSetSize,
                this.dataLogModel,
                () => this.dataLogModel.SampleSetSize,
                true,
                true,
                false,
                true);
            // Tags is tied to the model's Tags, so a change to that collection re-raises Tags and
            // a bound view reads the read-only wrapper again.
            this.AddPropertyDependency(
                () => this.Tags,
                this.dataLogModel,
                () => this.dataLogModel.Tags,
                false,
                true,
                true,
                true);
            // Both error refreshes run whenever the model's SampleSetSize changes, which keeps the
            // level and the message in step with each other.
            this.AddActionDependency(
                this.RefreshSampleSetSizeErrorLevel,
                this.dataLogModel,
                () => this.dataLogModel.SampleSetSize,
                false,
                true,
                false);
            this.AddActionDependency(
                this.RefreshSampleSetSizeErrorMessage,
                this.dataLogModel,
                () => this.dataLogModel.SampleSetSize,
                false,
                true,
                false);
        }

        /// <summary>
        /// Initializes the commands provided by this view model to their
        /// initial state.
        /// </summary>
        private void InitializeCommands()
        {
            // RelayCommand takes the execute method first and the can-execute method second.
            this.AddTag = new RelayCommand(this.ExecuteAddTag, this.CanExecuteAddTag);
            this.RemoveTag = new RelayCommand(this.ExecuteRemoveTag, this.CanExecuteRemoveTag);
        }

        /// <summary>
        /// Starts collection synchronization for any of the collections in this view model.
        /// </summary>
        /// <param name="committer">The committer to pass on to the tag view models.</param>
        private void StartCollectionSynchronizers(ICommittable committer)
        {
            // Each model tag gets its own TagViewModel, which shares this page's project model,
            // error presenter, committer and retry context.
            this.tagsSynchronizer =
                new OneWayCollectionSynchronizer<IDataLogTagModel, ITagViewModel>(
                    this.dataLogModel.Tags,
                    this.tags,
                    model=>new TagViewModel(model, projectModel, this.ErrorPresenter, committer, this.RetrySynchronizationContext));
            this.tagsSynchronizer.StartSynchronizing();
        }

        /// <summary>
        /// Initializes the values for properties and collections from existing values
        /// in the model.
        /// </summary>
        private void InitializeValues()
        {
            // The values are computed once at construction. After that, the action dependencies
            // registered in AddDependencies keep them current.
            this.RefreshSampleSetSizeErrorLevel();
            this.RefreshSampleSetSizeErrorMessage();
        }
    }
}

namespace Logix5000.DataLog.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Linq.Expressions;

    using Logix5000.DataLog.ViewModel.Model;

    /// <summary>
    /// Provides a base implementation of the <see cref="IViewModel"/> interface for DataLog objects.
    /// </summary>
    public abstract class DataLogViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Is this instance dirty.
        /// </summary>
        private bool isDirty;

        /// <summary>
        /// Has dirty state been initialized.
        /// </summary>
        private bool isDirtyInitialized;

        /// <summary>
        /// Is the associated GUI dirty.
        /// </summary>
        private bool isGuiDirty;

        /// <summary>
        /// A weak reference to the commit source.
        /// </summary>
        private WeakReference committerWeakRef;

        #endregion 

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the DataLogViewModel class.
        /// </summary>
        protected DataLogViewModel()
            : this(null)
        {
        }

        #endregion 

        /// <summary>
        /// Mapping of <see cref="GetModelProperty{TContainer,TValue}"/> to the action(s) to run
        /// when their values change.
        /// </summary>
        private Dictionary<Tuple<IModel, string>, List<Action>> modelPropertyToValueDependentActions =
            new Dictionary<Tuple<IModel, string>, List<Action>>();

        /// <summary>
        /// Mapping of <see cref="GetModelProperty{TContainer,TValue}"/> to the action(s) to run
        /// when they're validation state changes.
        /// </summary>
        private Dictionary<Tuple<IModel, string>, List<Action>> modelPropertyToValidationDependentActions =
            new Dictionary<Tuple<IModel, string>, List<Action>>();

        /// <summary>
        /// Mapping of <see cref="GetModelProperty{TContainer,TValue}"/> to the action(s) to run
        /// when they're dirty state changes.
        /// </summary>
        private Dictionary<Tuple<IModel, string>, List<Action>> modelPropertyToDirtyStateDependentActions =
            new Dictionary<Tuple<IModel, string>, List<Action>>();

        /// <summary>
        /// Mapping of a dependent property to <see cref="GetModelProperty{TContainer,TValue}"/>'s of values it depends on for validation.
        /// </summary>
        private Dictionary<string, List<Tuple<IModel, string>>>
            dependentPropertyToValidationDependencies =
            new Dictionary<string, List<Tuple<IModel, string>>>();

        /// <summary>
        /// <see cref="GetModelProperty{TContainer,TValue}"/>'s that this instance depends on for dirty state.
        /// </summary>
        private List<Tuple<IModel, string>> dirtyStateDependencies =
            new List<Tuple<IModel, string>>();

        /// <summary>
        /// <see cref="GetModelProperty{TContainer,TValue}"/>'s that this instance owns for validation error state.
        /// </summary>
        private List<Tuple<IModel, string>> ownedModelProperties =
            new List<Tuple<IModel, string>>();

        /// <summary>
        /// The set of Models that this instance depends on.
        /// </summary>
        private HashSet<IModel> models = new HashSet<IModel>();

        /// <summary>
        /// The properties who's validation state is ignored. 
        /// </summary>
        private List<string> validationSuppressedProperties = new List<string>();

        /// <summary>
        /// A collection of properties who's validation state is frozen at the specified
        /// error string.
        /// </summary>
        private Dictionary<string, string> validationFrozenPropertiesToValidationMessage =
            new Dictionary<string, string>();

        #region Constructors and Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLogViewModel"/> class.
        /// </summary>
        /// <param name="committer">
        /// The element whose commits initialize this implementation's notification of commits.
        /// </param>
        protected DataLogViewModel(ICommittable committer)
        {
            // The committer is optional; without one, nothing resets suppression, freezing or GUI
            // dirty state on commit.
            if (committer != null)
            {
                // Held weakly so this view model does not keep the committer alive; the reference
                // is only used to unsubscribe on dispose.
                this.committerWeakRef = new WeakReference(committer);
                committer.PreviewCommitted += this.HandlePreviewCommitted;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this instance has changed since the last commit.
        /// </summary>
        public bool IsDirty
        {
            get
            {
                // Dirty state is computed lazily on first read, so the getter may raise a property
                // change for IsDirty during that first call.
                if (!this.isDirtyInitialized)
                {
                    this.RefreshIsDirty();
                }

                return this.isDirty;
            }

            protected set
            {
                // Any assignment counts as initialization, so after the first set the getter never
                // recomputes on its own; RefreshIsDirty must be called when inputs change.
                this.isDirtyInitialized = true;
                if (value == this.isDirty)
                {
                    return;
                }

                this.isDirty = value;
                this.OnPropertyChanged(() => this.IsDirty);
            }
        }

        /// <summary>
        /// Gets the error string.
        /// </summary>
        public override string Error
        {
            get
            {
                // Only properties registered as validation-dependent are checked; the first
                // non-empty message wins, in dictionary order.
                foreach (string propertyName in this.dependentPropertyToValidationDependencies.Keys)
                {
                    string validationMessage = this[propertyName];
                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        return validationMessage;
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the GUI associated with this instance is dirty.
        /// </summary>
        protected bool IsGuiDirty
        {
            get
            {
                return this.isGuiDirty;
            }

            set
            {
                if (value == this.isGuiDirty)
                {
                    return;
                }

                this.isGuiDirty = value;
                this.RefreshIsDirty();
            }
        }

        #endregion Public Properties

        #region Public Methods and Operators

        /// <summary>
        /// Returns the error string for the property.
        /// </summary>
        /// <param name="columnName">
        /// The property to return the error string for.
        /// </param>
        /// <returns>
        /// The error string for <paramref name="columnName"/>, if any; otherwise, an empty string.
        /// </returns>
        public override string this[string columnName]
        {
            get
            {
                // Suppression takes precedence over freezing: a property that is both suppressed
                // and frozen reports no error.
                if (this.validationSuppressedProperties.Contains(columnName))
                {
                    return string.Empty;
                }

                // A frozen property reports the message captured at freeze time, which may be
                // empty, even if the model now has a different error.
                if (this.validationFrozenPropertiesToValidationMessage.ContainsKey(columnName))
                {
                    return this.validationFrozenPropertiesToValidationMessage[columnName];
                }

                // check for model property dependencies
                List<Tuple<IModel, string>> validationDependencies = null;
                if (this.dependentPropertyToValidationDependencies.TryGetValue(
                        columnName, out validationDependencies))
                {
                    // Dependencies are checked in registration order and only errors at
                    // ErrorLevel.Error or above are reported; the first one found is returned.
                    foreach (var propertyDependency in validationDependencies)
                    {
                        var error = DataLogViewModel.GetModel(propertyDependency).GetErrorInfo(
                            ErrorLevel.Error, DataLogViewModel.GetModelPropertyName(propertyDependency));
                        if (error != null)
                        {
                            return error.ToErrorHelpString();
                        }
                    }
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Sets the context, i.e. selects the associated design element, for the given <paramref name="errorInfo"/>
        /// </summary>
        /// <param name="errorInfo">The <see cref="ErrorInfo"/> for which we'll select the source element.</param>
        /// <returns><c>true</c> is the selection was changed, <c>false</c> otherwise.</returns>
        public virtual bool SetContext(ErrorInfo errorInfo)
        {
            // Only model properties registered as owned are matched, by model instance id and
            // property name; a null errorInfo yields false.
            return errorInfo != null && OwnsModelProperty(errorInfo.SourceId, errorInfo.PropertyName);
        }

        /// <summary>
        /// Suppresses validation of the given property.
        /// </summary>
        /// <param name="propertyExpression">
        /// The property that is to be suppressed.
        /// </param>
        public void SuppressValidation(Expression<Func<object>> propertyExpression)
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(propertyExpression);
            this.SuppressValidation(propertyName);
        }

        /// <summary>
        /// Re-enables validation of the given property.
        /// </summary>
        /// <param name="propertyExpression">
        /// The property that is to be unsuppressed.
        /// </param>
        public void UnsuppressValidation(Expression<Func<object>> propertyExpression)
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(propertyExpression);
            this.UnsuppressValidation(propertyName);
        }

        /// <summary>
        /// Restores validation for all properties that were previously suppressed.
        /// </summary>
        public void UnsuppressValidation()
        {
            // Iterates over a copy because UnsuppressValidation(string) removes entries from the
            // list being enumerated.
            List<string> propertiesToUnsuppress = new List<string>(this.validationSuppressedProperties);
            foreach (string propertyName in propertiesToUnsuppress)
            {
                this.UnsuppressValidation(propertyName);
            }
        }

        /// <summary>
        /// Freezes the validation state of the given property, showing the present validation
        /// failure until the property is unfrozen.
        /// </summary>
        /// <param name="propertyExpression">
        /// The property that is to be frozen.
        /// </param>
        public void FreezeValidation(Expression<Func<object>> propertyExpression)
        {
            var propertyName = PropertyHelper.ExpressionToPropertyName(propertyExpression);
            this.FreezeValidation(propertyName);
        }

        /// <summary>
        /// Unfreezes the validation state of the give property, restoring its state
        /// to true validation status.
        /// </summary>
        /// <param name="propertyExpression">
        /// The property that is to be unfrozen.
        /// </param>
        public void UnfreezeValidation(Expression<Func<object>> propertyExpression)
        {
            var propertyName = PropertyHelper.ExpressionToPropertyName(propertyExpression);
            this.UnfreezeValidation(propertyName);
        }

        /// <summary>
        /// Unfreezes the validation state of all properties that were previously frozen.
        /// </summary>
        public void UnfreezeValidation()
        {
            // Iterates over a copy of the keys because UnfreezeValidation(string) removes entries
            // from the dictionary.
            List<string> frozenProperties =
                new List<string>(this.validationFrozenPropertiesToValidationMessage.Keys);
            foreach (string property in frozenProperties)
            {
                this.UnfreezeValidation(property);
            }
        }

        #endregion Public Methods and Operators

        #region Methods

        /// <summary>
        /// Gets the error string context from the contained models.
        /// </summary>
        /// <param name="minSeverity">
        /// The minimum severity that will be returned as an error.
        /// </param>
        /// <returns>
        /// The error string context from the contained models.
        /// </returns>
        protected ErrorInfo GetErrorInfoFromModel(ErrorLevel minSeverity)
        {
            // Returns the first owned property with an error at or above minSeverity, in the order
            // the properties were registered; null when none.
            foreach (var property in this.ownedModelProperties)
            {
                var modelError = GetModel(property).GetErrorInfo(
                    minSeverity, DataLogViewModel.GetModelPropertyName(property));
                if (modelError != null)
                {
                    return modelError;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets if any model property this instance depends on for dirty state is dirty.
        /// </summary>
        /// <returns>True if a dirty state dependency is dirty.</returns>
        protected bool GetIsModelDirty()
        {
            return this.dirtyStateDependencies.Any(modelProperty => GetModel(modelProperty).GetIsDirty(DataLogViewModel.GetModelPropertyName(modelProperty)));
        }

        /// <summary>
        /// Register a given model as one of the attached model's that this instance depends on.
        /// </summary>
        /// <param name="model">
        /// The model that this instance depends on.
        /// </param>
        protected void AddModel(IModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // HashSet.Add returns false for a model already registered, so each model is
            // subscribed to ModelStateChanged at most once.
            if (this.models.Add(model))
            {
                model.ModelStateChanged += this.HandleModelStateChanged;
            }
        }

        /// <summary>
        /// Registers a mapping of a model's property to a given action that will be invoked
        /// when the value is changed.
        /// </summary>
        /// <param name="action">
        /// The action that will be called when <paramref name="modelProperty"/> changes value.
        /// </param>
        /// <param name="model">
        /// The model that has <paramref name="modelProperty"/>.
        /// </param>
        /// <param name="modelProperty">
        /// The property whose value change will initiate the call to <paramref name="action"/>.
        /// </param>
        /// <param name="runWhenValueChanges">
        /// Specifies if <paramref name="action"/> is to run when <paramref name="model"/>'s
        /// <paramref name="modelProperty"/> value changes.
        /// </param>
        /// <param name="runWhenValidationChanges">
        /// Specifies if <paramref name="action"/> is to run when <paramref name="model"/>'s
        /// <paramref name="modelProperty"/> validation changes.
        /// </param>
        /// <param name="runWhenDirtyStateChanges">
        /// Specifies if <paramref name="action"/> is to run when <paramref name="model"/>'s
        /// <paramref name="modelProperty"/> dirty state changes.
        /// </param>
        protected void AddActionDependency(
            Action action,
            IModel model,
            Expression<Func<object>> modelProperty,
            bool runWhenValueChanges = true,
            bool runWhenValidationChanges = true,
            bool runWhenDirtyStateChanges = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (modelProperty == null)
            {
                throw new ArgumentNullException("modelProperty");
            }

            // The key is the model instance plus property name; Tuple equality compares both
            // items, so lookups from event handlers match by value.
            var modelPropertyName = PropertyHelper.ExpressionToPropertyName(modelProperty);
            Tuple<IModel, string> modelProp = new Tuple<IModel, string>(model, modelPropertyName);
            // Registering the model subscribes to its state events; without it the mapped actions
            // would never run.
            this.AddModel(model);

            // handle value dependency mapping
            if (runWhenValueChanges)
            {
                List<Action> actionList = null;
                if (this.modelPropertyToValueDependentActions.TryGetValue(modelProp, out actionList))
                {
                    // Duplicates are not filtered here; registering the same action twice makes it
                    // run twice per change.
                    actionList.Add(action);
                }
                else
                {
                    this.modelPropertyToValueDependentActions[modelProp] =
                        new List<Action> { action };
                }
            }

            // handle validation dependency mapping
            if (runWhenValidationChanges)
            {
                List<Action> actionList = null;
                if (this.modelPropertyToValidationDependentActions.TryGetValue(modelProp, out actionList))
                {
                    actionList.Add(action);
                }
                else
                {
                    this.modelPropertyToValidationDependentActions[modelProp] =
                        new List<Action> { action };
                }
            }

            if (runWhenDirtyStateChanges)
            {
                List<Action> actionList = null;
                if (this.modelPropertyToDirtyStateDependentActions.TryGetValue(modelProp, out actionList))
                {
                    actionList.Add(action);
                }
                else
                {
                    this.modelPropertyToDirtyStateDependentActions[modelProp] = 
                        new List<Action> { action };
                }
            }
        }

        /// <summary>
        /// Records the model properties that this instance is dependent upon for dirty state and
        /// validation error state.
        /// </summary>
        /// <param name="model">
        /// The model that this instance depends on.
        /// </param>
        /// <param name="modelProperty">
        /// A property of <paramref name="model"/> that this instance depends on.
        /// <see cref="GetModelProperty{TContainer,TValue}"/>.
        /// </param>
        /// <param name="isDirtyDependent">
        /// Whether this instance is dependent for dirty state.
        /// </param>
        /// <param name="areValidationErrorsOwnedByThis">
        /// Whether the model property's validation errors are owned by this instance.
        /// </param>
        protected void AddDependency(
            IModel model,
            Expression<Func<object>> modelProperty,
            bool isDirtyDependent = true,
            bool areValidationErrorsOwnedByThis = true)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (modelProperty == null)
            {
                throw new ArgumentNullException("modelProperty");
            }

            var modelPropertyName = PropertyHelper.ExpressionToPropertyName(modelProperty);
            var modelProp = new Tuple<IModel, string>(model, modelPropertyName);
            this.AddModel(model);

            if (isDirtyDependent)
            {
                // Duplicates are skipped so each dependency is evaluated once.
                if (!this.dirtyStateDependencies.Any(o => o.Equals(modelProp)))
                {
                    this.dirtyStateDependencies.Add(modelProp);
                }
            }

            if (areValidationErrorsOwnedByThis)
            {
                if (!this.ownedModelProperties.Any(o => o.Equals(modelProp)))
                {
                    this.ownedModelProperties.Add(modelProp);
                }
            }
        }

        /// <summary>
        /// Registers a relationship between a dependent property of this instance and a
        /// property of a contained model.
        /// </summary>
        /// <param name="dependentProperty">
        /// The property of this instance that is dependent upon <paramref name="modelProperty"/>.
        /// </param>
        /// <param name="model">
        /// The model containing the property <paramref name="modelProperty"/>.
        /// </param>
        /// <param name="modelProperty">
        /// Teh property of <paramref name="model"/> that <paramref name="dependentProperty"/> is dependent upon.
        /// </param>
        /// <param name="isValueDependent">
        /// Whether this mapping represents <paramref name="modelProperty"/>'s value being
        /// a dependency.
        /// </param>
        /// <param name="isValidationDependent">
        /// Whether this mapping represents <paramref name="modelProperty"/>'s validation state
        /// being a dependency.
        /// </param>
        /// <param name="isDirtyDependent">
        /// Whether this mapping represents <paramref name="modelProperty"/>'s dirty state
        /// being a dependency.
        /// </param>
        /// <param name="areValidationErrorsOwnedByThis">
        /// Whether this instance owns the validation errors that <paramref name="modelProperty"/> raises.
        /// </param>
        protected void AddPropertyDependency(
            Expression<Func<object>> dependentProperty,
            IModel model,
            Expression<Func<object>> modelProperty,
            bool isValueDependent = true,
            bool isValidationDependent = true,
            bool isDirtyDependent = true,
            bool areValidationErrorsOwnedByThis = true)
        {
            if (dependentProperty == null)
            {
                throw new ArgumentNullException("dependentProperty");
            }

            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            if (modelProperty == null)
            {
                throw new ArgumentNullException("modelProperty");
            }

            string modelPropertyName = PropertyHelper.ExpressionToPropertyName(modelProperty);
            string dependentPropertyName = PropertyHelper.ExpressionToPropertyName(dependentProperty);
            // define the method that notifies that the dependent property changed
            Action notifyChanged = () => this.OnPropertyChanged(dependentPropertyName);
            this.AddModel(model);
            var modelProp = new Tuple<IModel, string>(model, modelPropertyName);
            // Dirty state is not passed through here, so the dependent property is not re-notified
            // on dirty changes; dirty dependencies only feed IsDirty via AddDependency.
            this.AddActionDependency(notifyChanged, model, modelProperty, isValueDependent, isValidationDependent);

            // handle validation dependency notifications
            if (isValidationDependent)
            {
                List<Tuple<IModel, string>> propertyDependencyMap = null;
                if (this.dependentPropertyToValidationDependencies.TryGetValue(dependentPropertyName, out propertyDependencyMap))
                {
                    if (!propertyDependencyMap.Any(o => o.Equals(modelProp)))
                    {
                        propertyDependencyMap.Add(modelProp);
                    }
                }
                else
                {
                    this.dependentPropertyToValidationDependencies[dependentPropertyName] =
                        new List<Tuple<IModel, string>> { modelProp };
                }
            }

            // Only call AddDependency when one of its flags is set, since it does nothing else
            // useful besides re-registering the model.
            if (isDirtyDependent || areValidationErrorsOwnedByThis)
            {
                this.AddDependency(
                    model,
                    modelProperty,
                    isDirtyDependent,
                    areValidationErrorsOwnedByThis);
            }
        }

        #region Cleanup
 
        /// <summary>
        /// Notifies derived classes of the disposing operation.
        /// </summary>
        protected override void OnDispose()
        {
            // The finally ensures base disposal runs even if unsubscribing throws.
            try
            {
                if (this.committerWeakRef != null)
                {
                    // The committer may already have been collected; in that case there is nothing
                    // to unsubscribe from.
                    var committer = this.committerWeakRef.Target as ICommittable;
                    if (committer != null)
                    {
                        committer.PreviewCommitted -= this.HandlePreviewCommitted;
                    }
                }

                foreach (IModel model in this.models)
                {
                    model.ModelStateChanged -= this.HandleModelStateChanged;
                }
            }
            finally
            {
                base.OnDispose();
            }
        }
    
        #endregion

        /// <summary>
        /// Recalculates and notifies of whether this instance or GUI is dirty, if necessary.
        /// </summary>
        protected virtual void RefreshIsDirty()
        {
            // IsDirty is true when either the GUI has unsaved edits or any dirty-state model
            // dependency is dirty.
            this.IsDirty = this.isGuiDirty || this.GetIsModelDirty();
        }

        /// <summary>
        /// Notification of a specified commit.
        /// </summary>
        /// <param name="committer">
        /// The committer.
        /// </param>
        /// <param name="e">
        /// The event data.
        /// </param>
        protected virtual void OnPreviewCommitted(ICommittable committer, EventArgs e)
        {
        }

        /// <summary>
        /// Suppresses validation of the property specified by <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="propertyName">
        /// The property to suppress validation for.
        /// </param>
        protected virtual void SuppressValidation(string propertyName)
        {
            if (!this.validationSuppressedProperties.Contains(propertyName))
            {
                // The error is read before and after so PropertyChanged is raised only when
                // suppression actually changes what the UI shows.
                var preValidationState = this[propertyName];
                this.validationSuppressedProperties.Add(propertyName);
                if (preValidationState != this[propertyName])
                {
                    this.OnPropertyChanged(propertyName);
                }
            }
        }

        /// <summary>
        /// Unsuppresses validation of the property specified by <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="propertyName">
        /// The property to unsuppress validation for.
        /// </param>
        protected virtual void UnsuppressValidation(string propertyName)
        {
            // Removing a name that is not suppressed leaves the state unchanged, so no
            // notification is raised.
            var preValidationState = this[propertyName];
            this.validationSuppressedProperties.Remove(propertyName);
            if (preValidationState != this[propertyName])
            {
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Freezes the validation for the property specified by <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="propertyName">
        /// The property to be frozen.
        /// </param>
        protected virtual void FreezeValidation(string propertyName)
        {
            // Freezing an already frozen property recomputes through the indexer, which returns
            // the existing frozen message, so the frozen text stays the same.
            var validationStateStr = this[propertyName];
            this.validationFrozenPropertiesToValidationMessage[propertyName] = validationStateStr;
        }

        /// <summary>
        /// Unfreezes the validation state for the property specified by <paramref name="propertyName"/>.
        /// </summary>
        /// <param name="propertyName">
        /// The property to unfreeze validation for.
        /// </param>
        protected virtual void UnfreezeValidation(string propertyName)
        {
            // Read while still frozen, so the comparison is between the frozen message and the
            // live message after removal.
            var postUnfreezeValidationMsg = this[propertyName];
            this.validationFrozenPropertiesToValidationMessage.Remove(propertyName);
            if (postUnfreezeValidationMsg != this[propertyName])
            {
                this.OnPropertyChanged(propertyName);
            }
        }

        #endregion 

        #region Private Methods

        /// <summary>
        /// Gets the <see cref="IModel"/> that <paramref name="property"/> represents.
        /// </summary>
        /// <param name="property">
        /// The property that represents a <c>Model</c>'s property value.
        /// </param>
        /// <returns>The owning <c>Model</c> of <paramref name="property"/>.</returns>
        private static IModel GetModel(Tuple<IModel, string> property)
        {
            return property.Item1;
        }

        /// <summary>
        /// Gets the name of the model property that <paramref name="property"/> represents.
        /// </summary>
        /// <param name="property">
        /// The property that represents a <c>Model</c>'s property value.
        /// </param>
        /// <returns>The name of the <c>Model</c>'s property.</returns>
        private static string GetModelPropertyName(Tuple<IModel, string> property)
        {
            return property.Item2;
        }

        /// <summary>
        /// Handler method for the <see cref="IModel.ModelStateChanged"/> event.
        /// </summary>
        /// <param name="sender">
        /// The source containing the <see cref="System.EventArgs"/> object.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        /// <exception cref="ArgumentException">If <paramref name="sender"/> is not of type <see cref="IModel"/>.</exception>
        /// <exception cref="ArgumentNullException">If <paramref name="args"/> is null.</exception>
        private void HandleModelStateChanged(object sender, ModelStateChangedEventArgs args)
        {
            var model = sender as IModel;
            if (model == null)
            {
                throw new ArgumentException("Argument must implement IModel", "sender");
            }

            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            try
            {
                // Notifications from one state change are grouped in a single transaction;
                // EndTransaction runs in finally so the transaction is always closed.
                this.BeginTransaction();

                // Value, dirty and validation actions run in that order, then IsDirty is
                // recomputed once if any dirty state changed.
                foreach (string propertyName in args.PropertyChangedNames)
                {
                    this.HandleModelPropertyChanged(model, propertyName);
                }

                foreach (string dirtyStateName in args.DirtyStateChangedNames)
                {
                    this.HandleModelDirtyChanged(model, dirtyStateName);
                }

                foreach (string errorInfoName in args.ErrorInfoChangedNames)
                {
                    this.HandleModelErrorInfoChanged(model, errorInfoName);
                }

                // RefreshIsDirty runs after the dirty-state actions so those actions have
                // completed before IsDirty is recalculated.
                if (args.DirtyStateChangedNames.Count() > 0)
                {
                    this.RefreshIsDirty();
                }
            }
            finally
            {
                this.EndTransaction();
            }
        }

        /// <summary>
        /// Handler for changes to the value of the specified property of the given model.
        /// </summary>
        /// <param name="model">
        /// The model containing <paramref name="propertyName"/>.
        /// </param>
        /// <param name="propertyName">
        /// The property of <paramref name="model"/> whose value changed.
        /// </param>
        private void HandleModelPropertyChanged(IModel model, string propertyName)
        {
            Tuple<IModel, string> modelProp = new Tuple<IModel, string>(model, propertyName);
            List<Action> valueDependencies = null;
            if (this.modelPropertyToValueDependentActions.TryGetValue(modelProp, out valueDependencies))
            {
                foreach (Action action in valueDependencies)
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Handler for changes to the dirty state of the specified property of the given model.
        /// </summary>
        /// <param name="model">
        /// The model containing <paramref name="propertyName"/>.
        /// </param>
        /// <param name="propertyName">
        /// The property of <paramref name="model"/> whose dirty state changed.
        /// </param>
        private void HandleModelDirtyChanged(IModel model, string propertyName)
        {
            Tuple<IModel, string> modelProp = new Tuple<IModel, string>(model, propertyName);
            List<Action> dirtyStateDependencies = null;
            if (this.modelPropertyToDirtyStateDependentActions.TryGetValue(modelProp, out dirtyStateDependencies))
            {
                foreach (Action action in dirtyStateDependencies)
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Handler for changes to the validation state of the specified property of the given model.
        /// </summary>
        /// <param name="model">
        /// The model containing <paramref name="propertyName"/>.
        /// </param>
        /// <param name="propertyName">
        /// The property of <paramref name="model"/> whose validation state changed.
        /// </param>
        private void HandleModelErrorInfoChanged(IModel model, string propertyName)
        {
            Tuple<IModel, string> modelProp = new Tuple<IModel, string>(model, propertyName);
            List<Action> validationDependencies = null;
            if (this.modelPropertyToValidationDependentActions.TryGetValue(modelProp, out validationDependencies))
            {
                foreach (Action action in validationDependencies)
                {
                    action();
                }
            }
        }

        /// <summary>
        /// Handler for <see cref="ICommittable.PreviewCommitted"/> event.
        /// </summary>
        /// <param name="sender">
        /// The source of the event.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        /// <exception cref="ArgumentException">If <paramref name="sender"/> is not of type <see cref="ICommittable"/>.</exception>
        private void HandlePreviewCommitted(object sender, EventArgs e)
        {
            var committer = sender as ICommittable;
            if (committer == null)
            {
                throw new ArgumentException("Argument must implement ICommittable", "sender");
            }

            // On commit, suppressed and frozen validation is lifted first so the committed values
            // show their true errors, then GUI dirty state is cleared.
            this.UnsuppressValidation();
            this.UnfreezeValidation();
            // Setting this recomputes IsDirty from model state alone.
            this.IsGuiDirty = false;
            this.OnPreviewCommitted(committer, e);
        }

        /// <summary>
        /// Specifies if we own the given model property's validation state.
        /// </summary>
        /// <param name="modelId">The ID of the model who owns the model property.</param>
        /// <param name="modelPropertyName">The model property's name.</param>
        /// <returns>True if the model property is owned by this <see cref="DataLogViewModel"/>.</returns>
        private bool OwnsModelProperty(Guid modelId, string modelPropertyName)
        {
            return this.ownedModelProperties.Any(modelProperty => GetModel(modelProperty).InstanceId == modelId
                                                                  &&
                                                                  GetModelPropertyName(modelProperty)
                                                                  == modelPropertyName);
        }

        #endregion Private Methods
    }
}

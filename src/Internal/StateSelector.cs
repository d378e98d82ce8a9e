namespace Logix5000.DataLog.ViewModel.Internal
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// A state machine whose state is used to initialize a child object from a given collection of possibilities
    /// and a set of business rules for selecting the child object based upon properties of its parent.
    /// </summary>
    /// <typeparam name="TStates">An enumeration that lists the possible states of the selector.</typeparam>
    /// <typeparam name="TId">An enumeration that lists the possible source objects the conditions of the selector
    /// are based on.</typeparam>
    /// <remarks>
    /// <para>
    /// This is a specialized class for collecting together a whole bunch of rules
    /// that will be used to initialize a child object from a given collection of possibilities
    /// and a set of business rules for selecting the child object based upon properties of its
    /// parent.
    /// </para>
    /// <para>
    /// Each rule of a <see cref="StateSelector{TStates, TId}"/> class instance is composed of a condition (which
    /// is a predicate that uses a parent object's property value to determine some boolean
    /// value) and a state that indicates a single possible initial state of the child object.
    /// The result of evaluating conditions is used to determine a single result of the switch.
    /// The value of this result is the initial state of the child object.
    /// </para>
    /// <para>
    /// Typically, creating a state selector requires taking the following steps:
    /// <list type="number">
    /// <item>Define states of the switch. Each value in the range of the enumeration <typeparamref name="TStates"/>
    /// is an initial state of the output.</item>
    /// <item>Create one or more source objects from which will be used to evaluate rules. PropertyChanged events
    /// must be fired from these objects for changes to be detected.</item>
    /// <item>Create dependencies between the available sources and the unique ids associated with the
    /// source object by calling <see cref="CreateDependency"/>. Add the dependencies by calling
    /// <see cref="AddDependency"/>.</item>
    /// <item>Using the dependency ids, create rules by calling <see cref="CreateCondition"/> to create a
    /// condition and calling either <see cref="AddSufficientCondition"/> or <see cref="AddNecessaryCondition"/>
    /// to add it to the state machine and to associate it with an initial state of the child object.</item>    
    /// <item>Create a get accessor in a property to return the state of the selector (the <see cref="State"/>
    /// read-only property.</item>
    /// </list>
    /// </para>
    /// </remarks>
    [SuppressMessage(
        "Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix",
        Justification = "This is more like an event or collection class and therefore it does not need a 'Collection' suffix.")]
    public class StateSelector<TStates, TId> : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Keyed by id; adding a second dependency with the same id throws.
        /// </summary>
        private Dictionary<TId, StateSelectorDependency<TId>> sources = 
            new Dictionary<TId, StateSelectorDependency<TId>>();

        /// <summary>
        /// Each state holds a list of conditions that must all hold together for that state.
        /// </summary>
        private Dictionary<TStates, List<StateSelectorCondition<TStates, TId>>> necessaryConditions =
            new Dictionary<TStates, List<StateSelectorCondition<TStates, TId>>>();

        /// <summary>
        /// Kept as a list so sufficient conditions are checked in the order they were added, and
        /// the first match wins.
        /// </summary>
        private List<Tuple<TStates, StateSelectorCondition<TStates, TId>>> sufficientConditions =
            new List<Tuple<TStates, StateSelectorCondition<TStates, TId>>>();

        private TStates currentState;

        /// <summary>
        /// Initializes a new instance of the <see cref="StateSelector{TStates, TId}"/> class.
        /// </summary>
        public StateSelector()
        {
            // With no rules yet, this yields default(TStates).
            this.currentState = this.SelectState();
        }

        /// <summary>
        /// Occurs when a property changes in the value of an observable property.
        /// </summary>
        /// <remarks>
        /// This event is usually handled by a <see cref="FrameworkElement"/>, allowing for two-way
        /// data binding between the UI and an data object in the program's logic.
        /// </remarks>
        public event PropertyChangedEventHandler PropertyChanged;

        #region Input and Output.
        /// <summary>
        /// Gets the current state of the switch.
        /// </summary>
        /// <value>A value of type <typeparamref name="TStates"/> that indicates the current switch state.</value>
        /// <remarks>
        /// This value is recalculated whenever a source value changes (or at the first call,
        /// if no value has yet been calculated). 
        /// </remarks>
        public TStates State
        {
            get
            {
                return this.currentState;
            }

            private set
            {
                // object.Equals is used because the generic TStates cannot be compared with ==.
                if (object.Equals(this.currentState, value))
                {
                    return;
                }

                this.currentState = value;
                this.OnPropertyChanged("State");
            }
        }
        #endregion

        #region Construction methods.
        /// <summary>
        /// Creates a condition on the switch values that will be true when the given predicate
        /// returns <see langword="true"/> for the source. This occurs by looking up the
        /// source value and providing it to the predicate.
        /// </summary>
        /// <param name="id">The unique id of the condition to be created.</param>
        /// <param name="predicate">A predicate that returns <see langword="true"/> when the root
        /// source object meets the specified criteria.</param>
        /// <returns>A new <see cref="StateSelectorCondition{TState, TId}"/> instance.</returns>
        public StateSelectorCondition<TStates, TId> CreateCondition(TId id, Func<object, bool> predicate)
        {
            return new StateSelectorCondition<TStates, TId>(id, predicate);
        }

        /// <summary>
        /// Creates a dependency on the given notification source and the identifier used
        /// within rules in the switch.
        /// </summary>
        /// <param name="id">An identifier for the rule to flag for re-evaluation.</param>
        /// <param name="notifier">The source of the change notification that triggers the 
        /// re-evaluation of the condition. This object is also used to recreate the list
        /// of possible states in the switch.</param>
        /// <param name="propertyName">The name of the source property the dependency observes.</param>
        /// <param name="getter">A delegate that returns the current value of the source property.</param>
        /// <returns>A new <see cref="StateSelectorDependency{TId}"/> instance.</returns>
        public StateSelectorDependency<TId> CreateDependency(TId id, INotifyPropertyChanged notifier, string propertyName, Func<object> getter)
        {
            return new StateSelectorDependency<TId>(id, notifier, propertyName, getter);
        }

        /// <summary>
        /// Adds a dependency to the collection of dependencies for this object.
        /// </summary>
        /// <param name="newDependency">An <see cref="StateSelectorDependency{TId}"/> instance
        /// describing the dependency.</param>
        /// <exception cref="ArgumentNullException"><paramref name="newDependency"/> is <see langword="null"/>.</exception>
        public void AddDependency(StateSelectorDependency<TId> newDependency)
        {
            if (newDependency == null)
            {
                throw new ArgumentNullException("newDependency");
            }

            // The id must be registered here before any condition that uses it is added, or
            // selection throws KeyNotFoundException.
            this.sources.Add(newDependency.Id, newDependency);
            // Any property change on the source triggers re-selection, whatever property name it
            // reports.
            newDependency.SourceObject.PropertyChanged += this.HandleSourceObjectChanged;
        }
        #endregion

        #region Rule management.
        /// <summary>
        /// Adds a result with a single necessary condition to the switch object.
        /// </summary>
        /// <param name="state">An enumeration value that represents a possible switch state.
        /// Calling this method indicates that the condition passed in is required for the switch
        /// to evaluate to this value, although the evaluation can result in another
        /// condition indicating a value can still occur. Care must be given to adding these
        /// conditions to ensure that other conditions (sufficient conditions or other necessary
        /// conditions) do not preclude the required condition from being selected.</param>
        /// <param name="condition">A <see cref="StateSelectorCondition{TStates, TId}"/> instance describing
        /// the condition that clause to add to the switch.</param>
        public void AddNecessaryCondition(TStates state, StateSelectorCondition<TStates, TId> condition)
        {
            // The first necessary condition for a state creates its group.
            if (!this.necessaryConditions.ContainsKey(state))
            {
                this.necessaryConditions[state] = new List<StateSelectorCondition<TStates, TId>>();
            }

            this.necessaryConditions[state].Add(condition);
            // Re-selected at once, so State reflects the rule set immediately and listeners are
            // notified.
            this.State = this.SelectState();
        }

        /// <summary>
        /// Adds a result with a single sufficient condition to the switch object.
        /// </summary>
        /// <param name="state">An enumeration value that represents a possible switch state.
        /// Calling this method indicates that the condition passed in is sufficient for the switch
        /// to evaluate to this value. This condition is therefore independent of the evaluation of other
        /// sufficient conditions in the selector.</param>
        /// <param name="condition">A <see cref="StateSelectorCondition{TStates, TId}"/> instance describing
        /// the condition that clause to add to the switch.</param>
        public void AddSufficientCondition(TStates state, StateSelectorCondition<TStates, TId> condition)
        {
            this.sufficientConditions.Add(Tuple.Create(state, condition));
            this.State = this.SelectState();
        }
        #endregion

        /// <summary>
        /// Releases the unmanaged resources (and optionally disposes of the managed resources) used by the
        /// <b>StateSelector</b> instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the managed and unmanaged resources used by this <see cref="StateSelector{TStates,TId}"/>
        /// and optionally releases only the unmanaged resources.
        /// </summary>
        /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources;
        /// <see langword="false"/> to only unmanaged resources.</param>
        /// <remarks>
        /// <para>
        /// This method is called by both the public <see cref="Dispose()"/> method as well as
        /// all destructors in the derivation chain. The <i>disposing</i> parameter is used
        /// to determine whether this is being called as part of an actual dispoal operation
        /// or through garbage collection and it helps to determine for which resources to
        /// perform the disposal.
        /// </para>
        /// <para>
        /// The base class implementation defines behavior that disposes of managed resources
        /// when called directly and does nothing when called from a destructor. Subsequently
        /// unmanaged resources are deleted for either situation. This behavior enables the
        /// proper clean-up of unmanaged resources for classes that own managed objects.
        /// </para>
        /// </remarks>
        [SuppressMessage(
            "Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
            Justification = "The rule for correct implementation of IDisposable has been adhered to.")]
        protected virtual void Dispose(bool disposing)
        {
            // When called from a finalizer the handlers are left alone; only the explicit Dispose
            // detaches them.
            if (!disposing)
            {
                return;
            }

            // Detaches from every source so the sources no longer keep this selector alive.
            foreach (var dependency in this.sources.Values)
            {
                dependency.SourceObject.PropertyChanged -= this.HandleSourceObjectChanged;
            }
        }

        #region Implementation.
        /// <summary>
        /// Handles a property change in the source object used in the conditions of the selector.
        /// </summary>
        /// <param name="source">The object that detected the change.</param>
        /// <param name="args">Event data describing the change.</param>
        private void HandleSourceObjectChanged(object source, PropertyChangedEventArgs args)
        {
            this.State = this.SelectState();
        }

        /// <summary>
        /// Selects the state based on the current conditions.
        /// </summary>
        /// <returns>A value for the new state to be initialized depending on the value
        /// of the state conditions.</returns>
        private TStates SelectState()
        {
            // First, work through the sufficient conditions. Each sufficient condition
            // is separate.
            foreach (var stateCondition in this.sufficientConditions)
            {
                // Sufficient conditions win over every necessary group, whatever order the rules
                // were added in.
                var sourceValue = this.sources[stateCondition.Item2.Id].PropertyGetter.Invoke();
                if (stateCondition.Item2.Predicate.Invoke(sourceValue))
                {
                    return stateCondition.Item1;
                }
            }

            // Second, check the necessary conditions collection.
            foreach (var stateNecessaryConditions in this.necessaryConditions)
            {
                // All the conditions for this group must be true in order for the state to
                // be true.
                bool stateIsValid = true;

                foreach (var condition in stateNecessaryConditions.Value)
                {
                    var sourceValue = this.sources[condition.Id].PropertyGetter.Invoke();
                    if (!condition.Predicate.Invoke(sourceValue))
                    {
                        // The condition must hold true, so return false just as soon
                        // as a condition is shown to be false.
                        stateIsValid = false;
                        // Stops at the first false condition; later getters in the group are not
                        // invoked.
                        break;
                    }
                }

                // A group added with no conditions never happens here, since a group exists only
                // after one condition is added.
                if (stateIsValid)
                {
                    // Since all conditions were true, return the key to this group.
                    return stateNecessaryConditions.Key;
                }
            }

            // None matched, so just return the default value.
            return default(TStates);
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged"/> event.
        /// </summary>
        /// <param name="propertyName">The name of the property that changed.</param>
        private void OnPropertyChanged(string propertyName)
        {
            var handlers = this.PropertyChanged;
            if (handlers != null)
            {
                handlers(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}

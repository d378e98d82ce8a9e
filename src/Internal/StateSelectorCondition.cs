namespace Logix5000.DataLog.ViewModel.Internal
{
    using System;

    /// <summary>
    /// Models a condition to test in a state selector associated with a particular state value.
    /// </summary>
    /// <typeparam name="TState">
    /// An enumeration that lists the possible states of the calling switch.
    /// </typeparam>
    /// <typeparam name="TId">
    /// An enumeration that lists the possible source objects the conditions of the calling switch
    /// are based on.
    /// </typeparam>
    /// <remarks>
    /// The unique identifier is used to looked up the value needed to pass to the <see cref="Predicate"/>
    /// of this condition.
    /// </remarks>
    public class StateSelectorCondition<TState, TId>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StateSelectorCondition{TState,TId}"/> class.
        /// </summary>
        /// <param name="id">A unique identifier description the object of type <typeparamref name="TId"/>
        /// that is used to look up the value passed to the predicate delegate stored in the 
        /// <see cref="Predicate"/> property.</param>
        /// <param name="predicate">A predicate test to evaluate in order to determine if this original
        /// object meets the condition set out in the <see cref="StateSelectorCondition{TState,TId}"/>.</param>
        public StateSelectorCondition(TId id, Func<object, bool> predicate)
        {
            // The id must match a registered dependency before this condition is evaluated.
            this.Id = id;
            this.Predicate = predicate;
        }

        /// <summary>
        /// Gets the unique identifier of the dependency.
        /// </summary>
        public TId Id
        {
            // Set only at construction; a condition is immutable once made.
            get;
            private set;
        }

        /// <summary>
        /// Gets the predicate delegate used to determine if the original object meets conditions.
        /// </summary>
        public Func<object, bool> Predicate
        {
            get;
            private set;
        }
    }
}

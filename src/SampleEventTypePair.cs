namespace Logix5000.DataLog.ViewModel
{
    using System;

    /// <summary>
    /// A tuple consisting of <see cref="SampleEventType"/> and <see cref="string"/> values.
    /// </summary>
    public class SampleEventTypePair : Tuple<SampleEventType, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SampleEventTypePair"/> class.
        /// </summary>
        /// <param name="type">The value of the <see cref="SampleEventType"/>.</param>
        /// <param name="localizedString">The localized string representing the unit.</param>
        public SampleEventTypePair(SampleEventType type, string localizedString)
            : base(type, localizedString)
        {
        }

        /// <summary>
        /// Returns the string representation of a sample event type pair.
        /// </summary>
        /// <returns>A string representation of the pair.</returns>
        public override string ToString()
        {
            // Returns the localized text so bound lists show the label rather than the tuple.
            return this.Item2;
        }
    }
}

namespace Logix5000.DataLog.ViewModel
{
    using System;

    /// <summary>
    /// A tuple consisting of <see cref="QueueType"/> and <see cref="string"/> values.
    /// </summary>
    public class QueueTypePair : Tuple<QueueType, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueueTypePair"/> class.
        /// </summary>
        /// <param name="unit">The value of the <see cref="QueueType"/>.</param>
        /// <param name="localizedString">The localized string representing the unit.</param>
        public QueueTypePair(QueueType unit, string localizedString)
            : base(unit, localizedString)
        {
        }

        /// <summary>
        /// Returns the string representation of a queue type pair.
        /// </summary>
        /// <returns>A string representation of the pair.</returns>
        public override string ToString()
        {
            // Returns the localized text so bound lists show the label.
            return this.Item2;
        }
    }
}

namespace Logix5000.DataLog.ViewModel
{
    using System;

    /// <summary>
    /// A tuple consisting of <see cref="PeriodUnit"/> and <see cref="string"/> values.
    /// </summary>
    public class PeriodUnitPair : Tuple<PeriodUnit, string>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PeriodUnitPair"/> class.
        /// </summary>
        /// <param name="unit">The value of the <see cref="PeriodUnit"/>.</param>
        /// <param name="localizedString">The localized string representing the unit.</param>
        public PeriodUnitPair(PeriodUnit unit, string localizedString)
            : base(unit, localizedString)
        {
        }

        /// <summary>
        /// Returns the string representation of a period unit pair.
        /// </summary>
        /// <returns>A string representation of the pair.</returns>
        public override string ToString()
        {
            // Returns the localized text so a list bound to these pairs shows the label, not the
            // tuple.
            return this.Item2;
        }
    }
}

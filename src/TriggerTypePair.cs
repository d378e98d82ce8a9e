/*
 * Pairs a TriggerType with its localized display text; the Tuple base stores both values and gives
 * value equality over the pair.
 */
using System;

namespace Logix5000.DataLog.ViewModel
{
    public class TriggerTypePair : Tuple<TriggerType, string>
    {
        #region constructors
        public TriggerTypePair(TriggerType type, string localizedString)
            : base(type, localizedString)
        {
        }
        #endregion
        #region methods
        public override string ToString()
        {
            // Returns only the localized text, so anything that calls ToString shows that text
            // instead of the tuple's default "(type, text)" form.
            return Item2;
        }
        #endregion

    }
}

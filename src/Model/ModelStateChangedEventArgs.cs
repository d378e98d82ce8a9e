using System;
using System.Collections.Generic;

namespace Logix5000.DataLog.ViewModel.Model
{
    /// <summary>
    /// Specifies the prroperties of the <see cref="IModel"/> that have changed.
    /// </summary>
    public class ModelStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ModelStateChangedEventArgs class.
        /// </summary>
        /// <param name="propertyChangedNames">Specifies the value properties that have changed.</param>
        /// <param name="errorInfoChangedNames">Specifies the error info properties that have changed.</param>
        /// <param name="dirtyStateChangedNames">Specifies the dirty state properties that have changed.</param>
        public ModelStateChangedEventArgs(IEnumerable<string> propertyChangedNames, IEnumerable<string> errorInfoChangedNames, IEnumerable<string> dirtyStateChangedNames)
        {
            // Each list is required, even when nothing of that kind changed; pass an empty
            // sequence instead of null.
            if (propertyChangedNames == null)
            {
                throw new ArgumentNullException("propertyChangedNames");
            }

            if (errorInfoChangedNames == null)
            {
                throw new ArgumentNullException("errorInfoChangedNames");
            }

            if (dirtyStateChangedNames == null)
            {
                throw new ArgumentNullException("dirtyStateChangedNames");
            }

            // The sequences are stored as given, so a lazy or mutable sequence is read when
            // handlers enumerate it, not when the event is created.
            PropertyChangedNames = propertyChangedNames;
            ErrorInfoChangedNames = errorInfoChangedNames;
            DirtyStateChangedNames = dirtyStateChangedNames;
        }

        public IEnumerable<string> PropertyChangedNames { get; private set; }

        public IEnumerable<string> ErrorInfoChangedNames { get; private set; }

        public IEnumerable<string> DirtyStateChangedNames { get; private set; }
    }
}

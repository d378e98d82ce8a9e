/*
 * Holds one identity string for a view model and lets callers edit it inside a transaction that
 * can be committed or rolled back. BeginEdit snapshots the current string. CancelEdit restores
 * that snapshot, raises a change notice and then EditCanceled. EndEdit drops the snapshot and
 * raises EditCommitted. CancelEdit and EndEdit do nothing when no edit is open. Change notices go
 * through the base class OnPropertyChanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Linq.Expressions;
using Logix5000.DataLog.ViewModel.Properties;
using Logix5000.DataLog;

namespace Logix5000.DataLog.ViewModel
{
    public sealed class AddTagModel : ViewModelBase, IEditableObject
    {

        /// <summary>
        /// Backup identity string.
        /// </summary>
        private string backupIdString;

        /// <summary>
        /// Caching the state of IEditableObject transaction
        /// because base class will reset InTransaction property
        /// when committing property changes.
        /// </summary>
        private bool inTransaction;

        string idString = string.Empty;

        /// <summary>
        /// Occurred after EndEdit is called.
        /// </summary>
        public event EventHandler<EventArgs> EditCommitted;

        /// <summary>
        /// Occurred after CancelEdit is called.
        /// </summary>
        public event EventHandler<EventArgs> EditCanceled;

        public string IdentityString
        {
            get
            {
                return this.idString;
            }
            set
            {
                // Equal values raise no change notice.
                if (this.idString == value) { return; }
                this.idString = value;
                OnPropertyChanged(() => IdentityString);
            }
        }

        public AddTagModel()
            : base()
        {
        }

        #region IEditableObject members

        public void BeginEdit()
        {
            // A repeated BeginEdit is ignored, so the backup keeps the value from the first call.
            if (false == this.inTransaction)
            {
                this.backupIdString = this.idString;
                this.inTransaction = true;
            }
        }

        public void CancelEdit()
        {
            if (this.inTransaction)
            {
                // Writes the field directly and always raises the notice, even when the value
                // never changed.
                this.idString = this.backupIdString;
                OnPropertyChanged(() => IdentityString);
                // Cleared before the event, so a handler that calls BeginEdit opens a fresh edit
                // instead of being ignored.
                this.inTransaction = false;
                OnEditCanceled();
            }
        }

        public void EndEdit()
        {
            if (this.inTransaction)
            {
                this.backupIdString = null;
                this.inTransaction = false;
                OnEditCommitted();
            }
        }

        #endregion

        #region Event Raisers

        /// <summary>
        /// Raises the <see cref="EditCommitted"/> event.
        /// </summary>
        private void OnEditCommitted()
        {
            // The delegate is copied to a local so the null check and the call use the same
            // handler.
            var handler = this.EditCommitted;

            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the <see cref="EditCanceled"/> event.
        /// </summary>
        private void OnEditCanceled()
        {
            var handler = this.EditCanceled;

            if (null != handler)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion


    }
}

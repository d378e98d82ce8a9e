using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;

namespace Logix5000.DataLog.ViewModel
{
    /// <summary>
    /// Base for view models. Property notifications can be deferred between BeginTransaction and
    /// EndTransaction; validation reports no errors unless overridden.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo, IDisposable
    {
        #region Fields

        HashSet<string> propertiesChanged;

        #endregion

        #region Constructors

        protected ViewModelBase() { }

        #endregion

        #region Destructors

        // This finalizer will run only if the Dispose method does not get called.
        // It gives the base class the opportunity to finalize.
        // Do not provide finalizer in types derived from this class.
        [ExcludeFromCodeCoverage]
        ~ViewModelBase()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public virtual string Error
        {
            get { return string.Empty; }
        }

        protected bool InTransaction { get; private set; }

        public virtual string this[string columnName]
        {
            get { return string.Empty; }
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Invokes clean-up code in either the derived or base types.
        /// </summary>
        /// <param name="disposing">
        /// True when called from the Dispose method; false when called from the finalizer.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // OnFinalize runs on both paths, so it must not touch managed objects that may already
            // be finalized.
            if (disposing)
            {
                // Dispose-time code clean-up code in derived type(s)
                // should override the OnDispose method.
                OnDispose();
            }
            // Finaling code clean-up should always be in the finalizer.
            // The class design constraints require a finalizer, but derived types
            // should override the OnFinalize method if finalizing code must
            // be added in addition to the work done by this base type's finalizer.
            OnFinalize();
        }

        /// <summary>
        /// Invoked when the Dispose(bool) method is called with disposing = true.
        /// Derived types that need to add additional dispose-time clean-up code
        /// should use this method instead of overloading Dispose(bool) since
        /// overloading Dispose(bool) is not type-safe.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Invoked when clean-up time has been determined to be because of finalization.
        /// By default, this method does nothing.
        /// </summary>
        protected virtual void OnFinalize()
        {
        }

        /// <summary>
        /// Raises the PropertyChanged event for the specified property.
        /// </summary>
        /// <param name="propertyExpression">
        /// An expression Func&lt;object&gt; that represents the property being changed.
        /// </param> 
        protected virtual void OnPropertyChanged(Expression<Func<object>> propertyExpression)
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(propertyExpression);
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.InTransaction)
            {
                // A null name is stored as the empty string, so a deferred null notification is
                // replayed as an empty-name notification, which WPF treats as all properties
                // changed.
                this.propertiesChanged.Add(propertyName ?? string.Empty);
            }
            else
            {
                PropertyChangedEventHandler handler = this.PropertyChanged;

                // If anyone is listening, raise the PropertyChanged event.
                if (handler != null)
                {
                    PropertyChangedEventArgs args = new PropertyChangedEventArgs(propertyName);

                    handler(this, args);
                }
            }
        }

        protected void BeginTransaction()
        {
            // The set is created once and reused across transactions.
            if (this.propertiesChanged == null)
            {
                this.propertiesChanged = new HashSet<string>();
            }
            this.InTransaction = true;
        }

        /// <summary>
        /// Throws if BeginTransaction was never called, because the set is only created there.
        /// </summary>
        protected void EndTransaction()
        {
            this.InTransaction = false;

            try
            {
                // Notifications are replayed after InTransaction is cleared so they reach
                // PropertyChanged instead of being queued again; the set dedupes, so a property
                // changed twice raises one event.
                foreach (var propertyName in this.propertiesChanged)
                {
                    OnPropertyChanged(propertyName);
                }
            }
            finally
            {
                // The set is cleared even if a handler throws, so stale names are not replayed by
                // the next EndTransaction.
                this.propertiesChanged.Clear();
            }
        }

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ExcludeFromCodeCoverage]
        private void VerifyPropertyName(string propertyName)
        {
        }

        #endregion
    }
}

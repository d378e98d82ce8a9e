namespace Logix5000.DataLog.ViewModel
{
    using System;

    using Logix5000.DataLog.ViewModel.Model;

    /// <summary>
    /// Provides an <see cref="IEditSession"/> implementation that used proxy objects for a live session.
    /// </summary>
    public class SessionProxy : IEditSession
    {
        /// <summary>
        /// The change manager.
        /// </summary>
        private ViewChangeManager cm;

        /// <summary>
        /// Has the object been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the SessionProxy class.
        /// </summary>
        /// <param name="controller">
        /// The controller.
        /// </param>
        /// <param name="isConfigSession">
        /// Indicates if this proxy should take down the module if it gets disconnected.
        /// </param>
        public SessionProxy(IntPtr controller, bool isConfigSession)
        {
            // The same change manager serves as both Instrumentor and Publisher.
            this.cm = new ViewChangeManager(controller, isConfigSession);
        }

        /// <summary>
        /// Gets an editing session, which provides a complete set of edit services.
        /// ChangePublisher batches and then sends instrumented UPI to UIProvider.
        /// </summary>
        /// <value>The instrumentor.</value>
        public IChangeInstrumentor Instrumentor
        {
            get
            {
                return this.cm;
            }
        }

        /// <summary>
        /// Gets the <see cref="IChangePublisher"/> portion of the viewmodel.
        /// </summary>
        /// <value>The publisher.</value>
        public IChangePublisher Publisher
        {
            get
            {
                return this.cm;
            }
        }

        /// <summary>
        /// Turns on IChangePublisher processing.
        /// </summary>
        /// <exception cref="System.NotImplementedException">
        /// Derived classes must override and implement this.
        /// </exception>
        public virtual void Startup()
        {
            // The base session has no start behaviour; callers must use a derived class that
            // overrides this.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Turns off IChangePublisher processing.
        /// </summary>
        /// <exception cref="System.NotImplementedException">
        /// Derived classes must override and implement this.
        /// </exception>
        public virtual void Shutdown()
        {
            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Commits the changes.
        /// </summary>
        /// <param name="errorText">
        /// The error message.
        /// </param>
        /// <returns>True on success and false otherwise.</returns>
        public Int32 Save(out string errorText)
        {
            // Returns the change manager's Int32 result unchanged; the error text comes from the
            // same call.
            return this.cm.Save(out errorText);
        }

        /// <summary>
        /// Commits a change object immediately.
        /// </summary>
        /// <param name="co">
        /// A client change object.
        /// </param>
        /// <param name="errorText">
        /// The error message.
        /// </param>
        /// <returns>True on success and false otherwise.</returns>
        public Int32 ImmediateCommit(Logix5000DataLogInterop.ChangeObj co, out string errorText)
        {
            return this.cm.ImmediateCommit(co, out errorText);
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        /// <param name="disposing">
        /// <c>True</c> if disposing; <c>False</c> if not.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Only the first dispose releases the change manager; later calls do nothing.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // The change manager is only released on explicit disposal, not from a
                    // finalizer path.
                    this.cm.Dispose();
                }
            }

            this.disposed = true;
        }
    }
}

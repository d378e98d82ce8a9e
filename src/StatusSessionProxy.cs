namespace Logix5000.DataLog.ViewModel
{
    using System;

    /// <summary>
    /// Implements the sessions required to access status content.
    /// </summary>
    public sealed class StatusSessionProxy : SessionProxy
    {
        private bool started;

        /// <summary>
        /// Initializes a new instance of the <see cref="StatusSessionProxy" /> class.
        /// </summary>
        /// <param name="controller">An object passed from the host that represents the target controller for session.</param>
        public StatusSessionProxy(IntPtr controller)
            : base(controller, false)
        {
        }

        /// <summary>
        /// Performs initial creation and initialization needed to prepare the
        /// items being exposed for editing and reading by the user.
        /// </summary>
        public override void Startup()
        {
            // Startup runs its work only once until Shutdown; later calls do nothing.
            if (!this.started)
            {
                // The flag is set before sending, so a failed send is not retried on the next
                // call.
                this.started = true;
                var changeObject = new Logix5000DataLogInterop.ChangeObj(
                    (int)Logix5000DataLogInterop.ChangeType.ctNew, 
                    0, 
                    Model.DataLoggingSummaryModelProxy.ModelTypeName, 
                    string.Empty, 
                    string.Empty);
                Instrumentor.Send(changeObject);
            }
        }

        /// <summary>
        /// Ends the session's start, so that a later Startup starts it again.
        /// </summary>
        public override void Shutdown()
        {
            this.started = false;
        }
    }
}

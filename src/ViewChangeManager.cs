/*
 * Bridges an interop change publisher to the UI: it creates ChangeObj instances, forwards sends,
 * saves and immediate commits to the publisher, and raises the publisher's ModelChanged
 * notifications again on the thread that built the manager. Both constructors set the publisher
 * and then call Init, which captures a UI task scheduler and subscribes a forwarding handler. An
 * explicit Dispose detaches that handler and disposes the publisher, so the manager owns the
 * publisher even when one is passed in.
 */
using System;
using System.Threading.Tasks;

using Logix5000DataLogInterop;

namespace Logix5000.DataLog.ViewModel {
	public sealed class ViewChangeManager : IChangeInstrumentor, IChangePublisher, IDisposable {
		ICommittableChangePublisher committableChangePublisher;
		bool disposed;

		/// <summary>
		/// Builds its own interop publisher from a native controller handle.
		/// </summary>
		public ViewChangeManager(IntPtr controller, bool isConfigSession) {
			committableChangePublisher = new ViewChangeManagerInterop(controller, isConfigSession);
			Init();
		}

		/// <summary>
		/// Uses the given publisher, which an explicit Dispose will also dispose.
		/// </summary>
		public ViewChangeManager(ICommittableChangePublisher publisher) {
			committableChangePublisher = publisher;
			Init();
		}

		/// <summary>
		/// The finalizer passes false, so on this path the publisher is neither unhooked nor
		/// disposed.
		/// </summary>
		~ViewChangeManager() {
			Dispose(false);
		}

		void Init() {
			// If there's no SynchronizationContext, but there is a current Dispatcher, create one.
			if (System.Threading.SynchronizationContext.Current == null) {
				// CurrentDispatcher creates a Dispatcher for this thread if none exists, so the
				// constructing thread becomes the one that later raises ModelChanged.
				System.Windows.Threading.Dispatcher dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
				System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext(dispatcher));
			}
			// FromCurrentSynchronizationContext throws when no context is set, which is why the
			// step above must run first; tasks on this scheduler are posted through that context.
			TaskScheduler uiTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

			interopModelChangedHandler = delegate(object o, ModelChangedEventArgs args) {
				// Each notification becomes a task queued on the UI scheduler, so subscribers run
				// later on the constructing thread rather than on the thread the publisher used.
				Task.Factory.StartNew(() => {
					// The null check runs inside the task, so only subscribers present when the
					// task runs are called.
					if (ModelChanged != null)
						ModelChanged(o, args);
				}, System.Threading.CancellationToken.None, TaskCreationOptions.None, uiTaskScheduler);
			};
			committableChangePublisher.ModelChanged += interopModelChangedHandler;
		}

		/// <summary>
		/// Managed cleanup runs only on the first explicit Dispose; disposed is set either way, so
		/// later calls do nothing.
		/// </summary>
		void Dispose(bool disposing) {
			if (disposed == false) {
				if (disposing == true) {
					committableChangePublisher.ModelChanged -= interopModelChangedHandler;
					committableChangePublisher.Dispose();
				}
			}
			disposed = true;
		}
		
		EventHandler<ModelChangedEventArgs> interopModelChangedHandler;

		#region IChangePublisher Members

		public event EventHandler<ModelChangedEventArgs> ModelChanged;

		#endregion

		#region ICommittableChangePublisher Members

		/// <summary>
		/// Returns the publisher's status code and error text unchanged.
		/// </summary>
		public int Save(out string errorText) {
			return committableChangePublisher.Save(out errorText);
		}

		public int ImmediateCommit(ChangeObj co, out string errorText) {
			return committableChangePublisher.ImmediateCommit(co, out errorText);
		}

		#endregion

		#region IChangeInstrumentor Members

		/// <summary>
		/// Create objects always carry uid 0, while update and read pass the given uid through.
		/// </summary>
		public ChangeObj GenerateCreateObj(string objectType, string propName, string value) {
			return new ChangeObj(ChangeType.Create, 0, objectType, propName, value);
		}

		public ChangeObj GenerateUpdateObj(uint uid, string objectType, string propName, string value) {
			return new ChangeObj(ChangeType.Update, uid, objectType, propName, value);
		}

		public ChangeObj GenerateReadObj(uint uid, string objectType, string propName, string value) {
			return new ChangeObj(ChangeType.Read, uid, objectType, propName, value);
		}

		public void Send(ChangeObj co) {
			committableChangePublisher.Send(co);
		}

		#endregion
		#region IDisposable Members

		/// <summary>
		/// SuppressFinalize after cleanup keeps the finalizer from running afterwards.
		/// </summary>
		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}

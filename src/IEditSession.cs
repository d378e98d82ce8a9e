/*
 * An editing session that starts and shuts down, and can save or commit immediately; both return
 * an int status and error text.
 */
using System;

using Logix5000DataLogInterop;

namespace Logix5000.DataLog.ViewModel
{
	public interface IEditSession : IDisposable {
		IChangeInstrumentor Instrumentor { get; }
		IChangePublisher Publisher { get; }
		void Startup();
		void Shutdown();
		int Save(out string errorText);
		int ImmediateCommit(ChangeObj co, out string errorText);
	}
}

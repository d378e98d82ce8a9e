/*
 * Exposes one event that is raised when the underlying model reports a change.
 */
using System;

namespace Logix5000.DataLog.ViewModel
{
	public interface IChangePublisher {
		event EventHandler<Logix5000DataLogInterop.ModelChangedEventArgs> ModelChanged;
	}
}

/*
 * Offers a Commit command and a PreviewCommitted event for listeners.
 */
using System;
using System.Windows.Input;

namespace Logix5000.DataLog.ViewModel {
	public interface ICommittable {
		ICommand Commit { get; }
		event EventHandler<EventArgs> PreviewCommitted;
	}
}

/*
 * Command parameter whose settable flag records whether synchronization succeeded.
 */
namespace Logix5000.DataLog.ViewModel {
	public interface ISyncEroaCommandParams {
		bool SynchronizationSucceeded { get; set; }
	}
}

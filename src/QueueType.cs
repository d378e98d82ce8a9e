/*
 * Queue kinds used for both capture type and capture queue management.
 */
namespace Logix5000.DataLog.ViewModel {
	public enum QueueType : int {
		Circular = 0,
		Linear = 1,
	}
}

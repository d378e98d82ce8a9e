/*
 * Whether samples are taken periodically or on programmatic request.
 */
namespace Logix5000.DataLog.ViewModel {
	public enum SampleEventType : int {
		Periodic = 0,
		Programmatic = 1,
	}
}

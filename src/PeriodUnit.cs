/*
 * Period units; numbering starts at 1, so default(PeriodUnit) names no unit.
 */
namespace Logix5000.DataLog.ViewModel {
	public enum PeriodUnit : int {
		SamplingPeriods = 1,
		Microseconds = 2,
		Milliseconds = 3,
		Seconds = 4,
		Minutes = 5,
		Hours = 6,
		Days = 7,
	}
}

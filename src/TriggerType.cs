/*
 * Trigger kinds; None is 3, not 0, so default(TriggerType) is Programmatic.
 */
namespace Logix5000.DataLog.ViewModel {
	public enum TriggerType : int {
		Programmatic = 0,
		BooleanExpression = 1,
		Time = 2,
		None = 3,
	}
}

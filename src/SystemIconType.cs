/*
 * Names the standard system icons, with values counting up from zero.
 */
namespace Logix5000.DataLog.ViewModel {
	public enum SystemIconType {
		Application = 0,
		Asterisk = 1,
		Error = 2,
		Exclamation = 3,
		Hand = 4,
		Information = 5,
		Question = 6,
		Shield = 7,
		Warning = 8,
		WinLogo = 9,
	}
}

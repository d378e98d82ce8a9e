/*
 * Severity levels for reported problems, with higher values meaning more severe.
 */
namespace Logix5000.DataLog.ViewModel {
	public enum ErrorLevel {
		NoError = 0,
		Warning = 1,
		Error = 2,
	}
}

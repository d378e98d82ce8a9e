/*
 * Returns error information filtered by a minimum ErrorLevel.
 */
namespace Logix5000.DataLog.ViewModel {
	public interface IErrorInfoProvider {
		ErrorInfo GetErrorInfo(ErrorLevel minSeverity);
	}
}

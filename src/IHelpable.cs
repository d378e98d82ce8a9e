/*
 * Supplies a read-only help topic for context help.
 */
namespace Logix5000.DataLog.ViewModel {
	public interface IHelpable {
		string HelpTopic { get;  }
	}
}

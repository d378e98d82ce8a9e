/*
 * Scope and root can be changed and raise notifications; the package and database identifiers are
 * read-only.
 */
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel {
	public interface IDataItemContext : INotifyPropertyChanged {
		string Scope { get; set; }
		string Root { get; set; }
		string PackageUuid { get; }
		string DatabaseUuid { get; }
	}
}

/*
 * Hosts the configuration pages, tracks the selected one, and offers commit plus a command that
 * goes to the summary page.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

namespace Logix5000.DataLog.ViewModel {
	public interface IConfigViewModel : IHelpable, INotifyPropertyChanged, ICommittable {
		ReadOnlyObservableCollection<IConfigPage> Pages { get; }
		IConfigPage SelectedPage { get; set; }
		ICommand NavigateToSummary { get; }
	}
}

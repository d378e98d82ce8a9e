/*
 * View model for the summary page across all data logs: counts of configured and enabled logs,
 * storage totals, collection rate against its limit, and available rate and capacity with error
 * levels and messages. It lists one status view model per log with a selection, and raises an
 * event to navigate to a log's properties or summary page.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;

namespace Logix5000.DataLog.ViewModel {
	public interface ISummaryViewModel : IViewModel, IDataErrorInfo, INotifyPropertyChanged, IDisposable {
		event EventHandler<DataLogNavigationRequestEventArgs> DataLogNavigationRequest;

		int ConfiguredLogCount { get; }
		int EnabledLogCount { get; }

		double ReservedStorage { get; }
		double UsedStorage { get; }
		double AvailableStorage { get; }
		string AvailableStorageErrorMessage { get; }
		ErrorLevel AvailableStorageErrorLevel { get; }

		int CollectionRate { get; }
		int CollectionRateLimit { get; }

		double AllottedCapacity { get; }
		int AvailableRate { get; }
		double AvailableCapacity { get; }
		string AvailableRateErrorMessage { get; }
		ErrorLevel AvailableRateErrorLevel { get; }

		ReadOnlyObservableCollection<IStatusViewModel> LogSummaries { get; }
		IStatusViewModel SelectedLogSummary { get; set; }

		bool IsOnline { get; }
		bool IsValidEstimate { get; }

		ReadOnlyCollection<Color> CustomColorPalette { get; }
	}
}

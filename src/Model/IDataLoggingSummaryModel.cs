/*
 * Model of controller-wide data logging: log counts, total reserved and used storage against
 * capacity, total collection rate against the controller limit, available rate and storage, online
 * flag, and a status model per data log.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IDataLoggingSummaryModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		int AvailableRate { get; }
		int AvailableStorage { get; }
		int ConfiguredLogCount { get; }
		int ControllerLimitRate { get; }
		int ControllerStorageCapacity { get; }
		int EnabledLogCount { get; }
		bool IsOnline { get; }
		int TotalReservedStorage { get; }
		int TotalCollectionRate { get; }
		int TotalUsedStorage { get; }

		ReadOnlyObservableCollection<IDataLogStatusModel> DataLogStatuses { get; }
	}
}

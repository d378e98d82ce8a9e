/*
 * Model of one data log's run status: name, state, enabled flag, storage figures, and collection
 * rate against the controller limit, with enable and disable actions.
 */
using System;
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IDataLogStatusModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		bool CanUserEnable { get; }
		int CollectionRate { get; }
		int ControllerLimitRate { get; }
		bool IsEnabled { get; }
		string Name { get; }
		int ReservedStorage { get; }
		DataLogState State { get; }
		int UsedStorage { get; }

		ErrorInfo Disable();
		ErrorInfo Enable();
	}
}

/*
 * View model for one data log's row in the summary: name, state, enabled and online flags,
 * allotted capacity, reserved and used storage as shares of the total, and a settable color brush.
 * Commands enable, disable or toggle the log and open its configuration, alongside an event that
 * asks for navigation to that configuration.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;

namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// A contract for viewing individual Data Log state and accepting input.
	/// </summary>
	public interface IStatusViewModel : IViewModel, IDataErrorInfo, INotifyPropertyChanged, IDisposable {
		event EventHandler NavigationToConfigurationRequested;
		Brush ColorBrush { get; set; }
		string Name { get; }
		DataLogState State { get; }
		double AllottedCapacity { get; }
		double StorageReservedOfTotal { get; }
		double StorageUsedOfTotal { get; }
		bool IsEnabled { get; }
		bool IsOnline { get; }

		ICommand ToggleEnableState { get; }
		ICommand Enable { get; }
		ICommand Disable { get; }
		ICommand OpenConfiguration { get; }
	}
}

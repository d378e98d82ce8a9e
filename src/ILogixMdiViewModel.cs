/*
 * View model for one data log's status: state, reserved storage and allotted capacity, each with
 * an error level and message, plus online and enabled flags and commands to reset and toggle
 * enabling.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Logix5000.DataLog.ViewModel {
	public interface ILogixMdiViewModel : IViewModel, IDataErrorInfo, INotifyPropertyChanged, IDisposable {
		DataLogState State { get; }

		double ReservedStorage { get; }
		ErrorLevel ReservedStorageErrorLevel { get; }
		string ReservedStorageErrorMessage { get; }

		double AllottedCapacity { get; }
		ErrorLevel AllottedCapacityErrorLevel { get; }
		string AllottedCapacityErrorMessage { get; }

		bool IsEnabled { get; }
		bool IsOnline { get; }

		ICommand Reset { get; }
		ICommand ToggleEnabled { get; }
	}
}

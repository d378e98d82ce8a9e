/*
 * View model for the storage page: reserved and used storage with error levels and messages,
 * capture size as a quantity and unit with its sample count, the capture type and queue management
 * type with their choice lists, and a Clear command.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel {
	public interface IStorageViewModel : IConfigPageViewModel, IViewModel, IDataErrorInfo, INotifyPropertyChanged, IDisposable, IPropertyHost, IHelpable, IErrorInfoProvider {
		DataCollectionType CollectionType { get; }
		SampleEventType SampleEvent { get; }

		double ReservedStorage { get; }
		ErrorLevel ReservedStorageErrorLevel { get; }
		string ReservedStorageErrorMessage { get; }

		double UsedOfReserved { get; }
		ErrorLevel UsedOfReservedErrorLevel { get; }
		string UsedOfReservedErrorMessage { get; }

		/// <summary>
		/// Usage of the latest capture comes with a flag, because it is not always available.
		/// </summary>
		double UsedOfLatestCapture { get; }

		bool IsUsedOfLatestCaptureAvailable { get; }

		ICommand Clear { get; }

		int CaptureSizeQuantity { get; set; }
		PeriodUnit CaptureSizeUnit { get; set; }
		ReadOnlyCollection<PeriodUnitPair> CaptureSizeUnits { get; }
		/// <summary>
		/// The sample count has no setter; capture size is written only through the quantity and
		/// unit.
		/// </summary>
		int CaptureSizeInSamples { get; }

		QueueType CaptureType { get; set; }
		ReadOnlyCollection<QueueTypePair> CaptureTypes { get; }

		QueueType CaptureQueueManagementType { get; set; }
		ReadOnlyCollection<QueueTypePair> CaptureQueueManagementTypes { get; }

		bool IsEditable { get; }
	}
}

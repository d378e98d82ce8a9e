/*
 * Model of one data log's storage settings and figures: capture size and type, queue management,
 * capture count limit, reserved and used storage, controller capacity, and collection rate against
 * the controller limit.
 */
using System;
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IDataLogStorageModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		QueueType CaptureQueueManagementType { get; set; }
		int CaptureSizeInSamples { get; }
		int CaptureSizeQuantity { get; set; }
		PeriodUnit CaptureSizeUnit { get; set; }
		QueueType CaptureType { get; set; }
		int ControllerStorageCapacity { get; }
		int MaxCapturesCount { get; set; }
		int ReservedStorage { get; }
		int SamplesUsedByPreviousCapture { get; }
		int UsedStorage { get; }
		int CollectionRate { get; }
		int ControllerLimitRate { get; }
	}
}

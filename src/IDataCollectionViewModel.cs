/*
 * View model for the data collection page: sampling mode and period, pre- and post-sampling
 * amounts, start and stop triggers, and the capture count limit. Each editable choice has a
 * matching read-only list, such as SamplePeriodUnits or StartTriggerTypes, that fills its
 * selection control.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel {
	public interface IDataCollectionViewModel : IConfigPageViewModel, IViewModel, IDisposable, IDataErrorInfo, System.ComponentModel.INotifyPropertyChanged, IPropertyHost, IHelpable, IErrorInfoProvider {
		IDataItemContext CurrentScope { get; }
		DataCollectionType CollectionType { get; }
		int Period { get; set; }
		PeriodUnit PeriodUnit { get; set; }
		SampleEventType SampleEvent { get; set; }

		/// <summary>
		/// Presampling and postsampling each pair a quantity with a unit, and add a display text
		/// and a flag saying whether the setting is enabled.
		/// </summary>
		int PresamplingQuantity { get; set; }
		PeriodUnit PresamplingUnit { get; set; }
		string PresamplingText { get; }
		bool IsPresamplingEnabled { get; }

		int PostsamplingQuantity { get; set; }
		PeriodUnit PostsamplingUnit { get; set; }
		string PostsamplingText { get; }
		bool IsPostsamplingEnabled { get; }

		TriggerType StartTriggerType { get; set; }
		string StartTriggerExpression { get; set; }
		bool IsUserEditingStartTrigger { get; set; }

		TriggerType StopTriggerType { get; set; }
		string StopTriggerExpression { get; set; }
		bool IsUserEditingStopTrigger { get; set; }

		/// <summary>
		/// MaxCapturesCount comes with a flag that tells whether it can be configured in the
		/// current setup.
		/// </summary>
		bool IsMaxCapturesCountConfigurable { get; }
		int MaxCapturesCount { get; set; }

		bool IsEditable { get; }

		ReadOnlyCollection<PeriodUnitPair> SamplePeriodUnits { get; }
		ReadOnlyCollection<PeriodUnitPair> PrePostPeriodUnits { get; }
		ReadOnlyCollection<TriggerTypePair> StartTriggerTypes { get; }
		ReadOnlyCollection<TriggerTypePair> StopTriggerTypes { get; }
		ReadOnlyCollection<SampleEventTypePair> SampleEventTypes { get; }
	}
}

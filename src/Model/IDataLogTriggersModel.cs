/*
 * Model of start and stop triggers with pre- and post-sampling. Each sampling amount has a
 * settable quantity and unit, plus read-only duration and sample count forms.
 */
using System;
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IDataLogTriggersModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		/// <summary>
		/// Duration and sample counts have no setters; only the quantity and unit are written.
		/// </summary>
		int PostsamplingDurationQuantity { get; }
		PeriodUnit PostsamplingDurationUnit { get; }
		int PostsamplingSamples { get; }

		int PostsamplingQuantity { get; set; }

		PeriodUnit PostsamplingUnit { get; set; }

		int PresamplingDurationQuantity { get; }

		PeriodUnit PresamplingDurationUnit { get; }

		int PresamplingSamples { get; }

		int PresamplingQuantity { get; set; }

		PeriodUnit PresamplingUnit { get; set; }

		TriggerType StartTriggerType { get; set; }

		string StartTriggerExpression { get; set; }

		TriggerType StopTriggerType { get; set; }

		string StopTriggerExpression { get; set; }
	}
}

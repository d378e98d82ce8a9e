/*
 * Base for all models: a uid, an instance id, a state-change event, and error info narrowed by
 * severity and by one or more property names.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IModel : INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		event EventHandler<ModelStateChangedEventArgs> ModelStateChanged;

		uint Uid { get; }
		Guid InstanceId { get; }

		ErrorInfo GetErrorInfo(ErrorLevel minSeverity, string propertyName);
		ErrorInfo GetErrorInfo(ErrorLevel minSeverity, IEnumerable<string> propertyNames);
	}
}

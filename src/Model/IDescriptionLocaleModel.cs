/*
 * Read-only model of a description in one language, flagged when it is the default.
 */
using System;
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IDescriptionLocaleModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		bool IsDefault { get; }
		string Language { get; }
		string Text { get; }
	}
}

/*
 * Model of one logged tag: a settable name plus read-only data type, description and size.
 */
using System;
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IDataLogTagModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		string DataType { get; }
		string Description { get; }
		string Name { get; set; }
		int Size { get; }
	}
}

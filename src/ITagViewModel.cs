/*
 * View model for one logged tag: an editable name, read-only scope, type, size and description,
 * dirty and error state, and the underlying Tag. It supports begin, end and cancel edit through
 * IEditableObject and raises Modified.
 */
using System;
using System.ComponentModel;

using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel {
	public interface ITagViewModel : IViewModel, IDataErrorInfo, INotifyPropertyChanged, IDisposable, IEditableObject, IPropertyHost, IErrorInfoProvider {
		event EventHandler Modified;

		string Name { get; set; }
		string Scope { get; }
		string FullScope { get; }
		string DataType { get; }
		int Size { get; }
		string Description { get; }
		bool IsDirty { get; }
		uint Uid { get; }
		IDataItemContext DibContext { get; }
		IRetryPresenter ErrorPresenter { get; }
		ErrorLevel Severity { get; }
		string ErrorHelpMessage { get; }
		Tag Tag { get; }

		string ToFullyQualifiedString();
	}
}

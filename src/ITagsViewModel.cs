/*
 * View model for the tags page: the tag list with a selection, add and remove commands with a
 * TagToAdd text, a flag telling whether the user may modify, and the sample set size with its
 * error level and message.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;

using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel {
	public interface ITagsViewModel : IConfigPageViewModel, IViewModel, IDataErrorInfo, INotifyPropertyChanged, IDisposable, IPropertyHost, IHelpable, IErrorInfoProvider {
		ICommand AddTag { get; }
		ICommand RemoveTag { get; }

		IDataItemContext CurrentScope { get; }

		bool CanUserModify { get; }

		ReadOnlyObservableCollection<ITagViewModel> Tags { get; }
		ITagViewModel SelectedTag { get; set; }

		string TagToAdd { get; set; }

		int SampleSetSize { get; }
		string SampleSetSizeErrorMessage { get; }
		ErrorLevel SampleSetSizeErrorLevel { get; }
	}
}

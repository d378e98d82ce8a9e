/*
 * View model for the general page: name, description, collection type and two on/off options, with
 * maximum lengths for name and description. It also exposes the current language and a list of
 * languages for the description translation viewer, which can be turned on or off.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel {
	public interface IGeneralViewModel : IConfigPageViewModel, IViewModel, IDisposable, IDataErrorInfo, INotifyPropertyChanged, IPropertyHost, IHelpable, IErrorInfoProvider {
		string Name { get; set; }
		string Description { get; set; }
		DataCollectionType CollectionType { get; set; }
		bool CollectDataOnlyInRunMode { get; set; }
		bool EnableOnDownload { get; set; }
		int MaxDescriptionLength { get; }
		int MaxNameLength { get; }
		bool TranslationViewerEnabled { get; }
		string CurrentLanguage { get; }
		ObservableCollection<LanguageVM> Languages { get; }
		bool IsEditable { get; }
	}
}

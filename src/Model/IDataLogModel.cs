/*
 * Model of one data log's configuration: name, description with its locales, collection type,
 * run-mode and download options, sampling period and event, tag list and state. The CanUser flags
 * tell which actions are permitted, and Clear, Disable, Enable and Reset each return an ErrorInfo.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IDataLogModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		bool CanUserClear { get; }
		bool CanUserEnable { get; }
		bool CanUserModify { get; }
		bool CanUserReset { get; }
		bool CollectDataOnlyInRunMode { get; set; }
		DataCollectionType DataCollectionType { get; set; }
		string Description { get; set; }
		bool EnableOnDownload { get; set; }
		bool IsEnabled { get; }
		string Name { get; set; }
		SampleEventType SampleEventType { get; set; }
		int SamplePeriodQuantity { get; set; }
		PeriodUnit SamplePeriodUnit { get; set; }
		int SampleSetSize { get; }
		DataLogState State { get; }

		ReadOnlyObservableCollection<IDescriptionLocaleModel> DescriptionLocales { get; }
		ReadOnlyObservableCollection<IDataLogTagModel> Tags { get; }

		/// <summary>
		/// Tags are added by name but removed by uid.
		/// </summary>
		void AddTag(string tagName);
		void RemoveTag(uint tagUid);

		ErrorInfo Clear();
		ErrorInfo Disable();
		ErrorInfo Enable();
		ErrorInfo Reset();
	}
}

/*
 * Model of the open project: controller name, package and database identifiers, online flag,
 * current language, and whether language switching is enabled.
 */
using System;
using System.ComponentModel;

namespace Logix5000.DataLog.ViewModel.Model {
	public interface IProjectModel : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable {
		string ControllerName { get; }
		string CurrentLanguage { get; }
		string DatabaseUuid { get; }
		bool IsLanguageSwitchingEnabled { get; }
		bool IsOnline { get; }
		string PackageUuid { get; }
	}
}

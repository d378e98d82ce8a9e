/*
 * Contract for one configuration page: the WPF element that shows it, its display and automation
 * names, and whether it is dirty.
 */
using System;
using System.Windows;
using System.ComponentModel;

using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel {
	public interface IConfigPage : IErrorInfoProvider, IPropertyHost, IHelpable, INotifyPropertyChanged, IDisposable {
		UIElement Control { get; }
		string DisplayName { get; }
		string AutomationName { get; }
		bool IsDirty { get; }
	}
}

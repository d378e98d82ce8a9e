/*
 * Base contract for configuration page view models, adding a dirty flag and per-property control
 * over suppressing and freezing validation.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;

using FenlevioAutomation.RSLogix5000;

namespace Logix5000.DataLog.ViewModel {
	public interface IConfigPageViewModel : IViewModel, IDataErrorInfo, INotifyPropertyChanged, IPropertyHost, IHelpable, IDisposable, IErrorInfoProvider {
		string DisplayName { get; }
		bool IsDirty { get; }

		/// <summary>
		/// Properties are picked by a lambda such as () =&gt; Name rather than by a string, so a
		/// rename is checked at compile time.
		/// </summary>
		void SuppressValidation(Expression<Func<object>> propertyExpression);
		void UnsuppressValidation(Expression<Func<object>> propertyExpression);
		void UnsuppressValidation();
		void FreezeValidation(Expression<Func<object>> propertyExpression);
		void UnfreezeValidation(Expression<Func<object>> propertyExpression);
		void UnfreezeValidation();
	}
}

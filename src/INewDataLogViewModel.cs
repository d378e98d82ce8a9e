/*
 * View model for creating a data log: name and description with length limits, and a sample period
 * with its unit choices, committed through ICommittable.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Logix5000.DataLog.ViewModel {
	public interface INewDataLogViewModel : ICommittable, IViewModel, IDataErrorInfo, INotifyPropertyChanged, IDisposable, IHelpable {
		string Name { get; set; }
		string Description { get; set; }
		int Period { get; set; }
		PeriodUnit PeriodUnit { get; set; }
		ReadOnlyCollection<PeriodUnitPair> SamplePeriodUnits { get; }
		int MaxNameLength { get; }
		int MaxDescriptionLength { get; }

		/// <summary>
		/// These validation controls have the same signatures as those on IConfigPageViewModel, so
		/// properties are named by lambda, and the overloads without an expression take no
		/// property.
		/// </summary>
		void SuppressValidation(Expression<Func<object>> propertyExpression);
		void UnsuppressValidation(Expression<Func<object>> propertyExpression);
		void UnsuppressValidation();
		void FreezeValidation(Expression<Func<object>> propertyExpression);
		void UnfreezeValidation(Expression<Func<object>> propertyExpression);
		void UnfreezeValidation();
	}
}

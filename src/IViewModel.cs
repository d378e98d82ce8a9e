namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// Marks a view model of the data log feature.
	/// </summary>
	public interface IViewModel {
	}
}

namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// Specifies what data log page the user would like to navigate to
	/// </summary>
	public enum DataLogNavigationRequestType {
		/// <summary>
		/// Properties page
		/// </summary>
		Properties,
		/// <summary>
		/// Summary page
		/// </summary>
		Summary,
	}
}

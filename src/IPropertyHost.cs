namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// Defines the interface for a set of methods aimed at letting a property handshake
	/// with a higher-level "host" without the property being directly aware of its context.
	/// </summary>
	public interface IPropertyHost {
		/// <summary>
		/// Returns a bool that tells whether the host accepted the error context.
		/// </summary>
		bool SetContext(ErrorInfo err);
	}
}

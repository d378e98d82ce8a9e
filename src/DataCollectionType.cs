namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// This enum describes the ways data can be collected by the data logger.
	/// </summary>
	public enum DataCollectionType : int {
		/// <summary>
		/// Collect continuously.
		/// </summary>
		Continuous = 0,
		/// <summary>
		/// Collect periodically.
		/// </summary>
		Periodic = 1,
		/// <summary>
		/// Wait for a trigger, capture one chunk, then wait
		/// for the next trigger.
		/// </summary>
		SingleShot = 2,
	}
}

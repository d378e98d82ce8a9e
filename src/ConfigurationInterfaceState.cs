namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// A state computed from configuration elements, to enumerate the configurable methods
	/// of collecting logging samples.
	/// </summary>
	public enum ConfigurationInterfaceState {
		/// <summary>
		/// Zero, the default, covers settings that match none of the modes below.
		/// </summary>
		Unknown = 0,
		Continuous = 1,
		SingleShot = 2,
		StartTrigger = 3,
		StartStopTrigger = 4,
	}
}

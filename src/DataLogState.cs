using System;

namespace Logix5000.DataLog.ViewModel {
	/// <summary>
	/// Single bits can combine, but NotAvailable is -1 and sets every bit, so test for it by
	/// equality before any flag test.
	/// </summary>
	[Flags]
	public enum DataLogState : int {
		NotAvailable = -1,
		/// <summary>
		/// Zero means no bit is set, so HasFlag(Disabled) is true for every value.
		/// </summary>
		Disabled = 0,
		WaitingForTrigger = 1,
		CollectingSamples = 2,
		CollectingPostSamples = 4,
		Faulted = 8,
		Completed = 16,
		NotInLoggingMode = 32,
		/// <summary>
		/// This data log contained a single or partial capture in its buffer which was
		/// overwritten by a new trigger.
		/// </summary>
		CaptureOverflowed = 32768,
		/// <summary>
		/// This data log cannot hold all of its captures. All captures before N + 1
		/// have been cleared.
		/// </summary>
		DataLogOverflowed = 16384,
	}
}

/*
 * Kinds of model entry, numbered in sequence and not marked as flags.
 */
namespace Logix5000.DataLog.ViewModel.Model {
	public enum ModelType {
		None = 0x0,
		Value = 0x1,
		Validator = 0x2,
		DirtyState = 0x3,
	}
}

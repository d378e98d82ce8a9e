/*
 * Kinds of property information, numbered in sequence from Unknown.
 */
namespace Logix5000.DataLog.ViewModel.Model {
	public enum PropertyType {
		Unknown = 0,
		ProxyPropertyName = 1,
		Value = 2,
		IsDirty = 3,
		IsValid = 4,
		ValidationText = 5,
		ErrorCode = 6,
	}
}

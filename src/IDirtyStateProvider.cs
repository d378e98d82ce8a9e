/*
 * Reports dirty state for the whole object, for chosen properties, or for everything except the
 * chosen properties.
 */
using System.Collections;
using System.Collections.Generic;

namespace Logix5000.DataLog.ViewModel {
	public interface IDirtyStateProvider {
		bool GetIsDirty();
		bool GetIsDirty(string propertyName);
		bool GetIsDirty(IEnumerable<string> propertyNames);

		bool GetIsDirtyExcluding(string excludedPropertyName);
		bool GetIsDirtyExcluding(IEnumerable<string> excludedPropertyNames);
	}
}

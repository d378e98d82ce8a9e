/*
 * Combines dirty state across added models, optionally excluding one model's property, and signals
 * changes.
 */
using System;

namespace Logix5000.DataLog.ViewModel {
	public interface IDirtyStateAggregator {
		event EventHandler DirtyStateChanged;

		void AddModel(Model.IModel model);
		bool GetIsAnythingDirty();
		bool GetIsAnythingDirtyExcluding(Guid modelId, string excludedProperty);
	}
}

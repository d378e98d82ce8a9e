namespace Logix5000.DataLog.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Logix5000.DataLog.ViewModel.Model;

    /// <summary>
    /// Provides a mechanism to aggregate a set of <see cref="IModel"/> dirty states.
    /// </summary>
    public class DirtyStateAggregator : IDirtyStateAggregator
    {
        /// <summary>
        /// The <see cref="IModel"/>'s whose dirty state will be aggregated.
        /// </summary>
        private HashSet<IModel> models = new HashSet<IModel>();

        #region Events

        /// <summary>
        /// Notifies of the dirty state change.
        /// </summary>
        public event EventHandler DirtyStateChanged;

        #endregion 

        /// <summary>
        /// Initializes the aggregator to keep track of dirty state changes for a given model.
        /// </summary>
        /// <param name="model">
        /// The model to track.
        /// </param>
        /// <exception cref="ArgumentNullException">If <paramref name="model"/> is null.</exception>
        public void AddModel(IModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Each model is subscribed once; duplicates are ignored.
            if (this.models.Add(model))
            {
                model.ModelStateChanged += this.HandleModelStateChanged;
            }
        }

        /// <summary>
        /// Used to test for any dirty state change.
        /// </summary>
        /// <returns>True if something is dirty.</returns>
        public bool GetIsAnythingDirty()
        {
            return this.models.Any(o => o.GetIsDirty());
        }

        /// <summary>
        /// Used to test for any dirty state change.
        /// </summary>
        /// <returns>True if something is dirty, excluding the model property specified.</returns>
        /// <param name="modelId">The model ID to invoke exclusion on.</param>
        /// <param name="excludedProperty">The name of the dirty property to exclude.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="excludedProperty"/> is null.</exception>
        public bool GetIsAnythingDirtyExcluding(Guid modelId, string excludedProperty)
        {
            if (excludedProperty == null)
            {
                throw new ArgumentNullException("excludedProperty");
            }

            // For the model with modelId, only the named property is ignored; every other model
            // counts if any of its state is dirty.
            return this.models.Any(
                o => !o.InstanceId.Equals(modelId) ? o.GetIsDirty() : o.GetIsDirtyExcluding(excludedProperty));
        }

        /// <summary>
        /// Handler for the <see cref="IModel.ModelStateChanged"/> event.
        /// </summary>
        /// <param name="sender">
        /// The source containing the <see cref="System.EventArgs"/> object.
        /// </param>
        /// <param name="args">
        /// The args.
        /// </param>
        private void HandleModelStateChanged(object sender, ModelStateChangedEventArgs args)
        {
            // Fires only for dirty-state changes; value and validation changes alone raise
            // nothing.
            if (args.DirtyStateChangedNames.Count() > 0)
            {
                this.OnDirtyStateChanged();
            }
        }

        /// <summary>
        /// Fires the <see cref="DirtyStateChanged"/> event if anyone is listening.
        /// </summary>
        private void OnDirtyStateChanged()
        {
            // Copied to a local so a handler removed between the check and the call does not cause
            // a null invocation.
            EventHandler handler = this.DirtyStateChanged;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}

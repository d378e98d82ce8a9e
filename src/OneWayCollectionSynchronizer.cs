namespace Logix5000.DataLog.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Maintains synchronization between two observable collections in a one-way relationship
    /// through an association of one type with another.
    /// </summary>
    /// <typeparam name="M">The type of object in the source collection.</typeparam>
    /// <typeparam name="VM">The type of object in the destination collection.</typeparam>
    /// <remarks>
    /// <para>
    /// The goal of this class is to maintain synchronization between two observable collections.
    /// More specifically numerous model objects exist as aggregations that represent
    /// application state and these objects are stored within an observable collection.
    /// In order to create a view-friendly environment, user interface elements require a
    /// view model, which must be stored in an observable collection in order to enable change
    /// notification.
    /// </para>
    /// <para>
    /// In such a situation it is necessary to maintain a one-way synchronization between the
    /// model object collection and the view model collection in order to ensure that the view
    /// model has a view model object in its collection associated with very model object in
    /// the model object collection. To this end, collection change notification is received
    /// by the observable collection that mirrors the state of the source collection. The
    /// view model - being isolated from the underlying data layer, cannot know the specifics
    /// of what underlying view model type should be used to represent each model object.
    /// Therefore a factory that is provided by the caller is used to handle this type of
    /// creation.
    /// </para>
    /// <para>
    /// <i><b>NOTE:</b> Synchronization between the collections remains completely one-way,
    /// only flowing from model to view model. Adding an item to the destination collection
    /// does not do anything, nor does  removing an item or clearing the collection.</i>
    /// </para>
    /// </remarks>
    [SuppressMessage(
        "Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "This class does not own anything disposable.")]
    internal class OneWayCollectionSynchronizer<M, VM>
    {
        /// <summary>
        /// The source is read-only here, so changes only ever flow from model to view model.
        /// </summary>
        private ReadOnlyObservableCollection<M> source;
        private ObservableCollection<VM> destination;
        private Func<M, VM> factory;
        private bool isSynchronizing;

        /// <summary>
        /// Initializes a new instance of the <see cref="OneWayCollectionSynchronizer{M,VM}"/> class.
        /// </summary>
        /// <param name="source">An <see cref="ObservableCollection{M}"/> instance containing
        /// the source collection.</param>
        /// <param name="destination">An <see cref="ObservableCollection{VM}"/> instance containing
        /// the destination collection.</param>
        /// <param name="factory">A delegate used to produce view model objects from model objects.</param>
        /// <exception cref="ArgumentNullException">The value of one or more arguments is <see langword="null"/>.</exception>
        public OneWayCollectionSynchronizer(
            ReadOnlyObservableCollection<M> source,
            ObservableCollection<VM> destination,
            Func<M, VM> factory)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            if (destination == null)
            {
                throw new ArgumentNullException("destination");
            }

            if (factory == null)
            {
                throw new ArgumentNullException("factory");
            }

            this.source = source;
            this.destination = destination;
            this.factory = factory;
        }

        /// <summary>
        /// Starts synchronization between the model and the view model.
        /// </summary>
        public void StartSynchronizing()
        {
            // A second start is ignored, so the handler is never attached twice.
            if (this.isSynchronizing)
            {
                return;
            }

            // Synchronize initially by calling HandleReset internally. This essentially
            // triggers synchronization by recreating the destination collection.
            this.HandleReset();

            // Attached and set only after the initial rebuild, so an exception during the rebuild
            // leaves no handler attached and a later start can try again.
            ((INotifyCollectionChanged)this.source).CollectionChanged += this.HandleCollectionChanged;
            this.isSynchronizing = true;
        }

        /// <summary>
        /// Stops synchronization between the model and the view model.
        /// </summary>
        public void StopSynchronizing()
        {
            if (!this.isSynchronizing)
            {
                return;
            }

            ((INotifyCollectionChanged)this.source).CollectionChanged -= this.HandleCollectionChanged;
            this.isSynchronizing = false;
        }

        #region Collection changed handlers.
        /// <summary>
        /// Handles the Collection Changed event for the source collection.
        /// </summary>
        /// <param name="sender">The sender of the event, which is not used.</param>
        /// <param name="args">A <see cref="NotifyCollectionChangedEventArgs"/> instance containing
        /// detailed information about the change to the observable collection.</param>
        /// <exception cref="ArgumentNullException"><newValue>args</newValue> is <see langword="null"/>.</exception>
        /// <exception cref="InvalidOperationException">An unrecognized collection change type was passed.</exception>
        private void HandleCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }

            switch (args.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.HandleAdd(args);
                    break;

                case NotifyCollectionChangedAction.Move:
                    this.HandleMove(args);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.HandleRemove(args);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    this.HandleReplace(args);
                    break;

                case NotifyCollectionChangedAction.Reset:
                    this.HandleReset();
                    break;

                default:
                    // Throws on any action outside the five known ones rather than letting the
                    // collections drift apart.
                    var format = "Unrecognized collection change type {0}";
                    var message = string.Format(
                        CultureInfo.CurrentCulture,
                        format,
                        args.Action);
                    throw new InvalidOperationException(message);
            }
        }

        /// <summary>
        /// Handles an item addition to the source collection.
        /// </summary>
        /// <param name="args">A <see cref="NotifyCollectionChangedEventArgs"/> instance containing
        /// detailed information about the change to the observable collection.</param>
        private void HandleAdd(NotifyCollectionChangedEventArgs args)
        {
            // Items go in at consecutive positions from the reported start, keeping the
            // destination index-aligned with the source.
            var index = args.NewStartingIndex;

            // The new collection contains the inserted item in it. Simply insert
            // the same in the proper position in the destination collection.
            foreach (M item in args.NewItems)
            {
                var newViewModelObject = this.factory.Invoke(item);
                this.destination.Insert(index++, newViewModelObject);
            }
        }

        /// <summary>
        /// Handle a move of items in the of the source collection.
        /// </summary>
        /// <param name="args"> A <see cref="NotifyCollectionChangedEventArgs"/> instance containing
        /// detailed information about the change to the observable collection.</param>
        private void HandleMove(NotifyCollectionChangedEventArgs args)
        {
            // Get the actual view model objects that are about to be moved instead
            // of creating new ones.
            var viewModelsToMove =
                this.destination.Skip(args.OldStartingIndex).
                  Take(args.OldItems.Count).ToList();

            // Remove these items at the old index.
            for (int i = 0; i < args.OldItems.Count; i++)
            {
                // Removing repeatedly at the same index works because each removal shifts the next
                // item down into it.
                this.destination.RemoveAt(args.OldStartingIndex);
            }

            // Insert the moved items at the correct location.
            var insertIndex = args.NewStartingIndex;
            // Reuses the existing view models, so a move neither disposes nor recreates them.
            foreach (var viewModel in viewModelsToMove)
            {
                this.destination.Insert(insertIndex++, viewModel);
            }
        }

        /// <summary>
        /// Handles an item removal from the source collection.
        /// </summary>
        /// <param name="args">A <see cref="NotifyCollectionChangedEventArgs"/> instance containing
        /// detailed information about the change to the observable collection.</param>
        private void HandleRemove(NotifyCollectionChangedEventArgs args)
        {
            // Relies on both collections having the same order and length; the same start index is
            // read each pass after the shift.
            for (int i = 0; i < args.OldItems.Count; i++)
            {
                // The element is taken before removal so it can be disposed once it is out of the
                // collection.
                var disposable = this.destination.ElementAt(args.OldStartingIndex) as IDisposable;
                this.destination.RemoveAt(args.OldStartingIndex);
                if (null != disposable)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>
        /// Handles an item replacement in the source collection.
        /// </summary>
        /// <param name="args">A <see cref="NotifyCollectionChangedEventArgs"/> instance containing
        /// detailed information about the change to the observable collection.</param>
        private void HandleReplace(NotifyCollectionChangedEventArgs args)
        {
            // A replace disposes the old view models and builds new ones, so a replaced item's
            // view model state is not kept.
            this.HandleRemove(args);
            this.HandleAdd(args);
        }

        /// <summary>
        /// Handles a reset of the source collection.
        /// </summary>
        private void HandleReset()
        {
            // Every existing view model is disposed before the clear, since the rebuild creates
            // fresh ones for all source items.
            foreach (VM viewModelObject in this.destination)
            {
                var disposable = viewModelObject as IDisposable;
                if (null != disposable)
                {
                    disposable.Dispose();
                }
            }

            this.destination.Clear();
            // An empty source leaves the destination empty after the clear.
            foreach (M item in this.source)
            {
                var newViewModelObject = this.factory.Invoke(item);
                this.destination.Add(newViewModelObject);
            }
        }
        #endregion
    }
}

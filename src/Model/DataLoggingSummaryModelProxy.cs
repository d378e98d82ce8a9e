namespace Logix5000.DataLog.ViewModel.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Logix5000DataLogInterop;

    /// <summary>
    /// A proxy facade for the summary of data logging for the processor.
    /// </summary>
    [Model("DataLogSummary")]
    public sealed class DataLoggingSummaryModelProxy : ModelProxyBase, IDataLoggingSummaryModel
    {
        #region Fields

        /// <summary>
        /// Type of the model mocked by this class.
        /// </summary>
        public static readonly string ModelTypeName = GetModelAttribute(typeof(DataLoggingSummaryModelProxy)).ModelName;

        /// <summary>
        /// Backing field for the <see cref="P:AvailableRate" /> property.
        /// </summary>
        private int availableRate;

        /// <summary>
        /// Backing field for the <see cref="P:AvailableStorage" /> property.
        /// </summary>
        private int availableStorage;

        /// <summary>
        /// Backing field for the <see cref="P:TotalCollectionRate" /> property.
        /// </summary>
        private int totalCollectionRate;

        /// <summary>
        /// Backing field for the <see cref="P:ConfiguredLogCount" /> property.
        /// </summary>
        private int configuredLogCount;
        
        /// <summary>
        /// Backing field for the <see cref="P:ControllerLimitRate" /> property.
        /// </summary>
        private int controllerLimitRate;

        /// <summary>
        /// Backing field for the <see cref="P:EnabledLogCount" /> property.
        /// </summary>
        private int enabledLogCount;

        /// <summary>
        /// Backing field for the <see cref="P:IsOnline" /> property.
        /// </summary>
        private bool isOnline;

        /// <summary>
        /// Backing field for the <see cref="P:TotalReservedStorage" /> property.
        /// </summary>
        private int totalReservedStorage;

        /// <summary>
        /// Backing field for the <see cref="P:ControllerStorageCapacity" /> property.
        /// </summary>
        private int controllerStorageCapacity;

        /// <summary>
        /// Backing field for the <see cref="P:TotalUsedStorage" /> property.
        /// </summary>
        private int totalUsedStorage;

        /// <summary>
        /// Collection of data log statuses belonging to the processor.
        /// </summary>
        private ObservableCollection<IDataLogStatusModel> dataLogStatuses = new ObservableCollection<IDataLogStatusModel>();

        /// <summary>
        /// Read-only collection of the data log statuses on this processor.
        /// </summary>
        private ReadOnlyObservableCollection<IDataLogStatusModel> dataLogStatusesReadOnly;

        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLoggingSummaryModelProxy" /> class.
        /// </summary>
        /// <param name="editSession">Edit session that will contain the models.</param>
        public DataLoggingSummaryModelProxy(IEditSession editSession)
            : base(editSession)
        {
        }

        #region Properties

        /// <summary>
        /// Gets the bandwidth available to add additional DataLogs
        /// </summary>
        /// <value>The bandwidth available to add additional <see cref="IDataLogModel" />s.</value>
        [ModelProperty("AvailableRate", IsDirtyable = false, IsValidatable = true)]
        public int AvailableRate
        {
            get
            {
                return this.availableRate;
            }

            private set
            {
                // Returning early on an unchanged value keeps a repeated update from the
                // controller from pushing the value back to the model or raising a redundant
                // change notification.
                if (this.availableRate == value)
                {
                    return;
                }

                this.availableRate = value;
                // The name comes from the property expression rather than a literal, so a rename
                // of the property carries through to both the model update and the change
                // notification.
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.AvailableRate);
                // The model is updated before listeners are notified, so a handler reading back
                // through the model sees the new value.
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the memory storage available for additional DataLogs.
        /// </summary>
        /// <value>The storage available for additional <see cref="IDataLogModel" />s.</value>
        [ModelProperty("AvailableStorage", IsDirtyable = false, IsValidatable = true)]
        public int AvailableStorage
        {
            get
            {
                return this.availableStorage;
            }

            private set
            {
                if (this.availableStorage == value)
                {
                    return;
                }

                this.availableStorage = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.AvailableStorage);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the cumulative collection rate from all of the DataLogs.
        /// </summary>
        /// <value>The collection rate for all of the <see cref="IDataLogModel" />s.</value>
        [ModelProperty("CollectionRate", IsDirtyable = false, IsValidatable = true)]
        public int TotalCollectionRate
        {
            get
            {
                return this.totalCollectionRate;
            }

            private set
            {
                if (this.totalCollectionRate == value)
                {
                    return;
                }

                this.totalCollectionRate = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.TotalCollectionRate);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the number of configured DataLogs.
        /// </summary>
        /// <value>The number of DataLogs configured on the controller.</value>
        [ModelProperty("ConfiguredDataLogs", IsDirtyable = false, IsValidatable = false)]
        public int ConfiguredLogCount
        {
            get
            {
                return this.configuredLogCount;
            }

            private set
            {
                if (this.configuredLogCount == value)
                {
                    return;
                }

                this.configuredLogCount = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ConfiguredLogCount);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the controller collection rate limit.
        /// </summary>
        /// <value>The controller collection rate limit in milliseconds.</value>
        [ModelProperty("ControllerLimitRate", IsDirtyable = false, IsValidatable = false)]
        public int ControllerLimitRate
        {
            get
            {
                return this.controllerLimitRate;
            }

            private set
            {
                if (this.controllerLimitRate == value)
                {
                    return;
                }

                this.controllerLimitRate = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ControllerLimitRate);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the number of enabled DataLogs.
        /// </summary>
        /// <value>The number of DataLogs which are enabled.</value>
        [ModelProperty("EnabledDataLogs", IsDirtyable = false, IsValidatable = false)]
        public int EnabledLogCount
        {
            get
            {
                return this.enabledLogCount;
            }

            private set
            {
                if (this.enabledLogCount == value)
                {
                    return;
                }

                this.enabledLogCount = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.EnabledLogCount);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the summary data is retrieved from the controller and up to date. false if the data is not up to date.
        /// </summary>
        /// <value>True if the data is retrieved from the controller. False if the data is not up to date.</value>
        [ModelProperty("IsOnline", IsDirtyable = false, IsValidatable = false)]
        public bool IsOnline
        {
            get
            {
                return this.isOnline;
            }

            private set
            {
                if (this.isOnline == value)
                {
                    return;
                }

                this.isOnline = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.IsOnline);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the storage which has been reserved for all DataLog buffers.
        /// </summary>
        /// <value>The storage reserved for all the <see cref="IDataLogModel" />s on this processor.</value>
        [ModelProperty("ReservedStorage", IsDirtyable = false, IsValidatable = true)]
        public int TotalReservedStorage
        {
            get
            {
                return this.totalReservedStorage;
            }

            private set
            {
                if (this.totalReservedStorage == value)
                {
                    return;
                }

                this.totalReservedStorage = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.TotalReservedStorage);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the total storage for the controller.
        /// </summary>
        /// <value>The storage on the controller for DataLogs.</value>
        [ModelProperty("TotalStorage", IsDirtyable = false, IsValidatable = false)]
        public int ControllerStorageCapacity
        {
            get
            {
                return this.controllerStorageCapacity;
            }

            private set
            {
                if (this.controllerStorageCapacity == value)
                {
                    return;
                }

                this.controllerStorageCapacity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ControllerStorageCapacity);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the total data log storage use.
        /// </summary>
        /// <value>The storage used by all the data logs on the controller.</value>
        [ModelProperty("UsedStorage", IsDirtyable = false, IsValidatable = true)]
        public int TotalUsedStorage
        {
            get
            {
                return this.totalUsedStorage;
            }

            private set
            {
                if (this.totalUsedStorage == value)
                {
                    return;
                }

                this.totalUsedStorage = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.TotalUsedStorage);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }
#endregion Properties

        /// <summary>
        /// Gets the list of the data log statuses on this processor.
        /// </summary>
        /// <value>The view of the <see cref="DataLogStatuses" />.</value>
        public ReadOnlyObservableCollection<IDataLogStatusModel> DataLogStatuses
        {
            get
            {
                // The wrapper is created once and reused, so every caller binds to the same
                // instance and sees adds and removes as they happen.
                if (this.dataLogStatusesReadOnly == null)
                {
                    this.dataLogStatusesReadOnly = new ReadOnlyObservableCollection<IDataLogStatusModel>(this.dataLogStatuses);
                }

                return this.dataLogStatusesReadOnly;
            }
        }

        #region ModelProxyBase Overrides

        /// <summary>
        /// Releases any resources (including managed references) when the model or its proxy gets
        /// disposed.
        /// </summary>
        protected override void OnDispose()
        {
            // Each status proxy is disposed here because this summary created it and owns it; the
            // collection itself is left as it is.
            foreach (IDataLogStatusModel dataLogStatus in this.dataLogStatuses)
            {
                dataLogStatus.Dispose();
            }

            // The base class is disposed last, so the child proxies are released while this proxy
            // is still usable.
            base.OnDispose();
        }

        /// <inheritdoc />
        protected override void HandleCreateChangeObject(ChangeObj obj)
        {
            // Status children are attached before the base class sees the change object, so a
            // create and a read are handled the same way.
            this.HandleCreateOrReadChangeObject(obj);
            base.HandleCreateChangeObject(obj);
        }

        /// <inheritdoc />
        protected override void HandleReadChangeObject(ChangeObj obj)
        {
            this.HandleCreateOrReadChangeObject(obj);
            base.HandleReadChangeObject(obj);
        }

        /// <inheritdoc />
        protected override void HandleDeleteChangeObject(ChangeObj obj)
        {
            // A null change object is rejected before the type check, which would otherwise throw
            // a less useful null reference.
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Only deletes of the status type remove a child; deletes of any other type go
            // straight to the base class.
            if (string.CompareOrdinal(obj.ObjectType, DataLogStatusModelProxy.ModelTypeName) == 0)
            {
                this.RemoveStatusModelProxy(obj);
            }

            base.HandleDeleteChangeObject(obj);
        }
        #endregion ModelProxyBase Overrides

        private void HandleCreateOrReadChangeObject(ChangeObj obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Status proxies are matched by UID, so a create or read that arrives again for a
            // status already held adds no duplicate entry.
            if (string.CompareOrdinal(obj.ObjectType, DataLogStatusModelProxy.ModelTypeName) == 0
                && !this.dataLogStatuses.Any(o => o.Uid == obj.UID))
            {
                this.AddStatusModelProxy(obj);
            }
        }

        /// <summary>
        /// Adds a DataLogStatusModelProxy.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void AddStatusModelProxy(ChangeObj obj)
        {
            // The child proxy shares this edit session and is filled from the change object before
            // it is added, so observers of the collection never see an empty proxy.
            DataLogStatusModelProxy proxy = new DataLogStatusModelProxy(this.EditSession);
            proxy.ProcessChangeObjectSet(obj);
            this.dataLogStatuses.Add(proxy);
        }

        /// <summary>
        /// Removes a DataLogStatusModelProxy.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void RemoveStatusModelProxy(ChangeObj obj)
        {
            // A delete for a UID that is not held is ignored.
            IDataLogStatusModel proxy = this.dataLogStatuses.FirstOrDefault(o => o.Uid == obj.UID);
            if (proxy != null)
            {
                // The proxy is removed from the collection before it is disposed, so a bound view
                // drops it before its resources are released.
                this.dataLogStatuses.Remove(proxy);
                proxy.Dispose();
            }
        }
    }
}

/*
 * Holds capture and storage values as properties, each tied by a ModelProperty attribute to a
 * model-side name and to dirty and validation flags. Every setter takes the same path: it returns
 * early when the value is unchanged, stores the value in its backing field, derives the property
 * name from a lambda, then calls SetPropertyOnModelIfNeeded and OnPropertyChanged with that name,
 * in that order. Capture count, queue management type, capture size, its unit and capture type
 * have public setters. The seven remaining values (size in samples, storage figures and rates) can
 * only be assigned inside this class.
 */
using Logix5000DataLogInterop;

namespace Logix5000.DataLog.ViewModel.Model
{
    /// <summary>
    /// Model created from a proxy.
    /// </summary>
    [Model("DataLogStorage")]
    public sealed class DataLogStorageModelProxy : ModelProxyBase, IDataLogStorageModel
    {
        /// <summary>
        /// Holds the ModelName that GetModelAttribute reads for this type, so the model type name
        /// is written once, in the Model attribute above, rather than repeated as a literal.
        /// </summary>
        public static readonly string ModelTypeName = GetModelAttribute(typeof(DataLogStorageModelProxy)).ModelName;

        /// <summary>
        /// Backing fields start at the language defaults: 0 for the ints and the enum's default
        /// value for both QueueType fields. The one exception is captureSizeUnit, so a new proxy
        /// reports SamplingPeriods as its size unit before anything is assigned.
        /// </summary>
        private int maxCapturesCount;
        private QueueType captureQueueManagementType;
        private int captureSizeQuantity;
        private PeriodUnit captureSizeUnit = PeriodUnit.SamplingPeriods;
        private int captureSizeInSamples;
        private QueueType captureType;
        private int samplesUsedByPreviousCapture;
        private int reservedStorage;
        private int controllerStorageCapacity;
        private int usedStorage;
        private int collectionRate;
        private int controllerLimitRate;

        /// <summary>
        /// Initializes a new instance of the DataLogStorageModelProxy class.
        /// </summary>
        public DataLogStorageModelProxy(IEditSession editSession) : base(editSession)
        {
        }

        /// <summary>
        /// The model-side name is CaptureCount. The attribute's formats derive IsCaptureCountDirty,
        /// IsCaptureCountValid, CaptureCountValidationText and CaptureCountErrorCode from it, not
        /// names built from MaxCapturesCount.
        /// </summary>
        [ModelProperty("CaptureCount", IsDirtyable = true, IsValidatable = true)]
        public int MaxCapturesCount
        {
            get
            {
                return maxCapturesCount;
            }
            set
            {
                // This guard skips both calls below when the count is unchanged. Assigning 5 and
                // then 5 again stores and notifies only the first time.
                if (maxCapturesCount == value)
                {
                    return;
                }

                maxCapturesCount = value;
                // The name is derived from the lambda over this property rather than written as a
                // string, so renaming the property cannot leave a stale literal here.
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.MaxCapturesCount);

                // The model call comes after the field already holds the new value and before the
                // change notification, and both receive the same name.
                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// IsValidatable is false here, although the attribute constructor still derives the
        /// Is…Valid and …ValidationText names from CaptureQueueManagementType; only the flag tells
        /// them apart.
        /// </summary>
        [ModelProperty("CaptureQueueManagementType", IsDirtyable = true, IsValidatable = false)]
        public QueueType CaptureQueueManagementType
        {
            get
            {
                return captureQueueManagementType;
            }
            set
            {
                if (captureQueueManagementType == value)
                {
                    return;
                }

                captureQueueManagementType = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CaptureQueueManagementType);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// This quantity and CaptureSizeUnit are both dirtyable and validatable and are set
        /// independently. Changing both therefore runs the model call and the notification twice,
        /// once per property.
        /// </summary>
        [ModelProperty("CaptureSize", IsDirtyable = true, IsValidatable = true)]
        public int CaptureSizeQuantity
        {
            get { return captureSizeQuantity; }
            set
            {
                if (captureSizeQuantity == value)
                {
                    return;
                }

                captureSizeQuantity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CaptureSizeQuantity);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The unit keeps SamplingPeriods from the field initializer until it is assigned.
        /// Assigning SamplingPeriods to a new proxy therefore returns at the guard and sends
        /// nothing.
        /// </summary>
        [ModelProperty("CaptureSizeUnit", IsDirtyable = true, IsValidatable = true)]
        public PeriodUnit CaptureSizeUnit
        {
            get { return captureSizeUnit; }
            set
            {
                if (captureSizeUnit == value)
                {
                    return;
                }

                captureSizeUnit = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CaptureSizeUnit);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The setter is private and both flags are false. Code outside this class can read the
        /// value but not assign it, and the attribute marks it as neither dirty-tracked nor
        /// validated.
        /// </summary>
        [ModelProperty("CaptureSizeInSamples", IsDirtyable = false, IsValidatable = false)]
        public int CaptureSizeInSamples
        {
            get
            {
                return captureSizeInSamples;
            }
            private set
            {
                if (captureSizeInSamples == value)
                {
                    return;
                }

                captureSizeInSamples = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CaptureSizeInSamples);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// This property shares the QueueType enum with CaptureQueueManagementType but has its own
        /// field and model-side name, CaptureType. The two values are compared and notified
        /// separately.
        /// </summary>
        [ModelProperty("CaptureType", IsDirtyable = true, IsValidatable = false)]
        public QueueType CaptureType
        {
            get
            {
                return captureType;
            }
            set
            {
                if (captureType == value)
                {
                    return;
                }

                captureType = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CaptureType);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The attribute's ValuePropName is LatestUsedStorage, so the derived names are
        /// IsLatestUsedStorageDirty and similar, not names built from SamplesUsedByPreviousCapture.
        /// </summary>
        [ModelProperty("LatestUsedStorage", IsDirtyable = false, IsValidatable = false)]
        public int SamplesUsedByPreviousCapture
        {
            get
            {
                return samplesUsedByPreviousCapture;
            }
            private set
            {
                if (samplesUsedByPreviousCapture == value)
                {
                    return;
                }

                samplesUsedByPreviousCapture = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.SamplesUsedByPreviousCapture);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Like CollectionRate, this value is validatable even though its setter is private and it
        /// is not dirtyable. The other privately set figures here have both flags false.
        /// </summary>
        [ModelProperty("ReservedStorage", IsDirtyable = false, IsValidatable = true)]
        public int ReservedStorage
        {
            get
            {
                return reservedStorage;
            }
            private set
            {
                if (reservedStorage == value)
                {
                    return;
                }

                reservedStorage = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ReservedStorage);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is TotalStorage, whose derived dirty name is IsTotalStorageDirty.
        /// The flags mark it as neither dirty-tracked nor validated.
        /// </summary>
        [ModelProperty("TotalStorage", IsDirtyable = false, IsValidatable = false)]
        public int ControllerStorageCapacity
        {
            get
            {
                return controllerStorageCapacity;
            }
            private set
            {
                if (controllerStorageCapacity == value)
                {
                    return;
                }

                controllerStorageCapacity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ControllerStorageCapacity);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is TotalUsedStorage. A value of 0 equals the field's starting value,
        /// so assigning 0 to a new proxy returns at the guard and raises nothing.
        /// </summary>
        [ModelProperty("TotalUsedStorage", IsDirtyable = false, IsValidatable = false)]
        public int UsedStorage
        {
            get
            {
                return usedStorage;
            }
            private set
            {
                if (usedStorage == value)
                {
                    return;
                }

                usedStorage = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.UsedStorage);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        [ModelProperty("CollectionRate", IsDirtyable = false, IsValidatable = true)]
        public int CollectionRate
        {
            get
            {
                return collectionRate;
            }
            private set
            {
                if (collectionRate == value)
                {
                    return;
                }

                collectionRate = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CollectionRate);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The C# and model-side names match here, so the derived names are
        /// IsControllerLimitRateDirty, IsControllerLimitRateValid,
        /// ControllerLimitRateValidationText and ControllerLimitRateErrorCode.
        /// </summary>
        [ModelProperty("ControllerLimitRate", IsDirtyable = false, IsValidatable = false)]
        public int ControllerLimitRate
        {
            get
            {
                return controllerLimitRate;
            }
            private set
            {
                if (controllerLimitRate == value)
                {
                    return;
                }

                controllerLimitRate = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ControllerLimitRate);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

    }
}

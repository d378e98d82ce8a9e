/*
 * Holds a start and a stop condition, each a TriggerType plus an expression string, and a
 * pre-sampling and a post-sampling window. Each window has a publicly settable unit and quantity.
 * It also has a duration unit, a duration quantity and a total sample count that only this class
 * can assign. Every setter returns early on an unchanged value, then stores it, derives the name
 * from a lambda and calls SetPropertyOnModelIfNeeded before OnPropertyChanged. The ModelProperty
 * attributes map the C# names to model-side names such as PreSamplesUnitQuantity and mark which
 * values are dirtyable and validatable.
 */
using Logix5000DataLogInterop;

namespace Logix5000.DataLog.ViewModel.Model
{
    /// <summary>
    /// Model created from a proxy.
    /// </summary>
    [Model("DataLogTrigger")]
    public sealed class DataLogTriggersModelProxy : ModelProxyBase, IDataLogTriggersModel
    {
        public static readonly string ModelTypeName = GetModelAttribute(typeof(DataLogTriggersModelProxy)).ModelName;

        /// <summary>
        /// All four unit fields start at SamplingPeriods and both trigger types at None, so a new
        /// proxy reports these values before anything is assigned. The quantities and sample counts
        /// start at 0 and the expressions at null.
        /// </summary>
        private int postsamplingDurationQuantity;
        private PeriodUnit postsamplingDurationUnit = PeriodUnit.SamplingPeriods;
        private int postsamplingSamples;
        private int postsamplingQuantity;
        private PeriodUnit postsamplingUnit = PeriodUnit.SamplingPeriods;
        private int presamplingDurationQuantity;
        private PeriodUnit presamplingDurationUnit = PeriodUnit.SamplingPeriods;
        private int presamplingSamples;
        private int presamplingQuantity;
        private PeriodUnit presamplingUnit = PeriodUnit.SamplingPeriods;
        private TriggerType startTriggerType = TriggerType.None;
        private string startTriggerExpression;
        private TriggerType stopTriggerType = TriggerType.None;
        private string stopTriggerExpression;

        /// <summary>
        /// Initializes a new instance of the DataLogTriggersModelProxy class.
        /// </summary>
        public DataLogTriggersModelProxy(IEditSession editSession) : base(editSession)
        {
        }

        /// <summary>
        /// The C# name says Duration, but the model-side name is PostSamplesCoarseUnit, and the
        /// derived names follow the latter, for example IsPostSamplesCoarseUnitDirty.
        /// </summary>
        [ModelProperty("PostSamplesCoarseUnit", IsDirtyable = false, IsValidatable = false)]
        public PeriodUnit PostsamplingDurationUnit
        {
            get
            {
                return postsamplingDurationUnit;
            }
            private set
            {
                if (postsamplingDurationUnit == value)
                {
                    return;
                }

                postsamplingDurationUnit = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PostsamplingDurationUnit);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The attribute derives IsPostSamplesDurationValid and PostSamplesDurationValidationText
        /// here. IsValidatable is true even though the value is not dirtyable and has a private
        /// setter.
        /// </summary>
        [ModelProperty("PostSamplesDuration", IsDirtyable = false, IsValidatable = true)]
        public int PostsamplingDurationQuantity
        {
            get
            {
                return postsamplingDurationQuantity;
            }
            private set
            {
                if (postsamplingDurationQuantity == value)
                {
                    return;
                }

                postsamplingDurationQuantity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PostsamplingDurationQuantity);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is PostSamplesTotalSamples. Both flags are false, as for the
        /// matching PresamplingSamples.
        /// </summary>
        [ModelProperty("PostSamplesTotalSamples", IsDirtyable = false, IsValidatable = false)]
        public int PostsamplingSamples
        {
            get
            {
                return postsamplingSamples;
            }
            private set
            {
                if (postsamplingSamples == value)
                {
                    return;
                }

                postsamplingSamples = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PostsamplingSamples);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// This unit and PostsamplingQuantity are the two public inputs of the post-sampling
        /// window. Both are dirtyable and validatable, and each change is notified on its own.
        /// </summary>
        [ModelProperty("PostSamplesUnit", IsDirtyable = true, IsValidatable = true)]
        public PeriodUnit PostsamplingUnit
        {
            get
            {
                return postsamplingUnit;
            }
            set
            {
                // Assigning SamplingPeriods to a new proxy stops here, because the field starts
                // with that value.
                if (postsamplingUnit == value)
                {
                    return;
                }

                postsamplingUnit = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PostsamplingUnit);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is PostSamplesUnitQuantity. Starting at 0, a first assignment of 0
        /// returns at the guard, while 10 would be stored and sent under the name taken from the
        /// lambda.
        /// </summary>
        [ModelProperty("PostSamplesUnitQuantity", IsDirtyable = true, IsValidatable = true)]
        public int PostsamplingQuantity
        {
            get
            {
                return postsamplingQuantity;
            }
            set
            {
                if (postsamplingQuantity == value)
                {
                    return;
                }

                postsamplingQuantity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PostsamplingQuantity);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// This mirrors PostsamplingDurationUnit for the pre-sampling window under the model-side
        /// name PreSamplesCoarseUnit, with its own field, so the two windows never share a value.
        /// </summary>
        [ModelProperty("PreSamplesCoarseUnit", IsDirtyable = false, IsValidatable = false)]
        public PeriodUnit PresamplingDurationUnit
        {
            get
            {
                return presamplingDurationUnit;
            }
            private set
            {
                if (presamplingDurationUnit == value)
                {
                    return;
                }

                presamplingDurationUnit = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PresamplingDurationUnit);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The derived names are IsPreSamplesDurationValid, PreSamplesDurationValidationText and
        /// PreSamplesDurationErrorCode. Validation is enabled although the setter is private.
        /// </summary>
        [ModelProperty("PreSamplesDuration", IsDirtyable = false, IsValidatable = true)]
        public int PresamplingDurationQuantity
        {
            get
            {
                return presamplingDurationQuantity;
            }
            private set
            {
                if (presamplingDurationQuantity == value)
                {
                    return;
                }

                presamplingDurationQuantity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PresamplingDurationQuantity);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is PreSamplesTotalSamples. The value is assigned only inside this
        /// class and has both flags false.
        /// </summary>
        [ModelProperty("PreSamplesTotalSamples", IsDirtyable = false, IsValidatable = false)]
        public int PresamplingSamples
        {
            get
            {
                return presamplingSamples;
            }
            private set
            {
                if (presamplingSamples == value)
                {
                    return;
                }

                presamplingSamples = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PresamplingSamples);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// This mirrors PostsamplingUnit for the pre-sampling window with its own field, so
        /// changing one window's unit leaves the other's untouched.
        /// </summary>
        [ModelProperty("PreSamplesUnit", IsDirtyable = true, IsValidatable = true)]
        public PeriodUnit PresamplingUnit
        {
            get
            {
                return presamplingUnit;
            }
            set
            {
                if (presamplingUnit == value)
                {
                    return;
                }

                presamplingUnit = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PresamplingUnit);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is PreSamplesUnitQuantity. It is dirtyable and validatable like its
        /// post-sampling counterpart.
        /// </summary>
        [ModelProperty("PreSamplesUnitQuantity", IsDirtyable = true, IsValidatable = true)]
        public int PresamplingQuantity
        {
            get
            {
                return presamplingQuantity;
            }
            set
            {
                if (presamplingQuantity == value)
                {
                    return;
                }

                presamplingQuantity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PresamplingQuantity);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is StartTriggerCondition, not StartTriggerType. Assigning None to a
        /// new proxy returns at the guard, since the field starts at None.
        /// </summary>
        [ModelProperty("StartTriggerCondition", IsDirtyable = true, IsValidatable = true)]
        public TriggerType StartTriggerType
        {
            get
            {
                return startTriggerType;
            }
            set
            {
                if (startTriggerType == value)
                {
                    return;
                }

                startTriggerType = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.StartTriggerType);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The expression is kept apart from the trigger type: setting a new type does not touch
        /// the expression, and each sends its own notification.
        /// </summary>
        [ModelProperty("StartTriggerExpression", IsDirtyable = true, IsValidatable = true)]
        public string StartTriggerExpression
        {
            get
            {
                return startTriggerExpression;
            }
            set
            {
                // String == compares text ordinally and treats two nulls as equal. Assigning the
                // same expression text again, even from a new string instance, is ignored.
                if (startTriggerExpression == value)
                {
                    return;
                }

                startTriggerExpression = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.StartTriggerExpression);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// This mirrors StartTriggerType under the model-side name StopTriggerCondition, and also
        /// starts at None.
        /// </summary>
        [ModelProperty("StopTriggerCondition", IsDirtyable = true, IsValidatable = true)]
        public TriggerType StopTriggerType
        {
            get
            {
                return stopTriggerType;
            }
            set
            {
                if (stopTriggerType == value)
                {
                    return;
                }

                stopTriggerType = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.StopTriggerType);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is StopTriggerExpression. It starts as null, so assigning null to a
        /// new proxy sends nothing.
        /// </summary>
        [ModelProperty("StopTriggerExpression", IsDirtyable = true, IsValidatable = true)]
        public string StopTriggerExpression
        {
            get
            {
                return stopTriggerExpression;
            }
            set
            {
                if (stopTriggerExpression == value)
                {
                    return;
                }

                stopTriggerExpression = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.StopTriggerExpression);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }
    }
}

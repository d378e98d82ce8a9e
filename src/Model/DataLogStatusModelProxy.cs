namespace Logix5000.DataLog.ViewModel.Model
{
    using Logix5000DataLogInterop;

    /// <summary>
    /// Proxy to a data log status model.
    /// </summary>
    [Model("DataLogStatus")]
    public sealed class DataLogStatusModelProxy : ModelProxyBase, IDataLogStatusModel
    {
        #region Fields

        /// <summary>
        /// Type of the model mocked by this class.
        /// </summary>
        public static readonly string ModelTypeName = GetModelAttribute(typeof(DataLogStatusModelProxy)).ModelName;

        /// <summary>
        /// The status model's enable property is named IsEnabled, which differs from the
        /// EnabledState name the data log model uses for the same action.
        /// </summary>
        private const string EnableModelPropertyName = "IsEnabled";

        /// <summary>
        /// Backing field for the <see cref="P:CanUserEnable" /> property.
        /// </summary>
        private bool canUserEnable;

        /// <summary>
        /// Backing field for the <see cref="P:CollectionRate" /> property.
        /// </summary>
        private int collectionRate;

        /// <summary>
        /// Backing field for the <see cref="P:ControllerLimitRate" /> property.
        /// </summary>
        private int controllerLimitRate;

        /// <summary>
        /// Backing field for the <see cref="P:IsEnabled" /> property.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Backing field for the <see cref="P:Name" /> property.
        /// </summary>
        private string name;

        /// <summary>
        /// Backing field for the <see cref="P:ReservedStorage" /> property.
        /// </summary>
        private int reservedStorage;

        /// <summary>
        /// Backing field for the <see cref="P:State" /> property.
        /// </summary>
        private DataLogState state;

        /// <summary>
        /// Backing field for the <see cref="P:UsedStorage" /> property.
        /// </summary>
        private int usedStorage;
        #endregion Fields

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLogStatusModelProxy" /> class.
        /// </summary>
        /// <param name="editSession">Edit session containing the <see cref="DataLogStatusModelProxy" />.</param>
        public DataLogStatusModelProxy(IEditSession editSession)
            : base(editSession)
        {
        }

        #region Properties

        /// <summary>
        /// Gets a value indicating whether the current user is allowed to enable this <see cref="DataLogStatusModelProxy" />.
        /// </summary>
        /// <value>True if the current user is allowed to enable the <see cref="DataLogStatusModelProxy" />, false if not.</value>
        [ModelProperty("CanEnable", IsDirtyable = false, IsValidatable = false)]
        public bool CanUserEnable
        {
            get
            {
                return this.canUserEnable;
            }

            private set
            {
                // As in the other proxies, an unchanged value is neither written back to the model
                // nor announced to listeners.
                if (this.canUserEnable == value)
                {
                    return;
                }

                this.canUserEnable = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CanUserEnable);
                // The model is updated before the change notification is raised, so listeners see
                // a consistent value.
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the collection rate.
        /// </summary>
        /// <value>The collection rate.</value>
        [ModelProperty("CollectionRate", IsDirtyable = false, IsValidatable = true)]
        public int CollectionRate
        {
            get
            {
                return this.collectionRate;
            }

            private set
            {
                if (this.collectionRate == value)
                {
                    return;
                }

                this.collectionRate = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CollectionRate);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the controller limit rate.
        /// </summary>
        /// <value>The controller limit rate.</value>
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
        /// Gets a value indicating whether collection of this <see cref="DataLogStatusModelProxy" /> is enabled.
        /// </summary>
        /// <value>True if the <see cref="DataLogStatusModelProxy" />is enabled, false if it is not enabled.</value>
        [ModelProperty("IsEnabled", IsDirtyable = false, IsValidatable = false)]
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            private set
            {
                if (this.isEnabled == value)
                {
                    return;
                }

                this.isEnabled = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.IsEnabled);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the name of the <see cref="DataLogStatusModelProxy" />.
        /// </summary>
        /// <value>The name of the <see cref="DataLogStatusModelProxy" />.</value>
        [ModelProperty("Name", IsDirtyable = false, IsValidatable = false)]
        public string Name
        {
            get
            {
                return this.name;
            }

            private set
            {
                if (this.name == value)
                {
                    return;
                }

                this.name = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.Name);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the reserved storage.
        /// </summary>
        /// <value>The reserved storage.</value>
        [ModelProperty("ReservedStorage", IsDirtyable = false, IsValidatable = true)]
        public int ReservedStorage
        {
            get
            {
                return this.reservedStorage;
            }

            private set
            {
                if (this.reservedStorage == value)
                {
                    return;
                }

                this.reservedStorage = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ReservedStorage);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>The state.</value>
        [ModelProperty("State", IsDirtyable = false, IsValidatable = false)]
        public DataLogState State
        {
            get
            {
                return this.state;
            }

            private set
            {
                if (this.state == value)
                {
                    return;
                }

                this.state = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.State);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the used storage.
        /// </summary>
        /// <value>The used storage.</value>
        [ModelProperty("UsedStorage", IsDirtyable = false, IsValidatable = false)]
        public int UsedStorage
        {
            get
            {
                return this.usedStorage;
            }

            private set
            {
                if (this.usedStorage == value)
                {
                    return;
                }

                this.usedStorage = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.UsedStorage);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }
        #endregion Properties

        #region Public IDataLogStatusModel implementation

        /// <summary>
        /// Disables collection of data for the configuration tied to this proxy object.
        /// The <see cref="IDataLogStatusModel.IsEnabled" /> will be set accordingly.
        /// </summary>
        /// <returns>ErrorInfo encapsulating an error code and error message.</returns>
        public ErrorInfo Disable()
        {
            // The enabled flag is written and committed at once; IsEnabled here changes only when
            // the model reports the new value back.
            var changeObj = new ChangeObj(ChangeType.SET, this.Uid, ModelTypeName, EnableModelPropertyName, false);

            return this.ImmediateCommitChangeObj(changeObj);
        }

        /// <summary>
        /// Enables collection of data for the configuration tied to this proxy object.
        /// The <see cref="IDataLogStatusModel.IsEnabled" /> will be set accordingly.
        /// </summary>
        /// <returns>ErrorInfo encapsulating an error code and error message.</returns>
        public ErrorInfo Enable()
        {
            // Enable writes true to the same property that Disable sets to false, with the same
            // immediate commit and ErrorInfo result.
            var changeObj = new ChangeObj(ChangeType.SET, this.Uid, ModelTypeName, EnableModelPropertyName, true);

            return this.ImmediateCommitChangeObj(changeObj);
        }
        #endregion Public IDataLogStatusModel implementation
    }
}

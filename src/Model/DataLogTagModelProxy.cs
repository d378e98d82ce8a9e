/*
 * Holds a tag's data type, description, name and size, each mapped by its ModelProperty attribute
 * to a model-side name spelled the same. Only Name has a public setter and is both dirtyable and
 * validatable; the other three are assigned only inside this class and have both flags false. Each
 * setter stops when the value is unchanged, otherwise stores it and calls
 * SetPropertyOnModelIfNeeded and then OnPropertyChanged with the name derived from a lambda.
 */
using Logix5000DataLogInterop;

namespace Logix5000.DataLog.ViewModel.Model
{
    /// <summary>
    /// Model created from a proxy.
    /// </summary>
    [Model("DataLogTag")]
    public sealed class DataLogTagModelProxy : ModelProxyBase, IDataLogTagModel
    {
        public static readonly string ModelTypeName = GetModelAttribute(typeof(DataLogTagModelProxy)).ModelName;

        /// <summary>
        /// The string fields start as null and size starts at 0 until assigned.
        /// </summary>
        private string dataType;
        private string description;
        private string name;
        private int size;

        /// <summary>
        /// Initializes a new instance of the DataLogTagModelProxy class.
        /// </summary>
        public DataLogTagModelProxy(IEditSession editSession) : base(editSession)
        {
        }

        [ModelProperty("DataType", IsDirtyable = false, IsValidatable = false)]
        public string DataType
        {
            get
            {
                return dataType;
            }
            private set
            {
                // String == compares text, so an equal string from another instance counts as no
                // change. Null equals null, so assigning null to an unset type also returns here.
                if (dataType == value)
                {
                    return;
                }

                dataType = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.DataType);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        [ModelProperty("Description", IsDirtyable = false, IsValidatable = false)]
        public string Description
        {
            get
            {
                return description;
            }
            private set
            {
                if (description == value)
                {
                    return;
                }

                description = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.Description);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Name is the only property in this class with a public setter, and the only one both
        /// dirtyable and validatable.
        /// </summary>
        [ModelProperty("Name", IsDirtyable = true, IsValidatable = true)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                // The comparison is ordinal and case-sensitive, so changing "a" to "A" counts as a
                // change and is stored and notified.
                if (name == value)
                {
                    return;
                }

                name = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.Name);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// The model-side name is Size; starting at 0, assigning 0 to a new proxy returns at the
        /// guard.
        /// </summary>
        [ModelProperty("Size", IsDirtyable = false, IsValidatable = false)]
        public int Size
        {
            get
            {
                return size;
            }
            private set
            {
                if (size == value)
                {
                    return;
                }

                size = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.Size);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }
    }
}

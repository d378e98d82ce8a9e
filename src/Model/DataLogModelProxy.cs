namespace Logix5000.DataLog.ViewModel.Model
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Logix5000DataLogInterop;

    /// <summary>
    /// Proxy to a data log model.
    /// </summary>
    [Model("DataLog")]
    public sealed class DataLogModelProxy : ModelProxyBase, IDataLogModel
    {
        #region Fields

        /// <summary>
        /// Type of the model mocked by this class.
        /// </summary>
        public static readonly string ModelTypeName = GetModelAttribute(typeof(DataLogModelProxy)).ModelName;

        /// <summary>
        /// Name of the model property holding the name of the data log.
        /// </summary>
        public static readonly string NameModelProperty = "Name";

        /// <summary>
        /// The property backing the Clear command.
        /// </summary>
        private const string ClearModelProperty = "Clear";

        /// <summary>
        /// The property backing the Reset command.
        /// </summary>
        private const string ResetModelProperty = "Reset";

        /// <summary>
        /// The property backing the IsEnabled property.
        /// </summary>
        private const string EnableModelProperty = "EnabledState";

        /// <summary>
        /// Backing field for the <see cref="P:CanUserClear" /> model property.
        /// </summary>
        private bool canUserClear;

        /// <summary>
        /// Backing field for the <see cref="P:CanUserEnable" /> model property.
        /// </summary>
        private bool canUserEnable;

        /// <summary>
        /// Backing field for the <see cref="P:CanUserModify" /> model property.
        /// </summary>
        private bool canUserModify;

        /// <summary>
        /// Backing field for the <see cref="P:CanUserReset" /> model property.
        /// </summary>
        private bool canUserReset;
        
        /// <summary>
        /// Backing field for the <see cref="P:CollectDataOnlyInRunMode" /> model property.
        /// </summary>
        private bool collectDataOnlyInRunMode;
        
        /// <summary>
        /// Backing field for the <see cref="P:DataCollectionType" /> model property.
        /// </summary>
        private DataCollectionType dataCollectionType;

        /// <summary>
        /// Backing field for the <see cref="P:Description" /> property.
        /// </summary>
        private string description;

        /// <summary>
        /// Backing field for the <see cref="P:IsEnabled" /> property.
        /// </summary>
        private bool isEnabled;

        /// <summary>
        /// Backing field for the <see cref="P:EnableOnDownload" /> property.
        /// </summary>
        private bool enableOnDownload;

        /// <summary>
        /// Backing field for the <see cref="P:Name" /> property.
        /// </summary>
        private string name;

        /// <summary>
        /// Backing field for the <see cref="P:SampleEventType" /> model property.
        /// </summary>
        private SampleEventType sampleEventType;

        /// <summary>
        /// Backing field for the <see cref="P:SamplePeriodQuantity" /> model property.
        /// </summary>
        private int samplePeriodQuantity;

        /// <summary>
        /// Backing field for the <see cref="P:SamplePeriodUnit" /> model property.
        /// </summary>
        private PeriodUnit samplePeriodUnit = PeriodUnit.Seconds;

        /// <summary>
        /// Backing field for the <see cref="P:SampleSetSize" /> model property.
        /// </summary>
        private int sampleSetSize;

        /// <summary>
        /// Backing field for the <see cref="P:State" /> model property.
        /// </summary>
        private DataLogState state;

        /// <summary>
        /// Collection of tags used in this log, <see cref="Tags" />.
        /// </summary>
        private ObservableCollection<IDataLogTagModel> tags = new ObservableCollection<IDataLogTagModel>();

        /// <summary>
        /// The read-only view of <see cref="tags" /> that <see cref="Tags" /> returns.
        /// </summary>
        private ReadOnlyObservableCollection<IDataLogTagModel> tagsReadOnly;
        
        /// <summary>
        /// Collection of descriptions in all locales, <see cref="DescriptionLocales" />.
        /// </summary>
        private ObservableCollection<IDescriptionLocaleModel> descriptionLocales = new ObservableCollection<IDescriptionLocaleModel>();

        /// <summary>
        /// The read-only view of <see cref="descriptionLocales" /> that <see cref="DescriptionLocales" /> returns.
        /// </summary>
        private ReadOnlyObservableCollection<IDescriptionLocaleModel> descriptionLocalesReadOnly;
        
        #endregion Fields
        
        /// <summary>
        /// Initializes a new instance of the <see cref="DataLogModelProxy" /> class.
        /// </summary>
        /// <param name="editSession">Edit session containing the <see cref="DataLogModelProxy" />.</param>
        public DataLogModelProxy(IEditSession editSession)
            : base(editSession)
        {
        }
        
        #region Properties

        /// <summary>
        /// Gets a value indicating whether the user should be allowed to ClearData
        /// </summary>
        /// <value>True if DataLog configuration can be cleared, false if it cannot be cleared.</value>
        [ModelProperty("CanClear", IsDirtyable = false, IsValidatable = false)]
        public bool CanUserClear
        {
            get
            {
                return this.canUserClear;
            }

            private set
            {
                if (this.canUserClear == value)
                {
                    return;
                }

                this.canUserClear = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CanUserClear);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user should be allowed to enable and disable
        /// </summary>
        /// <value>True if DataLog configuration can be enabled or disabled, false if it cannot be.</value>
        [ModelProperty("CanEnable", IsDirtyable = false, IsValidatable = false)]
        public bool CanUserEnable
        {
            get
            {
                return this.canUserEnable;
            }

            private set
            {
                if (this.canUserEnable == value)
                {
                    return;
                }

                this.canUserEnable = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CanUserEnable);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user should be allowed to modify
        /// </summary>
        /// <value>True if DataLog configuration can be modified, false if it cannot be modified.</value>
        [ModelProperty("CanModify", IsDirtyable = false, IsValidatable = false)]
        public bool CanUserModify
        {
            get
            {
                return this.canUserModify;
            }

            private set
            {
                if (this.canUserModify == value)
                {
                    return;
                }

                this.canUserModify = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CanUserModify);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user should be allowed to reset
        /// </summary>
        /// <value>True if DataLog configuration can be reset, false if it cannot be reset.</value>
        [ModelProperty("CanReset", IsDirtyable = false, IsValidatable = false)]
        public bool CanUserReset
        {
            get
            {
                return this.canUserReset;
            }

            private set
            {
                if (this.canUserReset == value)
                {
                    return;
                }

                this.canUserReset = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CanUserReset);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether is collect data only in run mode.
        /// </summary>
        /// <value>Gets or sets a value indicating whether [collect data only in run mode].</value>
        [ModelProperty("CollDataOnlyInRunMode", IsDirtyable = true, IsValidatable = false)]
        public bool CollectDataOnlyInRunMode
        {
            get
            {
                return this.collectDataOnlyInRunMode;
            }

            set
            {
                if (this.collectDataOnlyInRunMode == value)
                {
                    return;
                }

                this.collectDataOnlyInRunMode = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CollectDataOnlyInRunMode);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }
        
        /// <summary>
        /// Gets or sets the type of the data collection.
        /// </summary>
        /// <value>The type of the data collection.</value>
        [ModelProperty("DataCollectionType", IsDirtyable = true, IsValidatable = false)]
        public DataCollectionType DataCollectionType
        {
            get
            {
                return this.dataCollectionType;
            }

            set
            {
                if (this.dataCollectionType == value)
                {
                    return;
                }

                this.dataCollectionType = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.DataCollectionType);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets or sets the description of the configuration.
        /// </summary>
        /// <value>The description of the <see cref="DataLogModelProxy" />.</value>
        [ModelProperty("Description", IsDirtyable = true, IsValidatable = true)]
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (this.description == value)
                {
                    return;
                }

                this.description = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.Description);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the data log is enabled.
        /// </summary>
        /// <value>True if the data log is enabled, false if it is not enabled.</value>
        [ModelProperty("EnabledState", IsDirtyable = false, IsValidatable = false)]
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
        /// Gets or sets a value indicating whether the <see cref="DataLogModelProxy" /> is enabled on download
        /// </summary>
        /// <value>True if the <see cref="DataLogModelProxy" /> is enabled on download, false if not.</value>
        [ModelProperty("EnableOnDownload", IsDirtyable = true, IsValidatable = false)]
        public bool EnableOnDownload
        {
            get
            {
                return this.enableOnDownload;
            }

            set
            {
                if (this.enableOnDownload == value)
                {
                    return;
                }

                this.enableOnDownload = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.EnableOnDownload);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets or sets the name of the <see cref="DataLogModelProxy" />.
        /// </summary>
        /// <value>The name of the <see cref="DataLogModelProxy" />.</value>
        [ModelProperty("Name", IsDirtyable = true, IsValidatable = true)]
        public string Name
        {
            get
            {
                return this.name;
            }

            set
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
        /// Gets or sets the sample event type.
        /// </summary>
        /// <value>The type of the sample event.</value>
        [ModelProperty("SampleEvent", IsDirtyable = true, IsValidatable = false)]
        public SampleEventType SampleEventType
        {
            get
            {
                return this.sampleEventType;
            }

            set
            {
                if (this.sampleEventType == value)
                {
                    return;
                }

                this.sampleEventType = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.SampleEventType);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }
        
        /// <summary>
        /// Gets or sets the sample period quantity.
        /// </summary>
        /// <value>The sample period quantity.</value>
        [ModelProperty("SamplePeriod", IsDirtyable = true, IsValidatable = true)]
        public int SamplePeriodQuantity
        {
            get 
            {
                return this.samplePeriodQuantity;
            }

            set 
            {
                if (this.samplePeriodQuantity == value)
                {
                    return;
                }

                this.samplePeriodQuantity = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.SamplePeriodQuantity);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets or sets the sample period unit.
        /// </summary>
        /// <value>The sample period unit.</value>
        [ModelProperty("SamplePeriodUnit", IsDirtyable = true, IsValidatable = true)]
        public PeriodUnit SamplePeriodUnit
        {
            get
            {
                return this.samplePeriodUnit;
            }
            
            set
            {
                if (this.samplePeriodUnit == value)
                {
                    return;
                }

                this.samplePeriodUnit = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.SamplePeriodUnit);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the sample set size.
        /// </summary>
        /// <value>The sample set size.</value>
        [ModelProperty("SampleSetSize", IsDirtyable = false, IsValidatable = true)]
        public int SampleSetSize
        {
            get
            {
                return this.sampleSetSize;
            }

            private set
            {
                if (this.sampleSetSize == value)
                {
                    return;
                }

                this.sampleSetSize = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.SampleSetSize);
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
        /// Gets the tags.
        /// </summary>
        /// <value>The tags used in this data log.</value>
        [ModelProperty("Tags", IsDirtyable = true, IsValidatable = true)]
        public ReadOnlyObservableCollection<IDataLogTagModel> Tags
        {
            get
            {
                // The read-only wrapper is built once and reused; it reflects the live tags. A
                // wrapper listens to the tags for as long as they live, so one is made per proxy.
                if (this.tagsReadOnly == null)
                {
                    this.tagsReadOnly = new ReadOnlyObservableCollection<IDataLogTagModel>(this.tags);
                }

                return this.tagsReadOnly;
            }
        }
        
        /// <summary>
        /// Gets the description locales.
        /// </summary>
        /// <value>The descriptions of this data log in each locale.</value>
        public ReadOnlyObservableCollection<IDescriptionLocaleModel> DescriptionLocales
        {
            get
            {
                // As with the tags, one read-only wrapper of the live locale list is built and
                // reused.
                if (this.descriptionLocalesReadOnly == null)
                {
                    this.descriptionLocalesReadOnly = new ReadOnlyObservableCollection<IDescriptionLocaleModel>(this.descriptionLocales);
                }

                return this.descriptionLocalesReadOnly;
            }
        }
        #endregion Properties

        #region Public IDataLogModel implementations

        /// <summary>
        /// Adds the specified tag to this collection of tags.
        /// </summary>
        /// <param name="tagName">The name of the tag.</param>
        public void AddTag(string tagName)
        {
            // A UID of zero is sent because the tag does not exist yet; the new tag's proxy is
            // added only when a create or read change object for it comes back.
            ChangeObj changeObj = new ChangeObj(ChangeType.CREATE, 0, DataLogTagModelProxy.ModelTypeName, "Name", tagName);

            this.SendChangeObj(changeObj);
        }

        /// <summary>
        /// Removes the specified tag from the collection of tags.
        /// </summary>
        /// <param name="tagUid">The tag UID.</param>
        public void RemoveTag(uint tagUid)
        {
            // A delete needs only the UID and type, so the property name and value are left empty;
            // the tag proxy is removed only when the matching delete change object comes back.
            ChangeObj changeObj = new ChangeObj(
               ChangeType.DELETE, 
               tagUid, 
               DataLogTagModelProxy.ModelTypeName, 
               string.Empty, 
               string.Empty);

            this.SendChangeObj(changeObj);
        }

        /// <summary>
        /// Clears the buffered data for the configuration tied to this <see cref="IDataLogModel" />.
        /// The data will be cleared locally and remotely on the controller.
        /// </summary>
        /// <returns>ErrorInfo encapsulating an error code and error message.</returns>
        public ErrorInfo Clear()
        {
            // Clear is sent as a set of a command property with the value true and is committed at
            // once instead of waiting for the edit session; the result comes back as an ErrorInfo.
            var changeObj = new ChangeObj(ChangeType.SET, this.Uid, ModelTypeName, ClearModelProperty, true);

            return this.ImmediateCommitChangeObj(changeObj);
        }

        /// <summary>
        /// Disables collection of data for the configuration tied to this <see cref="IDataLogModel" />.
        /// The <see cref="IDataLogModel.IsEnabled" /> will be set accordingly.
        /// </summary>
        /// <returns>ErrorInfo encapsulating an error code and error message.</returns>
        public ErrorInfo Disable()
        {
            // Disable and enable write the same property with false or true; the IsEnabled value
            // here changes only when the model reports the new value back.
            var changeObj = new ChangeObj(ChangeType.SET, this.Uid, ModelTypeName, EnableModelProperty, false);

            return this.ImmediateCommitChangeObj(changeObj);
        }

        /// <summary>
        /// Enables collection of data for the configuration tied to this <see cref="IDataLogModel" />.
        /// The <see cref="IDataLogModel.IsEnabled" /> will be set accordingly.
        /// </summary>
        /// <returns>ErrorInfo encapsulating an error code and error message.</returns>
        public ErrorInfo Enable()
        {
            var changeObj = new ChangeObj(ChangeType.SET, this.Uid, ModelTypeName, EnableModelProperty, true);

            return this.ImmediateCommitChangeObj(changeObj);
        }

        /// <summary>
        /// Resets all buffered data for the configuration tied to this <see cref="IDataLogModel" />, as well as all of its configuration values to default values.
        /// The data will be cleared locally and remotely on the controller.
        /// </summary>
        /// <returns>
        /// ErrorInfo encapsulating an error code and error message.
        /// </returns>
        public ErrorInfo Reset()
        {
            // Reset uses the same immediate set-and-commit pattern as Clear, but through its own
            // command property.
            var changeObj = new ChangeObj(ChangeType.SET, this.Uid, ModelTypeName, ResetModelProperty, true);

            return this.ImmediateCommitChangeObj(changeObj);
        }
        #endregion Public IDataLogModel implementations

        #region ModelProxyBase Overrides

        /// <summary>
        /// Releases any resources (including managed references) when the model or its proxy gets
        /// disposed.
        /// </summary>
        protected override void OnDispose()
        {
            // This proxy owns both tag and description-locale children, so each one is disposed
            // before the base class.
            foreach (IDataLogTagModel tag in this.tags)
            {
                tag.Dispose();
            }

            foreach (IDescriptionLocaleModel descriptionLocale in this.descriptionLocales)
            {
                descriptionLocale.Dispose();
            }

            base.OnDispose();
        }

        /// <inheritdoc />
        protected override void HandleCreateChangeObject(ChangeObj obj)
        {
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
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // A tag delete removes only the tag with that UID.
            if (string.CompareOrdinal(obj.ObjectType, DataLogTagModelProxy.ModelTypeName) == 0)
            {
                this.RemoveTagModelProxy(obj);
            }
            else if (string.CompareOrdinal(obj.ObjectType, DescriptionLocaleModelProxy.ModelTypeName) == 0)
            {
                // Any delete of a description-locale object drops every locale at once, whatever
                // UID it carries.
                this.RemoveAllDescriptionLocales();
            }

            base.HandleDeleteChangeObject(obj);
        }
        #endregion ModelProxyBase Overrides

        /// <summary>
        /// Unlike the summary, this method does not check for null; both callers pass their change
        /// object straight through.
        /// </summary>
        private void HandleCreateOrReadChangeObject(ChangeObj obj)
        {
            // Tags and locales are each matched by UID, so a repeated create or read for one
            // already held adds nothing.
            if (string.CompareOrdinal(obj.ObjectType, DataLogTagModelProxy.ModelTypeName) == 0
                && !this.tags.Any(o => o.Uid == obj.UID))
            {
                this.AddTagModelProxy(obj);

                // Sort tags after the add of each tag is complete (the change type is complete)
                if (obj.ChangeType == ChangeType.COMPLETE)
                {
                    // The sort runs only when the change type is COMPLETE, so a long series of
                    // adds does not re-sort the list after every item.
                    this.SortTags();
                }
            }
            else if (string.CompareOrdinal(obj.ObjectType, DescriptionLocaleModelProxy.ModelTypeName) == 0
                && !this.descriptionLocales.Any(o => o.Uid == obj.UID))
            {
                this.AddDescriptionLocaleModelProxy(obj);
            }
        }

        /// <summary>
        /// Adds a DataLogTagModelProxy.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void AddTagModelProxy(ChangeObj obj)
        {
            DataLogTagModelProxy proxy = new DataLogTagModelProxy(this.EditSession);
            proxy.ProcessChangeObjectSet(obj);
            this.tags.Add(proxy);
        }

        /// <summary>
        /// Removes a DataLogTagModelProxy.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void RemoveTagModelProxy(ChangeObj obj)
        {
            IDataLogTagModel proxy = this.tags.FirstOrDefault(o => o.Uid == obj.UID);
            if (proxy != null)
            {
                this.tags.Remove(proxy);
                proxy.Dispose();
            }
        }

        /// <summary>
        /// Adds a DescriptionLocaleModelProxy.
        /// </summary>
        /// <param name="obj">The obj.</param>
        private void AddDescriptionLocaleModelProxy(ChangeObj obj)
        {
            DescriptionLocaleModelProxy proxy = new DescriptionLocaleModelProxy(this.EditSession);
            proxy.ProcessChangeObjectSet(obj);
            // Locales are added in the order they arrive and are never sorted.
            this.descriptionLocales.Add(proxy);
        }

        /// <summary>
        /// Removes all DescriptionLocaleModelProxies.
        /// </summary>
        private void RemoveAllDescriptionLocales()
        {
            foreach (IDescriptionLocaleModel descriptionLocale in this.descriptionLocales)
            {
                descriptionLocale.Dispose();
            }

            this.descriptionLocales.Clear();
        }
        
        /// <summary>
        /// Sorts the tags based on the name.
        /// </summary>
        private void SortTags()
        {
            List<IDataLogTagModel> tagList = this.tags.ToList();
            // Tags are compared by the name part parsed from the fully qualified string, in the
            // current culture and ignoring case; for example "b" sorts after "A".
            tagList.Sort((x, y) => string.Compare(Tag.FromFullyQualifiedString(x.Name).Name, Tag.FromFullyQualifiedString(y.Name).Name, StringComparison.CurrentCultureIgnoreCase));
            foreach (IDataLogTagModel tag in tagList)
            {
                // The list is reordered in place with Move rather than cleared and refilled, so
                // bound views see move notifications and no item is disposed or re-created.
                this.tags.Move(this.tags.IndexOf(tag), tagList.IndexOf(tag));
            }
        }
    }
}

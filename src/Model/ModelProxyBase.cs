using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Logix5000DataLogInterop;

namespace Logix5000.DataLog.ViewModel.Model
{
    public abstract class ModelProxyBase : IModel, INotifyPropertyChanged, IErrorInfoProvider, IDirtyStateProvider, IDisposable
    {
        /// <summary>
        /// This is shared by all instances and is read-only, so it is safe to reuse for empty
        /// notification lists.
        /// </summary>
        private static readonly ReadOnlyCollection<string> EmptyReadOnlyStringCollection = new ReadOnlyCollection<string>(new List<string>());
        private readonly Dictionary<string, ModelPropertyMetadata> modelNameToMetadata = new Dictionary<string, ModelPropertyMetadata>();
        private readonly Dictionary<string, ModelPropertyMetadata> proxyNameToMetadata = new Dictionary<string, ModelPropertyMetadata>();
        private readonly Dictionary<string, ModelType> modelNameToModelType = new Dictionary<string, ModelType>();
        private readonly Dictionary<PropertyInfo, bool> propToDirtyState = new Dictionary<PropertyInfo, bool>();
        private readonly Dictionary<PropertyInfo, ErrorInfo> propToErrorInfo = new Dictionary<PropertyInfo, ErrorInfo>();
        private readonly HashSet<string> propertyChangedNames = new HashSet<string>();
        private readonly HashSet<string> errorInfoChangedNames = new HashSet<string>();
        private readonly HashSet<string> dirtyStateChangedNames = new HashSet<string>();

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors", Justification = "We know what we're doing.")]
        protected ModelProxyBase(IEditSession editSession)
        {
            if (editSession == null) 
            {
                throw new ArgumentNullException("editSession");
            }

            // The proxy subscribes before the metadata exists. Nothing should be published before
            // construction finishes.
            EditSession = editSession;
            EditSession.Publisher.ModelChanged += HandleModelChanged;
            InitializeModelMetadata();            
        }
        [ExcludeFromCodeCoverage]
        ~ModelProxyBase()
        {
            Dispose(false);
        }

        public event EventHandler<ModelStateChangedEventArgs> ModelStateChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid InstanceId { get { return instanceId; } }
        public bool IsDirty { get; protected set; }
        public uint Uid
        {
            get { return uid; }
            private set
            {                
                // Assignments after the first are silently ignored, which keeps the proxy bound to
                // one model instance.
                if (!hasUidBeenAssigned)
                {
                    uid = value;
                    hasUidBeenAssigned = true;
                }
            }
        }
        protected IEditSession EditSession { get; private set; }
        private string ModelTypeName { get; set; }
        private string ValidatorTypeName { get; set; }
        private string DirtyStateTypeName { get; set; }

        #region IErrorInfoProvider & IDirtyStateProvider Members

        /// <summary>
        /// This function queries all known properties for error info with a severity
        /// equal to or greater than the one supplied.  If no such error info exists
        /// a null is returned, otherwise a copy of the highest error severity found
        /// is returned.
        /// </summary>
        public ErrorInfo GetErrorInfo(ErrorLevel minSeverity)
        {            
            // This returns the first matching entry in dictionary order. The match is copied so
            // callers cannot change the stored state.
            KeyValuePair<PropertyInfo, ErrorInfo> kvp = propToErrorInfo.FirstOrDefault(kvpInner => kvpInner.Value.Severity >= minSeverity);

            if (kvp.Value != null)
            {
                return new ErrorInfo(kvp.Value);
            }

            return null;
        }

        /// <summary>
        /// This function queries the supplied property for error info with a severity
        /// equal to or greater than the one supplied.  If no such error info exists
        /// a null is returned, otherwise a copy of the error info found
        /// is returned.
        /// </summary>
        public ErrorInfo GetErrorInfo(ErrorLevel minSeverity, string propertyName)
        {
            if (String.IsNullOrWhiteSpace(propertyName))
            {
                throw new ArgumentException("Argument cannot be null or whitespace.", "propertyName");
            }

            ModelPropertyMetadata propMetadata;
            ErrorInfo errInfo;
            if (proxyNameToMetadata.TryGetValue(propertyName, out propMetadata) &&
                propToErrorInfo.TryGetValue(propMetadata.ModelProxyProperty, out errInfo) &&
                errInfo.Severity >= minSeverity)
            {
                return new ErrorInfo(errInfo);
            }

            return null;
        }

        /// <summary>
        /// This function queries all of the supplied properties for error info with
        /// a severity equal to or greater than the one supplied.  If no such error
        /// info exists a null is returned, otherwise a copy of the highest error
        /// severity found is returned.
        /// </summary>
        public ErrorInfo GetErrorInfo(ErrorLevel minSeverity, IEnumerable<string> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // The names are checked in order, and the first one with a matching error wins.
            foreach (string propertyName in propertyNames)
            {
                ErrorInfo errInfo = GetErrorInfo(minSeverity, propertyName);

                if (errInfo != null)
                {
                    return new ErrorInfo(errInfo);
                }
            }

            return null;
        }

        /// <summary>
        /// This function returns the dirty state of either the model proxy itself
        /// (true if anything is dirty/can be persisted, false otherwise) or of the
        /// specifically requested property.  Property-specific state, returned
        /// via the bool, is true if the property is dirty/can be persisted, false
        /// otherwise.  However, for non-properties such as structural model elements
        /// (e.g. a controller output CONFIG/VALUE pair, a data log channel), this
        /// function will always return false.
        /// </summary>
        public bool GetIsDirty()
        {
            return IsDirty;
        }
        
        /// <summary>
        /// This function returns the dirty state of either the model proxy itself
        /// (true if anything is dirty/can be persisted, false otherwise) or of the
        /// specifically requested property.  Property-specific state, returned
        /// via the bool, is true if the property is dirty/can be persisted, false
        /// otherwise.  However, for non-properties such as structural model elements
        /// (e.g. a controller output CONFIG/VALUE pair, a data log channel), this
        /// function will always return false.
        /// </summary>
        public bool GetIsDirty(string propertyName)
        {
            if (String.IsNullOrWhiteSpace(propertyName))
            {
               throw new ArgumentNullException("propertyName");
            }

            ModelPropertyMetadata propMetadata;
            bool isDirty;
            // Unknown names and properties that are not dirtyable both report false.
            if (proxyNameToMetadata.TryGetValue(propertyName, out propMetadata) &&
                propToDirtyState.TryGetValue(propMetadata.ModelProxyProperty, out isDirty))
            {
                return isDirty;
            }

            return false;
        }

        /// <summary>
        /// This function returns the dirty state of either the specifically requested
        /// properties.
        /// </summary>
        public bool GetIsDirty(IEnumerable<string> propertyNames)
        {
            if (propertyNames == null)
            {
                throw new ArgumentNullException("propertyNames");
            }

            // This stops at the first dirty property in the sequence.
            foreach (string propName in propertyNames)
            {
                bool isDirty = GetIsDirty(propName);

                if (isDirty)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This function returns the dirty state of the model for all of its properties
        /// excluding the property specified.  If the supplied property name is null 
        /// or empty, then like the non-overloaded GetIsDirty this function will return
        /// false for structural model elements (e.g. a controller output CONFIG/VALUE pair,
        /// a data log channel).
        /// </summary>
        public bool GetIsDirtyExcluding(string excludedPropertyName)
        {
            // An empty or null name excludes nothing and falls back to the overall flag.
            if (String.IsNullOrEmpty(excludedPropertyName))
            {
                return GetIsDirty();
            }

            // Properties are matched by their CLR name. Properties that are not dirtyable never
            // count.
            foreach (KeyValuePair<PropertyInfo, bool> kvp in propToDirtyState)
            {
                string propName = kvp.Key.Name;
                bool isDirty = kvp.Value;

                if (isDirty && propName != excludedPropertyName)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// This function returns the dirty state of the model for all of its properties
        /// excluding the properties specified. If the supplied property names are null 
        /// or an empty IEnumerable, then like the non-overloaded GetIsDirty this function
        /// will return false for structural model elements (e.g. a controller output
        /// CONFIG/VALUE pair, a data log channel).
        /// </summary>
        public bool GetIsDirtyExcluding(IEnumerable<string> excludedPropertyNames)
        {
            if (excludedPropertyNames == null)
            {
                return GetIsDirty();
            }

            // Contains is evaluated once per tracked property, so a lazy sequence is enumerated
            // repeatedly.
            foreach (KeyValuePair<PropertyInfo, bool> kvp in propToDirtyState)
            {
                string propName = kvp.Key.Name;
                bool isDirty = kvp.Value;

                if (isDirty && !excludedPropertyNames.Contains(propName))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            // Finalization is suppressed because the cleanup has already run once.
            GC.SuppressFinalize(this);
        }

        #endregion
        #region Protected Methods

        protected static ModelAttribute GetModelAttribute(MemberInfo modelProxyType)
        {
            if (modelProxyType == null)
            {
                throw new ArgumentNullException("modelProxyType");
            }

            ModelAttribute attr = (ModelAttribute)Attribute.GetCustomAttribute(modelProxyType,
                                                                               typeof(ModelAttribute),
                                                                               true);

            if (attr == null)
            {
                throw new InvalidOperationException("The Model attribute must exist on type " + modelProxyType.Name);
            }

            return attr;
        }

        /// <summary>
        /// Unsubscribing happens only on explicit disposal, because during finalization the session
        /// may already be gone. OnFinalize runs on both paths.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                EditSession.Publisher.ModelChanged -= HandleModelChanged;
                OnDispose();
            }

            OnFinalize();
        }

        protected virtual void OnDispose() { }
        protected virtual void OnFinalize() { }
        protected void SendChangeObj(ChangeObj obj)
        {
            EditSession.Instrumentor.Send(obj);
        }
    
        protected ErrorInfo ImmediateCommitChangeObj(ChangeObj changeObj)
        {
            string errorText;
            int hresult = EditSession.ImmediateCommit(changeObj, out errorText);

            // A non-negative HRESULT means success, and then no error is reported. A failure is
            // turned into an ErrorInfo with an empty property name, using the message returned
            // through the out parameter.
            if (hresult >= 0)
            {
                return null;
            }

            Tuple<string, string> msgPair = DataLogServices.SplitValidationMessage(errorText);
            return new ErrorInfo(String.Empty, msgPair.Item1, msgPair.Item2, DataLogServices.GetHelpTopicIdFromHresult(hresult), ErrorLevel.Error, instanceId);
        }

        // Determines if anything managed by this proxy is dirty.
        protected bool IsAnythingDirty()
        {
            return propToDirtyState.Values.Any(isDirty => isDirty);
        }

        protected virtual void SetPropertyFromBytes(ModelPropertyMetadata propMetadata, byte[] bytes)
        {
            if (propMetadata == null)
            {                
                throw new ArgumentNullException("propMetadata");
            }

            // Only string, int, enum and bool properties are converted. Bytes for any other
            // property type are ignored.
            if (propMetadata.ModelProxyProperty.PropertyType.Equals(typeof(string)))            
            {
                SetProperty(propMetadata, DataLogServices.ByteToStringHelper(bytes));
            }
            else if (propMetadata.ModelProxyProperty.PropertyType.Equals(typeof(int)) || propMetadata.ModelProxyProperty.PropertyType.IsEnum)
            {
                SetProperty(propMetadata, DataLogServices.ByteToIntHelper(bytes));
            }
            else if (propMetadata.ModelProxyProperty.PropertyType.Equals(typeof(bool)))
            {
                SetProperty(propMetadata, BitConverter.ToBoolean(bytes, 0));
            }
        }

        protected virtual void HandleUpdateValueChangeObject(ChangeObj obj)
        {            
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Change objects addressed to another model instance are skipped, because all proxies
            // listen to the same publisher.
            if (obj.UID != Uid)
            {
                return;
            }

            ModelPropertyMetadata propMetadata;
            if (modelNameToMetadata.TryGetValue(obj.PropName, out propMetadata))
            {
                SetPropertyFromBytes(propMetadata, obj.Value);
            }
        }

        protected virtual void HandleUpdateValidatorChangeObject(ChangeObj obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Change objects addressed to another model instance are skipped, because all proxies
            // listen to the same publisher.
            if (obj.UID != Uid)
            {
                return;
            }

            ModelPropertyMetadata propMetadata;
            if (modelNameToMetadata.TryGetValue(obj.PropName, out propMetadata))
            {
                // The validator object delivers severity, message and error code as separate
                // properties, and each one updates only its part of the shared ErrorInfo.
                switch (propMetadata.PropertyType)
                {
                    case PropertyType.IsValid:
                        SetPropertyErrorLevel(propMetadata.ModelProxyProperty, (ErrorLevel)DataLogServices.ByteToIntHelper(obj.Value));
                        break;
                    case PropertyType.ValidationText:
                        SetPropertyErrorMessage(propMetadata.ModelProxyProperty, DataLogServices.ByteToStringHelper(obj.Value));
                        break;
                    case PropertyType.ErrorCode:
                        SetPropertyErrorHelpTopic(propMetadata.ModelProxyProperty, DataLogServices.GetHelpTopicIdFromHresult(DataLogServices.ByteToIntHelper(obj.Value)));
                        break;
                }
            }
        }

        protected virtual void HandleUpdateDirtyStateChangeObject(ChangeObj obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            // Change objects addressed to another model instance are skipped, because all proxies
            // listen to the same publisher.
            if (obj.UID != Uid)
            {
                return;
            }

            ModelPropertyMetadata propMetadata;
            if (modelNameToMetadata.TryGetValue(obj.PropName, out propMetadata))
            {
                SetPropertyDirty(propMetadata.ModelProxyProperty, BitConverter.ToBoolean(obj.Value, 0));
            }
        }

        /// <summary>
        /// This method checks to see if this proxy is already processing a change object set
        /// coming from the model.  If it is NOT processing a set from the model, then it sends
        /// a change object representing the new value of the specified property (using the informaiton
        /// from its metadata) to the model.
        /// </summary>
        protected void SetPropertyOnModelIfNeeded(string proxyPropertyName)
        {
            // While a set from the model is being applied, property setters must not send values
            // back, or every incoming value would be echoed to the model.
            if (!isProcessingChangeObjectSet)
            {
                ModelPropertyMetadata propMetadata = null;
                if (proxyNameToMetadata.TryGetValue(proxyPropertyName, out propMetadata))
                {
                    ChangeObj changeObj = GenerateUpdateObj(propMetadata);
                    SendChangeObj(changeObj);
                }
                else
                {
                    // Only properties that carry a ModelPropertyAttribute can be sent. Any other
                    // name is a programming error.
                    throw new ArgumentException("The supplied proxy property is not associated with a model property.", "proxyPropertyName");
                }
            }
        }

        /// <summary>
        /// Create and Read are treated the same as an update of the current values.
        /// </summary>
        protected virtual void HandleCreateChangeObject(ChangeObj obj)
        {
            HandleUpdateChangeObject(obj);
        }

        protected virtual void HandleReadChangeObject(ChangeObj obj)
        {
            HandleUpdateChangeObject(obj);
        }

        protected virtual void HandleUpdateChangeObject(ChangeObj obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            ModelType modelType = ModelType.None;
            // The object type picks the handler: the value, validator or dirty-state model names
            // from ModelAttribute. Objects of unknown types are ignored.
            if (modelNameToModelType.TryGetValue(obj.ObjectType, out modelType))
            {
                switch (modelType)
                {
                    case ModelType.Value:
                    {
                        HandleUpdateValueChangeObject(obj);
                        break;
                    }
                    case ModelType.Validator:
                    {
                        HandleUpdateValidatorChangeObject(obj);
                        break;
                    }
                    case ModelType.DirtyState:
                    {
                        HandleUpdateDirtyStateChangeObject(obj);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Delete is ignored here. Derived proxies may override it.
        /// </summary>
        protected virtual void HandleDeleteChangeObject(ChangeObj obj) { }

        #endregion
        #region Property-related Protected Methods

        protected ErrorInfo GetPropertyErrorInfo(PropertyInfo property)
        {
            ErrorInfo errInfo;
            if (propToErrorInfo.TryGetValue(property, out errInfo))
            {
                return errInfo;
            }

            return null;
        }

        protected bool? GetPropertyDirtyState(PropertyInfo property)
        {
            bool isDirty;
            if (propToDirtyState.TryGetValue(property, out isDirty))
            {
                return isDirty;
            }

            return null;
        }

        protected void SetPropertyErrorLevel(PropertyInfo property, ErrorLevel errorLevel)
        {
            ErrorInfo errInfo = GetPropertyErrorInfo(property);

            // This assumes the property is validatable, because only those properties have an
            // ErrorInfo entry.
            if (errInfo.Severity != errorLevel)
            {
                errInfo.Severity = errorLevel;
                OnErrorInfoChanged(property);
            }
        }

        protected void SetPropertyErrorMessage(PropertyInfo property, string message)
        {
            Tuple<string, string> msgPair = DataLogServices.SplitValidationMessage(message);

            string errorMsg = msgPair.Item1;
            string helpMsg = msgPair.Item2;

            ErrorInfo errInfo = GetPropertyErrorInfo(property);

            // Notification happens only when the error text or the help text actually changes.
            if (!string.Equals(errInfo.ErrorMessage, errorMsg) ||
                !string.Equals(errInfo.HelpMessage, helpMsg))
            {
                errInfo.ErrorMessage = errorMsg;
                errInfo.HelpMessage = helpMsg;
                OnErrorInfoChanged(property);
            }
        }

        protected void SetPropertyErrorHelpTopic(PropertyInfo property, string helpTopic)
        {
            ErrorInfo errInfo = GetPropertyErrorInfo(property);

            if (!string.Equals(errInfo.HelpTopic, helpTopic))
            {
                errInfo.HelpTopic = helpTopic;
                OnErrorInfoChanged(property);
            }
        }

        protected void SetPropertyDirty(PropertyInfo property, bool isDirty)
        {
            bool? oldIsDirty = GetPropertyDirtyState(property);

            // Dirty is only honored for dirty-able properties.
            if (!oldIsDirty.HasValue)
            {
                return;
            }

            if (oldIsDirty != isDirty)
            {
                // IsDirty is recalculated from all tracked properties, and the change is raised
                // only when the overall state flips. For example, cleaning one of two dirty
                // properties leaves IsDirty true and raises nothing for it.
                propToDirtyState[property] = isDirty;

                if (IsDirty != IsAnythingDirty())
                {
                    IsDirty = IsAnythingDirty();
                    OnPropertyChanged(() => IsDirty);
                }

                OnDirtyChanged(property);                    
            }
        }

        #endregion
        #region Notification Protected Methods

        protected void OnModelStateChanged(IEnumerable<string> propertyChangedPropertyNames,
                                           IEnumerable<string> errorInfoChangedPropertyNames,
                                           IEnumerable<string> dirtyStateChangedPropertyNames)
        {
            EventHandler<ModelStateChangedEventArgs> handler = ModelStateChanged;

            // Null lists are replaced with a shared empty collection, so handlers never see null.
            ModelStateChangedEventArgs args =
                new ModelStateChangedEventArgs(propertyChangedPropertyNames ?? EmptyReadOnlyStringCollection,
                                               errorInfoChangedPropertyNames ?? EmptyReadOnlyStringCollection,
                                               dirtyStateChangedPropertyNames ?? EmptyReadOnlyStringCollection);

            if (handler != null)
            {
                handler(this, args);
            }
        }

        protected void OnErrorInfoChanged(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            // Inside a set the name is collected into the batch. A duplicate name is reported once
            // because a HashSet is used.
            if (isProcessingChangeObjectSet)
            {
                errorInfoChangedNames.Add(propertyInfo.Name);
            }
            else
            {
                List<string> errorInfoChangedNames = new List<string>();
                errorInfoChangedNames.Add(propertyInfo.Name);
                OnModelStateChanged(null, errorInfoChangedNames, null);
            }
        }

        protected void OnDirtyChanged(PropertyInfo propertyInfo)
        {
            if (propertyInfo == null)
            {
                throw new ArgumentNullException("propertyInfo");
            }

            // Inside a set the name is collected into the batch. A duplicate name is reported once
            // because a HashSet is used.
            if (isProcessingChangeObjectSet)
            {
                dirtyStateChangedNames.Add(propertyInfo.Name);
            }
            else
            {
                List<string> dirtyStateChangedNames = new List<string>();
                dirtyStateChangedNames.Add(propertyInfo.Name);
                OnModelStateChanged(null, null, dirtyStateChangedNames);
            }
        }

        protected void OnPropertyChanged(Expression<Func<object>> propertyExpression)
        {
            string propertyName = PropertyHelper.ExpressionToPropertyName(propertyExpression);
            OnPropertyChanged(propertyName);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // During a set only the ModelStateChanged notification is batched. PropertyChanged
            // below still fires at once for each property.
            if (isProcessingChangeObjectSet)
            {
                propertyChangedNames.Add(propertyName);
            }
            else
            {
                OnModelStateChanged(new List<string> { propertyName }, null, null);
            }

            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
        #region Private Methods
        
        /// <summary>
        /// This function allocates a change object for the purposes of
        /// sending it to the model and updating the property associated
        /// with the supplied metadata.
        /// </summary>
        protected ChangeObj GenerateUpdateObj(ModelPropertyMetadata metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            PropertyInfo propInfo = metadata.ModelProxyProperty;
            
            // The value is read back from the proxy property, so the setter must have stored it
            // before this runs. Types other than string, int, enum and bool yield null.
            if (propInfo.PropertyType.Equals(typeof(string)))
            {
                return new ChangeObj((int)ChangeType.Update, Uid, ModelTypeName, metadata.ModelPropertyName, (string)propInfo.GetValue(this, null));
            }
            else if (propInfo.PropertyType.Equals(typeof(int)) || propInfo.PropertyType.IsEnum)
            {
                return new ChangeObj((int)ChangeType.Update, Uid, ModelTypeName, metadata.ModelPropertyName, (int)propInfo.GetValue(this, null));
            }
            else if (propInfo.PropertyType.Equals(typeof(bool)))
            {
                return new ChangeObj((int)ChangeType.Update, Uid, ModelTypeName, metadata.ModelPropertyName, (bool)propInfo.GetValue(this, null));
            }

            return null;
        }
        
        private void HandleModelChanged(object sender, ModelChangedEventArgs args)
        {
            ProcessChangeObjectSet(args.Change);
        }

        /// <summary>
        /// This function iterates over a set of change objects processing each one in turn.
        /// </summary>
        public void ProcessChangeObjectSet(ChangeObj objects)
        {
            // The flag defers every grouped notification raised while the set is applied, and the
            // finally block clears it even if a handler throws, so later single edits are not left
            // buffered forever.
            try
            {
                isProcessingChangeObjectSet = true;

                // Change objects form a linked list through Nested and are applied in order. A
                // null set does nothing.
                for (ChangeObj obj = objects; obj != null; obj = obj.Nested)
                {
                    ProcessChangeObject(obj);                    
                }
            }
            finally
            {
                isProcessingChangeObjectSet = false;
            }

            // This runs only after the flag is cleared, so the single ModelStateChanged below goes
            // out directly instead of being buffered again. If a handler threw above, this step is
            // skipped and the buffered names stay for the next set.
            if (propertyChangedNames.Count > 0 || errorInfoChangedNames.Count > 0 || dirtyStateChangedNames.Count > 0)
            {
                // Copies are passed because the sets are cleared right after the event is raised.
                OnModelStateChanged(propertyChangedNames.ToList(),
                                    errorInfoChangedNames.ToList(),
                                    dirtyStateChangedNames.ToList());
                
                propertyChangedNames.Clear();
                errorInfoChangedNames.Clear();
                dirtyStateChangedNames.Clear();
            }            
        }

        private void ProcessChangeObject(ChangeObj obj)
        {            
            UInt32 objUID = obj.UID;
            string objType = obj.ObjectType;

            // The Uid setter accepts only its first value, so every later object in this and any
            // later set is filtered against that Uid.
            if (!hasUidBeenAssigned)
            {
                //
                // Proxies are constructed using a change object set, and all model-based
                // proxies are constructed with the inclusion of a parent element of specified
                // type - either a value, validator or dirty state (only one of these representing
                // model-based proxies allows CRUD operations - others are read-only).  When the
                // first change object encountered in a set is processed, this function will
                // record the UID, and all remaining objects in the set will be handled via normal
                // processing.  These conditions contain logic to ensure that we wait for the right
                // model properties to be passed before "grabbing" the UID on construction.
                //
                if (objType == ModelTypeName || objType == ValidatorTypeName || objType == DirtyStateTypeName)
                {
                    Uid = objUID;
                }
            }

            switch (obj.ChangeType)
            {
                case ChangeType.Create:
                {
                    HandleCreateChangeObject(obj);
                    break;
                }
                case ChangeType.Read:
                {
                    HandleReadChangeObject(obj);
                    break;
                }
                case ChangeType.Update:
                {
                    HandleUpdateChangeObject(obj);
                    break;
                }
                case ChangeType.Delete:
                {
                    HandleDeleteChangeObject(obj);
                    break;
                }
                // The switch covers Create, Read, Update and Delete, and any other value aborts
                // the rest of the set.
                default:
                {
                    // Should never get here.
                    throw new ArgumentException("An unexpected change type was received.");
                }
            }            
        }

        /// <summary>
        /// This function takes the specified property value of type T, and by invoking
        /// the underlying reflected property it sets the managed proxy object's value
        /// accordingly.
        /// </summary>
        private void SetProperty<T>(ModelPropertyMetadata propMetadata, T value)
        {
            propMetadata.ModelProxyProperty.SetValue(this, value, null);
        }

        /// <summary>
        /// The mappings are built from the runtime type, so the attributes on the derived proxy
        /// class decide what gets synchronized.
        /// </summary>
        private void InitializeModelMetadata()
        {
            Type proxyType = GetType();

            ModelAttribute modelAttr = GetModelAttribute(proxyType);

            ModelTypeName = modelAttr.ModelName;
            ValidatorTypeName = modelAttr.ValidatorTypeName;
            DirtyStateTypeName = modelAttr.DirtyStateTypeName;

            // Dictionary.Add throws if the three type names in the attribute are not distinct.
            modelNameToModelType.Add(modelAttr.ModelName, ModelType.Value);
            modelNameToModelType.Add(modelAttr.ValidatorTypeName, ModelType.Validator);
            modelNameToModelType.Add(modelAttr.DirtyStateTypeName, ModelType.DirtyState);

            PropertyInfo[] proxyProps = proxyType.GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo propInfo in proxyProps)
            {
                ModelPropertyAttribute propAttr = (ModelPropertyAttribute)Attribute.GetCustomAttribute(propInfo, typeof(ModelPropertyAttribute), true);

                if (propAttr != null)
                {
                    // Load the mappings for the actual .NET property to the model, along with
                    // the .NET property to the model's representation of the property.
                    modelNameToMetadata.Add(propAttr.ValuePropName, new ModelPropertyMetadata(propInfo.Name, propInfo, PropertyType.ProxyPropertyName));
                    proxyNameToMetadata.Add(propInfo.Name, new ModelPropertyMetadata(propAttr.ValuePropName, propInfo, PropertyType.Value));

                    if (propAttr.IsDirtyable)
                    {
                        modelNameToMetadata.Add(propAttr.IsDirtyPropName,
                                                new ModelPropertyMetadata(propAttr.IsDirtyPropName,
                                                                          propInfo,
                                                                          PropertyType.IsDirty));
                        // Dirty tracking starts clean, and only these entries are ever updated by
                        // SetPropertyDirty.
                        propToDirtyState.Add(propInfo, false);
                    }

                    if (propAttr.IsValidatable)
                    {
                        modelNameToMetadata.Add(propAttr.ValidationLevelPropName,
                                                new ModelPropertyMetadata(propAttr.ValidationLevelPropName,
                                                                          propInfo,
                                                                          PropertyType.IsValid));
                        modelNameToMetadata.Add(propAttr.ValidationTextPropName,
                                                new ModelPropertyMetadata(propAttr.ValidationTextPropName,
                                                                          propInfo,
                                                                          PropertyType.ValidationText));
                        modelNameToMetadata.Add(propAttr.ErrorCodePropName,
                                                new ModelPropertyMetadata(propAttr.ErrorCodePropName,
                                                                          propInfo,
                                                                          PropertyType.ErrorCode));
                        // Each validatable property gets one ErrorInfo that is changed in place
                        // afterwards. Callers of the public GetErrorInfo methods receive copies
                        // instead.
                        propToErrorInfo.Add(propInfo, new ErrorInfo(propInfo.Name, instanceId));
                    }
                }
            }            
        }

        #endregion
        #region Debug Methods and Variables

        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        [ExcludeFromCodeCoverage]
        private void VerifyPropertyName(string propertyName)
        {
        }

        private Guid instanceId = Guid.NewGuid();
        
        private bool isProcessingChangeObjectSet;

        private uint uid;
        private bool hasUidBeenAssigned;

        #endregion

    }
}

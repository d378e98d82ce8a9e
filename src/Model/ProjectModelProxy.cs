/*
 * Exposes six project values as read-only properties of a proxy built on an edit session:
 * controller name, current language, database and package identifiers, and the online and
 * language-switching flags. Each value lives in a private field and changes only through a private
 * setter. Every setter follows the same order: ignore an unchanged value, store the new one,
 * derive the property's name from a lambda, pass that name to SetPropertyOnModelIfNeeded, then
 * raise PropertyChanged with it.
 */
namespace Logix5000.DataLog.ViewModel.Model
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;

    /// <summary>
    /// Provides access to the contents of the Project model.
    /// </summary>
    [Model("Project")]
    public sealed class ProjectModelProxy : ModelProxyBase, IProjectModel
    {
        /// <summary>
        /// Computed once, when the type is first used, by reading this class's Model attribute
        /// through GetModelAttribute, so the identifier is declared in a single place.
        /// </summary>
        [SuppressMessage(
            "Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters",
            MessageId = "ModelName",
            Justification = "ModelName is being used as simply an internal identifier and not as a localized string.")]
        public static readonly string ModelTypeName = GetModelAttribute(typeof(ProjectModelProxy)).ModelName;
        /// <summary>
        /// The string fields start as null and the flags as false, and the getters return those
        /// values until a setter runs.
        /// </summary>
        private string controllerName;
        private string currentLanguage;
        private string databaseUuid;
        private bool isLanguageSwitchingEnabled;
        private bool isOnline;
        private string packageUuid;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectModelProxy"/> class.
        /// </summary>
        /// <param name="editSession">An <see cref="IEditSession"/> instance controlling the editing session.</param>
        public ProjectModelProxy(IEditSession editSession)
            : base(editSession)
        {
        }

        /// <summary>
        /// Gets the name of the controller.
        /// </summary>
        [ModelProperty("ControllerName", IsDirtyable = false, IsValidatable = false)]
        public string ControllerName
        {
            get { return this.controllerName; }

            private set
            {
                // String == compares contents, not references. Assigning an equal string, or null
                // over null, returns here without touching the model or raising PropertyChanged.
                if (this.controllerName == value)
                {
                    return;
                }

                // The field is written before the notifications so that anything reacting to them
                // reads the new value through the getter.
                this.controllerName = value;
                // The name comes from a lambda rather than a literal. For a string property the
                // lambda body is a plain member access, so ExpressionToPropertyName returns
                // "ControllerName".
                var propertyName = PropertyHelper.ExpressionToPropertyName(() => this.ControllerName);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the name of the controller's current language.
        /// </summary>
        [ModelProperty("CurrentLanguage", IsDirtyable = false, IsValidatable = false)]
        public string CurrentLanguage
        {
            get { return this.currentLanguage; }

            private set
            {
                if (this.currentLanguage == value)
                {
                    return;
                }

                this.currentLanguage = value;
                var propertyName = PropertyHelper.ExpressionToPropertyName(() => this.CurrentLanguage);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the GUID of the connected database.
        /// </summary>
        [ModelProperty("DatabaseUUID", IsDirtyable = false, IsValidatable = false)]
        public string DatabaseUuid
        {
            get { return this.databaseUuid; }

            private set
            {
                if (this.databaseUuid == value)
                {
                    return;
                }

                this.databaseUuid = value;
                var propertyName = PropertyHelper.ExpressionToPropertyName(() => this.DatabaseUuid);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether language switching is enabled for this project.
        /// </summary>
        [ModelProperty("IsLanguageSwitchingEnabled", IsDirtyable = false, IsValidatable = false)]
        public bool IsLanguageSwitchingEnabled
        {
            get { return this.isLanguageSwitchingEnabled; }

            private set
            {
                // Booleans compare by value, so setting false on a fresh instance returns here,
                // since the field already defaults to false.
                if (this.isLanguageSwitchingEnabled == value)
                {
                    return;
                }

                this.isLanguageSwitchingEnabled = value;
                // The helper's lambda returns object, so this bool property is boxed and the
                // expression body is a Convert UnaryExpression. ExpressionToPropertyName unwraps
                // its operand to reach the member and returns "IsLanguageSwitchingEnabled".
                var propertyName = PropertyHelper.ExpressionToPropertyName(() => this.IsLanguageSwitchingEnabled);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether a connection is made to a remote controller.
        /// </summary>
        [ModelProperty("IsOnline", IsDirtyable = false, IsValidatable = false)]
        public bool IsOnline
        {
            get { return this.isOnline; }

            private set
            {
                if (this.isOnline == value)
                {
                    return;
                }

                this.isOnline = value;
                // The same boxing path as the other flag yields "IsOnline".
                var propertyName = PropertyHelper.ExpressionToPropertyName(() => this.IsOnline);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Gets the GUID of the project package.
        /// </summary>
        [ModelProperty("PackageUUID", IsDirtyable = false, IsValidatable = false)]
        public string PackageUuid
        {
            get { return this.packageUuid; }

            private set
            {
                if (this.packageUuid == value)
                {
                    return;
                }

                this.packageUuid = value;
                // A string property has no conversion node, so the member expression is read
                // directly. It yields the C# name "PackageUuid", not the attribute's
                // "PackageUUID", as the name used in the notifications.
                var propertyName = PropertyHelper.ExpressionToPropertyName(() => this.PackageUuid);
                this.SetPropertyOnModelIfNeeded(propertyName);
                this.OnPropertyChanged(propertyName);
            }
        }
    }
}

/*
 * Holds one localized description entry: whether it is the default, its language and its text. All
 * three properties have private setters, so only this class can assign them, and their
 * ModelProperty attributes mark each as neither dirtyable nor validatable. Each setter returns
 * early on an unchanged value, otherwise stores it and calls SetPropertyOnModelIfNeeded and then
 * OnPropertyChanged with the name taken from a lambda.
 */
using Logix5000DataLogInterop;

namespace Logix5000.DataLog.ViewModel.Model
{
    /// <summary>
    /// Model created from a proxy.
    /// </summary>
    [Model("DescriptionLocale")]
    public sealed class DescriptionLocaleModelProxy : ModelProxyBase, IDescriptionLocaleModel
    {
        public static readonly string ModelTypeName = GetModelAttribute(typeof(DescriptionLocaleModelProxy)).ModelName;

        /// <summary>
        /// isDefault starts false, and language and text start null until assigned.
        /// </summary>
        private bool isDefault;
        private string language;
        private string text;

        /// <summary>
        /// Initializes a new instance of the DescriptionLocaleModelProxy class.
        /// </summary>
        public DescriptionLocaleModelProxy(IEditSession editSession) : base(editSession)
        {
        }

        [ModelProperty("IsDefault", IsDirtyable = false, IsValidatable = false)]
        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
            private set
            {
                // Assigning false to a new proxy matches the field's starting value and returns
                // without either call.
                if (isDefault == value)
                {
                    return;
                }

                isDefault = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.IsDefault);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        [ModelProperty("Language", IsDirtyable = false, IsValidatable = false)]
        public string Language
        {
            get
            {
                return language;
            }
            private set
            {
                if (language == value)
                {
                    return;
                }

                language = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.Language);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }

        [ModelProperty("Text", IsDirtyable = false, IsValidatable = false)]
        public string Text
        {
            get
            {
                return text;
            }
            private set
            {
                // String == is ordinal, so text that differs only in case, such as "Motor" and
                // "motor", counts as a change.
                if (text == value)
                {
                    return;
                }

                text = value;
                string propertyName = PropertyHelper.ExpressionToPropertyName(() => this.Text);

                SetPropertyOnModelIfNeeded(propertyName);
                OnPropertyChanged(propertyName);
            }
        }
    }
}

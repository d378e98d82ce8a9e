/*
 * Gives a property its model-side name and derives four related property names from it with fixed
 * formats, alongside two flags set in the attribute usage. For "CaptureSize" the derived names are
 * IsCaptureSizeDirty, IsCaptureSizeValid, CaptureSizeValidationText and CaptureSizeErrorCode.
 */
using System;
using System.Globalization;

namespace Logix5000.DataLog.ViewModel.Model
{
    /// <summary>
    /// Provides metadata about a model property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class ModelPropertyAttribute : Attribute
    {
        private const string ValidatorValidFormat = "Is{0}Valid";
        private const string ValidatorMsgFormat = "{0}ValidationText";
        private const string ValidatorErrorFormat = "{0}ErrorCode";
        private const string DirtyFormat = "Is{0}Dirty";

        public ModelPropertyAttribute(string valuePropName)
        {
            ValuePropName = valuePropName;
            IsDirtyPropName = string.Format(CultureInfo.InvariantCulture, DirtyFormat, valuePropName);
            ValidationLevelPropName = string.Format(CultureInfo.InvariantCulture, ValidatorValidFormat, valuePropName);
            ValidationTextPropName = string.Format(CultureInfo.InvariantCulture, ValidatorMsgFormat, valuePropName);
            ErrorCodePropName = string.Format(CultureInfo.InvariantCulture, ValidatorErrorFormat, valuePropName);
        }

        public string ValuePropName { get; private set; }
        public string IsDirtyPropName { get; private set; }
        public string ValidationLevelPropName { get; private set;}
        public string ValidationTextPropName { get; private set;}
        public string ErrorCodePropName { get; private set;}
        /// <summary>
        /// Both flags default to false when the attribute usage does not name them, unlike the
        /// derived names, which are fixed at construction.
        /// </summary>
        public bool IsDirtyable { get; set; }
        public bool IsValidatable { get; set; }
    }
}

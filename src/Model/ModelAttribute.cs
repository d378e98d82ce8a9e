/*
 * Names a model type and derives two companion type names from it by appending Validator and
 * DirtyState; for "DataLogStorage" these are DataLogStorageValidator and DataLogStorageDirtyState.
 */
using System;
using System.Globalization;

namespace Logix5000.DataLog.ViewModel.Model
{
    /// <summary>
    /// Provides metadata about the model.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ModelAttribute : Attribute
    {
        private const string ValidatorFormat = "{0}Validator";
        private const string DirtyStateFormat = "{0}DirtyState";

        public ModelAttribute(string modelName)
        {
            ModelName = modelName;
            // InvariantCulture keeps the composed names independent of the current culture.
            ValidatorTypeName = string.Format(CultureInfo.InvariantCulture, ValidatorFormat, modelName);
            DirtyStateTypeName = string.Format(CultureInfo.InvariantCulture, DirtyStateFormat, modelName);
        }

        public string ModelName { get; private set; }
        public string ValidatorTypeName { get; private set; }
        public string DirtyStateTypeName { get; private set; }
    }
}

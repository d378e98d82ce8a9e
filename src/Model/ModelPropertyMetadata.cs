/*
 * Pairs a model-side property name with the reflected proxy property and a PropertyType value, all
 * fixed at construction and exposed through private-set properties.
 */
using System.Reflection;

namespace Logix5000.DataLog.ViewModel.Model
{
    public class ModelPropertyMetadata
    {
        public ModelPropertyMetadata(string modelPropertyName, PropertyInfo modelProxyProperty, PropertyType propertyType)
        {
            ModelPropertyName = modelPropertyName;
            ModelProxyProperty = modelProxyProperty;
            PropertyType = propertyType;
        }

        public string ModelPropertyName { get; private set; }
        public PropertyInfo ModelProxyProperty { get; private set; }
        public PropertyType PropertyType { get; private set; }
    }
}

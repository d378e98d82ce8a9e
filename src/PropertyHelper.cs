namespace Logix5000.DataLog.ViewModel
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq.Expressions;
    using System.Reflection;

    /// <summary>
    /// Provides convenient static methods to handle common operations on properties.
    /// </summary>
    public static class PropertyHelper
    {
        /// <summary>
        /// Converts a property expression into a string representing the property name.
        /// </summary>
        /// <param name="propertyExpression">An <see cref="Expression{TDelegate}"/> expression
        /// used to specify a property name.</param>
        /// <returns>A string containing the specified property name.</returns>
        /// <exception cref="ArgumentNullException">The value of one or more arguments is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><i>propertyExpression</i> does not specify a property name.</exception>
        public static string ExpressionToPropertyName(Expression<Func<object>> propertyExpression)
        {
            // The body is either a direct member access or one wrapped in a conversion, which
            // value-type properties such as a bool get when boxed to object.
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            var unaryExpression = propertyExpression.Body as UnaryExpression;
            var memberExpression = unaryExpression == null
                ? propertyExpression.Body as MemberExpression
                : unaryExpression.Operand as MemberExpression;
            // Fields and methods are rejected; only a property member passes.
            if ((memberExpression == null) || (memberExpression.Member.MemberType != MemberTypes.Property))
            {
                throw new ArgumentException("The expression must be reducible to a member expression.", "propertyExpression");
            }

            return memberExpression.Member.Name;
        }
    }
}

/*
 * Wraps a PropertyInfo, either given directly or found by name, and writes values through it by
 * reflection; Name and PropertyType are read straight from it.
 */
using System;
using System.Reflection;

namespace RaldaNo
{
    /// <summary>
    /// Sets one public instance property of a type.
    /// </summary>
    public class PropertyAccessor
    {
        private readonly PropertyInfo m_Property;

        public string Name { get { return m_Property.Name; } }
        public Type PropertyType { get { return m_Property.PropertyType; } }

        public PropertyAccessor(PropertyInfo property)
        {
            m_Property = property;
        }

        public PropertyAccessor(Type type, string name, bool ignoreCase)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            if (ignoreCase) flags |= BindingFlags.IgnoreCase;
            m_Property = type.GetProperty(name, flags);
            // No match throws a plain Exception naming the property and the type. This includes a
            // differently cased name when ignoreCase is false.
            if (m_Property == null)
            {
                throw new Exception(string.Format("Property \"{0}\" does not exist for type {1}.", name, type));
            }
        }

        public void Set(object target, object value)
        {
            // The null index suits only non-indexed properties. A value of the wrong type fails
            // inside SetValue with ArgumentException, and MappingTests expects callers to see that
            // exception.
            m_Property.SetValue(target, value, null);
        }
    }
}

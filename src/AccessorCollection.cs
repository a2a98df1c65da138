/*
 * Caches property accessors for one target type and uses them to map data-reader columns to
 * properties by ordinal. ParseProperties and GetProperties both go through GetAccessor, the only
 * code that touches the shared cache, so every lookup takes the same lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using RaldaNo.Logger;

namespace RaldaNo
{
	public class AccessorCollection
	{
		private static readonly ILogWrapper m_Log = LogWrapperManager.GetLogWrapper(MethodBase.GetCurrentMethod().DeclaringType);
		public Type TargetType { get; }
		public ObjectCreateMethod ObjectCreateMethod { get; }

		private readonly char[] m_Delimeters = new[] {',', ';', ' '};
		private readonly Dictionary<string, PropertyAccessor> m_Items = new Dictionary<string, PropertyAccessor>();
		/// <summary>
		/// Guards m_Items, so one collection can be shared by several threads.
		/// </summary>
		private readonly object m_ItemsLocker = new object();

		public AccessorCollection(Type objType)
		{
			TargetType = objType;
			ObjectCreateMethod = new ObjectCreateMethod(objType);
		}

		public PropertyAccessor GetAccessor(string property, bool ignoreCase)
		{
			lock (m_ItemsLocker)
			{
				// The case-insensitive path asks reflection for the declared name first, so "id"
				// and "ID" share one cache entry under the property's real name; an unknown name
				// throws.
				if (ignoreCase)
				{
					PropertyInfo pi = TargetType.GetProperty(property, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
					if (pi == null)
					{
						throw new Exception(string.Format("Property \"{0}\" does not exist for type {1}.", property, TargetType));
					}
					property = pi.Name;
					if (!m_Items.ContainsKey(property))
					{
						return m_Items[property] = new PropertyAccessor(pi);
					}
					return m_Items[property];
				}
				// Here the caller's spelling is used as the cache key exactly as given.
				if (!m_Items.ContainsKey(property))
				{
					return m_Items[property] = new PropertyAccessor(TargetType, property, false);
				}
				return m_Items[property];
			}
		}

		public List<string> ParseProperties(string properties, bool ignoreCase)
		{
			List<string> listProperties = new List<string>();
			if(!string.IsNullOrEmpty(properties))
			{
				// Commas, semicolons and spaces all separate names, and empty pieces are dropped,
				// so "A, B;;C" yields three names.
				foreach (string prop in properties.Split(m_Delimeters, StringSplitOptions.RemoveEmptyEntries))
				{
					listProperties.Add(GetAccessor(prop, ignoreCase).Name);
				}
			}
			return listProperties;
		}

		public Dictionary<int, PropertyAccessor> GetProperties(IDataReader reader)
		{
			Dictionary<int, PropertyAccessor> accessors = new Dictionary<int, PropertyAccessor>();
			if (reader == null)
				return accessors;
			// Each alias is looked up by its alias first, then by its field name; unresolvable
			// ones are logged and skipped, and the accessor is always keyed by the alias.
			if (reader is ITDAliasReader itdReader)
			{
				if(itdReader.Aliases != null)
				{
					foreach(TDAlias alias in itdReader.Aliases)
					{
						int ordinal;
						try
						{
							ordinal = reader.GetOrdinal(alias.FieldAlias);
						}
						catch
						{
							try
							{
								ordinal = reader.GetOrdinal(alias.FieldName);
							}
							catch
							{
								m_Log.ErrorFormat("Could not GetOrdinal for {0} ... ignoring", alias);
								continue;
							}
						}
						accessors[ordinal] = GetAccessor(alias.FieldAlias, true);
					}
				}
			}
			// If no alias resolved, every column is matched to a property of the same name, and a
			// column without such a property makes GetAccessor throw.
			if (accessors.Count == 0)
			{
				for (int i = 0; i < reader.FieldCount; i++)
				{
					accessors[i] = GetAccessor(reader.GetName(i), true);
				}
			}
			return accessors;
		}
	}
}

/*
 * Maps IDataReader rows onto objects of a given type and converts database values into property
 * types. Per-type AccessorCollection objects are created once and cached under a lock. Each
 * AddFromReader overload asks one for the column-to-property pairs, builds instances through its
 * ObjectCreateMethod, and passes every value through FromDbTypeConverter before setting it. The
 * overloads fill a list, optionally handing it to a callback in packets; create or fill a single
 * object from the first row; or map packets on tasks and serialize each to bytes. Colour text gets
 * its own parser, which maps numeric colours back to named ones where possible.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using RaldaNo.Logger;

namespace RaldaNo
{
    public static class DynamicTools
    {
        /// <summary>
        /// Guards m_Items only. The default-value cache locks on its own dictionary instead.
        /// </summary>
        private static readonly object m_Locker = new object();
        /// <summary>
        /// Grows by one entry per distinct type requested and is never emptied.
        /// </summary>
        private static readonly Dictionary<Type, AccessorCollection> m_Items = new Dictionary<Type, AccessorCollection>();
        private static readonly Dictionary<Type, object> m_DefaultValues = new Dictionary<Type, object>();
        private static readonly ILogWrapper m_Log = LogWrapperManager.GetLogWrapper(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The lock makes concurrent first requests for the same type share a single
        /// AccessorCollection instead of each building one.
        /// </summary>
        public static AccessorCollection GetAccessorCollection(Type type)
        {
            lock (m_Locker)
            {
                if (m_Items.ContainsKey(type)) return m_Items[type];

                var result = new AccessorCollection(type);

                m_Items[type] = result;

                return result;
            }
        }

        /// <summary>
        /// Strings default to empty instead of null. Other reference types give null, and value
        /// types give their boxed default, cached per type. The cache is read and written under a
        /// lock, because batched mapping converts rows on several threads at once.
        /// </summary>
        public static object GetDefaultValue(Type targetType)
        {
            if (targetType == typeof(string)) return string.Empty;

            if (!targetType.IsValueType) return null;

            lock (m_DefaultValues)
            {
                if (m_DefaultValues.ContainsKey(targetType)) return m_DefaultValues[targetType];

                var result = Activator.CreateInstance(targetType);
                m_DefaultValues[targetType] = result;

                return result;
            }
        }

        /// <summary>
        /// Returns false only when there is no reader or it has no columns. Reading zero rows still
        /// returns true. Any items already in the collection count toward the first packet.
        /// </summary>
        public static bool AddFromReader(IList collection, Type elementType, IDataReader reader, PacketProcessDelegate stepProcessor = null, long maxRowInPacket = long.MaxValue)
        {
            if (reader == null || reader.FieldCount == 0) return false;

            var accessorCollection = GetAccessorCollection(elementType);
            // Each pair's Key is used as a column ordinal on the reader, and its Value sets the
            // matching property.
            var properties = accessorCollection.GetProperties(reader);
            int packetCounter = 0;

            while (reader.Read())
            {
                var instance = accessorCollection.ObjectCreateMethod.CreateInstance();

                foreach (var pair in properties)
                {
                    try
                    {
                        // A failed conversion or assignment is logged and rethrown unchanged. That
                        // aborts the read, leaving the rows mapped so far in the collection.
                        pair.Value.Set(instance, FromDbTypeConverter(pair.Value.PropertyType, reader.GetValue(pair.Key)));
                    }
                    catch (Exception ex)
                    {
                        m_Log.ErrorFormat("Could not Set {0} [{1}] to {2}", pair.Value.Name, pair.Value.PropertyType, elementType, ex);
                        throw;
                    }
                }

                collection.Add(instance);

                // Packets are used only when a callback is given; otherwise maxRowInPacket is
                // ignored and all rows stay in the collection. The callback receives this same
                // list, which is cleared right after, so it must copy anything it keeps. With 250
                // rows and maxRowInPacket 100, it is called with 100, 100 and then 50 items.
                if (stepProcessor != null)
                {
                    if (++packetCounter >= maxRowInPacket)
                    {
                        if (collection.Count > 0)
                            stepProcessor.Invoke(collection);
                        collection.Clear();

                        packetCounter = 0;
                    }
                }
            }

            // Flushes the final partial packet, so in packet mode the collection is empty on
            // return.
            if (stepProcessor != null && collection.Count > 0)
            {
                stepProcessor.Invoke(collection);
                collection.Clear();
            }

            return true;
        }

        /// <summary>
        /// Only the first row is mapped into a new instance. Later rows are left unread, and null
        /// is returned when there is no reader, no column or no row.
        /// </summary>
        public static object AddFromReader(Type objectType, IDataReader reader)
        {
            if (reader == null || reader.FieldCount == 0) return null;

            var accessorCollection = GetAccessorCollection(objectType);
            var properties = accessorCollection.GetProperties(reader);

            if (reader.Read())
            {
                var instance = accessorCollection.ObjectCreateMethod.CreateInstance();

                foreach (var pair in properties)
                {
                    try
                    {
                        pair.Value.Set(instance, FromDbTypeConverter(pair.Value.PropertyType, reader.GetValue(pair.Key)));
                    }
                    catch (Exception ex)
                    {
                        var exceptionMessage = string.Format("Could not Set {0} [{1}] to {2}", pair.Value.Name, pair.Value.PropertyType, objectType);
                        m_Log.Error(exceptionMessage, ex);
                        // Unlike the other overloads, this one wraps the failure in a new
                        // exception whose message names the property, its type and the target
                        // type.
                        throw new Exception(exceptionMessage, ex);
                    }
                }

                return instance;
            }

            return null;
        }

        /// <summary>
        /// Fills an existing object from the first row. obj must be non-null because its runtime
        /// type selects the accessors. Returns false when there is no row.
        /// </summary>
        public static bool AddFromReader(object obj, IDataReader reader)
        {
            if (reader == null || reader.FieldCount == 0) return false;

            var properties = GetAccessorCollection(obj.GetType()).GetProperties(reader);

            if (reader.Read())
            {
                foreach (var pair in properties)
                {
                    try
                    {
                        pair.Value.Set(obj, FromDbTypeConverter(pair.Value.PropertyType, reader.GetValue(pair.Key)));
                    }
                    catch (Exception ex)
                    {
                        m_Log.ErrorFormat("Could not Set {0} [{1}] to {2}", pair.Value.Name, pair.Value.PropertyType, obj.GetType(), ex);
                        throw;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The reader is consumed on the calling thread, so only mapping and serializing run in
        /// parallel. Each packet of countObjectPacket raw rows becomes one byte array, with false
        /// always passed as the serializer's second argument. T must be assignable from what the
        /// element type's creator returns, or the cast fails on the task.
        /// </summary>
        public static List<byte[]> AddFromReader<T>(Type elementType, IDataReader reader, long countObjectPacket, Func<List<T>, bool, byte[]> serializeFunc)
        {
            if (reader == null || reader.FieldCount == 0) return null;

            var result = new List<byte[]>();

            var accessorCollection = GetAccessorCollection(elementType);
            var properties = accessorCollection.GetProperties(reader);

            var tasks = new List<Task>();
            var records = new List<object[]>();
            var listLocker = new object();

            bool hasData;

            do
            {
                hasData = reader.Read();

                if (hasData)
                {
                    var rowValues = new object[reader.FieldCount];
                    // GetValues copies the row into a fresh array, so the buffered values no
                    // longer depend on the reader's position.
                    reader.GetValues(rowValues);
                    records.Add(rowValues);
                }

                // A packet is cut when it reaches the requested size, or when the reader is
                // exhausted with rows left over. With 250 rows and countObjectPacket 100 that
                // makes packets of 100, 100 and 50.
                if ((records.Count == countObjectPacket) ||
                    ((!hasData) && (records.Count > 0)))
                {
                    // The snapshot copies the shared buffer into a new list. That lets the buffer
                    // be cleared and refilled while the continuation maps the copy.
                    Task<List<object[]>> task = Task.Factory.StartNew(() => records.ToList());
                    Task continuation = task.ContinueWith(t =>
                    {
                        List<T> items = new List<T>();
                        foreach (var fieldValues in t.Result)
                        {
                            T instance = (T)accessorCollection.ObjectCreateMethod.CreateInstance();

                            foreach (var pair in properties)
                            {
                                try
                                {
                                    pair.Value.Set(instance, FromDbTypeConverter(pair.Value.PropertyType, fieldValues[pair.Key]));
                                }
                                catch (Exception ex)
                                {
                                    m_Log.Error(string.Format("Could not Set {0} [{1}] to {2}", pair.Value.Name, pair.Value.PropertyType, elementType), ex);
                                    throw;
                                }
                            }
                            items.Add(instance);
                        }

                        // Continuations run concurrently and List.Add is not thread-safe. The byte
                        // arrays end up in the order continuations reach this lock, not
                        // necessarily in reading order.
                        lock (listLocker)
                        {
                            result.Add(serializeFunc(items, false));
                        }
                    });

                    // Waiting for the copy before Clear matters: without it the snapshot could see
                    // an emptied buffer or rows from the next packet.
                    task.Wait();
                    records.Clear();
                    tasks.Add(continuation);
                }
            } while (hasData);

            // A failed packet surfaces here as an AggregateException once every continuation has
            // finished.
            Task.WaitAll(tasks.ToArray());
            tasks.Clear();

            return result;
        }

        public static object FromDbTypeConverter(Type type, object value)
        {
            try
            {
                // A nullable target such as int? gets null here, because the boxed default of a
                // Nullable value is null. Each nullable type shares its base type's conversion.
                // Convert rounds rather than truncates, so a double 2.5 converted to int gives 2.
                if ((value == null) || (value == DBNull.Value)) return GetDefaultValue(type);
                else if (type == typeof(string)) return value;
                else if ((type == typeof(long)) || (type == typeof(long?))) return Convert.ToInt64(value);
                else if ((type == typeof(int)) || (type == typeof(int?))) return Convert.ToInt32(value);
                else if ((type == typeof(short)) || (type == typeof(short?))) return Convert.ToInt16(value);
                else if ((type == typeof(double)) || (type == typeof(double?))) return Convert.ToDouble(value);
                else if ((type == typeof(decimal)) || (type == typeof(decimal?))) return Convert.ToDecimal(value);
                else if ((type == typeof(bool)) || (type == typeof(bool?))) return Convert.ToBoolean(value);
                else if ((type == typeof(Color)) || (type == typeof(Color?))) return FromDbToColorConverter(value);
                else if ((type == typeof(Image)) || (type == typeof(Bitmap)))
                {
                    // Image decoding failures are logged and turned into null rather than failing
                    // the row. Any other conversion error is logged and rethrown by the outer
                    // catch.
                    try
                    {
                        return TypeDescriptor.GetConverter(type).ConvertFrom(value);
                    }
                    catch (Exception ex)
                    {
                        m_Log.ErrorFormat("Image decoding error: {0}", GlobalTools.GetExceptionMessage(ex));
                        return null;
                    }
                }
                else if (type == typeof(char)) return Convert.ToChar(value);
                else return value;

            }
            catch (Exception ex)
            {
                m_Log.Error("FromDbTypeConverter", ex);
                throw;
            }
        }

        /// <summary>
        /// Parses colour text as "transparent", a hex string containing "ff" in either case,
        /// dot-separated R.G.B or A.R.G.B numbers, or a KnownColor name. Empty or unparsable input
        /// gives Color.Empty.
        /// </summary>
        public static Color FromDbToColorConverter(object value)
        {
            string valueString = value as string;
            if ((valueString == null) || (valueString.Trim().Length == 0))
            {
                return Color.Empty;
            }
            try
            {
                if (valueString.ToLower().Equals("transparent"))
                    return Color.FromArgb(0, 255, 255, 255);
                else if ((valueString.ToLower().IndexOf("ff") > -1) && valueString.All(Uri.IsHexDigit))
                    return ColorTranslator.FromHtml("#" + valueString);
                else if (valueString.IndexOf(".") > -1)
                {
                    string[] rgbValues = valueString.Split('.');
                    Color result = Color.Empty;
                    if (rgbValues.Length == 3)
                    {
                        result = Color.FromArgb(
                                            int.Parse(rgbValues[0]),
                                            int.Parse(rgbValues[1]),
                                            int.Parse(rgbValues[2])
                                            );
                    }
                    else if (rgbValues.Length == 4)
                    {
                        result = Color.FromArgb(
                                            int.Parse(rgbValues[0]),
                                            int.Parse(rgbValues[1]),
                                            int.Parse(rgbValues[2]),
                                            int.Parse(rgbValues[3])
                                            );

                    }
                    // A numeric colour whose ARGB equals a known colour is returned as that named
                    // colour, so "255.0.0" comes back as Red rather than an unnamed colour.
                    if (knownColorLookup.Contains(result.ToArgb()))
                    {
                        return knownColorLookup[result.ToArgb()].First();
                    }
                    else
                    {
                        return result;
                    }
                }
                else
                    return Color.FromKnownColor((KnownColor)Enum.Parse(typeof(KnownColor), valueString, true));
            }
            catch
            {
                return Color.Empty;
            }
        }

        /// <summary>
        /// Several KnownColor values can share one ARGB value. Enum.GetValues lists them in enum
        /// value order, and First() picks the earliest.
        /// </summary>
        static ILookup<int, Color> knownColorLookup = Enum.GetValues(typeof(KnownColor))
                                              .Cast<KnownColor>()
                                              .Select(Color.FromKnownColor)
                                              .ToLookup(c => c.ToArgb());
    }
}

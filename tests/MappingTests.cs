/*
 * Exercises DynamicTools and AccessorCollection, which map IDataReader rows onto objects. The
 * tests cover value conversion, property lists, mapping by name or alias, the AddFromReader
 * overloads, instance creation and error logging. Readers come from in-memory DataTables, and
 * AliasReader wraps one in a remoting proxy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using log4net.Appender;
using log4net.Config;
using RaldaNo;
using Xunit;

namespace RaldaNo.Tests
{
    /// <summary>
    /// Count has no column of its own; only an alias fills it.
    /// </summary>
    public class Row
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public short Small { get; set; }
        public int? Count { get; set; }
    }

    /// <summary>
    /// A caller's reader with aliases: a proxy over a DataTableReader that also answers as
    /// ITDAliasReader.
    /// </summary>
    class AliasReader : RealProxy, IRemotingTypeInfo, ITDAliasReader
    {
        readonly IDataReader m_Inner;
        public IEnumerable<TDAlias> Aliases { get; }
        public string TypeName { get; set; }

        public AliasReader(IDataReader inner, params TDAlias[] aliases) : base(typeof(IDataReader))
        {
            m_Inner = inner;
            Aliases = aliases;
        }

        /// <summary>
        /// Lets the proxy cast to ITDAliasReader as well as to any type the inner reader already
        /// is, so a type test for aliases succeeds.
        /// </summary>
        public bool CanCastTo(Type type, object o)
        {
            return type.IsInstanceOfType(m_Inner) || type == typeof(ITDAliasReader);
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            // Calls declared on ITDAliasReader, that is reads of Aliases, are answered by this
            // object; every other call goes to the wrapped reader.
            var target = call.MethodBase.DeclaringType == typeof(ITDAliasReader) ? this : (object)m_Inner;
            try
            {
                return new ReturnMessage(call.MethodBase.Invoke(target, call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Returning the inner exception makes the proxy throw what the reader threw, such
                // as the GetOrdinal failure for an unknown column, instead of a
                // TargetInvocationException.
                return new ReturnMessage(ex.InnerException, call);
            }
        }
    }

    public class MappingTests
    {
        /// <summary>
        /// Row i holds i, "n" + i and i * 10. Naming the first column anything but Id leaves that
        /// column without a matching property.
        /// </summary>
        static IDataReader Reader(int rows, string idColumn = "Id")
        {
            var table = new DataTable();
            table.Columns.Add(idColumn, typeof(int));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Small", typeof(short));
            for (int i = 1; i <= rows; i++) table.Rows.Add(i, "n" + i, (short)(i * 10));
            return table.CreateDataReader();
        }

        [Fact]
        public void DatabaseValuesToClrTypes()
        {
            // Null and DBNull become the target type's default, except that strings get the empty
            // string and nullable types get null.
            Assert.Equal(string.Empty, DynamicTools.FromDbTypeConverter(typeof(string), DBNull.Value));
            Assert.Equal(0, DynamicTools.FromDbTypeConverter(typeof(int), null));
            Assert.Null(DynamicTools.FromDbTypeConverter(typeof(int?), DBNull.Value));
            Assert.Null(DynamicTools.GetDefaultValue(typeof(Row)));
            Assert.Equal(5L, DynamicTools.FromDbTypeConverter(typeof(long), 5));
            // Numbers convert across types: long to the short under short?, double to decimal, and
            // 1 to true. Unparsable text throws FormatException.
            Assert.Equal((short)5, DynamicTools.FromDbTypeConverter(typeof(short?), 5L));
            Assert.Equal(2.5m, DynamicTools.FromDbTypeConverter(typeof(decimal), 2.5));
            Assert.Equal(true, DynamicTools.FromDbTypeConverter(typeof(bool), 1));
            Assert.Equal('a', DynamicTools.FromDbTypeConverter(typeof(char), "a"));
            Assert.Equal(Color.Navy, DynamicTools.FromDbTypeConverter(typeof(Color), "Navy"));
            Assert.Throws<FormatException>(() => DynamicTools.FromDbTypeConverter(typeof(int), "x"));

            var stream = new MemoryStream();
            ImageTests.Solid(3, 2, Color.Red).Save(stream, ImageFormat.Png);
            // Byte arrays decode as images: valid PNG bytes give a 3x2 image, and invalid ones
            // give null along with a log entry.
            var image = (Image)DynamicTools.FromDbTypeConverter(typeof(Bitmap), stream.ToArray());
            Assert.Equal(new Size(3, 2), image.Size);
            Assert.Null(DynamicTools.FromDbTypeConverter(typeof(Image), new byte[] { 1, 2, 3 }));
        }

        [Fact]
        public void PropertyListParsing()
        {
            var accessors = DynamicTools.GetAccessorCollection(typeof(Row));
            // The collection is cached per type, so both calls return the same object.
            Assert.Same(accessors, DynamicTools.GetAccessorCollection(typeof(Row)));
            // Names split on commas, semicolons or spaces, and empty entries are dropped. With
            // ignoreCase the names come back in their declared casing.
            Assert.Equal(new[] { "Id", "Name", "Small" }, accessors.ParseProperties("id, NAME;;Small", true));
            Assert.Equal(new[] { "Id", "Name" }, accessors.ParseProperties("Id Name", false));
            Assert.Empty(accessors.ParseProperties(null, false));
            // A case-sensitive lookup of "name" throws, and so does an unknown name either way.
            Assert.Throws<Exception>(() => accessors.ParseProperties("Id, name", false));
            Assert.Throws<Exception>(() => accessors.GetAccessor("Missing", true));
            Assert.Throws<Exception>(() => accessors.GetAccessor("Missing", false));
        }

        [Fact]
        public void ColumnsMapByNameOrThroughAliases()
        {
            var accessors = DynamicTools.GetAccessorCollection(typeof(Row));
            var byName = accessors.GetProperties(Reader(1));
            // Without aliases the result is indexed by column ordinal, and each column names its
            // own property. A null reader gives none, and a column without a property throws.
            Assert.Equal(new[] { "Id", "Name", "Small" }, Enumerable.Range(0, 3).Select(i => byName[i].Name));
            Assert.Empty(accessors.GetProperties(null));
            Assert.Throws<Exception>(() => accessors.GetProperties(Reader(1, "Key")));

            var aliased = (IDataReader)new AliasReader(Reader(1, "Key"),
                new TDAlias { FieldName = "Key", FieldAlias = "Id" },
                new TDAlias { FieldName = "Small", FieldAlias = "Count" },
                new TDAlias { FieldName = "Gone", FieldAlias = "Missing" }).GetTransparentProxy();
            // With aliases, only aliased columns that exist are mapped: Key at ordinal 0 goes to
            // Id and Small at ordinal 2 goes to Count. Name at 1 is left out, and Gone, which is
            // not a column, is skipped and logged. So the count is 2 while the keys are 0 and 2.
            var mapped = accessors.GetProperties(aliased);
            Assert.Equal(2, mapped.Count);
            Assert.Equal("Id", mapped[0].Name);
            Assert.Equal("Count", mapped[2].Name);

            // The first row fills Id from Key and Count with the short 10 from Small, and leaves
            // Name null because no alias maps it.
            var row = (Row)DynamicTools.AddFromReader(typeof(Row), aliased);
            Assert.Equal(1, row.Id);
            Assert.Equal(10, row.Count);
            Assert.Null(row.Name);

            var unresolved = (IDataReader)new AliasReader(Reader(1), new TDAlias { FieldName = "Gone", FieldAlias = "Missing" }).GetTransparentProxy();
            // When the only alias names a column that does not exist, all 3 columns still map by
            // name.
            Assert.Equal(3, accessors.GetProperties(unresolved).Count);
        }

        [Fact]
        public void RowsIntoListInPackets()
        {
            var all = new List<Row>();
            // Returns true when rows were added, with each column landing on its property.
            Assert.True(DynamicTools.AddFromReader(all, typeof(Row), Reader(3)));
            Assert.Equal(new[] { "n1", "n2", "n3" }, all.Select(r => r.Name));
            Assert.Equal(new short[] { 10, 20, 30 }, all.Select(r => r.Small));

            var packets = new List<int[]>();
            var collection = new List<Row>();
            // With a packet size of 2, the callback receives 5 rows as 1-2, 3-4 and 5, and the
            // collection is left empty afterwards.
            DynamicTools.AddFromReader(collection, typeof(Row), Reader(5), c => packets.Add(c.Cast<Row>().Select(r => r.Id).ToArray()), 2);
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, packets);
            Assert.Empty(collection);

            // A null reader and a reader without rows both return false.
            Assert.False(DynamicTools.AddFromReader(collection, typeof(Row), null));
            Assert.False(DynamicTools.AddFromReader(collection, typeof(Row), new DataTable().CreateDataReader()));
        }

        [Fact]
        public void FirstRowIntoNewObjectAndNextIntoExisting()
        {
            var reader = Reader(2);
            // Reads one row into a new object and leaves the reader positioned for the next row.
            var row = (Row)DynamicTools.AddFromReader(typeof(Row), reader);
            Assert.Equal(1, row.Id);
            Assert.Equal("n1", row.Name);
            // Reading into an existing object takes the next row and overwrites its properties; it
            // returns false once the rows run out, and an empty reader gives null below.
            Assert.True(DynamicTools.AddFromReader(row, reader));
            Assert.Equal(2, row.Id);
            Assert.Equal((short)20, row.Small);
            Assert.False(DynamicTools.AddFromReader(row, reader));
            Assert.Null(DynamicTools.AddFromReader(typeof(Row), Reader(0)));
        }

        static IDataReader BadReader()
        {
            var table = new DataTable();
            // Name is typed int here, so setting it into Row's string property fails.
            table.Columns.Add("Name", typeof(int));
            table.Rows.Add(1);
            return table.CreateDataReader();
        }

        [Fact]
        public void FailingSetRethrowsOrWraps()
        {
            // The list and existing-object overloads let the ArgumentException through unchanged.
            // The new-object overload wraps it in an Exception naming the property, type and
            // target. The batch overload raises an AggregateException around it.
            Assert.Throws<ArgumentException>(() => DynamicTools.AddFromReader(new List<Row>(), typeof(Row), BadReader()));
            Assert.Throws<ArgumentException>(() => DynamicTools.AddFromReader(new Row(), BadReader()));
            var wrapped = Assert.Throws<Exception>(() => DynamicTools.AddFromReader(typeof(Row), BadReader()));
            Assert.Equal("Could not Set Name [System.String] to RaldaNo.Tests.Row", wrapped.Message);
            Assert.IsType<ArgumentException>(wrapped.InnerException);
            var batch = Assert.Throws<AggregateException>(() => DynamicTools.AddFromReader<Row>(typeof(Row), BadReader(), 1, (l, b) => new byte[0]));
            Assert.IsType<ArgumentException>(batch.InnerException);
        }

        [Fact]
        public void RowsSerializedInBatches()
        {
            Func<List<Row>, bool, byte[]> serialize = (rows, last) => Encoding.ASCII.GetBytes(string.Join(",", rows.Select(r => r.Id)));
            var batches = DynamicTools.AddFromReader(typeof(Row), Reader(5), 2, serialize);
            // Batches are sorted before comparing, so the test does not depend on the order they
            // come back in.
            Assert.Equal(new[] { "1,2", "3,4", "5" }, batches.Select(Encoding.ASCII.GetString).OrderBy(s => s));
            // A batch size of 0 puts all rows in one batch. An empty reader gives no batches, and
            // a null reader gives null.
            var single = DynamicTools.AddFromReader(typeof(Row), Reader(3), 0, serialize);
            Assert.Equal("1,2,3", Encoding.ASCII.GetString(single.Single()));
            Assert.Empty(DynamicTools.AddFromReader(typeof(Row), Reader(0), 2, serialize));
            Assert.Null(DynamicTools.AddFromReader(typeof(Row), null, 2, serialize));
        }

        [Fact]
        public void InstancesThroughEmittedConstructor()
        {
            var create = new ObjectCreateMethod(typeof(Row));
            var first = create.CreateInstance();
            Assert.IsType<Row>(first);
            Assert.NotSame(first, create.CreateInstance());
        }

        [Fact]
        public void MappingAndImageErrorsReachTheLog()
        {
            var appender = new MemoryAppender();
            // A MemoryAppender on the library assembly's repository collects what the library logs
            // during the next three calls.
            BasicConfigurator.Configure(log4net.LogManager.GetRepository(typeof(DynamicTools).Assembly), appender);
            Assert.ThrowsAny<Exception>(() => DynamicTools.AddFromReader(typeof(Row), BadReader()));
            DynamicTools.FromDbTypeConverter(typeof(Image), new byte[] { 1 });
            DynamicTools.GetAccessorCollection(typeof(Row)).GetProperties((IDataReader)new AliasReader(Reader(1), new TDAlias { FieldName = "Gone", FieldAlias = "Missing" }).GetTransparentProxy());
            var events = appender.GetEvents();
            Assert.Contains(events, e => e.RenderedMessage == "Could not Set Name [System.String] to RaldaNo.Tests.Row" && e.ExceptionObject is ArgumentException);
            Assert.Contains(events, e => e.RenderedMessage.StartsWith("Image decoding error: "));
            // The alias failure is logged by AccessorCollection's own logger, which is named after
            // its type.
            Assert.Contains(events, e => e.RenderedMessage.StartsWith("Could not GetOrdinal for Gone") && e.LoggerName == typeof(AccessorCollection).FullName);
        }
    }
}

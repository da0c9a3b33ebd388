/*
 * Tests Module1's ConnectWrapper entry points against SQLite files, each test using its own file
 * under the temp directory so rows from one test never show up in another. NewWrapper builds a
 * wrapper the way a native caller does and binds a DbConnect to its handle slot; Of reads the
 * binding back. The tests check failure text in Message, row filling through AddData and AddRow,
 * bulk row counts, and how wrapper copies share one DbConnect while each slot owns its handle.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using b;
using DataConnect;
using Xunit;

// ConnectWrapper and the DbConnect it forwards to, over SQLite.
public unsafe class DbConnectTests
{
	private const string Provider = "Mono.Data.Sqlite";
	/// <summary>
	/// The exact text AddData leaves in Message when no row has been started; the asserts compare
	/// it verbatim.
	/// </summary>
	private const string NoRow = "Current Row is null; cannot add data. Did you forget to StartNewRow()?";
	/// <summary>
	/// xUnit creates a new instance for each test, so each test gets a fresh file name.
	/// </summary>
	private readonly string database = Path.Combine(Path.GetTempPath(), "dbconnect-" + Guid.NewGuid() + ".db");

	private static ConnectWrapper* NewWrapper(DbConnect connect)
	{
		ConnectWrapper* wrapper = (ConnectWrapper*)Module1.@new(8u);
		// SetConnect binds connect to the handle AllocConnect returns for the slot 4 bytes into
		// the wrapper.
		Module1.SetConnect(Module1.AllocConnect((DbConnectHandle*)((byte*)wrapper + 4)), connect);
		return wrapper;
	}

	private static DbConnect Of(ConnectWrapper* wrapper)
	{
		return Module1.GetConnect((DbConnectHandle*)((byte*)wrapper + 4));
	}

	[Fact]
	public void TestOpensOrReports()
	{
		Assert.True(Module1.Test(NewWrapper(new DbConnect(Provider, "Data Source=" + database))));
		DbConnect missing = new DbConnect(Provider, "Data Source=/nonexistent/dir/x.db");
		Assert.False(Module1.Test(NewWrapper(missing)));
		// The provider's message for a file it can't create, passed through unchanged.
		Assert.Equal("Unable to open the database file", missing.Message);
	}

	[Fact]
	public void BulkExampleWritesItsRows()
	{
		ConnectWrapper* wrapper = NewWrapper(new DbConnect(Provider, "Data Source=" + database));
		// Two runs on one file: the table is kept, so 250 + 50 = 300 rows follow. The elapsed time
		// only has to land between 0 and 60000 ms.
		Assert.InRange(Module1.BulkExample(wrapper, 250), 0, 60000);
		Assert.InRange(Module1.BulkExample(wrapper, 50), 0, 60000);
		DbConnection connection = DbProviderFactories.GetFactory(Provider).CreateConnection();
		connection.ConnectionString = "Data Source=" + database;
		connection.Open();
		DbCommand count = connection.CreateCommand();
		count.CommandText = "SELECT COUNT(*), MAX(Name) FROM " + DbConnect.BulkTable;
		using (DbDataReader reader = count.ExecuteReader())
		{
			reader.Read();
			Assert.Equal(300L, reader.GetInt64(0));
			// MAX compares text, so the second run's "Row 99" outranks the first run's "Row 249",
			// because '9' sorts after '2'.
			Assert.Equal("Row 99", reader.GetString(1));
		}
		connection.Close();
		DbConnect missing = new DbConnect(Provider, "Data Source=/nonexistent/dir/x.db");
		Assert.Equal(-1, Module1.BulkExample(NewWrapper(missing), 5));
		Assert.Equal("Unable to open the database file", missing.Message);
	}

	[Fact]
	public void RowsAreFilledThroughTheWrapper()
	{
		DbConnect connect = new DbConnect(Provider, "Data Source=" + database);
		ConnectWrapper* wrapper = NewWrapper(connect);
		// With DataTableCur null, AddRow reports success and adds nothing.
		Assert.True(Module1.AddRow(wrapper)); // no table: nothing to do
		connect.DataTableCur = new DataTable("Readings");
		connect.DataTableCur.Columns.Add("Value", typeof(double));
		connect.DataTableCur.Columns.Add("Count", typeof(int));
		connect.DataTableCur.Columns.Add("Total", typeof(int));
		DataColumn name = connect.DataTableCur.Columns.Add("Name", typeof(string));
		// Name is made unique so that a second row named "first" fails at AddRow.
		name.Unique = true;
		Assert.False(Module1.AddData(wrapper, StringTests.Ansi("Value"), 1.5));
		Assert.Equal(NoRow, connect.Message);
		connect.Message = null;
		Assert.False(Module1.AddData(wrapper, StringTests.Ansi("Count"), 2));
		Assert.Equal(NoRow, connect.Message);
		connect.Message = null;
		Assert.False(Module1.AddDataLong(wrapper, StringTests.Ansi("Total"), 3));
		Assert.Equal(NoRow, connect.Message);
		connect.Message = null;
		Assert.False(Module1.AddData(wrapper, StringTests.Ansi("Name"), StringTests.Ansi("a")));
		Assert.Equal(NoRow, connect.Message);

		connect.StartNewRow();
		Assert.True(Module1.AddData(wrapper, StringTests.Ansi("Value"), 1.5));
		Assert.True(Module1.AddData(wrapper, StringTests.Ansi("Count"), 2));
		Assert.True(Module1.AddDataLong(wrapper, StringTests.Ansi("Total"), 3));
		Assert.True(Module1.AddData(wrapper, StringTests.Ansi("Name"), StringTests.Ansi("first")));
		Assert.True(Module1.AddRow(wrapper));
		// AddRow clears DataRowCur once the row is in the table, so the next row needs StartNewRow
		// again.
		Assert.Null(connect.DataRowCur);
		Assert.Equal(new object[] { 1.5, 2, 3, "first" }, connect.DataTableCur.Rows[0].ItemArray);

		connect.StartNewRow();
		Assert.True(Module1.AddData(wrapper, StringTests.Ansi("Name"), StringTests.Ansi("first")));
		// The unique constraint rejects the duplicate. AddRow returns false with the constraint's
		// message, which quotes the value, and the table keeps its one row.
		Assert.False(Module1.AddRow(wrapper));
		Assert.Contains("first", connect.Message);
		Assert.Equal(1, connect.DataTableCur.Rows.Count);
	}

	[Fact]
	public void WrapperCopiesShareOneConnectAndFreeTheirOwnHandle()
	{
		DbConnect connect = new DbConnect(Provider, "Data Source=" + database);
		ConnectWrapper* wrapper = NewWrapper(connect);
		Assert.Same(connect, Module1.PeekConnect((DbConnectHandle*)((byte*)wrapper + 4)));
		// A wrapper bound to null, so copying into it fills an empty binding.
		ConnectWrapper* copy = NewWrapper(null);
		ConnectWrapper* assigned = NewWrapper(new DbConnect(Provider, "Data Source=other.db"));
		Module1.CopyConnectWrapper(copy, wrapper);
		Module1.AssignConnectWrapper(assigned, wrapper);
		Assert.Same(connect, Of(copy));
		Assert.Same(connect, Of(assigned));
		// A bare 4-byte slot outside any wrapper, filled from the wrapper's slot by the
		// two-argument AllocConnect.
		DbConnectHandle* shared = (DbConnectHandle*)Module1.@new(4u);
		Module1.AllocConnect(shared, (DbConnectHandle*)((byte*)wrapper + 4));
		Assert.Same(connect, Module1.GetConnect(shared));
		// The two slots hold different handle values yet reach the same DbConnect: each slot has
		// its own handle.
		Assert.NotEqual(*(int*)shared, *(int*)((byte*)wrapper + 4));
		Module1.DestroyConnectWrapper(copy);
		// Destroying a wrapper zeroes its slot and leaves the other wrappers' bindings working.
		Assert.Equal(0, *(int*)((byte*)copy + 4));
		Assert.Same(connect, Of(wrapper));
		Assert.Same(connect, Of(assigned));
		Module1.DestroyConnectWrapper(wrapper);
		Module1.DestroyConnectWrapper(assigned);
		// The standalone slot still reaches connect after all three wrappers are destroyed, since
		// its handle was never theirs.
		Assert.Same(connect, Module1.GetConnect(shared));
	}
}

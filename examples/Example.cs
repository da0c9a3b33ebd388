/*
 * Drives a ConnectWrapper from unmanaged memory the way a native caller does: it allocates the
 * 8-byte wrapper, allocates the handle slot inside it and binds a SQLite DbConnect to that slot.
 * It then reaches the database only through Module1's entry points to test, add rows, bulk-load
 * and copy. The same DbConnect object is also used directly to set up the table and read back
 * Message. Each wrapper is destroyed before its memory is deleted.
 */
using System;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using b;
using DataConnect;

// The native caller's part: a ConnectWrapper made with the module's own allocation, filled with
// rows, tested and bulk-loaded, copied and destroyed.
internal unsafe static class Example
{
	private static sbyte* Ansi(string text)
	{
		// Copies the text into unmanaged memory as a null-terminated ANSI string, the pointer form
		// the AddData overloads take for names and text values.
		return (sbyte*)Marshal.StringToHGlobalAnsi(text);
	}

	private static void Main()
	{
		string path = Path.Combine(Path.GetTempPath(), "example.db");
		ConnectWrapper* wrapper = (ConnectWrapper*)Module1.@new(8u);
		// The handle slot sits 4 bytes in, after the interface's vtable pointer.
		DbConnectHandle* handle = (DbConnectHandle*)((byte*)wrapper + 4);
		Module1.AllocConnect(handle);
		DbConnect connect = new DbConnect("Mono.Data.Sqlite", "Data Source=" + path);
		Module1.SetConnect(handle, connect);
		Console.WriteLine("Test: " + Module1.Test(wrapper));

		connect.DataTableCur = new DataTable("Readings");
		connect.DataTableCur.Columns.Add("Name", typeof(string));
		connect.DataTableCur.Columns.Add("Value", typeof(double));
		connect.DataTableCur.Columns.Add("Count", typeof(int));
		// No row has been started yet, so AddData fails and leaves its reason in Message.
		Console.WriteLine("AddData before StartNewRow: " + Module1.AddData(wrapper, Ansi("Name"), Ansi("x")) + ", " + connect.Message);
		for (int i = 1; i <= 3; i++)
		{
			// Each row needs a fresh DataRowCur before AddData can write to it.
			connect.StartNewRow();
			Module1.AddData(wrapper, Ansi("Name"), Ansi("reading " + i));
			// i * 1.25 picks the double overload and i the int one, so row 2 gets Value 2.5 and
			// Count 2.
			Module1.AddData(wrapper, Ansi("Value"), i * 1.25);
			Module1.AddData(wrapper, Ansi("Count"), i);
			Console.WriteLine("AddRow " + i + ": " + Module1.AddRow(wrapper));
		}
		foreach (DataRow row in connect.DataTableCur.Rows)
		{
			Console.WriteLine("  " + row["Name"] + " | " + row["Value"] + " | " + row["Count"]);
		}

		int elapsed = Module1.BulkExample(wrapper, 1000);
		// A negative result means failure, with the reason in Message.
		Console.WriteLine("BulkExample(1000): " + (elapsed >= 0 ? elapsed + " ms" : connect.Message));

		ConnectWrapper* copy = (ConnectWrapper*)Module1.@new(8u);
		Module1.AllocConnect((DbConnectHandle*)((byte*)copy + 4));
		Module1.CopyConnectWrapper(copy, wrapper);
		// The copy has its own slot but reaches the same DbConnect, so this prints True.
		Console.WriteLine("Copy shares the connection: " + (Module1.GetConnect((DbConnectHandle*)((byte*)copy + 4)) == connect));
		Module1.DestroyConnectWrapper(copy);
		Module1.DestroyConnectWrapper(wrapper);
		Module1.delete(copy, 8u);
		Module1.delete(wrapper, 8u);

		// The directory doesn't exist, so the open inside Test throws; Test returns false and
		// keeps the exception text.
		DbConnect missing = new DbConnect("Mono.Data.Sqlite", "Data Source=/nonexistent/dir/example.db");
		Console.WriteLine("Test of a database that can't open: " + missing.Test() + ", " + missing.Message);
	}
}

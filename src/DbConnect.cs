/*
 * Holds the DataTable and current row that native callers fill, and opens connections through the
 * DbProviderFactory found by provider name. Each database call opens its own connection through
 * Open and disposes it, so no connection outlives a call. Test and BulkExample catch any
 * exception, copy its text into Message and signal failure through their return value.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics;

namespace DataConnect
{
	// The managed half of ConnectWrapper: the rows native callers fill, and the database they reach
	// through an ADO.NET provider named at construction.
	internal class DbConnect
	{
		// The table BulkExample writes to.
		internal const string BulkTable = "BulkExample";
		/// <summary>
		/// IF NOT EXISTS lets BulkExample run again on the same file, each run adding to the rows
		/// already there. Because Id is INTEGER PRIMARY KEY, SQLite assigns it when null is
		/// inserted.
		/// </summary>
		private const string BulkSchema = "CREATE TABLE IF NOT EXISTS " + BulkTable + " (Id INTEGER PRIMARY KEY, Name TEXT, Value REAL)";

		private readonly DbProviderFactory factory;
		private readonly string connectionString;

		internal DataTable DataTableCur { get; set; }
		internal DataRow DataRowCur { get; set; }
		internal string Message { get; set; }

		internal DbConnect(string providerName, string connectionString)
		{
			// GetFactory throws for a provider name that isn't registered, so that failure comes
			// at construction.
			factory = DbProviderFactories.GetFactory(providerName);
			this.connectionString = connectionString;
		}

		internal void StartNewRow()
		{
			// NewRow gives a row with the table's columns that is not yet in Rows; it throws if
			// DataTableCur is null.
			DataRowCur = DataTableCur.NewRow();
		}

		private DbConnection Open()
		{
			DbConnection connection = factory.CreateConnection();
			connection.ConnectionString = connectionString;
			connection.Open();
			return connection;
		}

		internal bool Test()
		{
			try
			{
				// Opening is the whole test: the connection is disposed at once.
				using (Open())
				{
					return true;
				}
			}
			catch (Exception ex)
			{
				Message = ex.Message;
				return false;
			}
		}

		// Writes iterations generated rows in one transaction; returns the elapsed milliseconds, or -1
		// with Message on a failure.
		internal long BulkExample(int iterations)
		{
			// The watch starts before the open, so the time includes opening, table creation, the
			// load and the commit.
			Stopwatch watch = Stopwatch.StartNew();
			try
			{
				using (DbConnection connection = Open())
				{
					using (DbCommand create = connection.CreateCommand())
					{
						create.CommandText = BulkSchema;
						create.ExecuteNonQuery();
					}
					using (DbTransaction transaction = connection.BeginTransaction())
					using (DbDataAdapter adapter = factory.CreateDataAdapter())
					using (DbCommandBuilder builder = factory.CreateCommandBuilder())
					{
						adapter.SelectCommand = connection.CreateCommand();
						// WHERE 1 = 0 returns no rows but gives the column schema, which Fill
						// copies into table and the command builder uses to build the INSERT.
						adapter.SelectCommand.CommandText = "SELECT Id, Name, Value FROM " + BulkTable + " WHERE 1 = 0";
						adapter.SelectCommand.Transaction = transaction;
						builder.DataAdapter = adapter;
						adapter.InsertCommand = builder.GetInsertCommand();
						// The insert joins the same transaction, so all rows are written under the
						// one commit.
						adapter.InsertCommand.Transaction = transaction;
						DataTable table = new DataTable(BulkTable);
						adapter.Fill(table);
						for (int i = 0; i < iterations; i++)
						{
							// A null Id leaves the key to the database; for i = 99 the row is
							// ("Row 99", 49.5).
							table.Rows.Add(null, "Row " + i, i * 0.5);
						}
						// Update runs the insert once for each added row.
						adapter.Update(table);
						transaction.Commit();
					}
				}
			}
			catch (Exception ex)
			{
				Message = ex.Message;
				// A failure before Commit disposes the transaction uncommitted, so none of that
				// run's rows are kept.
				return -1;
			}
			return watch.ElapsedMilliseconds;
		}
	}
}

// Replacement for SQL Server Compact (System.Data.SqlServerCe): the types and members the
// program calls, doing the work in SQLite through Microsoft.Data.Sqlite. The Data Source file
// is the SQLite database; the Password keyword is dropped, since this SQLite has no encryption.
// Text compares without regard to case, as in SQL Server Compact: each connection redefines
// SQLite's default collation BINARY, so "where MeterID=@MeterID" matches "5b15..." to "5B15...".
using System.Data.Common;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection
    {
        internal readonly SqliteConnection Connection;

        public SqlCeConnection(string connectionString)
        {
            Connection = new SqliteConnection(SqlCeEngine.ToSqlite(connectionString, SqliteOpenMode.ReadWrite));
            // Registered on every open of this connection, by Open and by the open Fill does.
            Connection.CreateCollation("BINARY", (a, b) => string.Compare(a, b, StringComparison.OrdinalIgnoreCase));
        }

        public void Open() { Connection.Open(); }

        public void Close() { Connection.Close(); }
    }

    public class SqlCeEngine
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString) { this.connectionString = connectionString; }

        // Creates the empty database file; SQL Server Compact refuses a file that exists.
        public void CreateDatabase()
        {
            SqliteConnectionStringBuilder builder = new SqliteConnectionStringBuilder(ToSqlite(connectionString, SqliteOpenMode.ReadWriteCreate));
            if (IO.File.Exists(builder.DataSource))
                throw new InvalidOperationException("The database file already exists: " + builder.DataSource);
            using (SqliteConnection created = new SqliteConnection(builder.ConnectionString))
                created.Open();
        }

        internal static string ToSqlite(string connectionString, SqliteOpenMode mode)
        {
            DbConnectionStringBuilder given = new DbConnectionStringBuilder { ConnectionString = connectionString };
            return new SqliteConnectionStringBuilder { DataSource = (string)given["Data Source"], Mode = mode, Pooling = false }.ConnectionString;
        }
    }

    public class SqlCeCommand
    {
        internal readonly SqliteCommand Command;

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            Command = new SqliteCommand(commandText, connection.Connection);
            Parameters = new SqlCeParameterCollection(Command);
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery() { return Command.ExecuteNonQuery(); }

        public SqlCeDataReader ExecuteReader() { return new SqlCeDataReader(Command.ExecuteReader()); }
    }

    public class SqlCeParameterCollection
    {
        private readonly SqliteCommand command;

        internal SqlCeParameterCollection(SqliteCommand command) { this.command = command; }

        public void AddWithValue(string parameterName, object value)
        {
            command.Parameters.AddWithValue(parameterName, value ?? DBNull.Value);
        }
    }

    public class SqlCeDataReader
    {
        private readonly SqliteDataReader reader;

        internal SqlCeDataReader(SqliteDataReader reader) { this.reader = reader; }

        public object this[int ordinal] { get { return reader[ordinal]; } }

        public bool Read() { return reader.Read(); }

        public void Close() { reader.Close(); }
    }

    public class SqlCeDataAdapter
    {
        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection)
            : this(new SqlCeCommand(selectCommandText, connection)) { }

        public SqlCeDataAdapter(SqlCeCommand selectCommand) { SelectCommand = selectCommand; }

        public SqlCeCommand SelectCommand { get; set; }

        // Fills the table of that name with the rows of the select, opening the connection for
        // the call when it is closed, as a data adapter does.
        public int Fill(DataSet dataSet, string srcTable)
        {
            SqliteConnection connection = SelectCommand.Command.Connection;
            bool opened = connection.State == ConnectionState.Closed;
            if (opened)
                connection.Open();
            try
            {
                DataTable table = dataSet.Tables.Contains(srcTable) ? dataSet.Tables[srcTable] : dataSet.Tables.Add(srcTable);
                using (SqliteDataReader reader = SelectCommand.Command.ExecuteReader())
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        if (!table.Columns.Contains(reader.GetName(i)))
                            table.Columns.Add(reader.GetName(i), typeof(object));
                    int rows = 0;
                    object[] values = new object[reader.FieldCount];
                    while (reader.Read())
                    {
                        reader.GetValues(values);
                        table.Rows.Add(values);
                        rows++;
                    }
                    return rows;
                }
            }
            finally
            {
                if (opened)
                    connection.Close();
            }
        }
    }
}

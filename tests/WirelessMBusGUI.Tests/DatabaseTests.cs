/*
 * Checks the shipped schema against the SQL found in the program's sources, through the SQL Server
 * Compact replacement over SQLite. xUnit makes a new instance for each test, so every test gets
 * its own temporary database built from the script, and Dispose closes and deletes it.
 * SqlInSources scrapes the SQL text, and the facts run it, read back tab1's column order, and
 * check that ID matching ignores case.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace WirelessMBusGUI.Tests
{
    // The database as the program makes it on a first start: the shipped script run statement by
    // statement on a new file, through the SQL Server Compact replacement.
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// From bin/&lt;configuration&gt;/&lt;framework&gt; of the test project, five levels up
        /// reach the repository root, whose src folder holds the sources and the script.
        /// </summary>
        static readonly string Src = Path.Combine(AppContext.BaseDirectory, "../../../../../src");
        readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sdf");
        readonly SqlCeConnection conn;

        public DatabaseTests()
        {
            string my_conn = String.Format("Data Source='{0}';Password=YOUR_DATABASE_PASSWORD;", file);
            new SqlCeEngine(my_conn).CreateDatabase();
            conn = new SqlCeConnection(my_conn);
            conn.Open();
            // Splitting on every semicolon assumes none appears inside a literal in the script;
            // blank pieces, such as the one after the final semicolon, are skipped.
            foreach (string statement in File.ReadAllText(Path.Combine(Src, "Wireless_M_Bus.sql")).Split(';'))
                if (statement.Trim() != "")
                    new SqlCeCommand(statement, conn).ExecuteNonQuery();
        }

        public void Dispose()
        {
            conn.Close();
            File.Delete(file);
        }

        // Every SQL text in src/, with adjacent literals joined by +, as the handlers build them.
        static IEnumerable<string> SqlInSources()
        {
            // Group 1 is a literal starting like select … from, insert into, update name set or
            // delete from; group 2 holds the + "…" pieces after it, whose pluses and quotes the
            // Replace drops, so "select * from tab1 " + "where ID=@ID" gives select * from tab1
            // where ID=@ID.
            Regex literal = new Regex("\"((?:select [^\"]* from|insert into|update \\w+ set|delete from) [^\"]*)\"((?:\\s*\\+\\s*\"[^\"]*\")*)", RegexOptions.IgnoreCase);
            foreach (string path in Directory.GetFiles(Src, "*.cs"))
                foreach (Match m in literal.Matches(File.ReadAllText(path)))
                    yield return m.Groups[1].Value + Regex.Replace(m.Groups[2].Value, "\\s*\\+\\s*\"([^\"]*)\"", "$1");
        }

        [Fact]
        public void EveryStatementInTheSourcesRunsAgainstTheSchema()
        {
            List<string> statements = SqlInSources().ToList();
            // Stops the loop from passing with almost nothing found.
            Assert.True(statements.Count > 50, "found " + statements.Count);
            foreach (string sql in statements)
            {
                SqlCeCommand cmd = new SqlCeCommand(sql, conn);
                // Each distinct name is bound once, to "1"; a table or column the schema lacks
                // makes execution throw and fails the test.
                foreach (string name in Regex.Matches(sql, "@\\w+").Select(m => m.Value).Distinct())
                    cmd.Parameters.AddWithValue(name, "1");
                cmd.ExecuteNonQuery();
            }
        }

        [Fact]
        public void Tab1RowsKeepTheColumnPositionsTheCodeReads()
        {
            SqlCeCommand insert = new SqlCeCommand("insert into tab1(MeterID,GroupID,LastReading,MeterType,TimeStamp,Status,RSSI)values(@MeterID,@GroupID,@LastReading,@MeterType,@TimeStamp,@Status,@RSSI)", conn);
            // Each column receives its own name as its value, so the row read back shows where
            // each column sits.
            foreach (string name in new[] { "MeterID", "GroupID", "LastReading", "MeterType", "TimeStamp", "Status", "RSSI" })
                insert.Parameters.AddWithValue("@" + name, name);
            insert.ExecuteNonQuery();
            // Closing first makes Fill open and close the connection itself.
            conn.Close();

            DataSet ds = new DataSet();
            new SqlCeDataAdapter("select * from tab1", conn).Fill(ds, "tab1");

            object[] row = ds.Tables[0].Rows[0].ItemArray;
            // select * returns the declared order, in which MeterType is second and GroupID
            // fourth, unlike the insert's list.
            Assert.Equal(new object[] { "MeterID", "MeterType", "LastReading", "GroupID", "TimeStamp", "Status", "RSSI" }, row);
            conn.Open();
        }

        // The meter Search binds the ID as typed; SQL Server Compact matches it whatever its case.
        [Fact]
        public void SearchFindsAMeterWhateverTheCaseOfTheTypedID()
        {
            SqlCeCommand insert = new SqlCeCommand("insert into tab1(MeterID)values(@MeterID)", conn);
            insert.Parameters.AddWithValue("@MeterID", "5B15876543210302");
            insert.ExecuteNonQuery();

            SqlCeCommand selectcmd = new SqlCeCommand("select * from tab1 where MeterID=@MeterID", conn);
            selectcmd.Parameters.AddWithValue("@MeterID", "5b15876543210302");
            DataSet dataset = new DataSet();
            new SqlCeDataAdapter(selectcmd).Fill(dataset, "tab1");

            // The stored uppercase ID comes back because the connection's BINARY collation ignores
            // case; index 0 is MeterID, as the previous test shows.
            Assert.Equal("5B15876543210302", dataset.Tables[0].Rows[0].ItemArray[0]);
        }
    }
}

/*
 * Checks the shared helpers in Common against fresh SQLite files from TestUtil.NewDb: running a
 * statement with an optional bound parameter, the next free id, literal quoting, the connection
 * test with the version read, and calendar key lookup. Each test uses its own database file.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using AlmeVo.Shares;
using Xunit;

namespace AlmeVo.Tests
{
    public class CommonTests
    {
        [Fact]
        public void CreateObjectRunsStatementsAndBindsTheParameterOnlyWhereItStands()
        {
            string db = TestUtil.NewDb("common");
            using (SQLiteConnection conn = new SQLiteConnection(TestUtil.ConnStr(db)))
            {
                conn.Open();
                // An empty string means success. The database type is matched regardless of case,
                // and the parameter may come as text or as UTF-8 bytes; both are stored as text in
                // obs_descr.
                Assert.Equal("", Common.createObject("INSERT INTO OBS(obs_id,obs_name,obs_descr) VALUES(1,'A',@obs_descr)", conn, "SQLite", "@obs_descr", "it's text", null));
                Assert.Equal("", Common.createObject("INSERT INTO OBS(obs_id,obs_name,obs_descr) VALUES(2,'B',@obs_descr)", conn, "sqlite", "@obs_descr", null, Encoding.UTF8.GetBytes("from bytes")));
                // A parameter that the statement never mentions is ignored, and the column stays
                // null.
                Assert.Equal("", Common.createObject("INSERT INTO OBS(obs_id,obs_name) VALUES(3,'C')", conn, "SQLite", "@obs_descr", "unused", null));
                // A failure comes back as the error text instead of an exception.
                string error = Common.createObject("INSERT INTO NOSUCHTABLE VALUES(1)", conn, "SQLite");
                Assert.Contains("NOSUCHTABLE", error);
            }
            Assert.Equal("1|it's text,2|from bytes,3|", string.Join(",", TestUtil.Rows(db, "SELECT obs_id,obs_descr FROM OBS ORDER BY obs_id")));
        }

        [Fact]
        public void GetNextIdIsMaxPlusOneOfTheTableAndReservesNothing()
        {
            string db = TestUtil.NewDb("nextid");
            // An empty table gives 1. A trailing space in the table name and a mixed-case name
            // such as ProjCost are both accepted.
            Assert.Equal(1, Common.getNextId("rsrc_rate_id", "RSRCRATE ", TestUtil.ConnStr(db), "SQLite"));
            TestUtil.Exec(db, "INSERT INTO PROJCOST(cost_item_id) VALUES(41)");
            Assert.Equal(42, Common.getNextId("cost_item_id", "ProjCost", TestUtil.ConnStr(db), "SQLite"));
            // Asking again returns the same 42, because nothing is inserted or reserved.
            Assert.Equal(42, Common.getNextId("cost_item_id", "ProjCost", TestUtil.ConnStr(db), "SQLite"));
        }

        [Fact]
        public void AddEscapeQuotesTheLiteralWithItsQuotesDoubled()
        {
            string db = TestUtil.NewDb("escape");
            string literal = Common.addEscape("O'Neil", "SQLite");
            Assert.Equal("'O''Neil'", literal);
            // Selecting the literal in SQLite gives the original text back, so the doubled quote
            // is read as one quote.
            Assert.Equal("O'Neil", TestUtil.Scalar(db, "SELECT " + literal));
        }

        [Fact]
        public void ConnectionTestReadsTheDatabaseVersion()
        {
            string db = TestUtil.NewDb("conn");
            StringBuilder sb = Common.buildConnectionString("SQLite", "", "", "", db, "", "", false);
            using (Dialogs dialogs = new Dialogs())
            {
                Assert.True(Common.testSQLiteConnection(sb.ToString()));
                // With PREFER emptied, the connection still opens but the data check fails, which
                // gives the second message.
                TestUtil.Exec(db, "DELETE FROM PREFER");
                Assert.False(Common.testSQLiteConnection(sb.ToString()));
                Assert.Equal("The connection is successful.\nThe connection is OK, but failed to read data, it seems not a Drarotro database.", dialogs.All());
            }
            // No PREFER row gives version 0, and '7.0.0' reads as 700.
            Assert.Equal(0, Common.getDBversion(sb.ToString(), "SQLite"));
            TestUtil.Exec(db, "INSERT INTO PREFER(prefer_id,database_version) VALUES(1,'7.0.0')");
            Assert.Equal(700, Common.getDBversion(sb.ToString(), "SQLite"));
        }

        [Fact]
        public void CalendarKeyMatchesTheWholeIdSegment()
        {
            Dictionary<string, int> map = new Dictionary<string, int> { { "123^^CA_Base", 1 }, { "12^501^CA_Project", 2 } };
            // Keys are split on ^ and the first segment must equal the id. So 12 matches
            // "12^501^CA_Project" but not "123^^CA_Base", and 1 matches nothing, which gives "".
            Assert.Equal("12^501^CA_Project", Common.getCalendarKey(map, 12));
            Assert.Equal("", Common.getCalendarKey(map, 1));
        }
    }
}

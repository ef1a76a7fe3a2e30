/*
 * Exercises Options on the central test database: typed loading, cached versus fresh reads, values
 * with quotes and backslashes, agency values kept in a database passed in, and the last begin
 * month. Each test clears the tables it reads first, since all tests share one database.
 */
using System;
using MjLib.DB;
using ELVONIX.DbObject;
using Xunit;

namespace ELVONIX.Tests
{
    public class OptionsTests
    {
        private readonly Database m_db = TestDb.Central();

        [Fact]
        public void LoadAllOptions_TurnsStoredRowsIntoTypedFields()
        {
            TestDb.Exec(m_db, "DELETE FROM options",
                "INSERT INTO options VALUES ('수량소수점수', '3'), ('단가소수점수', 'abc'), ('addon_세트관리', '652852'), ('addon_박스관리2', '1')");
            Options options = new Options(m_db);
            // Set before loading so that the unparsable stored value 'abc' is shown to leave the
            // field at 5 rather than change it.
            options.OptPriceDecNum = 5;

            Assert.True(options.LoadAllOptions());

            Assert.Equal(3, options.OptQtyDecNum);
            Assert.Equal(5, options.OptPriceDecNum);
            Assert.True(options.AddonProductSet);
            // A stored '1' still leaves AddonBoxManage2 off.
            Assert.False(options.AddonBoxManage2);
            // LoadAllOptions resets the static LastBeginMonth to '000000' when no row gives it,
            // whatever an earlier test left there.
            Assert.Equal("000000", Options.LastBeginMonth);
        }

        [Fact]
        public void GetValue_ReadsTheCacheOrTheDatabase()
        {
            TestDb.Exec(m_db, "DELETE FROM options", "INSERT INTO options VALUES ('k1', 'cached')");
            Options options = new Options(m_db);
            options.LoadAllOptions();
            TestDb.Exec(m_db, "UPDATE options SET optvalue = 'changed' WHERE optname = 'k1'");

            Assert.Equal("cached", options.GetValue("k1", "d"));
            Assert.Equal("changed", options.GetValue("k1", "d", true));
            Assert.Equal("d", options.GetValue("없음", "d", true));
        }

        [Fact]
        public void SetValue_InsertsThenUpdates_QuoteAndBackslashIntact()
        {
            TestDb.Exec(m_db, "DELETE FROM options");
            Options options = new Options(m_db);

            // Reading the value back unchanged shows the quote and backslash survive the SQL that
            // SetValue builds.
            Assert.True(options.SetValue("경로", @"C:\it's"));
            Assert.Equal(@"C:\it's", m_db.ExecuteScalar("SELECT optvalue FROM options WHERE optname = '경로'"));

            // A trailing backslash is the hard case: in MySQL an unescaped one would escape the
            // closing quote.
            Assert.True(options.SetValue("경로", @"D:\o'k\"));
            Assert.Equal(@"D:\o'k\", m_db.ExecuteScalar("SELECT optvalue FROM options WHERE optname = '경로'"));
            Assert.Equal(@"D:\o'k\", options.GetValue("경로", string.Empty));
        }

        [Fact]
        public void AgencyValues_GoToTheDatabaseHandedIn()
        {
            Database dbAgency = TestDb.Open(TestDb.AGENCY_B3, "b3test_gr");
            TestDb.Exec(dbAgency, "DELETE FROM options");
            TestDb.Exec(m_db, "DELETE FROM options");
            Options options = new Options(m_db);

            Assert.True(options.SetValue_Agency("힐스펫동의여부", "1", dbAgency));
            Assert.True(options.SetValue_Agency("힐스펫동의여부", "2", dbAgency));

            Assert.Equal("2", options.GetValue_Agency("힐스펫동의여부", "0", dbAgency, true));
            Assert.Equal("0", options.GetValue("힐스펫동의여부", "0", true));
            dbAgency.CloseDB(true);
        }

        [Fact]
        public void GetLastBeginMonth_OnItsBranches()
        {
            TestDb.Exec(m_db, "DELETE FROM cust_base", "INSERT INTO cust_base VALUES (202310), (202312)");

            Options.LastBeginMonth = "000000";
            Assert.Equal("0000-00", Options.GetLastBeginMonth(m_db, new DateTime(2024, 5, 1)));

            Options.LastBeginMonth = "202403";
            // LastBeginMonth '202403' is returned as it is for a later date; for 2024-01-15 it
            // falls back to the latest cust_base month before that date, 202312; before both
            // seeded months, 202310 and 202312, the result is '0000-00'.
            Assert.Equal("2024-03", Options.GetLastBeginMonth(m_db, new DateTime(2024, 5, 1)));
            Assert.Equal("2023-12", Options.GetLastBeginMonth(m_db, new DateTime(2024, 1, 15)));
            Assert.Equal("0000-00", Options.GetLastBeginMonth(m_db, new DateTime(2023, 9, 1)));
        }
    }
}

/*
 * Checks that database and crypto failures come back as sentinel values instead of exceptions: -1,
 * null or an empty string.
 */
using MjLib;
using MjLib.DB;
using Xunit;

namespace ELVONIX.Tests
{
    public class MjLibTests
    {
        [Fact]
        public void FailuresAndNulls_AreReportedAsTheCallersExpect()
        {
            Database db = TestDb.Central();

            Assert.Equal(-1, db.ExecuteNonQuery("UPDATE no_such_table SET x = 1"));
            Assert.Null(db.GetDataTable("SELECT * FROM no_such_table", true));
            // A NULL scalar is returned as an empty string, not null.
            Assert.Equal(string.Empty, db.ExecuteScalar("SELECT NULL"));
            Assert.Equal(string.Empty, Crypto.DecryptAES128("not cipher text", GVar.CRYPT_KEY));
        }
    }
}

using System.Data;
using MjLib;
using MjLib.DB;
using ELVONIX.DbObject;
using ELVONIX.Properties;
using Xunit;

// The tests share the databases that tests/run.sh makes, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELVONIX.Tests
{
    /// <summary>
    /// The databases and logins that tests/run.sh makes, and the window's own loads.
    /// </summary>
    internal static class TestDb
    {
        public const string CENTRAL = "elvonix_test";
        public const string AGENCY_B3 = "agency_b3_test";
        public const string AGENCY_B5 = "agency_b5_test";

        // "elvonix-test-pw" encrypted with GVar.CRYPT_KEY, as a deployer sets DB_PASSWD.
        private const string DB_PASSWD = "I+pvGMJf7x9zTDJjinABNQ==";

        /// <summary>
        /// GVar.Db on the central database, opened once as the start opens it.
        /// </summary>
        public static Database Central()
        {
            if (GVar.Db == null)
            {
                Settings.Default.DB_PASSWD = DB_PASSWD;
                GVar.Db = Open(CENTRAL, "elvonix_test");
            }
            return GVar.Db;
        }

        public static Database Open(string _dbName, string _user)
        {
            Database db = new DbMySQL();
            Assert.True(db.OpenDB("127.0.0.1", _dbName, _user, Crypto.DecryptAES128(DB_PASSWD, GVar.CRYPT_KEY), ";allow user variables=true;CharSet=utf8;default command timeout=0;"));
            return db;
        }

        public static void Exec(Database _db, params string[] _sqls)
        {
            foreach (string sSql in _sqls)
            {
                Assert.True(_db.ExecuteNonQuery(sSql) >= 0, sSql);
            }
        }

        /// <summary>
        /// The product list as RefreshSheet_Prod loads it, ending with the entry row of AddNewRow.
        /// </summary>
        public static DataTable LoadProducts(HillsProductTable _table)
        {
            DataTable dtTable = Central().GetDataTable("SELECT a.code, a.name, a.data_created, a.data_updated, a.ordercnt FROM hills_product AS a ORDER BY a.ordercnt", true);
            GVar.Db.CreateTablePrimaryKey(dtTable, new string[] { "code" });
            _table.GetNewRow(dtTable)["name"] = string.Empty;
            return dtTable;
        }

        /// <summary>
        /// agency_list with a B3 agency (1), a B5 agency (2) and one whose database can't be opened
        /// (3), loaded as RefreshSheet_Main loads it.
        /// </summary>
        public static DataTable LoadAgencies()
        {
            Exec(Central(), "DELETE FROM agency_list",
                "INSERT INTO agency_list (code, agency_id, agency_name, agency_cust_arias, agency_name_sale, agency_name_stock, agency_name_cust, agency_dbip, agency_dbname, agency_type, use_yn) VALUES"
                + " (1, 'b3test', 'B3 대리점', 'B3', 'B3매출', 'B3재고', 'B3거래처', '127.0.0.1', 'agency_b3_test', 1, 1),"
                + " (2, 'b5test', 'B5 대리점', 'B5', 'B5매출', 'B5재고', 'B5거래처', '127.0.0.1', 'agency_b5_test', 0, 1),"
                + " (3, 'nobody', '없는 대리점', 'NO', 'NO매출', 'NO재고', 'NO거래처', '127.0.0.1', 'agency_none', 0, 1)");

            DataTable dtTable = GVar.Db.GetDataTable("SELECT a.code, a.agency_id, a.agency_name, a.agency_cust_arias, a.agency_name_sale, a.agency_name_stock, a.agency_name_cust, a.agency_dbip, a.agency_dbname, a.agency_type, a.use_yn, a.data_created, a.prodsync_date FROM agency_list AS a ORDER BY a.code", true);
            GVar.Db.CreateTablePrimaryKey(dtTable, new string[] { "code" });
            return dtTable;
        }
    }
}

/*
 * Drives HillsProductTable and ModSyncProd on the central hills_product table, which the
 * constructor reseeds before each test with HP001 and HP002 at ordercnt 1 and 5. The tests add and
 * delete a product through the grid's entry row, refuse an unknown code, and copy the central list
 * to an agency database.
 */
using System.Data;
using System.Linq;
using MjLib.DB;
using ELVONIX.DbObject;
using ELVONIX.Modules;
using Xunit;

namespace ELVONIX.Tests
{
    public class ProductTests
    {
        private readonly Database m_db = TestDb.Central();

        public ProductTests()
        {
            TestDb.Exec(m_db, "DELETE FROM hills_product",
                "INSERT INTO hills_product (code, name, ordercnt) VALUES ('HP001', '힐스 A', 1), ('HP002', '힐스 B', 5)");
        }

        [Fact]
        public void AddedProduct_ListsLast_IsAccepted_AndDeletes()
        {
            HillsProductTable table = new HillsProductTable(m_db);
            DataTable dtProd = TestDb.LoadProducts(table);
            // LoadProducts ends with the empty entry row; filling its code turns it into the new
            // product.
            DataRow nRow = dtProd.Rows[dtProd.Rows.Count - 1];
            nRow["code"] = "HP'003";

            Assert.True(table.InsertRow(nRow));

            // The new row is ordered after the highest ordercnt, 5 + 1 = 6, both in the row and in
            // the database.
            Assert.Equal(6, nRow["ordercnt"]);
            Assert.Equal(DataRowState.Unchanged, nRow.RowState);
            Assert.Equal("6", m_db.ExecuteScalar("SELECT ordercnt FROM hills_product WHERE code = 'HP''003'"));

            Assert.True(table.IsValidDelete("HP'003"));
            Assert.True(table.DeleteRow("HP'003"));
            // DeleteRow only touches the database; the grid's table is cleared of the row
            // separately.
            m_db.DataRowDelete(dtProd, "HP'003");
            Assert.Null(dtProd.Rows.Find("HP'003"));
            Assert.Equal("0", m_db.ExecuteScalar("SELECT COUNT(*) FROM hills_product WHERE code = 'HP''003'"));
        }

        [Fact]
        public void IsValidDelete_RefusesAnUnknownCode()
        {
            HillsProductTable table = new HillsProductTable(m_db);

            Assert.False(table.IsValidDelete("없는코드"));
            Assert.NotEqual(string.Empty, table.LastInvalidErrMessage);
        }

        [Fact]
        public void SyncProd_LeavesTheAgencyExactlyTheListedProducts()
        {
            DataTable dtProd = TestDb.LoadProducts(new HillsProductTable(m_db));
            DataTable dtAgency = TestDb.LoadAgencies();
            Database dbAgency = TestDb.Open(TestDb.AGENCY_B5, "b5test_gr");
            // OLD is not in the central list, so a correct sync must remove it.
            TestDb.Exec(dbAgency, "DELETE FROM hills_product", "INSERT INTO hills_product (code, name, ordercnt) VALUES ('OLD', '옛 상품', 1)");

            Assert.True(ModSyncProd.SyncProd(dtProd, dtAgency.Rows.Find(2)));

            DataTable dtSynced = dbAgency.GetDataTable("SELECT code, name, ordercnt FROM hills_product ORDER BY ordercnt");
            // Only the listed codes remain, in ordercnt order; the empty entry row is not copied.
            Assert.Equal(new[] { "HP001", "HP002" }, dtSynced.Rows.Cast<DataRow>().Select(r => r["code"].ToString()));
            Assert.Equal("힐스 B", dtSynced.Rows[1]["name"]);
            Assert.Equal(5, dtSynced.Rows[1]["ordercnt"]);

            // A code longer than the agency's column fails its insert: the agency keeps its list.
            DataRow drLong = dtProd.NewRow();
            drLong["code"] = new string('Z', 51);
            dtProd.Rows.Add(drLong);
            TestDb.Exec(dbAgency, "DELETE FROM hills_product", "INSERT INTO hills_product (code, name, ordercnt) VALUES ('OLD', '옛 상품', 1)");
            Assert.False(ModSyncProd.SyncProd(dtProd, dtAgency.Rows.Find(2)));
            // After the failed sync the agency ends as it began, OLD alone, with no listed product
            // copied.
            Assert.Equal("OLD", dbAgency.ExecuteScalar("SELECT GROUP_CONCAT(code) FROM hills_product"));
            dbAgency.CloseDB(true);

            // Agency 3's database can't be opened, so the sync reports false.
            Assert.False(ModSyncProd.SyncProd(dtProd, dtAgency.Rows.Find(3)));
        }
    }
}

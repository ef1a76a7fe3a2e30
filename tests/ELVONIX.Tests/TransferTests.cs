/*
 * Runs the worker that exports one agency's sales, stock and customers for a date range into an
 * .xlsx file, for both agency database layouts, and checks the sheets it writes. The worker is
 * queued on the thread pool and the test waits on its ManualResetEvent, so the event has to be set
 * on failure as well as on success. A failing agency must leave m_bSuccYn false and m_iCode 0. The
 * last test checks which transfer-detail rows TransDetTable accepts.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using ClosedXML.Excel;
using MjLib.DB;
using ELVONIX.BaseClasses;
using ELVONIX.DbObject;
using Xunit;

namespace ELVONIX.Tests
{
    public class TransferTests
    {
        /// <summary>
        /// The export folder under the test run's base directory; each workbook's name starts with
        /// the agency code in parentheses.
        /// </summary>
        private static readonly string m_sFolder = AppDomain.CurrentDomain.BaseDirectory + "클라우드 전송";

        // Each schema gets a Hill's product (HP001) and another one (XX999): customer 행복동물병원
        // buys HP001, customer 다른고객 only XX999. Nine more products (ZZ03 to ZZ11) are only in
        // stock, so the stock sheet has eleven rows.
        private static readonly string[] B3_SEED =
        {
            "DELETE FROM offices", "DELETE FROM employees", "DELETE FROM customers", "DELETE FROM product_m",
            "DELETE FROM hills_product", "DELETE FROM sale_m", "DELETE FROM sale_d", "DELETE FROM stock_current",
            "INSERT INTO offices VALUES (1, '본점')",
            "INSERT INTO employees VALUES (1, '김담당')",
            "INSERT INTO customers VALUES (1, 'C1', 1, '행복동물병원', '행복', '123-45-67890', '홍길동', 1, '12345', '서울시', '1층', 1, 1, 1),"
                + " (2, 'C2', 1, '다른고객', '다른', '999-99-99999', '이대표', 1, '12345', '서울시', '2층', 1, 1, 1)",
            "INSERT INTO product_m VALUES (1, 'HP001', '1kg', 'EA'), (2, 'XX999', '2kg', 'EA')",
            "INSERT INTO hills_product (code, name, ordercnt) VALUES ('HP001', '힐스 사료', 1)",
            "INSERT INTO sale_m VALUES (1, '2026-11-10', 1, 1), (2, '2026-11-11', 2, 1), (3, '2026-12-01', 1, 1)",
            "INSERT INTO sale_d VALUES (1, 1, 1, 3, 30000), (2, 1, 2, 1, 5000), (3, 1, 1, 9, 90000)",
            "INSERT INTO stock_current VALUES (1, 1, 10), (1, 2, 4)",
            "INSERT INTO product_m VALUES " + string.Join(", ", Enumerable.Range(3, 9).Select(i => $"({i}, 'ZZ{i:00}', '1kg', 'EA')")),
            "INSERT INTO stock_current VALUES " + string.Join(", ", Enumerable.Range(3, 9).Select(i => $"(1, {i}, 1)"))
        };

        /// <summary>
        /// The same data in the B5 schema, where keys are text codes and each sale is one flat row
        /// rather than a header and detail pair.
        /// </summary>
        private static readonly string[] B5_SEED =
        {
            "DELETE FROM office", "DELETE FROM local_user", "DELETE FROM customer", "DELETE FROM product_m",
            "DELETE FROM hills_product", "DELETE FROM sale", "DELETE FROM invn_real",
            "INSERT INTO office VALUES ('01', '본점')",
            "INSERT INTO local_user VALUES ('U1', '김담당')",
            "INSERT INTO customer VALUES ('C1', '01', '행복동물병원', '행복', '123-45-67890', '홍길동', 'U1', '12345', '서울시', '1층', 1, 1, 1),"
                + " ('C2', '01', '다른고객', '다른', '999-99-99999', '이대표', 'U1', '12345', '서울시', '2층', 1, 1, 1)",
            "INSERT INTO product_m VALUES ('P1', 'HP001', '1kg', 'EA'), ('P2', 'XX999', '2kg', 'EA')",
            "INSERT INTO hills_product (code, name, ordercnt) VALUES ('HP001', '힐스 사료', 1)",
            "INSERT INTO sale VALUES ('S1', '2026-11-10', 'C1', '01', 'P1', 3, 30000), ('S2', '2026-11-11', 'C2', '01', 'P2', 1, 5000),"
                + " ('S3', '2026-12-01', 'C1', '01', 'P1', 9, 90000)",
            "INSERT INTO invn_real VALUES ('01', 'P1', 10), ('01', 'P2', 4)",
            "INSERT INTO product_m VALUES " + string.Join(", ", Enumerable.Range(3, 9).Select(i => $"('P{i}', 'ZZ{i:00}', '1kg', 'EA')")),
            "INSERT INTO invn_real VALUES " + string.Join(", ", Enumerable.Range(3, 9).Select(i => $"('01', 'P{i}', 1)"))
        };

        /// <summary>
        /// One worker on the thread pool, as the transfer window runs it; fails when its event is
        /// never set.
        /// </summary>
        private static ModTransMutilThread RunTransfer(DataRow _nRow)
        {
            ManualResetEvent doneEvent = new ManualResetEvent(false);
            // The range is November 2026 only, so the December sale of 9 units must stay off the
            // sales sheet.
            ModTransMutilThread worker = new ModTransMutilThread("2026-11-01", "2026-11-30", doneEvent, _nRow, 0);

            ThreadPool.QueueUserWorkItem(worker.ThreadPoolCallback, 0);

            // The two-minute bound makes a worker that never sets the event fail the test instead
            // of hanging the run.
            Assert.True(doneEvent.WaitOne(TimeSpan.FromMinutes(2)));
            return worker;
        }

        [Theory]
        [InlineData(1, TestDb.AGENCY_B3, "b3test_gr")]
        [InlineData(2, TestDb.AGENCY_B5, "b5test_gr")]
        public void Transfer_SavesSalesStockAndCustomers(int _code, string _dbName, string _user)
        {
            Database db = TestDb.Open(_dbName, _user);
            // Code 1 is the B3 agency and code 2 the B5 one in LoadAgencies, so each gets the seed
            // of its own schema.
            TestDb.Exec(db, _code == 1 ? B3_SEED : B5_SEED);
            db.CloseDB(true);
            Directory.CreateDirectory(m_sFolder);
            // Earlier files for this agency are removed so the Single call below finds just the
            // new workbook.
            foreach (string sFile in Directory.GetFiles(m_sFolder, "(" + _code + ")*")) { File.Delete(sFile); }

            ModTransMutilThread worker = RunTransfer(TestDb.LoadAgencies().Rows.Find(_code));

            Assert.True(worker.m_bSuccYn);
            Assert.Equal(_code, worker.m_iCode);
            using (XLWorkbook workbook = new XLWorkbook(Directory.GetFiles(m_sFolder, "(" + _code + ")*.xlsx").Single()))
            {
                // Only the first three sheets are checked, leaving room for any sheet after them,
                // such as the Sheet1 that a new workbook starts with.
                Assert.Equal(new[] { "매출", "재고", "거래처" }, workbook.Worksheets.Take(3).Select(w => w.Name));

                IXLWorksheet sale = workbook.Worksheet("매출");
                Assert.Equal(new[] { "일자", "사업자번호", "거래처", "관리코드", "상품명" }, Enumerable.Range(1, 5).Select(c => sale.Cell(1, c).GetString()));
                // Row 2 is the only Hill's sale in range: 행복동물병원 buying HP001, with the seeded 3
                // units in column 8.
                Assert.Equal("행복동물병원", sale.Cell(2, 3).GetString());
                Assert.Equal("HP001", sale.Cell(2, 4).GetString());
                Assert.Equal(3, sale.Cell(2, 8).GetDouble());
                // No row 3: 다른고객 bought only XX999, which is not in hills_product, and the
                // December sale is out of range.
                Assert.True(sale.Cell(3, 1).IsEmpty());

                IXLWorksheet stock = workbook.Worksheet("재고");
                Assert.Equal("관리코드", stock.Cell(1, 1).GetString());
                Assert.Equal("단위", stock.Cell(1, 4).GetString());
                Assert.Equal("최종재고", stock.Cell(1, 6).GetString());
                // The stock sheet lists every stocked product, not only Hill's: HP001 with 10
                // units, then XX999.
                Assert.Equal(new[] { "HP001", "XX999" }, new[] { stock.Cell(2, 1).GetString(), stock.Cell(3, 1).GetString() });
                Assert.Equal(10, stock.Cell(2, 6).GetDouble());
                // Eleven products below the header fill rows 2 to 12, ending with ZZ11.
                Assert.Equal("ZZ11", stock.Cell(12, 1).GetString());

                IXLWorksheet cust = workbook.Worksheet("거래처");
                Assert.Equal(new[] { "상호명", "대표자", "담당자" }, Enumerable.Range(1, 3).Select(c => cust.Cell(1, c).GetString()));
                Assert.Equal(new[] { "행복동물병원", "홍길동", "김담당" }, Enumerable.Range(1, 3).Select(c => cust.Cell(2, c).GetString()));
                // Only the customer with a Hill's purchase in range is listed.
                Assert.True(cust.Cell(3, 1).IsEmpty());
            }
        }

        /// <summary>
        /// Agency 3's database can't be opened; agency 2's B5 database listed as B3 opens, but its
        /// queries fail and the export throws.
        /// </summary>
        [Theory]
        [InlineData(3, 0)]
        [InlineData(2, 1)]
        public void Transfer_FailingAgency_FailsAndStillSetsTheEvent(int _code, int _agencyType)
        {
            DataRow nRow = TestDb.LoadAgencies().Rows.Find(_code);
            // The type is changed in the loaded row only, and the worker goes by the row it is
            // handed.
            nRow["agency_type"] = _agencyType;

            ModTransMutilThread worker = RunTransfer(nRow);

            Assert.False(worker.m_bSuccYn);
            // m_iCode holds the agency code after a success and stays 0 after a failure.
            Assert.Equal(0, worker.m_iCode);
        }

        [Fact]
        public void TransDet_ValidRowLands_InvalidRowsAreRefused()
        {
            Database db = TestDb.Central();
            // Cleared so the COUNT below sees only this insert.
            TestDb.Exec(db, "DELETE FROM hills_trans_det");
            TableBase tb = new TransDetTable(db);
            DataRow drData = tb.GetNewRow(db.GetEmptyDataTable(tb.TableName));
            drData["midx"] = 7;
            drData["agency_name"] = "B3매출";
            drData["exceltype"] = 1;
            drData["succyn"] = 0;
            drData["falsemsg"] = "자료를 가져오는 실패!";

            // A row recording a failure (succyn 0) with its message is accepted as a new row.
            Assert.True(tb.IsValidInput(SaveMode.ADDNEW, drData));
            Assert.True(tb.InsertRow(drData, true));
            Assert.Equal("1", db.ExecuteScalar("SELECT COUNT(*) FROM hills_trans_det WHERE midx = 7 AND agency_name = 'B3매출' AND exceltype = 1 AND succyn = 0"));

            // Each changed row below is refused: exceltype 3; then exceltype 2 with succyn 2; then
            // succyn 1 with an empty agency_name.
            drData["exceltype"] = 3;
            Assert.False(tb.IsValidInput(SaveMode.ADDNEW, drData));
            drData["exceltype"] = 2;
            drData["succyn"] = 2;
            Assert.False(tb.IsValidInput(SaveMode.ADDNEW, drData));
            drData["succyn"] = 1;
            drData["agency_name"] = string.Empty;
            Assert.False(tb.IsValidInput(SaveMode.ADDNEW, drData));
        }
    }
}

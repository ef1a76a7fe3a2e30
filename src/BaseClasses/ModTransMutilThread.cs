/*
 * Exports one agency's sales, current stock and customer records from its MySQL database into a
 * new Excel workbook, and each instance handles only the agency row it was given. The constructor
 * only stores the date range, the row and a ManualResetEvent. ThreadPoolCallback calls TransCloud,
 * which opens the connection, runs TransCloudExcel and closes the connection again.
 * TransCloudExcel picks one of two query sets from the row's agency_type, fills three DataTables
 * and labels their columns. It then writes each table to its own sheet and saves the file. The
 * caller learns the outcome from m_bSuccYn and m_iCode, which hold their final values once the
 * event is set.
 */
using System;
using System.Data;
using MjLib;
using MjLib.DB;
using System.Drawing;
using System.Threading;
// EXCEL 출력
using Excel = Microsoft.Office.Interop.Excel;
using System.Runtime.InteropServices;
using System.IO;

namespace ELVONIX.BaseClasses
{
    public class ModTransMutilThread
    {
        /// <summary>
        /// Written on the pool thread before the done event is set, and stays false unless
        /// TransCloud returns true.
        /// </summary>
        private bool _bSuccYn;
        /// <summary>
        /// Read after the done event is set; false when the DB connection or the export fails.
        /// </summary>
        public bool m_bSuccYn
        {
            get { return _bSuccYn; }
        }
        /// <summary>
        /// Stays 0 unless the export succeeded, in which case it holds the agency row's code value.
        /// </summary>
        private int _iCode;
        public int m_iCode
        {
            get { return _iCode; }
        }
        
        private int m_iType;
        private string m_sTemp = string.Empty;

        /// <summary>
        /// Each instance creates its own DbMySQL object, so workers running in parallel do not
        /// share a connection object.
        /// </summary>
        private MjLib.DB.Database m_db = new MjLib.DB.DbMySQL();
        /// <summary>
        /// Both dates are spliced as quoted text into BETWEEN filters, so a deal on either boundary
        /// date is included.
        /// </summary>
        private string m_sStartDate;
        private string m_sEndDate;
        /// <summary>
        /// Must supply code, agency_name, agency_type, agency_dbip, agency_dbname and agency_id; a
        /// missing column throws when it is first read.
        /// </summary>
        private DataRow m_nRow;
        private ManualResetEvent _doneEvent;

        /// <summary>
        /// Does no I/O: all database and Excel work happens later, in ThreadPoolCallback or a
        /// direct TransCloud call.
        /// </summary>
        public ModTransMutilThread(
            string _sStartDate, 
            string _sEndDate, 
            ManualResetEvent doneEvent, 
            DataRow _nRow, 
            int _iType, 
            string _sTemp = "")
        {
            m_iType = _iType;
            m_sStartDate = _sStartDate;
            m_sEndDate = _sEndDate;
            m_sTemp = _sTemp;
            m_nRow = _nRow;
            _doneEvent = doneEvent;
        }

        // Wrapper method for use with thread pool.
        public void ThreadPoolCallback(Object threadContext)
        {
            int threadIndex = (int)threadContext;

            try
            {
                _bSuccYn = TransCloud();
                if (_bSuccYn)
                {
                    // The cast unboxes, so the code column must hold an Int32; any other type
                    // throws into the catch below, which sets m_bSuccYn to false.
                    _iCode = (int)m_nRow["code"];
                }
            }
            catch (Exception)
            {
                // An export that throws counts as failed.
                _bSuccYn = false;
            }
            finally
            {
                // Set last and on every path, so a waiter is never left blocking and reads the
                // final m_bSuccYn and m_iCode.
                _doneEvent.Set();
            }
        }

        /// <summary>
        /// Thread에서 해당 함수를 호출한 클라우드 전송시작
        /// 순서 : 1.DB_Open  > 2.매출/재고/거래처 엑셀 저장 > 3.DB_Close
        /// </summary>
        /// <returns></returns>
        public bool TransCloud() 
        {
            if (!DB_Open()) { return false; } // DB 접속           
            // The try begins only after a successful open, so DB_Close runs only for an opened
            // connection. An exception from the export still propagates to the caller once the
            // connection is closed, and under ThreadPoolCallback it lands in that method's catch.
            try
            {
                return TransCloudExcel(); // Data를 데이터셋으로 엑셀 만들어서, 해당 위치에 저장 ***
            }
            finally
            {
                // Closed before returning, whatever the export result or exception, so the
                // connection is not held by the pool thread.
                DB_Close(); // DB 연결 해제
            }
        }

        private bool DB_Open()
        {
            // An empty setting is replaced by a built-in encrypted value, and either way the text
            // goes through Crypto.DecryptAES128 with GVar.CRYPT_KEY before use.
            string sDbPass = Properties.Settings.Default.DB_PASSWD;
            if (sDbPass == string.Empty) { sDbPass = "ENCRYPTED_DB_PASSWORD_PLACEHOLDER"; }
            sDbPass = Crypto.DecryptAES128(sDbPass, GVar.CRYPT_KEY);

            // Host and database name come from the agency row, and the user name is agency_id plus
            // "_gr", so agency_id "a01" connects as "a01_gr". The options allow user variables,
            // use utf8 and set the default command timeout to 0, which in MySQL connection strings
            // means no time limit, so long queries are not cut off.
            if (!m_db.OpenDB(
                m_nRow["agency_dbip"].ToString(), // IP
                m_nRow["agency_dbname"].ToString(), // DBNAME
                m_nRow["agency_id"].ToString() + "_gr",
                sDbPass, // DB에 접속하는 비밀번호
                ";allow user variables=true;CharSet=utf8;default command timeout=0;")) { return false; } // 접속 옵션
            return true;
        }

        // DB본사 연결종료
        private void DB_Close()
        {
            try
            {
                // Any error while closing is swallowed, so it cannot replace the export result or
                // escape the finally in TransCloud.
                m_db.CloseDB(true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Doubles each backslash and each single quote before the value is placed between quotes,
        /// so a'b\c becomes a''b\\c; null is returned unchanged.
        /// </summary>
        private static string EscapeSql(string _sValue)
        {
            if (_sValue == null) { return _sValue; }
            return _sValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 1. DataSet에 대한 전체 테이블 정보 Import
        /// 2. Excel Form에 DataSet에 있는 각 테이블들을 엑셀로 변환하여 저장(Three or Five)
        /// </summary>
        /// <returns></returns>
        private bool TransCloudExcel()
        {
            string sFileName = string.Empty;
            bool bB3VersionYn = false; // B3Version 체크값

            DataTable dtSaleTable = null;
            DataTable dtStockTable = null;
            DataTable dtCustTable = null;

            // 파일 Path
            string sFilePath = AppDomain.CurrentDomain.BaseDirectory + @"클라우드 전송";
            // With code 7, agency_name Shop and end date E, the name is "(7)Shop
            // E(yyyyMMdd_HHmmss).xlsx" with the current time filled in. The timestamp, down to the
            // second, keeps runs at different seconds for the same agency and end date from
            // sharing a name.
            sFileName = "(" + m_nRow["code"].ToString() + ")" + m_nRow["agency_name"].ToString() + " " + m_sEndDate + "(" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ").xlsx";

            #region Five or Three 전송시 판별

            // Only the exact text "1" selects the B3 queries over sale_m, sale_d, customers,
            // offices and employees. Any other value selects the B5 queries over sale, customer,
            // office and local_user.
            if (m_nRow["agency_type"].ToString() == "1")
            {
                bB3VersionYn = true;
            }
            #endregion
            #region DateTable 값 가져오기
            // 매출
            SetSaleDataTable(bB3VersionYn, out dtSaleTable);

            // 재고
            SetStockDataTable(bB3VersionYn, out dtStockTable);

            // 거래처
            SetCustDataTable(bB3VersionYn, out dtCustTable);
            
            #endregion
            #region 엑셀 관련
            // Interop starts a separate Excel instance for each call, which needs Excel installed
            // on the machine running the export.
            Excel.Application excelApp = new Excel.Application();
            Excel.Workbook workbook = excelApp.Workbooks.Add();
            #endregion
            #region 각 Sheet별 Excel내에 입력
            try
            {
                // Sheets.Add with no Before or After inserts ahead of the active sheet and
                // activates the new one. Adding customers, stock and then sales therefore leaves
                // the tabs in the order 매출, 재고, 거래처, followed by the workbook's initial sheets.
                AddDataTableToSheet(workbook, dtCustTable, "거래처");
                AddDataTableToSheet(workbook, dtStockTable, "재고");
                AddDataTableToSheet(workbook, dtSaleTable, "매출");

                // 파일 저장
                workbook.SaveAs(sFilePath + @"\" + sFileName,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                    Excel.XlSaveAsAccessMode.xlNoChange,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);

                // Reached only when every sheet write and the save succeeded; a COM exception from
                // either skips it and leaves through the finally.
                return true;
            }
            finally
            {
                // The workbook is closed without saving again and Excel quits, whether or not the
                // save succeeded; the COM references, where they are COM objects, are released so
                // the process can end.
                workbook.Close(false);
                excelApp.Quit();
                if (Marshal.IsComObject(excelApp))
                {
                    Marshal.ReleaseComObject(workbook);
                    Marshal.ReleaseComObject(excelApp);
                }
            }
            #endregion
        }

        /// <summary>
        /// Both query versions alias their output to the same eight column names, so one header
        /// mapping serves either schema. Inner joins leave out any sale line whose product has no
        /// hills_product match or whose customer row is missing. Rows come back in deal-date order.
        /// </summary>
        private void SetSaleDataTable( bool _B3VersionYn,out DataTable _dtTable)
        {
            // The out parameter must be assigned on every path, so it starts as null until the
            // query returns.
            _dtTable = null;

            string sQueryText = string.Empty;

            if (_B3VersionYn)
            {
                #region B3쿼리(3.0)
                sQueryText = "SELECT";
                sQueryText += " m.dealdate, c.comp_sn, c.comp_name,";
                sQueryText += " h.code AS pcode, h.name AS pname,";
                sQueryText += " p.norm AS pnorm, p.unit AS punit, d.qty";
                sQueryText += " FROM sale_m AS m";
                sQueryText += " INNER JOIN sale_d AS d ON m.midx = d.midx";
                sQueryText += " INNER JOIN product_m AS p ON p.code = d.pcode";
                sQueryText += " INNER JOIN customers AS c ON m.ccode = c.code";
                sQueryText += " INNER JOIN hills_product AS h ON p.code2 = h.code";
                sQueryText += " WHERE";
                sQueryText += " m.dealdate BETWEEN '" + EscapeSql(m_sStartDate) + "' AND '" + EscapeSql(m_sEndDate) + "'";
                sQueryText += " ORDER BY m.dealdate, d.seq";
                #endregion
            }
            else
            {
                #region B5쿼리(5.0)
                sQueryText = "SELECT";
                sQueryText += " s.dealdate, c.compsn AS comp_sn, c.compname AS comp_name,";
                sQueryText += " p.code1 AS pcode, p.pname, p.pnorm, p.punit, s.qnt AS qty";
                sQueryText += " FROM sale AS s";
                sQueryText += " INNER JOIN";
                sQueryText += " (SELECT";
                sQueryText += " p.code, p.norm AS pnorm, p.unit AS punit,";
                sQueryText += " h.code AS code1, h.name AS pname";
                sQueryText += " FROM product_m AS p";
                sQueryText += " INNER JOIN hills_product AS h ON p.code2 = h.code) AS p ON s.pcode = p.code";
                sQueryText += " INNER JOIN customer AS c ON s.ccode = c.code";
                sQueryText += " WHERE";
                sQueryText += " s.dealdate BETWEEN '" + EscapeSql(m_sStartDate) + "' AND '" + EscapeSql(m_sEndDate) + "'";
                sQueryText += " ORDER BY s.dealdate, s.code";
                #endregion
            }
            _dtTable = m_db.GetDataTable(sQueryText, true, false);
            // The header labels are stored in each DataColumn's Namespace, which
            // AddDataTableToSheet writes as the first sheet row. A column not named in the switch
            // keeps whatever Namespace it already had.
            foreach (DataColumn column in _dtTable.Columns)
            {
                switch (column.ColumnName)
                {
                    case "dealdate": column.Namespace = "일자"; break;
                    case "comp_sn": column.Namespace = "사업자번호"; break;
                    case "comp_name": column.Namespace = "거래처"; break;
                    case "pcode": column.Namespace = "관리코드"; break;
                    case "pname": column.Namespace = "상품명"; break;
                    case "pnorm": column.Namespace = "규격"; break;
                    case "punit": column.Namespace = "단위"; break;
                    case "qty": column.Namespace = "수량"; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Takes no date range: it reports current stock, summed per office and product code2. The
        /// LEFT JOIN keeps products with no hills_product entry, and IFNULL fills in their missing
        /// name. The inner join to offices drops stock rows whose office is missing.
        /// </summary>
        private void SetStockDataTable(bool _B3VersionYn,out DataTable _dtTable)
        {
            _dtTable = null;

            string sQueryText = string.Empty;

            if (_B3VersionYn)
            {
                #region B3전송시(3.0)
                sQueryText = "SELECT";
                sQueryText += " p.code2 AS pcode, IFNULL(p.name,'') AS pname, p.norm AS pnorm,";
                // The unit column is aliased pnuit here and punit in the B5 query; the switch
                // below maps both to the same 단위 header.
                sQueryText += " p.unit AS pnuit, o.comp_name AS oname, SUM(s.qty) AS qty";
                sQueryText += " FROM stock_current AS s";
                sQueryText += " INNER JOIN";
                sQueryText += " (";
                sQueryText += " SELECT p.code, p.code2, h.name, p.norm, p.unit";
                sQueryText += " FROM product_m AS p";
                sQueryText += " LEFT JOIN hills_product AS h ON p.code2 = h.code) AS p ON s.pcode = p.code";
                sQueryText += " INNER JOIN offices AS o ON s.ocode = o.code";
                // Grouping by office keeps one row per office and product, so 5 units in one
                // office and 3 in another stay as two rows rather than one row of 8.
                sQueryText += " GROUP BY s.ocode, p.code2, p.name, p.norm, p.unit, o.comp_name";
                sQueryText += " ORDER BY p.code2";
                #endregion
            }
            else
            {
                #region B5전송시(5.0)
                sQueryText = "SELECT";
                sQueryText += " p.code2 AS pcode, IFNULL(p.pname, '') AS pname, p.pnorm, p.punit,";
                sQueryText += " o.compname AS oname, SUM(i.qnt) AS qty";
                sQueryText += " FROM invn_real AS i";
                sQueryText += " INNER JOIN";
                sQueryText += " (SELECT";
                sQueryText += " p.code, p.norm AS pnorm, p.unit AS punit,";
                sQueryText += " p.code2 AS code2, h.name AS pname";
                sQueryText += " FROM product_m AS p";
                sQueryText += " LEFT JOIN hills_product AS h ON p.code2 = h.code) AS p ON i.pcode = p.code";
                sQueryText += " INNER JOIN office AS o ON i.ocode = o.code";
                sQueryText += " GROUP BY p.code2, p.pname, p.pnorm, p.punit, i.ocode, o.compname";
                sQueryText += " ORDER BY p.code2";
                #endregion
            }
            _dtTable = m_db.GetDataTable(sQueryText, true, false);
            foreach (DataColumn column in _dtTable.Columns)
            {
                switch (column.ColumnName)
                {
                    case "pcode": column.Namespace = "관리코드"; break;
                    case "pname": column.Namespace = "상품명"; break;
                    case "pnorm": column.Namespace = "규격"; break;
                    case "pnuit": case "punit": column.Namespace = "단위"; break;
                    case "oname": column.Namespace = "사업장명"; break;
                    case "qty": column.Namespace = "최종재고"; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Lists customers that had at least one sale in the date range. Joining through sale lines
        /// yields a row per line, and the GROUP BY collapses these to one row per customer, person
        /// in charge and address. The inner join to employees or local_user drops customers whose
        /// person in charge has no matching row. MySQL's CONCAT returns NULL if either address part
        /// is NULL.
        /// </summary>
        private void SetCustDataTable(bool _B3VersionYn, out DataTable _dtTable)
        {
            _dtTable = null;

            string sQueryText = string.Empty;
            if (_B3VersionYn)
            {
                #region B3전송시(3.0)
                sQueryText = "SELECT";
                sQueryText += " c.comp_name, c.ceo_name, e.name AS ename, c.comp_sn,";
                sQueryText += " CONCAT(c.addr_m, ' ', c.addr_d) AS addr";
                sQueryText += " FROM sale_m AS m";
                sQueryText += " INNER JOIN sale_d AS d ON m.midx = d.midx";
                sQueryText += " INNER JOIN product_m AS p ON p.code = d.pcode";
                sQueryText += " INNER JOIN customers AS c ON m.ccode = c.code";
                sQueryText += " INNER JOIN hills_product AS h ON p.code2 = h.code";
                sQueryText += " INNER JOIN employees AS e ON c.charge_code = e.code";
                sQueryText += " WHERE";
                sQueryText += " m.dealdate BETWEEN '" + EscapeSql(m_sStartDate) + "' AND '" + EscapeSql(m_sEndDate) + "'";  
                sQueryText += " GROUP BY";
                // charge_code and zipcode are grouped though not selected, so two entries with the
                // same name but a different zipcode or person in charge still appear as separate
                // rows.
                sQueryText += " c.comp_name, c.ceo_name, c.charge_code,";
                sQueryText += " e.name, c.comp_sn, c.zipcode, c.addr_m, c.addr_d";
                #endregion
            }
            else
            {
                #region B5전송시(5.0)
                sQueryText = "SELECT";
                sQueryText += " c.compname AS comp_name, c.ceoname AS ceo_name, l.name AS ename,";
                sQueryText += " c.compsn AS comp_sn, CONCAT(c.addr1, ' ', c.addr2) AS addr";
                sQueryText += " FROM sale AS s";
                sQueryText += " INNER JOIN product_m AS p ON s.pcode = p.code";
                sQueryText += " INNER JOIN hills_product AS h ON p.code2 = h.code";
                sQueryText += " INNER JOIN customer AS c ON s.ccode = c.code";
                sQueryText += " INNER JOIN local_user AS l ON c.charge = l.code";
                sQueryText += " WHERE";
                sQueryText += " s.dealdate BETWEEN '" + EscapeSql(m_sStartDate) + "' AND '" + EscapeSql(m_sEndDate) + "'";
                sQueryText += " GROUP BY c.compname, c.ceoname, c.charge, l.name,";
                sQueryText += " c.compsn, c.zipcode, c.addr1, c.addr2";
                #endregion

            }
            _dtTable = m_db.GetDataTable(sQueryText, true, false);
            foreach (DataColumn column in _dtTable.Columns)
            {
                switch (column.ColumnName)
                {
                    case "comp_name": column.Namespace = "상호명"; break;
                    case "ceo_name": column.Namespace = "대표자"; break;
                    case "ename": column.Namespace = "담당자"; break;
                    case "comp_sn": column.Namespace = "사업.주민번호"; break;
                    case "addr": column.Namespace = "주소"; break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Builds a new sheet with headers in row 1, filled red, and data from row 2, writing one
        /// cell at a time through COM. Table row i, column j lands in cell (i + 2, j + 1), so row
        /// 0, column 2 goes to C2.
        /// </summary>
        private void AddDataTableToSheet(Excel.Workbook workbook, DataTable dataTable, string _sSheetName)
        {
            Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Sheets.Add(Type.Missing, Type.Missing, 1, Excel.XlSheetType.xlWorksheet);
            worksheet.Name = _sSheetName;

            for (int i = 0; i < dataTable.Columns.Count; i++)
            {
                worksheet.Cells[1, i + 1] = dataTable.Columns[i].Namespace;
                // ToOle converts the .NET color into the OLE color value that Excel's
                // Interior.Color takes.
                worksheet.Cells[1, i + 1].Interior.Color = (System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.Red));
            }
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                for (int j = 0; j < dataTable.Columns.Count; j++)
                {
                    worksheet.Cells[i + 2, j + 1] = dataTable.Rows[i][j];

                    // Formats follow the column's .NET type. Int32 shows as a plain integer,
                    // Decimal shows with separators and two places so 1234.5 reads 1,234.50, and
                    // String is marked as text. Other types keep Excel's default format.
                    if (dataTable.Columns[j].DataType == typeof(System.Int32))
                    {
                        worksheet.Cells[i + 2, j + 1].NumberFormat = "0";
                    }
                    else if (dataTable.Columns[j].DataType == typeof(System.Decimal))
                    {
                        worksheet.Cells[i + 2, j + 1].NumberFormat = "#,##0.00";
                    }
                    else if (dataTable.Columns[j].DataType == typeof(System.String))
                    {
                        worksheet.Cells[i + 2, j + 1].NumberFormat = "@";
                    }
                }
            }
            // The range spans the header row from column A to the last table column, and
            // EntireColumn widens each of those columns to fit both header and data.
            worksheet.Range[worksheet.Cells[1, 1], worksheet.Cells[1, dataTable.Columns.Count]].EntireColumn.AutoFit();
        }
    }
}

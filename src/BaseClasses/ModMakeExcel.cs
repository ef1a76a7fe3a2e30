/*
 * Merges sales, stock and customer data from a list of agency MySQL databases into three Excel
 * workbooks and saves them in a folder under the application directory. MakeExcel stores its
 * arguments in static fields, clears earlier detail rows for the transfer key and then runs
 * TransMakeCloudExcel. TransMakeCloudExcel builds empty layout tables from the main database, then
 * opens each agency database in turn through the one shared connection. For agencies whose consent
 * setting is above zero, it runs the three _Combine queries and appends their rows to the layout
 * tables. Each fetch writes a success or failure row through SaveTransDet. At the end
 * AddDataTableToSheet writes each table to its workbook, using each column's Namespace as the
 * header text.
 */
using System;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Controls;
using Excel = Microsoft.Office.Interop.Excel;
using MjLib;
using MjLib.DB;
using ELVONIX.DbObject;
using ELVONIX.Modules;

namespace ELVONIX.BaseClasses
{
    /// <summary>
    /// All state lives in static fields that MakeExcel overwrites, so only one export may run at a
    /// time; a second call during a run would replace the dates, file names and connection in use.
    /// </summary>
    public static class ModMakeExcel
    {
        /// <summary>
        /// Agency list to export; each row must supply agency_cust_arias, agency_type,
        /// agency_name_sale, agency_name_stock, agency_name_cust, agency_dbip, agency_dbname and
        /// agency_id.
        /// </summary>
        private static DataTable m_dtTable;
        /// <summary>
        /// Start and end dates are put into the SQL as quoted literals through EscSql; the three
        /// file names are joined to m_sMainFilePath when saving.
        /// </summary>
        private static string m_sStartDate, m_sEndDate, m_sSaleFileName, m_sStockFileName, m_sCustFileName;
        /// <summary>
        /// Key of the transfer run; it is stored as midx in every detail row SaveTransDet writes.
        /// The value -1 makes DelTransKeyDet skip its delete.
        /// </summary>
        private static int m_iTransKey;
        /// <summary>
        /// When true, every sale and customer query, base and combined alike, adds a
        /// hills_channel_nm column, so the copied rows and the layout tables keep the same set of
        /// columns.
        /// </summary>
        private static bool m_bChannelYn;
        /// <summary>
        /// One MySQL connection object shared by all agencies; DB_Open points it at each agency in
        /// turn, and DB_Close must run before the next open.
        /// </summary>
        private static Database m_db = new DbMySQL();
        /// <summary>
        /// Output folder: a fixed subfolder of the application base directory. SaveAs adds a
        /// backslash and the file name to this path.
        /// </summary>
        private static string m_sMainFilePath = AppDomain.CurrentDomain.BaseDirectory + "클라우드 전송";
        /// <summary>
        /// Progress bar that the loop advances by one after each step of each reachable agency.
        /// </summary>
        private static ProgressBar m_PresentProgressBar;
        // -------------------------------------------------------------------------------------------------
        public static bool MakeExcel(DataTable _dtTable, string _sStartDate, string _sEndDate, string _sSaleFileName, string _sStockFileName, string _sCustFileName, int _iTransKey, bool _bChannelYn, ProgressBar _PresentProgressBar)
        {
            // The query builders and SaveTransDet read these fields instead of taking parameters,
            // so they must be set before any of them runs.
            m_dtTable = _dtTable; m_sStartDate = _sStartDate; m_sEndDate = _sEndDate; m_sSaleFileName = _sSaleFileName; m_sStockFileName = _sStockFileName; m_sCustFileName = _sCustFileName;
            m_iTransKey = _iTransKey; m_bChannelYn = _bChannelYn; m_PresentProgressBar = _PresentProgressBar;

            // The old detail rows are removed before any fetch, so the success and failure rows
            // logged during this run replace those from an earlier run with the same key.
            DelTransKeyDet();

            // TransMakeCloudExcel either returns true or lets an exception escape, so this call
            // never returns false.
            return TransMakeCloudExcel();
        }

        private static void DelTransKeyDet()
        {
            // -1 means there is no transfer key, so there are no detail rows to delete.
            if(m_iTransKey == -1) { return; }
            // Runs on GVar.Db, the main database, not on the agency connection in m_db. The key is
            // an int, so its text is digits and an optional minus sign.
            GVar.Db.ExecuteNonQuerySilent("DELETE FROM hills_trans_det WHERE midx = " + m_iTransKey.ToString());
        }

        private static bool TransMakeCloudExcel()
        {
            // Chooses between the two agency schemas for each row: true selects the customers,
            // offices and sale_m tables; false selects customer, office and sale.
            bool b3VersionYn = false;
            string sAgencyName = string.Empty;
            DataTable dtSaleTable = null, dtStockTable = null, dtCustTable = null;
            // These tables are built on the main database before any agency is opened. They set
            // the column layout that every agency's rows are copied into, and they are the tables
            // written to the sheets.
            SetSaleDataTableBase(out dtSaleTable); SetStockDataTableBase(out dtStockTable); SetCustDataTableBase(out dtCustTable);
            // Per-agency results, reset to null for each agency so that rows from the previous
            // agency are never copied again.
            DataTable dtSale_Temp = null, dtStock_Temp = null, dtCust_Temp = null;
            
            // Starts Excel through its COM class id. Alerts are turned off so that the sheet
            // deletes and SaveAs calls in AddDataTableToSheet and below run without showing
            // dialogs.
            Excel.Application excelApp = (Excel.Application)Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("00024500-0000-0000-C000-000000000046")));
            excelApp.DisplayAlerts = false;
            // Three separate workbooks are created, one per output file, and all of them are
            // closed in the finally block.
            Excel.Workbook sale_workbook = excelApp.Workbooks.Add(Type.Missing);
            Excel.Workbook stock_workbook = excelApp.Workbooks.Add(Type.Missing);
            Excel.Workbook cust_workbook = excelApp.Workbooks.Add(Type.Missing);

            try
            {
                // Agencies are handled one at a time on the shared m_db connection, so each
                // agency's queries run against only that agency's database.
                foreach (DataRow drTrans in m_dtTable.Rows)
                {
                    sAgencyName = drTrans["agency_cust_arias"].ToString();

                    // Only agency_type "1" uses the newer table names; any other value, including
                    // an empty one, uses the older schema.
                    if (drTrans["agency_type"].ToString() == "1") { b3VersionYn = true; }
                    else { b3VersionYn = false; }

                    // Closes the previous agency's connection before the open. On the first pass
                    // nothing is open yet, and DB_Close ignores any error.
                    DB_Close();
                    // An agency whose database cannot be opened is skipped without a log row or
                    // progress step, and the run goes on to the next agency.
                    if (DB_Open(drTrans))
                    {
                        // Reads the agency's consent value from its own database, with "0" as the
                        // default. int.Parse throws on text that is not a number; the exception
                        // leaves the method, and the finally block still cleans up.
                        int iAgree = int.Parse(GVar.ConfigDB.GetValue_Agency("힐스펫동의여부", "0", m_db, true));

                        // The reset must happen before the consent check: without it, an agency
                        // with consent 0 would copy the tables left over from the previous agency.
                        dtSale_Temp = null;
                        dtStock_Temp = null;
                        dtCust_Temp = null;

                        // The bar moves three steps for each agency that opens, whatever its
                        // consent value. For example, 4 reachable agencies move it by 12.
                        UpdateProgressUtil.SetValue(m_PresentProgressBar, (int)m_PresentProgressBar.Value + 1); //프로그레스바 증가

                        // With consent 0 nothing is fetched and nothing is logged for this agency,
                        // so it adds no rows to any sheet.
                        if (iAgree > 0)
                        {
                            // The alias becomes the prefix of the customer codes, and the
                            // agency_name_sale text fills the WS name column and the log row.
                            SetSaleDataTable_Combine(b3VersionYn, sAgencyName, drTrans["agency_name_sale"].ToString(), out dtSale_Temp);
                        }

                        // A null table means the fetch failed and was already logged; an empty
                        // table adds no rows.
                        if (dtSale_Temp != null && dtSale_Temp.Rows.Count > 0)
                        {
                            foreach (DataRow drSale in dtSale_Temp.Rows)
                            {
                                // Rows are copied by column name because a DataRow cannot be added
                                // to a second table. Every column of the agency result must exist
                                // in the layout table, or the indexer throws.
                                DataRow drNewTemp = dtSaleTable.NewRow();
                                foreach (DataColumn item in dtSale_Temp.Columns)
                                {
                                    drNewTemp[item.ColumnName] = drSale[item.ColumnName];
                                }
                                dtSaleTable.Rows.Add(drNewTemp);
                            }
                        }

                        UpdateProgressUtil.SetValue(m_PresentProgressBar, (int)m_PresentProgressBar.Value + 1); //프로그레스바 증가

                        if (iAgree > 0)
                        {
                            // The stock query takes no alias, because stock rows carry no customer
                            // code to prefix.
                            SetStockDataTable_Combine(b3VersionYn, drTrans["agency_name_stock"].ToString(), out dtStock_Temp);
                        }

                        if (dtStock_Temp != null && dtStock_Temp.Rows.Count > 0)
                        {
                            foreach (DataRow drStock in dtStock_Temp.Rows)
                            {
                                DataRow drNewTemp = dtStockTable.NewRow();
                                foreach (DataColumn item in dtStock_Temp.Columns)
                                {
                                    drNewTemp[item.ColumnName] = drStock[item.ColumnName];
                                }
                                dtStockTable.Rows.Add(drNewTemp);
                            }
                        }

                        UpdateProgressUtil.SetValue(m_PresentProgressBar, (int)m_PresentProgressBar.Value + 1); //프로그레스바 증가

                        if (iAgree > 0)
                        {
                            // The customer query gets the same alias prefix as the sale query, so
                            // a customer's code matches across the sales and customer files.
                            SetCustDataTable_Combine(b3VersionYn, sAgencyName, drTrans["agency_name_cust"].ToString(), out dtCust_Temp);
                        }

                        if (dtCust_Temp != null && dtCust_Temp.Rows.Count > 0)
                        {
                            foreach (DataRow drCust in dtCust_Temp.Rows)
                            {
                                DataRow drNewTemp = dtCustTable.NewRow();
                                foreach (DataColumn item in dtCust_Temp.Columns)
                                {
                                    drNewTemp[item.ColumnName] = drCust[item.ColumnName];
                                }
                                dtCustTable.Rows.Add(drNewTemp);
                            }
                        }
                    }
                }
                // Sheet names are fixed, so each workbook ends up with one sheet named sales,
                // inventory or ws accounts.
                AddDataTableToSheet(sale_workbook, dtSaleTable, "sales");
                AddDataTableToSheet(stock_workbook, dtStockTable, "inventory");
                AddDataTableToSheet(cust_workbook, dtCustTable, "ws accounts");

                // Saves in Excel's default format for SaveAs with only a file name; the file name
                // passed in should carry a matching extension.
                sale_workbook.SaveAs(m_sMainFilePath + @"\" + m_sSaleFileName);
                stock_workbook.SaveAs(m_sMainFilePath + @"\" + m_sStockFileName);
                cust_workbook.SaveAs(m_sMainFilePath + @"\" + m_sCustFileName);

                // This is the only return; any failure in the loop or in a save leaves the method
                // as an exception after the finally block runs.
                return true;
            }
            finally
            {
                // The last agency's connection is closed here, because the loop only closes one
                // before opening the next; it and Excel are released on every path, also when a
                // fetch or a save throws.
                DB_Close();

                // Close(false) does not save again: the workbooks were saved above, or the save
                // failed. Each COM reference is released before Quit so that the Excel process can
                // exit.
                sale_workbook.Close(false);
                Marshal.ReleaseComObject(sale_workbook);
                stock_workbook.Close(false);
                Marshal.ReleaseComObject(stock_workbook);
                cust_workbook.Close(false);
                Marshal.ReleaseComObject(cust_workbook);

                excelApp.Quit();
                Marshal.ReleaseComObject(excelApp);
            }
        }

        /// <summary>
        /// Builds a per-agency sales table with the office's own name in oname. With no consent it
        /// returns a single notice row; with consent and no rows it returns a "No data found..."
        /// row. It also sets the header labels in Namespace.
        /// </summary>
        private static void SetSaleDataTable(bool _B3VersionYn, string _sSheetName, int _iAgree, out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            // The two branches query different table and column names but alias them to the same
            // result column names, so later code reads both alike.
            if(_B3VersionYn == true)
            {
                sSql = "SELECT";
                sSql += " o.comp_name AS oname,";
                sSql += " DATE_FORMAT(m.dealdate, '%Y') AS s_year,";
                sSql += " DATE_FORMAT(m.dealdate, '%m') AS s_month,";
                sSql += " DATE_FORMAT(m.dealdate, '%d') AS s_day,";
                sSql += " c.comp_name,";
                sSql += " h.code AS pcode, p.norm AS pnorm, p.unit AS punit, d.qty, d.tot_amt";
                sSql += " FROM sale_m AS m";
                sSql += " INNER JOIN sale_d AS d ON m.midx = d.midx";
                sSql += " INNER JOIN product_m AS p ON p.code = d.pcode";
                sSql += " INNER JOIN customers AS c ON m.ccode = c.code";
                // Only products whose code2, with spaces, CR and LF trimmed, equals a non-empty
                // hills_product code are included; the inner join drops all other products.
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')"; //사용자코드 
                sSql += " INNER JOIN offices AS o ON m.ocode = o.code";
                sSql += " WHERE";
                // BETWEEN includes both ends of the date range; EscSql doubles quotes and
                // backslashes inside the literals.
                sSql += " m.dealdate BETWEEN '" + EscSql(m_sStartDate) + "' AND '" + EscSql(m_sEndDate) + "'";
                // Without consent the -1 filter is added, so the query returns only the column
                // layout plus any rows keyed -1.
                if (_iAgree == 0)
                {
                    sSql += " AND m.midx = -1";
                }
                sSql += " ORDER BY o.comp_name, m.dealdate, d.seq";
            }
            else
            {
                sSql = "SELECT";
                sSql += " o.compname AS oname,";
                sSql += " DATE_FORMAT(s.dealdate, '%Y') AS s_year,";
                sSql += " DATE_FORMAT(s.dealdate, '%m') AS s_month,";
                sSql += " DATE_FORMAT(s.dealdate, '%d') AS s_day,";
                sSql += " c.compname AS comp_name,";
                sSql += " p.code1 AS pcode, p.pnorm, p.punit, s.qnt AS qty, s.total as tot_amt";
                sSql += " FROM sale AS s";
                sSql += " INNER JOIN";
                sSql += " (SELECT";
                sSql += " p.code, p.norm AS pnorm, p.unit AS punit,";
                sSql += " h.code AS code1, h.name AS pname";
                sSql += " FROM product_m AS p";
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')) AS p ON s.pcode = p.code";
                sSql += " INNER JOIN customer AS c ON s.ccode = c.code";
                sSql += " INNER JOIN office AS o ON s.ocode = o.code";
                sSql += " WHERE";
                sSql += " s.dealdate BETWEEN '" + EscSql(m_sStartDate) + "' AND '" + EscSql(m_sEndDate) + "'";
                if (_iAgree == 0)
                {
                    sSql += " AND s.code = '-1'";
                }
                sSql += " ORDER BY o.compname, s.dealdate, s.code";
            }

            // The agency connection m_db must already be open; a null result means the query
            // failed.
            _dtTable = m_db.GetDataTable(sSql, true, false);

            // The sheet name goes into the log's agency_name column. Exceltype 0 marks a sales
            // fetch, and succyn is 1 for success and 0 for failure.
            if (_dtTable != null)
            {
                SaveTransDet(_sSheetName, 0, 1);
            }
            else
            {
                SaveTransDet(_sSheetName, 0, 0, "자료를 가져오는 실패!");
                return;
            }

            // Only the oname cell of the notice row has text; every other cell is DBNull, so the
            // sheet shows one line of text in its first column.
            if(_iAgree == 0)
            {
                DataRow drNewRow = _dtTable.NewRow();
                foreach (DataColumn item in _dtTable.Columns)
                {
                    if (item.ColumnName == "oname")
                    {
                        drNewRow[item.ColumnName] = "The business partner did not consent to data transmission.";
                    }
                    else
                    {
                        drNewRow[item.ColumnName] = DBNull.Value;
                    }
                }
                _dtTable.Rows.Add(drNewRow);
            }
            else
            {
                if (_dtTable.Rows.Count == 0)
                {
                    DataRow drNewRow = _dtTable.NewRow();
                    foreach (DataColumn item in _dtTable.Columns)
                    {
                        if (item.ColumnName == "oname")
                        {
                            drNewRow[item.ColumnName] = "No data found...";
                        }
                        else
                        {
                            drNewRow[item.ColumnName] = DBNull.Value;
                        }
                    }
                    _dtTable.Rows.Add(drNewRow);
                }
            }

            //Column Name 을 바꾸어 준다.
            foreach (DataColumn item in _dtTable.Columns)
            {
                // AddDataTableToSheet writes Namespace, not ColumnName, as the header. Any column
                // not listed here keeps its default Namespace as its header.
                switch (item.ColumnName)
                {
                    case "oname": /*WS name*/
                        item.Namespace = "WS name";
                        break;
                    case "s_year":
                        item.Namespace = "Year";
                        break;
                    case "s_month":
                        item.Namespace = "Month";
                        break;
                    case "s_day":
                        item.Namespace = "Day";
                        break;
                    case "comp_name": /*WS Cust Name*/
                        item.Namespace = "WS Cust Name";
                        break;
                    case "pcode":
                        item.Namespace = "Material";
                        break;
                    case "pnorm": /*Unit size(WS)*/
                        item.Namespace = "Unit size(WS)";
                        break;
                    case "punit": /*UOM(WS)*/
                        item.Namespace = "UOM(WS)";
                        break;
                    case "qty": /*Qty Sold(WS)*/
                        item.Namespace = "Qty Sold(WS)";
                        break;
                    case "tot_amt": /*Actual sales(WS)*/
                        item.Namespace = "Actual sales(WS)";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds per-agency stock totals: SUM of quantities per office and product. The year,
        /// month and day columns come from the end date, not from each stock row, so every row
        /// carries the same date.
        /// </summary>
        private static void SetStockDataTable(bool _B3VersionYn, string _sSheetName, int _iAgree, out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            if (_B3VersionYn == true)
            {
                sSql = "SELECT";
                sSql += " o.comp_name AS oname,";
                // DATE_FORMAT with %Y, %m and %d splits the end date into a four-digit year and a
                // two-digit month and day.
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                // Here pcode is product_m.code2 as stored, not the trimmed hills_product code used
                // in the join condition.
                sSql += " p.code2 AS pcode, p.norm AS pnorm, SUM(s.qty) AS qty";
                sSql += " FROM stock_current AS s";
                sSql += " INNER JOIN";
                sSql += " (";
                sSql += " SELECT p.code, p.code2, h.name, p.norm, p.unit";
                sSql += " FROM product_m AS p";
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')) AS p ON s.pcode = p.code";
                sSql += " INNER JOIN offices AS o ON s.ocode = o.code";
                // This is the only WHERE in the query, so the consent filter has no other
                // condition to join with AND.
                if (_iAgree == 0)
                {
                    sSql += " WHERE s.pcode = -1";
                }
                // Grouping by office and product gives one total per office for each product code.
                sSql += " GROUP BY s.ocode, p.code2, p.name, p.norm, p.unit, o.comp_name";
                sSql += " ORDER BY o.comp_name, p.code2";
            }
            else
            {
                sSql = "SELECT";
                sSql += " o.compname AS oname,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                sSql += " p.code2 AS pcode, p.pnorm, SUM(i.qnt) AS qty";
                sSql += " FROM invn_real AS i";
                sSql += " INNER JOIN";
                sSql += " (SELECT";
                sSql += " p.code, p.norm AS pnorm, p.unit AS punit,";
                sSql += " p.code2 AS code2, h.name AS pname";
                sSql += " FROM product_m AS p";
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')) AS p ON i.pcode = p.code";
                sSql += " INNER JOIN office AS o ON i.ocode = o.code";
                if (_iAgree == 0)
                {
                    sSql += " WHERE i.pcode = '-1'";
                }
                sSql += " GROUP BY p.code2, p.pname, p.pnorm, p.punit, i.ocode, o.compname";
                sSql += " ORDER BY o.compname, p.code2";
            }

            _dtTable = m_db.GetDataTable(sSql, true, false);

            if (_dtTable != null)
            {
                SaveTransDet(_sSheetName, 1, 1);
            }
            else
            {
                SaveTransDet(_sSheetName, 1, 0, "자료를 가져오는 실패!");
                return;
            }

            if (_iAgree == 0)
            {
                DataRow drNewRow = _dtTable.NewRow();
                foreach (DataColumn item in _dtTable.Columns)
                {
                    if (item.ColumnName == "oname")
                    {
                        drNewRow[item.ColumnName] = "The business partner did not consent to data transmission.";
                    }
                    else
                    {
                        drNewRow[item.ColumnName] = DBNull.Value;
                    }
                }
                _dtTable.Rows.Add(drNewRow);
            }
            else
            {
                if (_dtTable.Rows.Count == 0)
                {
                    DataRow drNewRow = _dtTable.NewRow();
                    foreach (DataColumn item in _dtTable.Columns)
                    {
                        if (item.ColumnName == "oname")
                        {
                            drNewRow[item.ColumnName] = "No data found...";
                        }
                        else
                        {
                            drNewRow[item.ColumnName] = DBNull.Value;
                        }
                    }
                    _dtTable.Rows.Add(drNewRow);
                }
            }

            //Column Name 을 바꾸어 준다.
            foreach (DataColumn item in _dtTable.Columns)
            {
                switch (item.ColumnName)
                {
                    case "oname": /*WS name*/
                        item.Namespace = "WS name";
                        break;
                    case "s_year":
                        item.Namespace = "Year";
                        break;
                    case "s_month":
                        item.Namespace = "Month";
                        break;
                    case "s_day":
                        item.Namespace = "Day";
                        break;
                    case "pcode": /*Material*/
                        item.Namespace = "Material";
                        break;
                    case "pnorm": /*Unit size(WS)*/
                        item.Namespace = "Unit size(WS)";
                        break;
                    case "qty":
                        item.Namespace = "Inventory(Unit)";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Builds a per-agency customer list with the same placeholder rows and header labels as
        /// the sales table. It is not limited by the date range, but carries the end date's parts
        /// as a stamp.
        /// </summary>
        private static void SetCustDataTable(bool _B3VersionYn, string _sSheetName, int _iAgree, out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            if (_B3VersionYn == true)
            {
                sSql = "SELECT";
                sSql += " o.comp_name AS oname,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                sSql += " c.comp_alias AS cname_alias,";
                sSql += " c.comp_name AS cname,";
                sSql += " c.ceo_name,";
                sSql += " e.name AS ename,";
                sSql += " c.comp_sn AS comp_sn,";
                sSql += " CONCAT(c.addr_m, ' ', c.addr_d) AS addr";
                sSql += " FROM customers AS c";
                sSql += " INNER JOIN offices AS o ON c.ocode = o.code";
                sSql += " INNER JOIN employees AS e ON c.charge_code = e.code";
                sSql += " WHERE";
                sSql += " c.headofferyn = 1"; //본사단가여부
                sSql += " AND c.biztype IN (1,2)"; //거래처구분 농협(1), 온라인(2)
                // Without consent, the code -1 filter leaves only the column layout, and the
                // notice row is added further down.
                if (_iAgree == 0)
                {
                    sSql += " AND c.code = -1";
                }
                sSql += " ORDER BY o.comp_name, c.comp_name";
            }
            else
            {
                sSql = "SELECT";
                sSql += " o.compname AS oname,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                sSql += " c.compalias AS cname_alias,";
                sSql += " c.compname AS cname,";
                sSql += " c.ceoname AS ceo_name,";
                sSql += " e.name AS ename,";
                sSql += " c.compsn AS comp_sn,";
                sSql += " concat(c.addr1, ' ', c.addr2) AS addr";
                sSql += " FROM customer AS c";
                sSql += " INNER JOIN office AS o ON c.ocode = o.code";
                sSql += " INNER JOIN local_user AS e ON c.charge = e.code";
                sSql += " WHERE";
                sSql += " c.headofferyn = 1";
                sSql += " AND c.part IN (1,2)";
                if (_iAgree == 0)
                {
                    sSql += " AND c.code = '-1'";
                }
                sSql += " ORDER BY o.compname, c.compname";
            }

            _dtTable = m_db.GetDataTable(sSql, true, false);

            if (_dtTable != null)
            {
                SaveTransDet(_sSheetName, 2, 1);
            }
            else
            {
                SaveTransDet(_sSheetName, 2, 0, "자료를 가져오는 실패!");
                return;
            }

            if (_iAgree == 0)
            {
                DataRow drNewRow = _dtTable.NewRow();
                foreach (DataColumn item in _dtTable.Columns)
                {
                    if (item.ColumnName == "oname")
                    {
                        drNewRow[item.ColumnName] = "The business partner did not consent to data transmission.";
                    }
                    else
                    {
                        drNewRow[item.ColumnName] = DBNull.Value;
                    }
                }
                _dtTable.Rows.Add(drNewRow);
            }
            else
            {
                if (_dtTable.Rows.Count == 0)
                {
                    DataRow drNewRow = _dtTable.NewRow();
                    foreach (DataColumn item in _dtTable.Columns)
                    {
                        if (item.ColumnName == "oname")
                        {
                            drNewRow[item.ColumnName] = "No data found...";
                        }
                        else
                        {
                            drNewRow[item.ColumnName] = DBNull.Value;
                        }
                    }
                    _dtTable.Rows.Add(drNewRow);
                }
            }

            //Column Name 을 바꾸어 준다.
            foreach (DataColumn item in _dtTable.Columns)
            {
                switch (item.ColumnName)
                {
                    case "oname": /*WS name*/
                        item.Namespace = "WS name";
                        break;
                    case "s_year":
                        item.Namespace = "Year";
                        break;
                    case "s_month":
                        item.Namespace = "Month";
                        break;
                    case "s_day":
                        item.Namespace = "Day";
                        break;
                    case "cname_alias":
                        item.Namespace = "WS Cust Name(Abbreviation)";
                        break;
                    case "cname":
                        item.Namespace = "WS Cust Name(Business name)";
                        break;
                    case "ceo_name":
                        item.Namespace = "Representative";
                        break;
                    case "ename":
                        item.Namespace = "Manager";
                        break;
                    case "comp_sn":
                        item.Namespace = "Business registration number";
                        break;
                    case "addr":
                        item.Namespace = "Address";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gets the sales column layout from GVar.Db. The filter on midx -1 is meant to keep the
        /// result to its columns, which receive the agency rows copied in the loop.
        /// </summary>
        private static void SetSaleDataTableBase(out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            sSql = "SELECT";
            sSql += " o.comp_name AS oname,";
            sSql += " DATE_FORMAT(m.dealdate, '%Y') AS s_year,";
            sSql += " DATE_FORMAT(m.dealdate, '%m') AS s_month,";
            sSql += " DATE_FORMAT(m.dealdate, '%d') AS s_day,";
            sSql += " c.code1 AS ccode1,";
            // The placeholder channel column makes this layout match the _Combine sales query,
            // which adds hills_channel_nm under the same flag.
            if(m_bChannelYn) { 
                sSql += " '' AS hills_channel_nm,";
            }
            sSql += " c.comp_name,";
            sSql += " h.code AS pcode, p.norm AS pnorm, p.unit AS punit, d.qty, d.tot_amt";
            sSql += " FROM sale_m AS m";
            sSql += " INNER JOIN sale_d AS d ON m.midx = d.midx";
            sSql += " INNER JOIN product_m AS p ON p.code = d.pcode";
            sSql += " INNER JOIN customers AS c ON m.ccode = c.code";
            sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')"; //사용자코드 
            sSql += " INNER JOIN offices AS o ON m.ocode = o.code";
            sSql += " WHERE";
            // Because of this filter, the table serves only as a column layout; the -1 literal is
            // fixed and uses no input.
            sSql += " m.midx = -1";
            sSql += " ORDER BY o.comp_name, m.dealdate, d.seq";

            // Runs on the main database, not on an agency; the result is used without a null
            // check, so a failed query would throw at the loop below.
            _dtTable = GVar.Db.GetDataTable(sSql, true, false);

            //Column Name 을 바꾸어 준다.
            foreach (DataColumn item in _dtTable.Columns)
            {
                switch (item.ColumnName)
                {
                    case "oname": /*WS name*/
                        item.Namespace = "WS name";
                        break;
                    case "s_year":
                        item.Namespace = "Year";
                        break;
                    case "s_month":
                        item.Namespace = "Month";
                        break;
                    case "s_day":
                        item.Namespace = "Day";
                        break;
                    case "ccode1":
                        item.Namespace = "WS Cust Code";
                        break;
                    case "hills_channel_nm":
                        item.Namespace = "Channel Update";
                        break;
                    case "comp_name": /*WS Cust Name*/
                        item.Namespace = "WS Cust Name";
                        break;
                    case "pcode":
                        item.Namespace = "Material";
                        break;
                    case "pnorm": /*Unit size(WS)*/
                        item.Namespace = "Unit size(WS)";
                        break;
                    case "punit": /*UOM(WS)*/
                        item.Namespace = "UOM(WS)";
                        break;
                    case "qty": /*Qty Sold(WS)*/
                        item.Namespace = "Qty Sold(WS)";
                        break;
                    case "tot_amt": /*Actual sales(WS)*/
                        item.Namespace = "Actual sales(WS)";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gives the stock layout; its columns (oname, date parts, pcode, pnorm, qty) match those
        /// of SetStockDataTable_Combine.
        /// </summary>
        private static void SetStockDataTableBase(out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            sSql = "SELECT";
            sSql += " o.comp_name AS oname,";
            sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
            sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
            sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
            sSql += " p.code2 AS pcode, p.norm AS pnorm, SUM(s.qty) AS qty";
            sSql += " FROM stock_current AS s";
            sSql += " INNER JOIN";
            sSql += " (";
            sSql += " SELECT p.code, p.code2, h.name, p.norm, p.unit";
            sSql += " FROM product_m AS p";
            sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')) AS p ON s.pcode = p.code";
            sSql += " INNER JOIN offices AS o ON s.ocode = o.code";
            sSql += " WHERE s.pcode = -1";
            sSql += " GROUP BY s.ocode, p.code2, p.name, p.norm, p.unit, o.comp_name";
            sSql += " ORDER BY o.comp_name, p.code2";

            // Same as the sales layout: it uses the main database and the -1 filter, and its
            // result has no null check.
            _dtTable = GVar.Db.GetDataTable(sSql, true, false);

            //Column Name 을 바꾸어 준다.
            foreach (DataColumn item in _dtTable.Columns)
            {
                switch (item.ColumnName)
                {
                    case "oname": /*WS name*/
                        item.Namespace = "WS name";
                        break;
                    case "s_year":
                        item.Namespace = "Year";
                        break;
                    case "s_month":
                        item.Namespace = "Month";
                        break;
                    case "s_day":
                        item.Namespace = "Day";
                        break;
                    case "pcode": /*Material*/
                        item.Namespace = "Material";
                        break;
                    case "pnorm": /*Unit size(WS)*/
                        item.Namespace = "Unit size(WS)";
                        break;
                    case "qty":
                        item.Namespace = "Inventory(Unit)";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Gives the customer layout; ccode1 and the optional channel column match
        /// SetCustDataTable_Combine, whose rows are copied into it by column name.
        /// </summary>
        private static void SetCustDataTableBase(out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            sSql = "SELECT";
            sSql += " o.comp_name AS oname,";
            sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
            sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
            sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
            // The trailing space in this piece is harmless; the next piece starts with its own
            // space.
            sSql += " c.code1 AS ccode1, ";
            if (m_bChannelYn)
            {
                sSql += " '' AS hills_channel_nm,";
            }
            sSql += " c.comp_alias AS cname_alias,";
            sSql += " c.comp_name AS cname,";
            sSql += " c.ceo_name,";
            sSql += " e.name AS ename,";
            sSql += " c.comp_sn AS comp_sn,";
            sSql += " CONCAT(c.addr_m, ' ', c.addr_d) AS addr";
            sSql += " FROM customers AS c";
            sSql += " INNER JOIN offices AS o ON c.ocode = o.code";
            sSql += " INNER JOIN employees AS e ON c.charge_code = e.code";
            sSql += " WHERE";
            sSql += " c.biztype IN (1,2)"; //거래처구분 농협(1), 온라인(2)
            sSql += " AND c.code = -1";
            sSql += " ORDER BY o.comp_name, c.comp_name";

            _dtTable = GVar.Db.GetDataTable(sSql, true, false);

            //Column Name 을 바꾸어 준다.
            foreach (DataColumn item in _dtTable.Columns)
            {
                switch (item.ColumnName)
                {
                    case "oname": /*WS name*/
                        item.Namespace = "WS name";
                        break;
                    case "s_year":
                        item.Namespace = "Year";
                        break;
                    case "s_month":
                        item.Namespace = "Month";
                        break;
                    case "s_day":
                        item.Namespace = "Day";
                        break;
                    case "ccode1":
                        item.Namespace = "WS Cust Code";
                        break;
                    case "hills_channel_nm":
                        item.Namespace = "Channel Update";
                        break;
                    case "cname_alias":
                        item.Namespace = "WS Cust Name(Abbreviation)";
                        break;
                    case "cname":
                        item.Namespace = "WS Cust Name(Business name)";
                        break;
                    case "ceo_name":
                        item.Namespace = "Representative";
                        break;
                    case "ename":
                        item.Namespace = "WS sales reps";
                        break;
                    case "comp_sn":
                        item.Namespace = "Business registration number";
                        break;
                    case "addr":
                        item.Namespace = "Address";
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Writes one DataTable as a new sheet: a gray header row from the Namespace labels, then
        /// the data from row 2. It then deletes every other sheet in the workbook.
        /// </summary>
        private static void AddDataTableToSheet(Excel.Workbook workbook, DataTable dataTable, string _sSheetName)
        {
            // Adds one worksheet; the blank sheets that came with the new workbook are deleted at
            // the end of this method.
            Excel.Worksheet worksheet = (Excel.Worksheet)workbook.Sheets.Add(Missing.Value, Missing.Value, 1, Excel.XlSheetType.xlWorksheet);
            worksheet.Name = _sSheetName;

            // Write Column header names to the first row
            for (int col = 0; col < dataTable.Columns.Count; col++)
            {
                // Excel cells are 1-based, so table column 0 goes to column 1. For example, a
                // table with 10 columns fills headers A1 to J1.
                worksheet.Cells[1, col + 1] = dataTable.Columns[col].Namespace;
                // Change column header back color style
                worksheet.Cells[1, col + 1].Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightGray);
            }

            // Write DataTable data to sheet
            int rowCount = dataTable.Rows.Count;
            int colCount = dataTable.Columns.Count;
            // Collects all values in one 2-D array so the data range is written with a single
            // Value2 call instead of one COM call per cell.
            object[,] valueArray = new object[rowCount, colCount];

            for (int row = 0; row < rowCount; row++)
            {
                for (int col = 0; col < colCount; col++)
                {
                    valueArray[row, col] = dataTable.Rows[row][col];
                }
            }

            // The data range starts at row 2, under the header. For example, 3 rows by 10 columns
            // gives A2 to J4. With zero rows, as when no agency consents, there is no data range
            // and only the header row is written.
            if (rowCount > 0)
            {
                Excel.Range c1 = worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[rowCount + 1, colCount]];

                // Number value convert to text...
                for (int col = 0; col < colCount; col++)
                {
                    if (dataTable.Columns[col].DataType == typeof(System.Int32))
                    {
                        // Formats are set on the data range before Value2 is written, so Int32
                        // columns show whole numbers and string columns are kept as text.
                        c1.Columns[col + 1].NumberFormat = "0";
                    }
                    else if (dataTable.Columns[col].DataType == typeof(System.Decimal))
                    {
                        // Decimal and Double columns get thousands separators and no shown
                        // decimals; a value of 1234.5 is displayed as 1,235.
                        c1.Columns[col + 1].NumberFormat = "#,##0";
                    }
                    else if (dataTable.Columns[col].DataType == typeof(System.Double))
                    {
                        c1.Columns[col + 1].NumberFormat = "#,##0";
                    }
                    else if (dataTable.Columns[col].DataType == typeof(System.String))
                    {
                        // The text format "@" keeps string values, such as codes with leading
                        // zeros, as they are instead of turning them into numbers.
                        c1.Columns[col + 1].NumberFormat = "@";
                    }
                }

                // The array's size is rowCount by colCount, which matches the range c1, so each
                // value lands in its own cell.
                c1.Value2 = valueArray;
            }

            // AutoFit on the header cells' entire columns sizes each column to its widest cell,
            // header or data.
            Excel.Range c2 = worksheet.Range[worksheet.Cells[1, 1], worksheet.Cells[1, dataTable.Columns.Count]];
            c2.EntireColumn.AutoFit();//Set Auto Size

            // Remove the other sheets
            foreach (Excel.Worksheet sheet in workbook.Sheets)
            {
                // Keeps only the sheet just added. Any other sheet with a different name is
                // deleted without a prompt, because DisplayAlerts is false.
                if (sheet.Name != _sSheetName)
                {
                    sheet.Delete();
                }
            }
        }

        // -------------------------------------------------------------------------------------------------
        private static bool DB_Open(DataRow _nRow)
        {
            // The stored password is encrypted; an empty setting falls back to a built-in
            // encrypted default.
            string sPwd = Properties.Settings.Default.DB_PASSWD;
            if (sPwd == string.Empty) { sPwd = "<ENCRYPTED_DB_PASSWORD>"; }
            // Decrypts with AES-128 using the shared key; the same password serves every agency
            // database.
            sPwd = Crypto.DecryptAES128(sPwd, GVar.CRYPT_KEY);

            // The login name is the agency id with "_gr" added. A command timeout of 0 lets the
            // long export queries run with no time limit. Returns false when the connection cannot
            // be opened.
            if (m_db.OpenDB(_nRow["agency_dbip"].ToString(), _nRow["agency_dbname"].ToString(), _nRow["agency_id"].ToString() + "_gr", sPwd, ";allow user variables=true;CharSet=utf8;default command timeout=0;") == false) { return false; }
            return true;
        }
        // -------------------------------------------------------------------------------------------------
        private static void DB_Close()
        {
            // Errors are swallowed because this runs before the first open and in the finally
            // block, where a close failure must not stop the loop or replace an exception already
            // being thrown.
            try { m_db.CloseDB(true); }
            catch (Exception) { /* ignored */ }
        }

        /// <summary>
        /// Inserts one log row into the transfer detail table on the main database. _iExcelType is
        /// 0 for sales, 1 for stock and 2 for customers, and _iSuccYn is 1 for success or 0 for
        /// failure.
        /// </summary>
        private static void SaveTransDet(string _sAgencyName, int _iExcelType, int _iSuccYn, string _sFalseMsg = "")
        {
            DataRow drData = null;
            // The empty table gives a row with the detail table's columns; the named columns below
            // must exist in it.
            TableBase tb = new TransDetTable(GVar.Db);

            var dt = GVar.Db.GetEmptyDataTable(tb.TableName);
            drData = tb.GetNewRow(dt);

            // Every row of a run uses the same m_iTransKey, so DelTransKeyDet can remove them all
            // together on the next run.
            drData["midx"] = m_iTransKey;
            drData["agency_name"] = _sAgencyName;
            drData["exceltype"] = _iExcelType;
            drData["succyn"] = _iSuccYn;
            drData["falsemsg"] = _sFalseMsg;

            // If validation fails, the row is dropped with no error and the export goes on.
            if (tb.IsValidInput(SaveMode.ADDNEW, drData) == false) { return; }
            tb.InsertRow(drData, true);
        }

        /// <summary>
        /// Prepares a value for a single-quoted MySQL literal: backslashes are doubled first, then
        /// quotes. For example, O'Neil becomes O''Neil.
        /// </summary>
        private static string EscSql(string _sValue)
        {
            // Null becomes an empty string, so a missing date gives an empty literal instead of an
            // exception.
            if (_sValue == null) { return string.Empty; }
            return _sValue.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Builds the merged sales rows for one agency. oname holds the given sheet name, not the
        /// office name, and ccode1 holds the alias followed by the customer code. Placeholder rows
        /// and header labels come from the layout table instead.
        /// </summary>
        private static void SetSaleDataTable_Combine(bool _B3VersionYn, string _sCustKey, string _sSheetName, out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            if (_B3VersionYn == true)
            {
                sSql = "SELECT";
                // Every row of this agency gets the same WS name, taken from the agency row, so
                // rows from different agencies can be told apart in the merged sheet.
                sSql += " '" + EscSql(_sSheetName) + "' AS oname,";
                sSql += " DATE_FORMAT(m.dealdate, '%Y') AS s_year,";
                sSql += " DATE_FORMAT(m.dealdate, '%m') AS s_month,";
                sSql += " DATE_FORMAT(m.dealdate, '%d') AS s_day,";
                // The prefix keeps customer codes from different agencies distinct; for example,
                // alias "AB" with code "1001" gives "AB1001". The newer schema uses code1 and the
                // older one uses code.
                sSql += " CONCAT('" + EscSql(_sCustKey) + "', c.code1) AS ccode1,";
                if (m_bChannelYn)
                {
                    // Maps the channel number to its label: 0 and any value outside 1 to 5 give an
                    // empty string.
                    sSql += " CASE WHEN c.hills_channel = 0 THEN ''"; //전체 빈값 추가
                    sSql += " WHEN c.hills_channel = 1 THEN 'Vet (B&M)'"; //1
                    sSql += " WHEN c.hills_channel = 2 THEN 'Pet'"; //2
                    sSql += " WHEN c.hills_channel = 3 THEN 'Breeder'"; //3
                    sSql += " WHEN c.hills_channel = 4 THEN 'Vet (eTailers)'"; //4
                    sSql += " WHEN c.hills_channel = 5 THEN 'Not Hills'"; //5
                    sSql += " ELSE '' END AS hills_channel_nm,";
                }
                sSql += " c.comp_name,";
                sSql += " h.code AS pcode, p.norm AS pnorm, p.unit AS punit, d.qty, d.tot_amt";
                sSql += " FROM sale_m AS m";
                sSql += " INNER JOIN sale_d AS d ON m.midx = d.midx";
                sSql += " INNER JOIN product_m AS p ON p.code = d.pcode";
                sSql += " INNER JOIN customers AS c ON m.ccode = c.code";
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')"; //사용자코드 
                sSql += " INNER JOIN offices AS o ON m.ocode = o.code";
                sSql += " WHERE";
                sSql += " m.dealdate BETWEEN '" + EscSql(m_sStartDate) + "' AND '" + EscSql(m_sEndDate) + "'";
                sSql += " ORDER BY o.comp_name, m.dealdate, d.seq";
            }
            else
            {
                sSql = "SELECT";
                sSql += " '" + EscSql(_sSheetName) + "' AS oname,";
                sSql += " DATE_FORMAT(s.dealdate, '%Y') AS s_year,";
                sSql += " DATE_FORMAT(s.dealdate, '%m') AS s_month,";
                sSql += " DATE_FORMAT(s.dealdate, '%d') AS s_day,";
                sSql += " CONCAT('" + EscSql(_sCustKey) + "', c.code) AS ccode1,";
                if (m_bChannelYn)
                {
                    sSql += " CASE WHEN c.hills_channel = 0 THEN ''"; //전체 빈값 추가
                    sSql += " WHEN c.hills_channel = 1 THEN 'Vet (B&M)'"; //1
                    sSql += " WHEN c.hills_channel = 2 THEN 'Pet'"; //2
                    sSql += " WHEN c.hills_channel = 3 THEN 'Breeder'"; //3
                    sSql += " WHEN c.hills_channel = 4 THEN 'Vet (eTailers)'"; //4
                    sSql += " WHEN c.hills_channel = 5 THEN 'Not Hills'"; //5
                    sSql += " ELSE '' END AS hills_channel_nm,";
                }
                // Converts the older schema's name column to UTF8, so that names from both schemas
                // reach the shared layout table in one character set.
                sSql += " CONVERT(c.compname USING UTF8) AS comp_name,";
                sSql += " p.code1 AS pcode, p.pnorm, p.punit, s.qnt AS qty, s.total as tot_amt";
                sSql += " FROM sale AS s";
                sSql += " INNER JOIN";
                sSql += " (SELECT";
                sSql += " p.code, p.norm AS pnorm, p.unit AS punit,";
                sSql += " h.code AS code1, h.name AS pname";
                sSql += " FROM product_m AS p";
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')) AS p ON s.pcode = p.code";
                sSql += " INNER JOIN customer AS c ON s.ccode = c.code";
                sSql += " INNER JOIN office AS o ON s.ocode = o.code";
                sSql += " WHERE";
                sSql += " s.dealdate BETWEEN '" + EscSql(m_sStartDate) + "' AND '" + EscSql(m_sEndDate) + "'";
                sSql += " ORDER BY o.compname, s.dealdate, s.code";
            }

            // On failure the out table stays null; the caller checks for null and copies nothing
            // for this agency.
            _dtTable = m_db.GetDataTable(sSql, true, false);

            if (_dtTable != null)
            {
                SaveTransDet(_sSheetName, 0, 1);
            }
            else
            {
                SaveTransDet(_sSheetName, 0, 0, "자료를 가져오는 실패!");
                return;
            }
        }

        /// <summary>
        /// Builds merged stock totals for one agency. Unlike SetStockDataTable, it groups by
        /// product only, so each product code gets a single sum across all the agency's offices.
        /// </summary>
        private static void SetStockDataTable_Combine(bool _B3VersionYn, string _sSheetName, out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            if (_B3VersionYn == true)
            {
                sSql = "SELECT";
                sSql += " '" + EscSql(_sSheetName) + "' AS oname,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                sSql += " p.code2 AS pcode, p.norm AS pnorm, SUM(s.qty) AS qty";
                sSql += " FROM stock_current AS s";
                sSql += " INNER JOIN";
                sSql += " (";
                sSql += " SELECT p.code, p.code2, h.name, p.norm, p.unit";
                sSql += " FROM product_m AS p";
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')) AS p ON s.pcode = p.code";
                sSql += " INNER JOIN offices AS o ON s.ocode = o.code";
                // Office is left out of the grouping on purpose, giving one row per product for
                // this agency; the join to offices still drops stock rows whose office code has no
                // match.
                sSql += " GROUP BY p.code2, p.name, p.norm, p.unit";
                sSql += " ORDER BY p.code2";
            }
            else
            {
                sSql = "SELECT";
                sSql += " '" + EscSql(_sSheetName) + "' AS oname,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                sSql += " p.code2 AS pcode, p.pnorm, SUM(i.qnt) AS qty";
                sSql += " FROM invn_real AS i";
                sSql += " INNER JOIN";
                sSql += " (SELECT";
                sSql += " p.code, p.norm AS pnorm, p.unit AS punit,";
                sSql += " p.code2 AS code2, h.name AS pname";
                sSql += " FROM product_m AS p";
                sSql += " INNER JOIN hills_product AS h ON (TRIM(REPLACE(REPLACE(p.code2, '\r', ''), '\n', '')) = h.code AND h.code <> '')) AS p ON i.pcode = p.code";
                sSql += " INNER JOIN office AS o ON i.ocode = o.code";
                // In the older schema, quantities from invn_real are likewise summed per product
                // across all of the agency's offices.
                sSql += " GROUP BY p.code2, p.pname, p.pnorm, p.punit";
                sSql += " ORDER BY p.code2";
            }

            _dtTable = m_db.GetDataTable(sSql, true, false);

            if (_dtTable != null)
            {
                SaveTransDet(_sSheetName, 1, 1);
            }
            else
            {
                SaveTransDet(_sSheetName, 1, 0, "자료를 가져오는 실패!");
                return;
            }
        }

        /// <summary>
        /// Builds the merged customer rows for one agency: head-office customers of type 1 or 2,
        /// each code prefixed with the alias, and oname set to the given sheet name.
        /// </summary>
        private static void SetCustDataTable_Combine(bool _B3VersionYn, string _sCustKey, string _sSheetName, out DataTable _dtTable)
        {
            _dtTable = null;

            string sSql = string.Empty;

            if (_B3VersionYn == true)
            {
                sSql = "SELECT";
                sSql += " '" + EscSql(_sSheetName) + "' AS oname,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                // Uses the same alias-plus-code rule as the sales query, so the same customer has
                // the same ccode1 in both files.
                sSql += " CONCAT('" + EscSql(_sCustKey) + "', c.code1) AS ccode1,";
                if (m_bChannelYn)
                {
                    sSql += " CASE WHEN c.hills_channel = 0 THEN ''"; //전체 빈값 추가
                    sSql += " WHEN c.hills_channel = 1 THEN 'Vet (B&M)'"; //1
                    sSql += " WHEN c.hills_channel = 2 THEN 'Pet'"; //2
                    sSql += " WHEN c.hills_channel = 3 THEN 'Breeder'"; //3
                    sSql += " WHEN c.hills_channel = 4 THEN 'Vet (eTailers)'"; //4
                    sSql += " WHEN c.hills_channel = 5 THEN 'Not Hills'"; //5
                    sSql += " ELSE '' END AS hills_channel_nm,";
                }
                sSql += " c.comp_alias AS cname_alias,";
                sSql += " c.comp_name AS cname,";
                sSql += " c.ceo_name,";
                sSql += " e.name AS ename,";
                sSql += " c.comp_sn AS comp_sn,";
                sSql += " CONCAT(c.addr_m, ' ', c.addr_d) AS addr";
                sSql += " FROM customers AS c";
                sSql += " INNER JOIN offices AS o ON c.ocode = o.code";
                sSql += " INNER JOIN employees AS e ON c.charge_code = e.code";
                sSql += " WHERE";
                sSql += " c.headofferyn = 1";
                sSql += " AND c.biztype IN (1,2)";
                sSql += " ORDER BY o.comp_name, c.comp_name";
            }
            else
            {
                sSql = "SELECT";
                sSql += " '" + EscSql(_sSheetName) + "' AS oname,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%Y') AS s_year,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%m') AS s_month,";
                sSql += " DATE_FORMAT('" + EscSql(m_sEndDate) + "', '%d') AS s_day,";
                sSql += " CONCAT('" + EscSql(_sCustKey) + "', c.code) AS ccode1,";
                if (m_bChannelYn)
                {
                    sSql += " CASE WHEN c.hills_channel = 0 THEN ''"; //전체 빈값 추가
                    sSql += " WHEN c.hills_channel = 1 THEN 'Vet (B&M)'"; //1
                    sSql += " WHEN c.hills_channel = 2 THEN 'Pet'"; //2
                    sSql += " WHEN c.hills_channel = 3 THEN 'Breeder'"; //3
                    sSql += " WHEN c.hills_channel = 4 THEN 'Vet (eTailers)'"; //4
                    sSql += " WHEN c.hills_channel = 5 THEN 'Not Hills'"; //5
                    sSql += " ELSE '' END AS hills_channel_nm,";
                }
                // Like the sales query, the older schema's names are converted to UTF8 before they
                // are copied into the shared layout table.
                sSql += " CONVERT(c.compalias USING UTF8) AS cname_alias,";
                sSql += " CONVERT(c.compname USING UTF8) AS cname,";
                sSql += " c.ceoname AS ceo_name,";
                sSql += " e.name AS ename,";
                sSql += " c.compsn AS comp_sn,";
                sSql += " concat(c.addr1, ' ', c.addr2) AS addr";
                sSql += " FROM customer AS c";
                sSql += " INNER JOIN office AS o ON c.ocode = o.code";
                sSql += " INNER JOIN local_user AS e ON c.charge = e.code";
                sSql += " WHERE";
                sSql += " c.headofferyn = 1";
                sSql += " AND c.part IN (1,2)";
                sSql += " ORDER BY o.compname, c.compname";
            }

            _dtTable = m_db.GetDataTable(sSql, true, false);

            if (_dtTable != null)
            {
                SaveTransDet(_sSheetName, 2, 1);
            }
            else
            {
                SaveTransDet(_sSheetName, 2, 0, "자료를 가져오는 실패!");
                return;
            }
        }
    }
}

using System;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using Microsoft.Win32;
using DevExpress.Xpf.Grid;
using MjLib;
using MjWpfControls;
// EXCEL 출력
using Excel = Microsoft.Office.Interop.Excel;

namespace ELVONIX
{
    public static class GMod
    {
        #region 사용자 설정

        public static IConfigManager GetUserConfig(string _formName)
        {
            return new ConfigManager(_formName);
        }

        public static IConfigManager GetUserGridConfig(string _id)
        {
            return new ConfigManager(_id + "_Grid");
        }

        #endregion

        #region 창 공통처리

        /// <summary>
        /// Restores the window's size and place kept in the config; false only when that fails.
        /// </summary>
        public static bool WindowLoadedCommon(Window _window, IConfigManager _cfg)
        {
            try
            {
                string sBounds = _cfg.GetValue("WindowBounds", string.Empty);
                if (sBounds == string.Empty) { return true; }

                Rect rcBounds = Rect.Parse(sBounds);
                if (rcBounds.IsEmpty) { return true; }

                _window.Left = rcBounds.Left;
                _window.Top = rcBounds.Top;
                _window.Width = rcBounds.Width;
                _window.Height = rcBounds.Height;
            }
            catch (Exception ex)
            {
                ExceptionCommon(ex, true);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Keeps the window's size and place (its normal bounds, also when maximized).
        /// </summary>
        public static void WindowClosingCommon(Window _window, IConfigManager _cfg)
        {
            _cfg.SetValue("WindowBounds", _window.RestoreBounds.ToString(CultureInfo.InvariantCulture));
        }

        public static void ExceptionCommon(Exception _ex, bool _isShowMessage)
        {
            Trace.TraceError(_ex.ToString());

            if (_isShowMessage)
            {
                MessageBox.Show(_ex.Message, "오류");
            }
        }

        #endregion

        #region 엑셀

        /// <summary>
        /// The ACE OLE DB 12.0 connection string for an Excel file; the first row is a header and
        /// mixed columns are read as text (IMEX=1).
        /// </summary>
        public static string GetExcelConnectString(string _path)
        {
            return "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + _path + ";Extended Properties=\"Excel 12.0;HDR=YES;IMEX=1\"";
        }

        /// <summary>
        /// Asks for a file and writes the grid's column headers and rows to it as .xlsx.
        /// </summary>
        public static void ExportToExcel(MjDataGrid _grid)
        {
            DataTable dtTable = _grid.ItemsSource as DataTable;
            if (dtTable == null) { return; }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.DefaultExt = ".xlsx";
            saveFileDialog.Filter = "Excel file|*.xlsx";
            if (saveFileDialog.ShowDialog() != true) { return; }

            Excel.Application excelApp = null;
            Excel.Workbook workbook = null;
            try
            {
                excelApp = new Excel.Application();
                workbook = excelApp.Workbooks.Add();
                Excel.Worksheet worksheet = null;
                foreach (Excel.Worksheet sheet in workbook.Sheets)
                {
                    worksheet = sheet;
                    break;
                }

                int rowCount = dtTable.Rows.Count;
                int colCount = _grid.Columns.Count;
                object[,] valueArray = new object[rowCount, colCount];

                for (int col = 0; col < colCount; col++)
                {
                    GridColumn column = _grid.Columns[col];
                    worksheet.Cells[1, col + 1] = column.Header;

                    // Columns without a field in the table (unbound ones) stay blank.
                    if (!dtTable.Columns.Contains(column.FieldName)) { continue; }
                    for (int row = 0; row < rowCount; row++)
                    {
                        valueArray[row, col] = dtTable.Rows[row][column.FieldName];
                    }
                }

                Excel.Range c1 = worksheet.Range[worksheet.Cells[2, 1], worksheet.Cells[rowCount + 1, colCount]];
                c1.Value2 = valueArray;
                worksheet.Range[worksheet.Cells[1, 1], worksheet.Cells[1, colCount]].EntireColumn.AutoFit();

                workbook.SaveAs(saveFileDialog.FileName);
            }
            catch (Exception ex)
            {
                ExceptionCommon(ex, true);
            }
            finally
            {
                // Closed and quit also when filling or saving fails, so no Excel process is left.
                if (workbook != null) { workbook.Close(false); }
                if (excelApp != null) { excelApp.Quit(); }
            }
        }

        #endregion
    }
}

// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public class Workbook
    {
        private readonly XLWorkbook m_xlWorkbook = new XLWorkbook();

        internal Workbook()
        {
            m_xlWorkbook.AddWorksheet("Sheet1");
        }

        public Sheets Sheets
        {
            get { return new Sheets(m_xlWorkbook); }
        }

        /// <summary>
        /// Writes the workbook as .xlsx to the path as given; every other argument is ignored.
        /// </summary>
        public void SaveAs(object _oFilename, object _oFileFormat = null, object _oPassword = null,
            object _oWriteResPassword = null, object _oReadOnlyRecommended = null, object _oCreateBackup = null,
            XlSaveAsAccessMode _eAccessMode = XlSaveAsAccessMode.xlNoChange, object _oConflictResolution = null,
            object _oAddToMru = null, object _oTextCodepage = null, object _oTextVisualLayout = null, object _oLocal = null)
        {
            m_xlWorkbook.SaveAs((string)_oFilename);
        }

        /// <summary>
        /// Ends the workbook; the callers have saved it already, so _oSaveChanges is ignored.
        /// </summary>
        public void Close(object _oSaveChanges = null)
        {
            m_xlWorkbook.Dispose();
        }
    }
}

// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.

namespace Microsoft.Office.Interop.Excel
{
    // Values as in Excel's type library.
    public enum XlSheetType
    {
        xlWorksheet = -4167
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }
}

// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.

namespace Microsoft.Office.Interop.Excel
{
    public class Workbooks
    {
        /// <summary>
        /// A new workbook holding one default sheet "Sheet1", as Excel makes it. The template is
        /// ignored.
        /// </summary>
        public Workbook Add(object _oTemplate = null)
        {
            return new Workbook();
        }
    }
}

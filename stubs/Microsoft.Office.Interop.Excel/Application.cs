// Stands in for Microsoft.Office.Interop.Excel (only the members called): writes real .xlsx
// through ClosedXML. A Windows build with Office installed references the real interop instead.

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// The Excel instance. There is no process behind it: Quit has nothing to end.
    /// </summary>
    public class Application
    {
        private readonly Workbooks m_Workbooks = new Workbooks();

        /// <summary>Kept only for callers; no dialog is ever shown.</summary>
        public bool DisplayAlerts { get; set; }

        public Workbooks Workbooks
        {
            get { return m_Workbooks; }
        }

        public void Quit()
        {
        }
    }
}

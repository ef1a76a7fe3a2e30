// Stands in for the DevExpress WPF grid, which no package registry here serves. A Windows build
// with DevExpress installed references the real DevExpress assemblies instead.
namespace DevExpress.Data
{
    /// <summary>
    /// Bound: the column shows its field. Any other value: GridControl.CustomUnboundColumnData
    /// supplies the cell value.
    /// </summary>
    public enum UnboundColumnType
    {
        Bound, String
    }
}

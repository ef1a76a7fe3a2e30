// Stands in for the DevExpress WPF grid, which no package registry here serves. A Windows build
// with DevExpress installed references the real DevExpress assemblies instead.
namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A column of a GridControl; everything it does comes from ColumnBase.
    /// </summary>
    public class GridColumn : ColumnBase
    {
    }
}

// Stands in for the DevExpress WPF grid, which no package registry here serves. A Windows build
// with DevExpress installed references the real DevExpress assemblies instead.
using System.Collections.ObjectModel;
using System.Linq;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// The columns of a GridControl, also found by field name.
    /// </summary>
    public class GridColumnCollection : ObservableCollection<GridColumn>
    {
        // The column of the field, or null when no column shows it.
        public GridColumn this[string _fieldName]
        {
            get { return this.FirstOrDefault(col => col.FieldName == _fieldName); }
        }
    }
}

// Stands in for the DevExpress WPF grid, which no package registry here serves. A Windows build
// with DevExpress installed references the real DevExpress assemblies instead.
namespace DevExpress.Utils
{
    /// <summary>
    /// A three-state flag: Default leaves the decision to the owner (a column follows its view).
    /// </summary>
    public enum DefaultBoolean
    {
        Default, True, False
    }
}

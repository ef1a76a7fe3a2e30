using System.Windows.Controls;

namespace MjWpfControls
{
    /// <summary>
    /// The project's combo box; a plain ComboBox for now.
    /// </summary>
    public class MjComboBox : ComboBox
    {
    }
}

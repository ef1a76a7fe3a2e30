using System.Windows;
using System.Windows.Controls;

namespace MjWpfForms
{
    /// <summary>
    /// A small non-modal "please wait" window, shown as soon as it is created; Close ends it.
    /// </summary>
    public class WaitDialog : Window
    {
        public WaitDialog(Window _owner, string _message)
        {
            this.SizeToContent = SizeToContent.WidthAndHeight;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.ToolWindow;
            this.ShowInTaskbar = false;
            this.Content = new TextBlock { Text = _message, Margin = new Thickness(24, 16, 24, 16), MinWidth = 200 };

            DialogUtil.ShowOver(this, _owner);
        }
    }
}

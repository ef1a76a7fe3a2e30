using System;
using System.Windows;
using System.Windows.Controls;

namespace MjWpfForms
{
    /// <summary>
    /// A small non-modal window with a caption and a progress bar, for work that runs on the UI
    /// thread: Show, Increase once per step, Close.
    /// </summary>
    public class ProgressDialog : Window
    {
        private readonly TextBlock m_txtCaption = new TextBlock { Margin = new Thickness(0, 0, 0, 8) };
        private readonly ProgressBar m_progressBar = new ProgressBar { Height = 18 };

        public ProgressDialog()
        {
            this.Width = 360;
            this.SizeToContent = SizeToContent.Height;
            this.ResizeMode = ResizeMode.NoResize;
            this.WindowStyle = WindowStyle.ToolWindow;
            this.ShowInTaskbar = false;

            StackPanel pnlBack = new StackPanel { Margin = new Thickness(12) };
            pnlBack.Children.Add(m_txtCaption);
            pnlBack.Children.Add(m_progressBar);
            this.Content = pnlBack;
        }

        // Shows the dialog over _owner (which may be null) for _max steps.
        public void Show(Window _owner, string _caption, int _max)
        {
            this.Title = _caption;
            m_txtCaption.Text = _caption;
            m_progressBar.Maximum = Math.Max(_max, 1);
            m_progressBar.Value = 0;
            DialogUtil.ShowOver(this, _owner);
        }

        public void Increase()
        {
            m_progressBar.Value++;
            DialogUtil.Render(this);
        }
    }
}

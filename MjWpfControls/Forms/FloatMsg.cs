using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace MjWpfForms
{
    /// <summary>
    /// A short message shown over a window that closes by itself.
    /// </summary>
    public static class FloatMsg
    {
        private static readonly TimeSpan s_showTime = TimeSpan.FromSeconds(1.5);

        /// <summary>
        /// Shows _message centred over _window (over the screen when _window is null) without
        /// taking the focus.
        /// </summary>
        public static void Show(string _message, Window _window)
        {
            Window wndMsg = new Window
            {
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Background = Brushes.Transparent,
                SizeToContent = SizeToContent.WidthAndHeight,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Content = new Border
                {
                    Background = new SolidColorBrush(Color.FromArgb(0xE0, 0x30, 0x30, 0x30)),
                    CornerRadius = new CornerRadius(6),
                    Padding = new Thickness(24, 12, 24, 12),
                    Child = new TextBlock { Text = _message, Foreground = Brushes.White, FontSize = 14 }
                }
            };

            DialogUtil.ShowOver(wndMsg, _window);

            DispatcherTimer timer = new DispatcherTimer { Interval = s_showTime };
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                wndMsg.Close();
            };
            timer.Start();
        }
    }
}

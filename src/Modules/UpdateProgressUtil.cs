using System;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ELVONIX.Modules
{
    public static class UpdateProgressUtil
    {
        /// <summary>
        /// Sets the bar's value and lets it repaint, although the caller keeps the UI thread busy.
        /// </summary>
        public static void SetValue(ProgressBar _progressBar, int _value)
        {
            _progressBar.Value = _value;
            _progressBar.Dispatcher.Invoke(DispatcherPriority.Render, new Action(() => { }));
        }
    }
}

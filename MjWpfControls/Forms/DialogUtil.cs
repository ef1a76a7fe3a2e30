using System;
using System.Windows;
using System.Windows.Threading;

namespace MjWpfForms
{
    internal static class DialogUtil
    {
        /// <summary>
        /// Shows _dialog non-modal, centred over _owner (over the screen when _owner is null or
        /// not shown yet), and draws it at once.
        /// </summary>
        public static void ShowOver(Window _dialog, Window _owner)
        {
            bool bOwned = (_owner != null) && _owner.IsLoaded;
            if (bOwned) { _dialog.Owner = _owner; }
            _dialog.WindowStartupLocation = bOwned ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            _dialog.Show();
            Render(_dialog);
        }

        /// <summary>
        /// The callers keep the UI thread busy, so the dialog is drawn now. Input waits: it has a
        /// lower priority than Render.
        /// </summary>
        public static void Render(Window _dialog)
        {
            _dialog.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate { }));
        }
    }
}

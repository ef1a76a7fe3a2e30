/*
 * Wraps MessageBox.Show with fixed buttons and icons: an OK information box under a fixed caption,
 * and a Yes/No question whose MessageBoxResult the caller checks for Yes.
 */
using System.Windows;

namespace MjWpfForms
{
    /// <summary>
    /// The message boxes the project's windows use.
    /// </summary>
    public static class MsgBox
    {
        public static void ShowInformation(string _message)
        {
            MessageBox.Show(_message, "확인", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        public static MessageBoxResult ShowYesNo(string _message, string _caption)
        {
            return MessageBox.Show(_message, _caption, MessageBoxButton.YesNo, MessageBoxImage.Question);
        }
    }
}

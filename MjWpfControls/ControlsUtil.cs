using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

namespace MjWpfControls
{
    public static class ControlsUtil
    {
        /// <summary>
        /// Clicks the button as the user would: Click is raised and its Command runs, queued on
        /// the dispatcher. A disabled button is left alone.
        /// </summary>
        public static void PerformClick(Button _button)
        {
            if ((_button == null) || !_button.IsEnabled) { return; }

            IInvokeProvider invokeProvider = new ButtonAutomationPeer(_button).GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            if (invokeProvider != null) { invokeProvider.Invoke(); }
        }
    }
}

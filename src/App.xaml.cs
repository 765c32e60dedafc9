/*
 * Makes Enter act like Tab across the application: at startup, before base startup runs, one
 * class-level preview handler is registered for every UIElement and moves focus to the next
 * element.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace JaldeRo
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Register our event handler
            EventManager.RegisterClassHandler(typeof(UIElement), UIElement.PreviewKeyDownEvent,
                                              new KeyEventHandler(UIElement_PreviewKeyDown));
            base.OnStartup(e);
        }

        // used for use of Enter key instead of Tab
        private void UIElement_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            UIElement uie = e.OriginalSource as UIElement;

            // Buttons keep Enter, so it still activates them.
            if (uie is Button) return;

            if (e.Key == Key.Return)
            {
                // Marking the key handled stops the focused control from also acting on that Enter
                // keypress.
                e.Handled = true;
                uie.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }

        }
    }
}

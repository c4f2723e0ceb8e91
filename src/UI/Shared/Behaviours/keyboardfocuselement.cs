using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace RalvoNor.Addin.Excel.UI.Shared.Behaviours
{
    internal static class KeyboardFocusElement
    {
        internal static readonly DependencyProperty KeyboardFocusProperty = DependencyProperty.RegisterAttached("KeyboardFocus", typeof(bool),
            typeof(KeyboardFocusElement), new PropertyMetadata(false, OnKeyboardFocusChanged));

        internal static void SetKeyboardFocus(UIElement element, bool value)
        {
            element.SetValue(KeyboardFocusProperty, value);
        }

        internal static bool GetKeyboardFocus(DependencyObject target)
        {
            return (bool)target.GetValue(KeyboardFocusProperty);
        }

        /// <summary>
        /// Only Controls can take keyboard focus here, and only when the flag is set; other
        /// elements and a cleared flag are ignored.
        /// </summary>
        private static void OnKeyboardFocusChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // ReSharper disable once AssignNullToNotNullAttribute
            if (!(sender is Control control) || !(bool)e.NewValue)
            {
                return;
            }

            // Deferred through the dispatcher so focus is set after the current layout or binding
            // pass, when the control can accept it.
            control.Dispatcher.InvokeAsync(() =>
            {
                Keyboard.Focus(control);
            });
        }
    }
}

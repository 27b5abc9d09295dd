/*
 * Window base class that stops Alt+F4 from closing the window. Preview key events track whether
 * Alt is held and mark F4 handled while it is, and OnClosing cancels a close that arrives while
 * the window is minimized with Alt and F4 physically down.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace MelraNix
{
    public class BaseWindow : Window
    {
        /// <summary>
        /// Set on Alt down and cleared on Alt up. F4 is blocked if either this flag or the keyboard
        /// modifiers show Alt.
        /// </summary>
        bool AltDown;
        public BaseWindow()
        {
            
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDown = true;
            }
            else if (e.SystemKey == Key.F4)
            {
                if (AltDown || e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
                {
                    e.Handled = true;
                }
            }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt)
            {
                AltDown = false;
            }
            base.OnPreviewKeyUp(e);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            if (this.WindowState == WindowState.Minimized && Keyboard.IsKeyDown(Key.F4))
            {
                if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt))
                {
                    e.Cancel = true;
                }
            }

            base.OnClosing(e);
        }
    }
}

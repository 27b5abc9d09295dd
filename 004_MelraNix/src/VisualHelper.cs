/*
 * WPF extension helpers: VisualHide makes an element transparent and click-through while keeping
 * its layout space, and CloseWnd closes a window only while visible; both ignore null.
 */
using System.Windows;

namespace MelraNix
{
    public static class VisualHelper
    {
        public static void VisualHide(this UIElement element, bool bHide)
        {
            if (element != null)
            {
                element.Opacity = bHide ? 0 : 1;
                element.IsHitTestVisible = !bHide;
            }
        }

        public static void CloseWnd(this Window wnd)
        {
            if (wnd != null && wnd.IsVisible)
            {
                wnd.Close();
            }
        }
    }
}

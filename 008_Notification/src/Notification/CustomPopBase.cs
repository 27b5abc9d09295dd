/*
 * Base class for borderless notice popups. Each instance puts its Content inside a styled child
 * Button and positions itself in absolute screen coordinates. It closes itself after five seconds
 * without mouse hover, unless a subclass turns auto-close off. Setting Content hooks the element's
 * Loaded and Unloaded events. Loaded computes the position from a saved window-state XML file and
 * the screen size, wires the click handler, and starts the timer. Opening any popup closes every
 * other one in the shared static AllPopups list, so only one stays open. Subclasses set Width and
 * Height in SyncPosition before calling the base, fill their fields in UpdateContent, and handle
 * clicks in Content_Click.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Xml;
using System.Windows.Threading;
using LCService.Wcf.Contract;

namespace Notification
{
    public class CustomPopBase : Popup
    {
        /// <summary>
        /// Shared list of open popups across all subclasses. It is created on the first open, added
        /// to in OnOpened and removed from in OnClosed.
        /// </summary>
        public static List<CustomPopBase> AllPopups = null;

        /// <summary>
        /// Registered as attached, with type FrameworkElement and a null default. Each change runs
        /// through OnPropertyChanged, which hooks the element's load events and places it inside
        /// the child button.
        /// </summary>
        public static readonly DependencyProperty ContentProperty
            = DependencyProperty.RegisterAttached(
                "Content",
                typeof(FrameworkElement),
                typeof(CustomPopBase),
                new PropertyMetadata(null));

        private CallbackMessageArgs _MsgArgs;
        /// <summary>
        /// Message payload stored by Show(CallbackMessageArgs) before UpdateContent runs, so
        /// overrides can read it there.
        /// </summary>
        protected CallbackMessageArgs MsgArgs
        {
            get { return _MsgArgs; }
            set { _MsgArgs = value; }
        }

        /// <summary>
        /// 提示框的内容
        /// </summary>
        public FrameworkElement Content
        {
            get { return (FrameworkElement)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == CustomPopBase.ContentProperty)
            {
                // The handlers are removed from the element now stored before they are added
                // again, so setting the same element twice leaves one subscription of each.
                if (Content != null)
                {
                    Content.Loaded -= PopBase_Loaded;
                    Content.Unloaded -= PopBase_Unloaded;
                }
                Content.Loaded += PopBase_Loaded;
                Content.Unloaded += PopBase_Unloaded;
                // The child button shows the notice's content, so a click anywhere on it reaches
                // Content_Click.
                (Child as Button).Content = Content;
            }
            else if (e.Property == IsMouseOverProperty)
            {
                // Hovering pauses auto-close and leaving the popup restarts it; see
                // UpdateAutoCloseAction.
                UpdateAutoCloseAction();
            }
            base.OnPropertyChanged(e);
        }

        /// <summary>
        /// 5秒无操作自动Dismiss
        /// </summary>
        private DispatcherTimer autoCloseTimer;
        /// <summary>
        /// Subclasses set this to false to keep the popup open until it is closed in code or by the
        /// user. It is read when the timer starts, when the mouse leaves, and on each tick.
        /// </summary>
        protected bool IsAutoClose = true;
        private DependencyObject gd;
        private bool IsDoingCloseAnimation;
        private Storyboard storyboard;

        public const int CtrlShadowSize = 5;
        public const int InfoBoardShadowSize = 5;

        /// <summary>
        /// The button style comes from the application resources; if the key is missing, the cast
        /// gives null and the default button look is used. Absolute placement makes
        /// HorizontalOffset and VerticalOffset screen coordinates, which SyncPosition sets. WPF
        /// only plays the Fade popup animation when AllowsTransparency is true.
        /// </summary>
        public CustomPopBase()
        {
            Child = new Button() { Style = Application.Current.Resources["ShadowPopChildStyle"] as Style };

            AllowsTransparency = true;
            Placement = System.Windows.Controls.Primitives.PlacementMode.Absolute;
            PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.Fade;
        }

        /// <summary>
        /// 查找子元素
        /// </summary>
        public static void FindDescendantByName(DependencyObject element, Type type, string name, ref DependencyObject FoundEle)
        {
            // Depth-first search of the visual tree that stops at the first element of the given
            // type whose Name equals name. A match's own children are not searched. The search
            // returns as soon as FoundEle is non-null, so callers must pass null to get a real
            // search; FoundEle stays null when nothing matches.
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                DependencyObject item = VisualTreeHelper.GetChild(element, i);
                if (type.IsInstanceOfType(item) && item.GetValue(FrameworkElement.NameProperty).ToString() == name)
                {
                    FoundEle = item;
                }
                else
                {
                    FindDescendantByName(item, type, name, ref FoundEle);
                }
                if (FoundEle != null) { return; }
            }
        }

        private void PopBase_Loaded(object sender, RoutedEventArgs e)
        {
            // The position is computed first, using the Width and Height that a subclass override
            // sets before calling the base.
            SyncPosition();

            DependencyObject BaseBtn = null;
            FindDescendantByName(Child, typeof(Button), "BaseButton", ref BaseBtn);
            FindDescendantByName(Child, typeof(Grid), "gd", ref gd);
            // Loaded comes on each open, so the handler is taken off before it is added again.
            (Child as Button).Click -= new RoutedEventHandler(Content_Click);
            (Child as Button).Click += new RoutedEventHandler(Content_Click);

            // A new timer is created on every load, so each time the popup opens it gets a full
            // five seconds.
            InitAutoClose();
            // FindName looks in this popup's name scope; a subclass without a btnClose element
            // gets no tooltip.
            Button btnCloseButton = FindName("btnClose") as Button;
            if (btnCloseButton != null)
            {
                btnCloseButton.ToolTip = App.GetResourceString("Close");
            }
        }

        private void PopBase_Unloaded(object sender, RoutedEventArgs e)
        {
            // Both checks are needed because the timer exists only after a load, and storyboard
            // may be unset.
            if (autoCloseTimer != null)
            {
                autoCloseTimer.Stop();
            }
            if (storyboard != null)
            {
                storyboard.Stop();
            }
        }
        #region Auto Close

        /// <summary>
        /// 5秒无操作后自动Close
        /// </summary>
        private void InitAutoClose()
        {
            // The timer ticks every five seconds. DismissTimer_Tick re-checks hover and
            // IsAutoClose, so a tick while the mouse is over the popup leaves it open and the next
            // tick tries again.
            autoCloseTimer = new DispatcherTimer();
            autoCloseTimer.Interval = TimeSpan.FromMilliseconds(5000);
            autoCloseTimer.Tick += new EventHandler(DismissTimer_Tick);
            if (IsAutoClose)
            {
                autoCloseTimer.Start();
            }
        }

        private void UpdateAutoCloseAction()
        {
            // Hovering cancels a running close animation and pauses the countdown. Moving away
            // starts the timer again, which begins a fresh five-second interval.
            if (IsMouseOver)
            {
                if (IsDoingCloseAnimation)
                {
                    IsDoingCloseAnimation = false;
                    storyboard.Stop();
                }
                if (autoCloseTimer != null)
                {
                    autoCloseTimer.Stop();
                }
            }
            else
            {
                if (autoCloseTimer != null && IsAutoClose)
                {
                    autoCloseTimer.Start();
                }
            }
        }

        private async void DismissTimer_Tick(object sender, EventArgs e)
        {
            // The check is repeated here because the timer keeps ticking after Start, whatever the
            // hover state.
            if (IsMouseOver || !IsAutoClose) { return; }
            IsOpen = false;
        }
        #endregion Auto Close

        #region Custom Event
        /// <summary>
        /// Does nothing for clicks on the child button; subclasses override it to open a page or to
        /// close.
        /// </summary>
        protected virtual void Content_Click(object sender, RoutedEventArgs e) { }
        /// <summary>
        /// 与MainWindow或者InfoBoard窗体同步Tip的位置
        /// </summary>
        public virtual void SyncPosition()
        {
            // Chooses a screen position. If the saved state marks the board as current, the popup
            // goes near the top right. Otherwise, if the info window is current, it goes just
            // below or just above the anchor window. In all other cases it goes to the
            // bottom-right corner of the work area. Any failure while reading or computing is
            // written to Trace, and the offsets keep their earlier values.
            try
            {
                bool isInfoBoardCurrent = false;
                bool isInfoWindowCurrent = false;
                // int.MinValue means no position has been chosen yet; the fallback steps below
                // test for it.
                int left = int.MinValue;
                int top = int.MinValue;
                System.Drawing.Rectangle infoBoardRect = default(System.Drawing.Rectangle);
                System.Drawing.Rectangle searchRect = default(System.Drawing.Rectangle);





                // With XmlResolver set to null, external resources referenced by the file are not
                // resolved while loading.
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ExampleVendor\\InfoBoard\\Data\\app-states.xml");//app-states.xml
                if (File.Exists(path))
                {
                    xmlDocument.Load(path);
                    XmlNodeList elementsByTagName = xmlDocument.GetElementsByTagName("current");
                    if (elementsByTagName.Count > 0)
                    {
                        XmlNode xmlNode = elementsByTagName[0];
                        // The text is upper-cased and trimmed, so " ib " counts as IB. IB also
                        // sets isInfoWindowCurrent, but the board's fixed position is chosen first
                        // and takes precedence.
                        isInfoBoardCurrent = (xmlNode.InnerText.ToUpper().Trim() == "IB");
                        isInfoWindowCurrent = (xmlNode.InnerText.ToUpper().Trim() == "IW");
                        if (isInfoBoardCurrent)
                        {
                            isInfoWindowCurrent = true;
                        }
                    }
                    // Each rect is read from its left, top, width and height attributes as doubles
                    // and cut to int. A missing attribute or a bad number throws and ends in the
                    // catch. If a name occurs more than once, the last one wins.
                    foreach (XmlNode item in xmlDocument.GetElementsByTagName("window-rect"))
                    {
                        if (item.Attributes["name"].InnerText == "InfoBoard")
                        {
                            infoBoardRect.X = (int)double.Parse(item.Attributes["left"].InnerText);
                            infoBoardRect.Y = (int)double.Parse(item.Attributes["top"].InnerText);
                            infoBoardRect.Width = (int)double.Parse(item.Attributes["width"].InnerText);
                            infoBoardRect.Height = (int)double.Parse(item.Attributes["height"].InnerText);
                        }
                        else
                        {
                            if (item.Attributes["name"].InnerText == "YahooSearch")
                            {
                                searchRect.X = (int)double.Parse(item.Attributes["left"].InnerText);
                                searchRect.Y = (int)double.Parse(item.Attributes["top"].InnerText);
                                searchRect.Width = (int)double.Parse(item.Attributes["width"].InnerText);
                                searchRect.Height = (int)double.Parse(item.Attributes["height"].InnerText);
                            }
                        }
                    }
                }




                IntPtr hwnd = IntPtr.Zero;
                // dpiScale converts device pixels to 96-dpi units: 96 dpi gives 1.0, and 144 dpi
                // gives about 0.667.
                float dpiX = Graphics.FromHwnd(IntPtr.Zero).DpiX;
                double dpiScale = 96.0 / (double)dpiX;
                int edgeOffset = 0;
                System.Windows.Forms.Screen screen = System.Windows.Forms.Screen.FromHandle(hwnd);
                int bottom = screen.Bounds.Bottom;
                int workingAreaBottom = screen.WorkingArea.Bottom;
                int taskbarHeight = bottom - workingAreaBottom;
                // When the screen reports no gap for a taskbar, 40 units are assumed; at 144 dpi
                // that becomes 40 / 0.667 = 60.
                if (taskbarHeight <= 0)
                {
                    taskbarHeight = (int)((double)40 / dpiScale);
                }
                int margin = 5;
                // The work area is in scaled units, inset by margin on every side, with the
                // taskbar removed from the bottom. Example at 96 dpi on a 1920x1080 screen at the
                // origin with a 40 px taskbar: X=5, Y=5, Width=1910, Height=1080-10-40=1030.
                System.Drawing.Rectangle workRect = default(System.Drawing.Rectangle);
                workRect.X = screen.Bounds.Left + margin;
                workRect.Y = screen.Bounds.Top + margin;
                workRect.Width = (int)((double)screen.Bounds.Width * dpiScale - (double)(margin * 2));
                workRect.Height = (int)((double)screen.Bounds.Height * dpiScale - (double)(margin * 2) - (double)taskbarHeight * dpiScale);
                System.Drawing.Rectangle anchorRect = System.Drawing.Rectangle.Empty;
                // The second window is merged into the anchor only when it has a size and overlaps
                // the board horizontally. The merged rect keeps the board's left edge and width
                // and runs from the higher top to the lower bottom.
                if (searchRect.Width <= 0 || searchRect.Height <= 0 || searchRect.Right < infoBoardRect.Left || searchRect.Left > infoBoardRect.Right)
                {
                    anchorRect = infoBoardRect;
                }
                else
                {
                    anchorRect = default(System.Drawing.Rectangle);
                    anchorRect.X = infoBoardRect.Left;
                    anchorRect.Y = ((infoBoardRect.Top < searchRect.Top) ? infoBoardRect.Top : searchRect.Top);
                    anchorRect.Width = infoBoardRect.Width;
                    anchorRect.Height = ((infoBoardRect.Bottom > searchRect.Bottom) ? (infoBoardRect.Bottom - anchorRect.Y) : (searchRect.Bottom - anchorRect.Y));
                }
                if (isInfoBoardCurrent)
                {
                    // Fixed top-right spot. On the example screen with Width 302, left =
                    // 0+1920-302-15+5 = 1608 and top = 85.
                    left = (int)((double)screen.Bounds.Left + (double)screen.Bounds.Width * dpiScale - Width - 15.0 + (double)margin);
                    top = 85;
                }
                // The anchor tries run only while no position has been chosen, so the board case
                // above wins.
                if (left == int.MinValue & isInfoWindowCurrent && anchorRect.Width > 0 && anchorRect.Height > 0)
                {
                    System.Drawing.Rectangle candidate = default(System.Drawing.Rectangle);
                    candidate.X = anchorRect.Left;
                    // Places the popup below the anchor with a 5-unit gap (15 minus two margins).
                    // It is used only if the whole popup fits inside the work area.
                    candidate.Y = anchorRect.Bottom + 15 - (int)margin - (int)margin;
                    candidate.Width = (int)Width;
                    candidate.Height = (int)Height;
                    System.Drawing.Rectangle belowRect = candidate;
                    if (workRect.Contains(belowRect))
                    {
                        left = belowRect.Left;
                        top = belowRect.Top;
                    }
                    if (left == int.MinValue)
                    {
                        candidate = default(System.Drawing.Rectangle);
                        candidate.X = anchorRect.Left;
                        // Places the popup above the anchor with the same 5-unit gap: top =
                        // anchor.Top - Height - 5.
                        candidate.Y = anchorRect.Top - 15 - (int)Height + margin + (int)margin;
                        candidate.Width = (int)Width;
                        candidate.Height = (int)Height;
                        System.Drawing.Rectangle aboveRect = candidate;
                        if (workRect.Contains(aboveRect))
                        {
                            left = aboveRect.Left;
                            top = aboveRect.Top;
                        }
                    }
                }
                if (left == int.MinValue)
                {
                    // Bottom-right corner of the work area. In the example, with a 302x97 popup,
                    // left = 1915-302 = 1613 and top = 1035-97 = 938.
                    left = (int)((double)workRect.Right - Width + (double)edgeOffset);
                    top = (int)((double)workRect.Bottom - Height + (double)edgeOffset);
                }
                HorizontalOffset = left;
                VerticalOffset = top;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Notification sysnc Location error-->message:" + ex.Message + "-->StackTrace:" + ex.StackTrace);
            }
        }

        private double GetVerticalOffset(double bottom, bool IsShowOnCorner = false)
        {
            double retOffset = bottom;
            return retOffset;
        }

        /// <summary>
        /// 显示AlertTip
        /// </summary>
        public void Show()
        {
            try
            {
                // Any exception raised while opening is caught here and dropped, so the caller
                // sees no error.
                IsOpen = true;

            }
            catch (Exception)
            {
            }
        }

        public void Show(CallbackMessageArgs msgarg)
        {
            MsgArgs = msgarg;
            // The popup opens only when UpdateContent returns true; the base version always does.
            if (UpdateContent())
            {
                Show();
            }
        }

        public void Close()
        {
            IsOpen = false;
        }

        protected override void OnOpened(EventArgs e)
        {
            if (AllPopups == null)
            {
                AllPopups = new List<CustomPopBase>();
            }

            // A copy is walked, because closing a notice removes it from AllPopups in OnClosed.
            foreach (CustomPopBase ctrl in new List<CustomPopBase>(AllPopups))
            {
                ctrl.IsOpen = false;
            }
            // The other popups are closed first, so this one becomes the only entry.
            AllPopups.Add(this);

            base.OnOpened(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            if (AllPopups != null && AllPopups.Contains(this))
            {
                AllPopups.Remove(this);
            }

            base.OnClosed(e);
        }
        #endregion Custom Event

        protected virtual bool UpdateContent()
        {
            return true;
        }

        public static void OpenFolder(string szPath)
        {
            // The path goes through Util.CheckPath and is then passed to Explorer as its
            // command-line argument; CreateNoWindow asks for no console window.
            szPath = Util.CheckPath(szPath);
            ProcessStartInfo info = new ProcessStartInfo()
            {
                FileName = "explorer.exe",
                Arguments = szPath,
                CreateNoWindow = true
            };

            Process.Start(info);
        }

        protected void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Close handler for a close button; it has the same effect as calling Close, which
            // leads to OnClosed.
            Close();
        }
    }
}

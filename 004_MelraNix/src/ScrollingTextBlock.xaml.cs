using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace MelraNix {
  /// <summary>
  /// ScrollingTextBlock 的互動邏輯
  /// </summary>
  public class ScrollingTextBlock : TextBlock {
    #region Process Control Functions

    /// <summary>
    /// Initializes a new instance of the <see cref="ScrollingTextBlock"/> class.
    /// </summary>
    public ScrollingTextBlock() {
      this.Loaded += Me_Loaded;
      this.DataContextChanged += Me_DataContextChanged;
    }

      /// <summary>
      /// Handles the LayoutUpdated event of the Me control.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
      private void Me_LayoutUpdated(Object sender, EventArgs e) {
      // Runs only once per DataContext change: it unhooks itself on the first layout pass after
      // loading, then rebuilds the animation for the new text size.
      if (bLoaded) {
        this.LayoutUpdated -= Me_LayoutUpdated;
        ResetAnimation();
        CreaterAnimation();
        UpdateTextLayout();
      }
    }

      /// <summary>
      /// Handles the DataContextChanged event of the Me control.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">The <see cref="DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
      private void Me_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
      // Waits for the next layout pass because the new text has not been measured yet when
      // DataContext changes.
      if (bLoaded) {
        this.LayoutUpdated += Me_LayoutUpdated;
      }
    }

    /// <summary>
    /// Gets the dependency object from visual tree.
    /// </summary>
    /// <param name="startObject">The start object.</param>
    /// <param name="type">The type.</param>
    /// <returns>DependencyObject.</returns>
    private DependencyObject GetDependencyObjectFromVisualTree(DependencyObject startObject, Type type) {
      //Walk up the visual tree to find object of type T, starting from startObject.  
      DependencyObject parent = startObject;
      // Returns startObject itself if it already matches the type, or null when the root is
      // reached without a match.
      while (parent != null) {
        if (type.IsInstanceOfType(parent))
          break;
        else
          parent = VisualTreeHelper.GetParent(parent);
      }
      return parent;
    }

      /// <summary>
      /// Handles the MouseEvent event of the ViewItem control.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
      private void ViewItem_MouseEvent(object sender, MouseEventArgs e) {
      Point p = e.GetPosition(this);
      // Scrolling runs while the pointer is over the hosting ListViewItem and horizontally within
      // the parent's width; leaving that band stops it.
      if (ViewItem.IsMouseOver && p.X > 0 && p.X < ParentControl.ActualWidth) {
        IsRunning = true;
        return;
      }
      IsRunning = false;
    }

      /// <summary>
      /// Handles the SizeChanged event of the Me control.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">The <see cref="SizeChangedEventArgs"/> instance containing the event data.</param>
      private void Me_SizeChanged(object sender, SizeChangedEventArgs e) {
      UpdateTextLayout();
    }

      /// <summary>
      /// Handles the Loaded event of the Me control.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
      private void Me_Loaded(object sender, RoutedEventArgs e) {

      // Outside a ListViewItem only the text block's own mouse enter and leave start and stop the
      // scrolling.
      ViewItem = GetDependencyObjectFromVisualTree(this, typeof(ListViewItem)) as ListViewItem;
      if (ViewItem != null) {
        ViewItem.MouseEnter += ViewItem_MouseEvent;
        ViewItem.MouseLeave += ViewItem_MouseEvent;
        ViewItem.MouseMove += ViewItem_MouseEvent;
      }
      if (ParentControl != null) {
        FrameworkElement Parent = ParentControl.Parent as FrameworkElement;
        if (Parent != null) {
          // Listens to the grandparent's size, so relayout follows the container around the
          // parent.
          Parent.SizeChanged += Me_SizeChanged;
        }
      }
      // Text is measured on one line first so its full width can be compared with the parent.
      TextWrapping = TextWrapping.NoWrap; //預設為不換行
      CreaterAnimation(); //產生動畫
      UpdateTextLayout();

      // Set last so that UpdateRectangleGeometry records InitialMargin during the first build and
      // the handlers above run only after loading.
      bLoaded = true;

    }

    #endregion

    #region Public Properties

    /// <summary>
    /// Gets the parent control.
    /// </summary>
    /// <value>The parent control.</value>
    private FrameworkElement ParentControl {
      get {
        return this.Parent as FrameworkElement;
      }
    }

    /// <summary>
    /// Updates the rectangle geometry.
    /// </summary>
    public Boolean UpdateRectangleGeometry() {
      // Forces a measure so ActualWidth reflects the current text before comparing it with the
      // parent.
      UpdateLayout();
      if (!bLoaded) {
        InitialMargin = Margin;
      }
      // Vertical centring uses Canvas.Top, so it has effect only when the parent is a Canvas.
      if (ActualHeight <= ParentControl.ActualHeight &&
          VerticalAlignment == System.Windows.VerticalAlignment.Center) {
        this.SetValue(Canvas.TopProperty, (ParentControl.ActualHeight - ActualHeight) / 2);
      }
      // Returns false when the text fits, meaning no animation is needed; centred text gets half
      // the spare width added to its left margin.
      if (ActualWidth <= ParentControl.ActualWidth) {
        if (HorizontalAlignment == System.Windows.HorizontalAlignment.Center) {
          Margin = new Thickness(
              InitialMargin.Left + (ParentControl.ActualWidth - ActualWidth) / 2,
              InitialMargin.Top,
              InitialMargin.Right,
              InitialMargin.Bottom);
        }
        return false;
      } else {
        Margin = InitialMargin;
      }
      // Clips the parent to its size minus ClipOffset so the sliding text is hidden outside that
      // area.
      rectangleGeometry.Rect = new Rect(
      ClipOffset.Left, ClipOffset.Top, ParentControl.ActualWidth - ClipOffset.Left - ClipOffset.Right, ParentControl.ActualHeight - ClipOffset.Top - ClipOffset.Bottom);
      ParentControl.Clip = rectangleGeometry;
      return true;
    }

      /// <summary>
      /// Resets the animation.
      /// </summary>
      private void ResetAnimation() {
      // Width is reset to auto so the full one-line text width is measured again before a new
      // animation is built.
      Width = Double.NaN;
      UpdateLayout();
      if (storyboard != null) {
        storyboard.Stop();
        storyboard.Children.Clear();
        storyboard = null;
      }
    }

    #endregion
    /// <summary>
    /// Creaters the animation.
    /// </summary>
    private void CreaterAnimation() {
      if (!UpdateRectangleGeometry()) {
        return;
      }
      double InitialStayTime = 10;

      storyboard = new Storyboard();
      double ActualTextWidth = ActualWidth;

      var animation = new DoubleAnimationUsingKeyFrames();
      Storyboard.SetTarget(animation, this);
      Storyboard.SetTargetProperty(animation, new PropertyPath("(Canvas.Left)"));


      // Timeline example: text 300 wide in a 200 clip gives LeftCanMove -110, key frames at 0 s,
      // 2750 ms, 6250 ms and 6750 ms before SpeedRatio scaling.
      double StayTime = 2 * InitialStayTime;
      // Moves left by the overflow plus 10 extra units, so the end of the text clears the clip
      // edge.
      double LeftCanMove = -(ActualTextWidth - rectangleGeometry.Rect.Width + InitialStayTime);
      int duration = 0;
      var a1 = new SplineDoubleKeyFrame();
      // Only this first frame uses the seconds argument of TimeSpan; the others use milliseconds,
      // at 25 ms per unit moved.
      a1.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, duration));
      a1.Value = 0;
      duration += (int)(Math.Abs(LeftCanMove) * 25);
      var a2 = new SplineDoubleKeyFrame();
      a2.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, duration));
      a2.Value = LeftCanMove;
      duration += (int)((StayTime + Math.Abs(LeftCanMove)) * 25);
      var a3 = new SplineDoubleKeyFrame();
      a3.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, duration));
      a3.Value = StayTime;
      duration += (int)StayTime * 25;
      var a4 = new SplineDoubleKeyFrame();
      a4.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(0, 0, 0, 0, duration));
      a4.Value = 0;
      animation.KeyFrames.Add(a1);
      animation.KeyFrames.Add(a2);
      animation.KeyFrames.Add(a3);
      animation.KeyFrames.Add(a4);

      storyboard.Children.Add(animation);

      // Loops forever; SpeedRatio 0.45 stretches the cycle to about 2.2 times its nominal length.
      storyboard.RepeatBehavior = RepeatBehavior.Forever;
      storyboard.AutoReverse = false;
      storyboard.SpeedRatio = SpeedRatio;
    }

    #region Public Properties

    /// <summary>
    /// Gets or sets the speed ratio.
    /// </summary>
    /// <value>The speed ratio.</value>
    public double SpeedRatio {
      get { return _SpeedRatio; }
      set {
        _SpeedRatio = value;
        // Applies at once to a running storyboard as well as to later ones.
        if (storyboard != null) {
          storyboard.SpeedRatio = value;
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is running.
    /// </summary>
    /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
    public bool IsRunning {
      get { return _IsRunning; }
      set {
        if (_IsRunning != value) {
          // While IsAlwaysRunning is set, attempts to stop scrolling are ignored.
          if (value == false && IsAlwaysRunning == true) {
            return;
          } else {
            _IsRunning = value;
            if (bLoaded) {
              // Any change rebuilds the storyboard from scratch; when stopped, the text goes back
              // to wrapped and trimmed layout.
              ResetAnimation();
              if (_IsRunning) {
                CreaterAnimation();
              }
              UpdateTextLayout();
            }
          }
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is always running.
    /// </summary>
    /// <value><c>true</c> if this instance is always running; otherwise, <c>false</c>.</value>
    public bool IsAlwaysRunning {
      get { return _IsAlwaysRunning; }
      set {
        // The flag is set first so that turning it off can actually stop the scrolling; the reverse
        // order would be blocked by the check in IsRunning.
        _IsAlwaysRunning = value;
        IsRunning = value;
      }
    }

    /// <summary>
    /// Gets or sets the clip offset.
    /// </summary>
    /// <value>The clip offset.</value>
    public Thickness ClipOffset {
      get { return _ClipOffset; }
      set {
        _ClipOffset = value;
        if (ParentControl != null) {
          UpdateRectangleGeometry();
        }
      }
    }

    #endregion

      /// <summary>
      /// Raises the <see cref="E:System.Windows.UIElement.MouseEnter" /> event.
      /// </summary>
      /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
      protected override void OnMouseEnter(MouseEventArgs e) {
      IsRunning = true;
      base.OnMouseEnter(e);
    }

      /// <summary>
      /// Raises the <see cref="E:System.Windows.UIElement.MouseLeave" /> event.
      /// </summary>
      /// <param name="e">The <see cref="MouseEventArgs" /> instance containing the event data.</param>
      protected override void OnMouseLeave(MouseEventArgs e) {
      IsRunning = false;
      base.OnMouseLeave(e);
    }

      #region Private Methods

      /// <summary>
      /// Updates the text layout.
      /// </summary>
      protected void UpdateTextLayout() {
      // Running: single line at natural width, clipped and animated. Otherwise: fixed to the
      // parent width, wrapped with an ellipsis and clipped to the parent.
      if (storyboard != null && IsRunning == true) {
        TextWrapping = TextWrapping.NoWrap;
        TextTrimming = TextTrimming.None;
        Width = Double.NaN;
        UpdateLayout();
        storyboard.Begin();
      } else {
        TextWrapping = TextWrapping.Wrap;
        TextTrimming = TextTrimming.CharacterEllipsis;
        Width = ParentControl.ActualWidth;
        UpdateLayout();
        rectangleGeometry.Rect = new Rect(0,0, ParentControl.ActualWidth, ParentControl.ActualHeight);
        ParentControl.Clip = rectangleGeometry;

        if (storyboard != null) {
          storyboard.Stop();
        }
      }
    }

    #endregion

    #region Private Fields
    private bool bLoaded;
    private Storyboard storyboard;
    private ListViewItem ViewItem;
    private Thickness InitialMargin;
    private bool _IsRunning;
    private bool _IsAlwaysRunning;
    private RectangleGeometry rectangleGeometry = new RectangleGeometry();
    private double _SpeedRatio = 0.45;
    private Thickness _ClipOffset = new Thickness(0);
    #endregion
  }
}

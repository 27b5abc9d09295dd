using System.Windows;
using System.Windows.Controls;

namespace MelraNix {
  /// <summary>
  /// ProgressRing.xaml 的互動邏輯
  /// </summary>
  public partial class ProgressRing : Control {
    /// <summary>
    /// Defaults: a 2.0 diameter and active; the ring's visuals come from its XAML.
    /// </summary>
    public static readonly DependencyProperty EllipseDiameterProperty = DependencyProperty.RegisterAttached("EllipseDiameter", typeof(double), typeof(ProgressRing), new PropertyMetadata(2.0));
    public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(ProgressRing), new PropertyMetadata(true));

    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressRing"/> class.
    /// </summary>
    public ProgressRing() {
      // CheckState runs both on Loaded and on every IsActive set through the CLR wrapper; a
      // binding or style that sets IsActiveProperty directly bypasses the setter.
      InitializeComponent();
      Loaded += ProgressRing_Loaded;
    }

    /// <summary>
    /// Handles the Loaded event of the ProgressRing control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void ProgressRing_Loaded(object sender, RoutedEventArgs e) {
      CheckState();
    }

    /// <summary>
    /// Gets or sets the ellipse diameter.
    /// </summary>
    /// <value>The ellipse diameter.</value>
    public double EllipseDiameter {
      get { return (double)this.GetValue(EllipseDiameterProperty); }
      set { this.SetValue(EllipseDiameterProperty, value); }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is active.
    /// </summary>
    /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
    public bool IsActive {
      get { return (bool)this.GetValue(IsActiveProperty); }
      set {
        this.SetValue(IsActiveProperty, value);
        CheckState();
      }
    }

    /// <summary>
    /// Checks the state.
    /// </summary>
    protected void CheckState() {

    }
  }
}

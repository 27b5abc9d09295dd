using System.Windows;
using System.Windows.Controls;

namespace MelraNix {
  /// <summary>
  /// HyperButton.xaml 的互動邏輯
  /// </summary>
  public partial class HyperButton : Button {
    /// <summary>
    /// Registered with an empty-string default, so a button with no Link set does nothing extra on
    /// click and behaves as a plain Button.
    /// </summary>
    public static readonly DependencyProperty LinkProperty = DependencyProperty.RegisterAttached("Link", typeof(string), typeof(HyperButton), new PropertyMetadata(""));

    public HyperButton() {
      InitializeComponent();
    }

    /// <summary>
    /// Gets or sets the link.
    /// </summary>
    /// <value>The link.</value>
    public string Link {
      get { return (string)this.GetValue(LinkProperty); }
      set { this.SetValue(LinkProperty, value); }
    }

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Primitives.ButtonBase.OnClick" />. In simplest terms, this means the method is called whenever the button is clicked.
    /// </summary>
    protected override void OnClick() {
      // An empty or null Link skips Process.Start; the base click still runs either way, so Click
      // handlers fire after the link is opened.
      if (!string.IsNullOrEmpty(Link)) {
        System.Diagnostics.Process.Start(Link);
      }
      base.OnClick();
    }
  }
}

using System.Windows;
using System.Windows.Controls;

namespace MelraNix {
  public class NaviBarButton : Button {
    /// <summary>
    /// IsChecked defaults to false; setting it raises Checked or Unchecked through
    /// OnPropertyChanged.
    /// </summary>
    public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(NaviBarButton), new PropertyMetadata(false));

    public event RoutedEventHandler Checked;
    public event RoutedEventHandler Unchecked;

    /// <summary>
    /// Initializes a new instance of the <see cref="NaviBarButton"/> class.
    /// </summary>
    public NaviBarButton() {
      Click += NaviBarButton_Click;
      // Clears the keyboard focus rectangle drawn around the button.
      FocusVisualStyle = null;
    }

    /// <summary>
    /// Handles the Click event of the NaviBarButton control.
    /// </summary>
    private void NaviBarButton_Click(object sender, RoutedEventArgs e) {
      // A click only ever checks the button; unchecking must be done in code, giving radio-style
      // navigation where the caller unchecks the others.
      if (!IsChecked) {
        IsChecked = true;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is checked.
    /// </summary>
    public bool IsChecked {
      get { return (bool)this.GetValue(IsCheckedProperty); }
      set { this.SetValue(IsCheckedProperty, value); }
    }

    /// <summary>
    /// OnPropertyChanged
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
      base.OnPropertyChanged(e);
      if (e.Property == IsCheckedProperty) {
        if ((bool)e.NewValue) {
          if (Checked != null) {
            // These are plain CLR events carrying Button.ClickEvent as their routed event; they
            // are not routed through the tree.
            Checked(this, new RoutedEventArgs(Button.ClickEvent, this));
          }
        } else {
          if (Unchecked != null) {
            Unchecked(this, new RoutedEventArgs(Button.ClickEvent, this));
          }
        }

      }
    }

  }
}

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelraNix {
  /// <summary>
  /// SearchBox.xaml 的互動邏輯
  /// </summary>
  public partial class SearchBox : TextBox {
    /// <summary>
    /// Raised with BtnSearch as source, for Enter, the search button, the clear button and whenever
    /// the text becomes empty.
    /// </summary>
    public event RoutedEventHandler SearchSubmited;

    /// <summary>
    /// Initializes a new instance of the <see cref="SearchBox"/> class.
    /// </summary>
    public SearchBox() {
      InitializeComponent();
    }

    /// <summary>
    /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.OnApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
    /// </summary>
    public override void OnApplyTemplate() {
      base.OnApplyTemplate();
      // Null if the template lacks these names; OnTextChanged then throws on the first text
      // change.
      BtnClear = this.GetTemplateChild("BtnClear") as Button;
      BtnSearch = this.GetTemplateChild("BtnSearch") as Button;
    }

    /// <summary>
    /// When overridden in a derived class, is invoked whenever the <see cref="P:System.Windows.Controls.TextBox.Text" /> property changes.
    /// </summary>
    /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
    protected override void OnTextChanged(TextChangedEventArgs e) {
      base.OnTextChanged(e);
      // A cleared box also submits, so listeners see the empty query and can reset results.
      BtnSearch.IsEnabled = !string.IsNullOrEmpty(Text);
      BtnClear.Visibility = (string.IsNullOrEmpty(Text) ? Visibility.Hidden : Visibility.Visible);
      if (string.IsNullOrEmpty(Text)) {
        InvokeSubmitedEvent();
      }
    }

    /// <summary>
    /// Handles the Click event of the BtnClear control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void BtnClear_Click(object sender, RoutedEventArgs e) {
      // Clear fires OnTextChanged, which already submits for empty text, so this click submits
      // twice.
      BtnSearch.IsEnabled = true;
      Clear();
      Focus();
      InvokeSubmitedEvent();
    }

    /// <summary>
    /// Handles the Click event of the BtnSearch control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
    private void BtnSearch_Click(object sender, RoutedEventArgs e) {
      InvokeSubmitedEvent();
    }

    /// <summary>
    /// Handles the <see cref="E:KeyDown" /> event.
    /// </summary>
    /// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
    protected override void OnKeyDown(KeyEventArgs e) {
      if (IsFocused) {
        // Key.OemEnlw is checked alongside Return to catch another Enter-like key; the key still
        // reaches the base TextBox afterwards.
        if (e.Key == Key.Return || e.Key == Key.OemEnlw) {
          InvokeSubmitedEvent();
        }
      }
      base.OnKeyDown(e);
    }

    /// <summary>
    /// Invokes the submited event.
    /// </summary>
    private void InvokeSubmitedEvent() {
      if (SearchSubmited != null) {
        SearchSubmited(this, new RoutedEventArgs(Button.ClickEvent, BtnSearch));
      }
    }

    #region Private Fields
    private Button BtnClear;
    private Button BtnSearch;
    #endregion
  }
}

using System.Windows;
using System.Windows.Controls;

namespace MelraNix {
   /// <summary>
   /// PlaceholderTextBox 的互動邏輯
   /// </summary>
   public class PlaceholderTextBox : TextBox {

      /// <summary>
      /// All three properties are registered as attached, but are used here only through the
      /// instance wrappers.
      /// </summary>
      public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.RegisterAttached("PlaceholderText", typeof(string), typeof(PlaceholderTextBox), new PropertyMetadata(""));
      public static readonly DependencyProperty PlaceholderStyleProperty = DependencyProperty.RegisterAttached("PlaceholderStyle", typeof(Style), typeof(PlaceholderTextBox), new PropertyMetadata(null));
      public static readonly DependencyProperty ClearBtnVisibilityProperty = DependencyProperty.RegisterAttached("ClearBtnVisibility", typeof(Visibility), typeof(PlaceholderTextBox), new PropertyMetadata(Visibility.Visible));

      /// <summary>
      /// Gets or sets the placeholder text.
      /// </summary>
      /// <value>The placeholder text.</value>
      public string PlaceholderText {
         get { return (string)this.GetValue(PlaceholderTextProperty); }
         set { this.SetValue(PlaceholderTextProperty, value); }
      }

      /// <summary>
      /// Gets or sets the placeholder style.
      /// </summary>
      /// <value>The placeholder style.</value>
      public Style PlaceholderStyle {
         get { return (Style)this.GetValue(PlaceholderStyleProperty); }
         set { this.SetValue(PlaceholderStyleProperty, value); }
      }

      /// <summary>
      /// Gets or sets the clear BTN visibility.
      /// </summary>
      /// <value>The clear BTN visibility.</value>
      public Visibility ClearBtnVisibility {
         get { return (Visibility)this.GetValue(ClearBtnVisibilityProperty); }
         set { this.SetValue(ClearBtnVisibilityProperty, value); }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="PlaceholderTextBox"/> class.
      /// </summary>
      public PlaceholderTextBox() {

      }

      /// <summary>
      /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.OnApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
      /// </summary>
      public override void OnApplyTemplate() {
         base.OnApplyTemplate();
         BtnClear = this.GetTemplateChild("BtnClear") as Button;
         Placeholder = this.GetTemplateChild("Placeholder_TextHost") as FrameworkElement;
         // The template must contain a Button named BtnClear and an element named
         // Placeholder_TextHost; if either is missing this or UpdateCtrl throws.
         BtnClear.Click += BtnClear_Click;
         UpdateCtrl();
      }

      /// <summary>
      /// Updates the CTRL.
      /// </summary>
      private void UpdateCtrl() {
         // The clear button stays in the layout but is made invisible and unclickable while the
         // text is empty, so the layout does not shift.
         BtnClear.Opacity = string.IsNullOrEmpty(this.Text) ? 0 : 1;
         BtnClear.IsHitTestVisible = !string.IsNullOrEmpty(this.Text);
         UpdatePlaceholderTextState();
      }

      /// <summary>
      /// When overridden in a derived class, is invoked whenever the <see cref="P:System.Windows.Controls.TextBox.Text" /> property changes.
      /// </summary>
      /// <param name="e">The <see cref="TextChangedEventArgs"/> instance containing the event data.</param>
      protected override void OnTextChanged(TextChangedEventArgs e) {
         base.OnTextChanged(e);
         // Text can change before the template is applied; updating is deferred until BtnClear
         // exists.
         if (BtnClear != null) {
            UpdateCtrl();
         }

      }

      /// <summary>
      /// Updates the placeholder text state.
      /// </summary>
      protected void UpdatePlaceholderTextState() {
         // The placeholder shows only when the box is both unfocused and empty; Hidden keeps its
         // layout space.
         if (!IsFocused && string.IsNullOrEmpty(Text)) {
            Placeholder.Visibility = Visibility.Visible;
         } else {
            Placeholder.Visibility = Visibility.Hidden;
         }
      }

      /// <summary>
      /// Called before the <see cref="E:System.Windows.UIElement.GotFocus" /> event occurs.
      /// </summary>
      /// <param name="e">The data for the event.</param>
      protected override void OnGotFocus(RoutedEventArgs e) {
         base.OnGotFocus(e);
         UpdatePlaceholderTextState();
      }

      /// <summary>
      /// Called before the <see cref="E:System.Windows.UIElement.LostFocus" /> event occurs.
      /// </summary>
      /// <param name="e">The data for the event.</param>
      protected override void OnLostFocus(RoutedEventArgs e) {
         base.OnLostFocus(e);
         UpdatePlaceholderTextState();
      }

      /// <summary>
      /// Handles the Click event of the BtnClear control.
      /// </summary>
      /// <param name="sender">The source of the event.</param>
      /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
      protected void BtnClear_Click(object sender, RoutedEventArgs e) {
         // Refocus after clearing so the user can type straight away; with focus back, the
         // placeholder stays hidden.
         Clear();
         Focus();
      }

      #region Private Fields
      protected Button BtnClear;
      protected FrameworkElement Placeholder;
      #endregion
   }
}

#pragma warning disable 1591

namespace MelraNix {
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Effects;
    using System.Windows.Media.Media3D;
    using System.Windows.Media.TextFormatting;
    
    
    /// <summary>
    /// ToggleSwitch
    /// </summary>
    [System.Windows.TemplatePart(Name = "prg", Type = typeof(System.Windows.Controls.ProgressBar))]
    [System.Windows.TemplatePart(Name = "thumb", Type = typeof(System.Windows.Controls.Primitives.Thumb))]
    public partial class ToggleSwitch : System.Windows.Controls.Button {
        
        public static readonly System.Windows.DependencyProperty OnContentProperty =
            System.Windows.DependencyProperty.RegisterAttached("OnContent", typeof(string), typeof(ToggleSwitch), new System.Windows.PropertyMetadata("On"));
        
        public static readonly System.Windows.DependencyProperty OffContentProperty =
            System.Windows.DependencyProperty.RegisterAttached("OffContent", typeof(string), typeof(ToggleSwitch), new System.Windows.PropertyMetadata("Off"));
        
        public static readonly System.Windows.DependencyProperty ThumbMaxOffsetProperty =
            System.Windows.DependencyProperty.RegisterAttached("ThumbMaxOffset", typeof(double), typeof(ToggleSwitch), new System.Windows.PropertyMetadata(48d));
        
        public static readonly System.Windows.DependencyProperty IsCheckedProperty =
            System.Windows.DependencyProperty.RegisterAttached("IsChecked", typeof(bool), typeof(ToggleSwitch), new System.Windows.PropertyMetadata(false));
        
        private System.Windows.Controls.ProgressBar prg;
        
        private System.Windows.Controls.Primitives.Thumb thumb;
        
        private System.Windows.Media.TranslateTransform thumbTransform;
        
        private bool bDragging;
        
        private bool IsUILoaded;
        
        public event RoutedEventHandler Toggled;
        
        public ToggleSwitch() {
            InitializeComponent();
            this.Loaded += ToggleSwitch_Loaded;
        }
        
        public string OnContent {
            get { return (string)GetValue(OnContentProperty); }
            set { SetValue(OnContentProperty, value); }
        }
        
        public string OffContent {
            get { return (string)GetValue(OffContentProperty); }
            set { SetValue(OffContentProperty, value); }
        }
        
        public double ThumbMaxOffset {
            get { return (double)GetValue(ThumbMaxOffsetProperty); }
            set { SetValue(ThumbMaxOffsetProperty, value); }
        }
        
        public bool IsChecked {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
        
        private void ToggleSwitch_Loaded(object sender, RoutedEventArgs e) {
            thumb = GetTemplateChild("thumb") as Thumb;
            prg = GetTemplateChild("prg") as ProgressBar;
            thumbTransform = GetTemplateChild("thumbTransform") as TranslateTransform;
            if (thumb != null) {
                ThumbMaxOffset = this.ActualWidth - thumb.ActualWidth;
                if (IsChecked) {
                    thumbTransform.X = ThumbMaxOffset;
                    prg.Value = prg.Maximum;
                }
                thumb.PreviewMouseLeftButtonUp -= Thumb_PreviewMouseLeftButtonUp;
                thumb.DragDelta -= Thumb_DragDelta;
                thumb.PreviewMouseLeftButtonUp += Thumb_PreviewMouseLeftButtonUp;
                thumb.DragDelta += Thumb_DragDelta;
            }
            IsUILoaded = true;
        }
        
        private void Thumb_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (!bDragging) {
                IsChecked = !IsChecked;
            } else {
                DoToggleAnimation(IsChecked);
            }
            bDragging = false;
        }
        
        protected override void OnClick() {
            IsChecked = !IsChecked;
            base.OnClick();
        }
        
        private void Thumb_DragDelta(object sender, DragDeltaEventArgs e) {
            bDragging = true;
            Point position = Mouse.GetPosition(this);
            double offset = position.X - thumb.ActualWidth / 2;
            if (offset > ThumbMaxOffset) {
                offset = ThumbMaxOffset;
            }
            if (offset < 0) {
                offset = 0;
            }
            thumbTransform.X = offset;
            prg.Value = offset / this.ActualWidth * 100;
            IsChecked = position.X > this.ActualWidth / 2;
        }
        
        private async void DoToggleAnimation(bool toOn) {
            if (!IsUILoaded) {
                return;
            }
            double thumbOffset = toOn ? ThumbMaxOffset : 0d;
            double valueOffset = toOn ? prg.Maximum : prg.Minimum;
            TimeSpan duration = TimeSpan.FromMilliseconds(240);
            var thumbAnimation = new DoubleAnimation { To = thumbOffset, Duration = duration, FillBehavior = FillBehavior.Stop };
            var valueAnimation = new DoubleAnimation { To = valueOffset, Duration = duration, FillBehavior = FillBehavior.Stop };
            thumbTransform.BeginAnimation(TranslateTransform.XProperty, thumbAnimation);
            prg.BeginAnimation(RangeBase.ValueProperty, valueAnimation);
            await System.Threading.Tasks.Task.Delay(duration - TimeSpan.FromMilliseconds(20));
            thumbTransform.X = thumbOffset;
            prg.Value = valueOffset;
        }
        
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            if (e.Property == IsCheckedProperty) {
                if (Toggled != null) {
                    Toggled(this, null);
                }
                if (!bDragging) {
                    DoToggleAnimation(IsChecked);
                }
            }
            base.OnPropertyChanged(e);
        }
    }
}

#pragma warning restore 1591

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
    /// SizeChangeButton
    /// </summary>
    public partial class SizeChangeButton : System.Windows.Controls.Button {
        
        public static readonly System.Windows.DependencyProperty DataProperty =
            System.Windows.DependencyProperty.RegisterAttached("Data", typeof(System.Windows.Media.Geometry), typeof(SizeChangeButton), new System.Windows.PropertyMetadata(null));
        
        public static readonly System.Windows.DependencyProperty IsDataButtonProperty =
            System.Windows.DependencyProperty.RegisterAttached("IsDataButton", typeof(bool), typeof(SizeChangeButton), new System.Windows.PropertyMetadata(false));
        
        public static readonly System.Windows.DependencyProperty CornerRadiusProperty =
            System.Windows.DependencyProperty.RegisterAttached("CornerRadius", typeof(System.Windows.CornerRadius), typeof(SizeChangeButton), new System.Windows.FrameworkPropertyMetadata(new System.Windows.CornerRadius(3d)));
        
        public double EffectFontSize;
        
        public double EffectWidth;
        
        public double EffectHeight;
        
        public System.Windows.Thickness EffectMargin;
        
        public double InitFontSize;
        
        public double InitWidth;
        
        public double InitHeight;
        
        public System.Windows.Thickness InitMargin;
        
        public System.Windows.Media.Geometry Data {
            get { return (System.Windows.Media.Geometry)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        
        public bool IsDataButton {
            get { return (bool)GetValue(IsDataButtonProperty); }
            set { SetValue(IsDataButtonProperty, value); }
        }
        
        public System.Windows.CornerRadius CornerRadius {
            get { return (System.Windows.CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
        
        public SizeChangeButton() {
            InitializeComponent();
            this.Loaded += SizeChangeButton_Loaded;
        }
        
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            if (e.Property == DataProperty) {
                IsDataButton = e.NewValue != null;
            }
            base.OnPropertyChanged(e);
        }
        
        private void SizeChangeButton_Loaded(object sender, RoutedEventArgs e) {
            InitWidth = this.Width;
            InitHeight = this.Height;
            InitMargin = this.Margin;
            InitFontSize = this.FontSize;
            EffectFontSize = InitFontSize * 1.05;
            double ratio = 0.015;
            double width = double.IsNaN(this.Width) ? this.ActualWidth : this.Width;
            double height = double.IsNaN(this.Height) ? this.ActualHeight : this.Height;
            EffectWidth = width * (1 + 2 * ratio);
            EffectHeight = height * (1 + 2 * ratio);
            EffectMargin = new Thickness(
                this.Margin.Left - width * ratio,
                this.Margin.Top - height * ratio,
                this.Margin.Right - width * ratio,
                this.Margin.Bottom - height * ratio);
        }
        
        protected override void OnMouseEnter(MouseEventArgs e) {
            this.Width = EffectWidth;
            this.Height = EffectHeight;
            this.Margin = EffectMargin;
            this.FontSize = EffectFontSize;
            base.OnMouseEnter(e);
        }
        
        protected override void OnMouseLeave(MouseEventArgs e) {
            if (!this.IsPressed) {
                this.Width = InitWidth;
                this.Height = InitHeight;
                this.Margin = InitMargin;
                this.FontSize = InitFontSize;
            }
            base.OnMouseLeave(e);
        }
        
        protected override void OnMouseDown(MouseButtonEventArgs e) {
            this.Width = EffectWidth;
            this.Height = EffectHeight;
            this.Margin = EffectMargin;
            this.FontSize = EffectFontSize;
            base.OnMouseDown(e);
        }
        
        protected override void OnMouseUp(MouseButtonEventArgs e) {
            if (!this.IsMouseOver) {
                this.Width = InitWidth;
                this.Height = InitHeight;
                this.Margin = InitMargin;
                this.FontSize = InitFontSize;
            }
            base.OnMouseUp(e);
        }
    }
}

#pragma warning restore 1591

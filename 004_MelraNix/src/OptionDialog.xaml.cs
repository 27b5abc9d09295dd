/*
 * Modal Yes/No dialog opened through the static ShowDialogEx. A single static instance field keeps
 * a second dialog from opening while one is visible. The buttons close the dialog with true or
 * false through DialogBase.CloseModalDialog. SyncPosition sets a fixed size plus the window shadow
 * before the base class positions the dialog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelraNix
{
    /// <summary>
    /// OptionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class OptionDialog : DialogBase
    {
        #region 构造函数
        /// <summary>
        /// Holds the most recently created dialog. ShowDialogEx checks its IsVisible.
        /// </summary>
        protected static OptionDialog dialog = null;

        private OptionDialog()
        {
            InitializeComponent();
            InitCtrlText();
            InitEvent();
        }

        #endregion 构造函数

        #region 内部方法
        private void InitCtrlText()
        {
            this.btnYes.Content = MainWindow.GetResourceString("Yes");
            this.btnNo.Content = MainWindow.GetResourceString("No");
        }


        private void InitEvent()
        {
        }

        protected override void SyncPosition()
        {
            // Content of 238x184 plus the shadow size on each side. A shadow of 20, for example,
            // gives 258x204, set before the base call runs.
            this.Width = 238 + MainWindow.WndShadowSize;
            this.Height = 184 + MainWindow.WndShadowSize;
            base.SyncPosition();
        }

        #endregion 内部方法

        #region 内部事件
        private void BtnYes_Click(object sender, RoutedEventArgs e)
        {
            CloseModalDialog(true);
        }

        private void BtnNo_Click(object sender, RoutedEventArgs e)
        {
            CloseModalDialog(false);
        }

        #endregion 内部事件

        #region 提供外部调用的静态方法

        /// <summary>
        /// 显示对话框，modal类型
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="content">内容</param>
        public static Nullable<bool> ShowDialogEx(System.Windows.Window owner, string title, string content, bool IsYesBtnEnabled = true, SolidColorBrush btnsColor = null)
        {
            // Returns null instead of opening a second dialog, so callers need to handle null as
            // well as true and false.
            if (null != dialog && dialog.IsVisible)
            {
                return null;
            }
            dialog = new OptionDialog();
            dialog.Owner = owner;
            dialog.tbTitle.Text = title;
            dialog.tbContent.Text = content;
            // With false, only No can be chosen.
            dialog.btnYes.IsEnabled = IsYesBtnEnabled;
            if (null != btnsColor)
            {
                SolidColorBrush bgc = btnsColor;
                Brush bg = bgc;
                // Both buttons share one brush. A null color keeps their default backgrounds.
                dialog.btnYes.Background = dialog.btnNo.Background = bg;
            }
            return dialog.ShowDialog();
        }
        #endregion
    }
}

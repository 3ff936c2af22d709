/*
 * Dialog that edits a SettingIntv through data binding and refuses to close while any interval is
 * 0 or above Int32.MaxValue, warning the user instead. The close button only calls Close, so it
 * goes through the same check as any other way of closing.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace EgBrow
{
    /// <summary>
    /// SettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SettingWindow : Window
    {
        /// <summary>
        /// The caller's own instance, not a copy, is the DataContext, so bound edits land directly
        /// in the caller's settings.
        /// </summary>
        private SettingIntv _item;

        public SettingWindow(SettingIntv item)
        {
            InitializeComponent();
            Closing += Window_Closing;
            
            _item = item;
            DataContext = _item;
        }
        
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // An interval of 0 is rejected; cancelling the Closing event keeps the window open
                // so the value can be corrected.
                if (_item.IntvTag == 0 ||
                    _item.IntvContainer == 0 ||
                    _item.IntvCollector == 0 ||
                    _item.IntvDataset == 0 ||
                    _item.IntvMailbox == 0)
                {
                    MessageBox.Show("更新周期は1以上の値を指定してください。", "更新周期設定", MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Cancel = true;
                }
                // Values above Int32.MaxValue are also rejected. For example, 2147483648 is
                // refused. A value can fail only one of these two checks, but one interval of 0
                // and another above the limit give both warnings.
                if(_item.IntvTag > Int32.MaxValue ||
                    _item.IntvContainer > Int32.MaxValue ||
                    _item.IntvCollector > Int32.MaxValue ||
                    _item.IntvDataset > Int32.MaxValue ||
                    _item.IntvMailbox > Int32.MaxValue)
                {
                    MessageBox.Show("更新周期は1以上の値を指定してください。", "更新周期設定", MessageBoxButton.OK, MessageBoxImage.Warning);
                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                // An exception is only written to the console; unless Cancel was already set, the
                // window still closes.
                System.Console.WriteLine("{0} : {1}", System.Reflection.MethodBase.GetCurrentMethod().Name, ex.Message);
            }
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

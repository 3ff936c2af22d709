/*
 * Detail window for one tag that writes the tag's edited value through the edgeCode object passed
 * in, reporting failures in a message box.
 */
using System;
using System.Windows;
using EdgeCode;

namespace EgBrow
{
    /// <summary>
    /// TagDetailWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class TagDetailWindow : Window
    {
        private edgeCode EgProc;

        public TagDetailWindow(edgeCode egProc)
        {
            InitializeComponent();
            EgProc = egProc;
        }

        private void TagWriteButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Int32 ret;
                // DataContext must be a TagItem set by the opener; any other value fails the cast
                // and is reported by the catch below. A non-zero return code from WriteTagValue is
                // shown as an error.
                TagItem item = (TagItem)this.DataContext;
                ret = EgProc.WriteTagValue(item.Name, EgProc.ConvertData(item));
                if (ret != 0)
                {
                    MessageBox.Show("EgTagWrite Error. [" + ret.ToString() + "]", 
                        "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("EgTagWrite Error. [" + ex.Message + "]", 
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

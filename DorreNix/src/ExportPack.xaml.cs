/*
 * Lets the user choose a folder and file name, then exports the current project through
 * MainWindow.projMgmt to that name with ".ecipack" appended. The folder box starts at the
 * application's base directory. OK builds the path, asks before overwriting an existing file, runs
 * the export and reports a failure. Every OK path closes the window except the one where building
 * the path throws.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.IO;

namespace DorreNix
{
    /// <summary>
    /// ExportPack.xaml の相互作用ロジック
    /// </summary>
    public partial class ExportPack : Window
    {
        public ExportPack()
        {
            InitializeComponent();

            // デフォルトのパス名として、EgXmlEditor.exeのあるフォルダを充てる。  V3.7.2 2020/02/12
            SaveFolderTextBox.Text = AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Opens the browser at whatever folder is typed. New folders cannot be created from it,
        /// and cancelling leaves the text box unchanged.
        /// </summary>
        private void ReferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = "フォルダを選択してください";
                dialog.SelectedPath = SaveFolderTextBox.Text;
                dialog.ShowNewFolderButton = false;

                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                SaveFolderTextBox.Text = dialog.SelectedPath;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string FileNameAndPath;

            //  保存先のパス名の取得     V3.7.2 2020/02/12
            try
            {
                // The extension is appended after combining, so folder C:\out and name proj give
                // C:\out\proj.ecipack. If combining throws, the click is ignored and the window
                // stays open.
                FileNameAndPath = System.IO.Path.Combine(SaveFolderTextBox.Text, FileNameTextBox.Text);
                FileNameAndPath = FileNameAndPath + ".ecipack";
            }
            catch (Exception)
            {
                return;
            }

            if (File.Exists(FileNameAndPath))
            {
                DialogResult Result = System.Windows.Forms.MessageBox.Show(
                    Properties.Resources.MSGBOX_WARN_005_MSGTEXT,
                    Properties.Resources.MSGBOX_WARN_005_CAPTION,
                    MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

                // Declining the overwrite closes the window without exporting, rather than
                // returning to the form.
                if (Result == System.Windows.Forms.DialogResult.Cancel)
                {
                    Close();
                    return;
                }
            }

            // Export reports failure only through its return value. The window closes whether or
            // not it succeeded.
            if (!MainWindow.projMgmt.Export(FileNameAndPath))
            {
                System.Windows.Forms.MessageBox.Show(
                Properties.Resources.MSGBOX_ERROR_013_MSGTEXT,
                Properties.Resources.MSGBOX_ERROR_013_CAPTION,
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

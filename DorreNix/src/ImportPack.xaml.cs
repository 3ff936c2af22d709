/*
 * A WPF dialog that imports an archive into a chosen folder through MainWindow.projMgmt.Import.
 * The two browse buttons fill the file and folder text boxes. OkBtn_Click checks both paths, then
 * uses Check to find top-level files in the folder whose names match entry names in the archive.
 * After the user confirms, it deletes those files and keeps their bytes so it can restore them if
 * Import fails. MainWindow.fsw, a static watcher it shares with other code, is paused during
 * Import and pointed at the project directory after a successful import.
 */
namespace DorreNix
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using System.Collections.Generic;

    /// <summary>
    /// ImportPack.xaml の相互作用ロジック
    /// </summary>
    public partial class ImportPack : Window
    {
        public ImportPack()
        {
            this.InitializeComponent();
        }

        private void ReferenceFileBtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // The file dialog starts in the application's base directory rather than the last used
            // location.
            dlg.InitialDirectory = AppDomain.CurrentDomain.BaseDirectory;
            dlg.FileName = "";
            dlg.Filter = Define.FILE_FILTER_000;
            dlg.FilterIndex = 0;

            // ダイアログを表示する
            bool? result = dlg.ShowDialog();

            // ダイアログで（開く）が選択された場合
            if (result != true)
            {
                // A cancelled dialog leaves any previously chosen file name in the text box.
                return;
            }
            FileNameTextBox.Text = dlg.FileName;
        }

        private void ReferenceFolderBtn_Click(object sender, RoutedEventArgs e)
        {
            using (FolderBrowserDialog fdlg = new FolderBrowserDialog())
            {
                fdlg.Description = "フォルダを選択してください";
                // The folder dialog opens on whatever folder is already typed in the text box.
                fdlg.SelectedPath = FolderNameTextBox.Text;
                fdlg.ShowNewFolderButton = false;
                if (fdlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                FolderNameTextBox.Text = fdlg.SelectedPath;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // duplicateList holds the newline-separated names shown in the warning; deleted maps
            // each removed full path to its original bytes.
            string duplicateList = "";
            Dictionary<string, byte[]> deleted = new Dictionary<string, byte[]>();

            if (string.IsNullOrEmpty(FileNameTextBox.Text))
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_019_MSGTEXT,
                                Properties.Resources.MSGBOX_ERROR_019_CAPTION,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }
            if (!File.Exists(FileNameTextBox.Text))
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_020_MSGTEXT,
                                Properties.Resources.MSGBOX_ERROR_020_CAPTION,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }

            if (string.IsNullOrEmpty(FolderNameTextBox.Text))
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_017_MSGTEXT,
                                Properties.Resources.MSGBOX_ERROR_017_CAPTION,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }
            if (!Directory.Exists(FolderNameTextBox.Text))
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_018_MSGTEXT,
                                Properties.Resources.MSGBOX_ERROR_018_CAPTION,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                return;
            }
            // Check can return true with an empty list, and then the import goes ahead with
            // nothing deleted. For example, if the folder holds a.txt and b.txt and the archive
            // has an entry sub/a.txt, the list holds only the folder's a.txt.
            if (Check(FileNameTextBox.Text, FolderNameTextBox.Text, out List<string> dupList))
            {
                if (0 < dupList.Count)
                {
                    foreach (string filename in dupList)
                    {
                        try
                        {
                            duplicateList = duplicateList + Path.GetFileName(filename) + "\n";
                        }
                        catch (Exception)
                        {
                            // If a name cannot be extracted, an empty line still stands in for
                            // that entry in the message.
                            duplicateList += "\n";
                        }
                    }
                    if (System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.MSGBOX_WARN_006_MSGTEXT, duplicateList),
                                    Properties.Resources.MSGBOX_WARN_006_CAPTION,
                                    MessageBoxButtons.OKCancel,
                                    MessageBoxIcon.Warning) == System.Windows.Forms.DialogResult.OK)
                    {
                        // Duplicates are deleted before importing; their contents are kept so that
                        // a failed Import can write them back.
                        foreach (string filename in dupList)
                        {
                            // The dictionary is keyed by full path, so it keeps one copy of each
                            // deleted file's contents.
                            deleted[filename] = File.ReadAllBytes(filename);
                            File.Delete(filename);
                        }
                    }
                    else
                    {
                        // Choosing Cancel in the warning closes the whole import dialog, and no
                        // files have been deleted.
                        Close();
                        return;
                    }
                }
            }
            else
            {
                return;
            }

            // File watching is paused while Import writes into the project; an exception from
            // Import would skip the re-enable and leave events off.
            bool watching = MainWindow.fsw.EnableRaisingEvents;
            MainWindow.fsw.EnableRaisingEvents = false;
            if (MainWindow.projMgmt.Import(FileNameTextBox.Text, FolderNameTextBox.Text))
            {
                // Setting DialogResult closes the window; when Import returns false the dialog
                // stays open and the watcher is left as it was.
                this.DialogResult = true;

                // On success the watcher is re-pointed at the directory holding the project file.
                MainWindow.fsw.Path = Path.GetDirectoryName(MainWindow.projMgmt.eciProjName);
                // Events are turned on after a successful import even if the watcher was off
                // before.
                watching = true;
            }
            else
            {
                // 削除した重複ファイルを元に戻す
                foreach (KeyValuePair<string, byte[]> file in deleted)
                {
                    // Each removed file is written back under its original full path with its
                    // saved bytes.
                    File.WriteAllBytes(file.Key, file.Value);
                }
            }
            MainWindow.fsw.EnableRaisingEvents = watching;
        }

        /// <summary>
        /// Only the folder's top level is scanned. Matching uses the entry's Name, which is its
        /// last path segment, and C# string equality, which is case-sensitive, so "A.txt" in the
        /// folder does not match an entry "a.txt".
        /// </summary>
        private bool Check(string filepath, string dirpath, out List<string> dupList)
        {
            bool result = false;
            dupList = new List<string>();

            string[] files;
            try
            {
                files = Directory.GetFiles(dirpath, "*", SearchOption.TopDirectoryOnly);
            }
            catch (Exception)
            {
                // If the folder cannot be listed, Check fails with an empty list.
                return result;
            }

            try
            {
                // The archive is opened only to read entry names; an archive that cannot be opened
                // makes Check return false, and OkBtn_Click then returns without any message.
                using (ZipArchive existPack = ZipFile.OpenRead(filepath))
                {
                    foreach (string file in files)
                    {
                        var entries = existPack.Entries.Where(x => x.Name == Path.GetFileName(file));
                        if (entries.Count() <= 0)
                        {
                            continue;
                        }
                        dupList.Add(file);
                    }
                    result = true;
                }
            }
            catch (Exception)
            {
                // The list is cleared so that the caller never sees a partial result from an
                // archive that failed partway through.
                dupList.Clear();
                result = false;
            }

            return result;
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes the dialog report false to the code that
            // showed it.
            Close();
        }
    }
}

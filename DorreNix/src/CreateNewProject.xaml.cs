/*
 * Creates a project in a new subfolder named after the project. It writes the project file and,
 * unless one exists, a boot XML with one empty service. It then loads the project into
 * MainWindow's shared static state. The steps run in a fixed order: validate the name and base
 * folder, create the folder, write the files, read the project back, and rebuild the tree and the
 * per-item change flags. Last it points the watcher at the project folder and closes. Until the
 * folder is created, any failure shows a message and keeps the dialog open.
 */
using System;
using System.Windows;
using IOPath = System.IO.Path;
using IOFile = System.IO.File;
using IODir = System.IO.Directory;
using MsgBox = System.Windows.Forms.MessageBox;
using EgBoot;
using System.Collections.ObjectModel;

namespace DorreNix
{
    /// <summary>
    /// createnewproject.xaml の相互作用ロジック
    /// </summary>
    public partial class CreateNewProject : Window
    {
        /// <summary>
        /// A call with no arguments binds here rather than to the optional-parameter overload,
        /// since C# prefers the candidate that needs no default filled in.
        /// </summary>
        public CreateNewProject()
        {
            this.InitializeComponent();
            this.ProjNameTextBox.Text = "";
            this.SaveFolderTextBox.Text = System.AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// An empty BaseDirectory falls back to the application's base directory, the same as the
        /// parameterless constructor.
        /// </summary>
        public CreateNewProject(string BaseDirectory = "")
        {
            this.InitializeComponent();
            this.ProjNameTextBox.Text = "";
            if (BaseDirectory == "")
            {
                this.SaveFolderTextBox.Text = System.AppDomain.CurrentDomain.BaseDirectory;
            }
            else
            {
                this.SaveFolderTextBox.Text = BaseDirectory;
            }
        }

        private void ReferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "フォルダを選択してください";
                dialog.SelectedPath = SaveFolderTextBox.Text;
                dialog.ShowNewFolderButton = false;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }
                SaveFolderTextBox.Text = dialog.SelectedPath;
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // Closes the window held in MainWindow.CreateNewProject rather than calling Close on
            // this instance.
            MainWindow.CreateNewProject.Close();
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string path, folder, edgebootPath;
            string errfile = "";
            System.Collections.Generic.List<string> errfiles;
            // Each error code from the name check selects its own message, and any other code lets
            // the remaining checks run.
            int ret = CheckConsistencyOfElem.ProjectName(ProjNameTextBox.Text);
            if (ret == Define.ErrorCode.NULL)
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_006_MSGTEXT, Properties.Resources.MSGBOX_ERROR_006_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            else if (ret == Define.ErrorCode.EXCEPT_HWAC)
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_007_MSGTEXT, Properties.Resources.MSGBOX_ERROR_007_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            else if (ret == Define.ErrorCode.OVER_BYTE)
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_008_MSGTEXT, Properties.Resources.MSGBOX_ERROR_008_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            if (0 <= ProjNameTextBox.Text.IndexOfAny(IOPath.GetInvalidFileNameChars()))    // OS規定のファイル名を使用していないかをここでチェック
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_009_MSGTEXT, Properties.Resources.MSGBOX_ERROR_009_CAPTION,
                                                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            if (string.IsNullOrEmpty(SaveFolderTextBox.Text))
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_004_MSGTEXT, Properties.Resources.MSGBOX_ERROR_004_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            if (!IODir.Exists(SaveFolderTextBox.Text))
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_005_MSGTEXT, Properties.Resources.MSGBOX_ERROR_005_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            // Example: the base folder Work with the name Line1 gives the folder Work\Line1, the
            // project file Work\Line1\Line1.eciproj and Work\Line1\EgBoot.xml.
            folder = IOPath.Combine(SaveFolderTextBox.Text, ProjNameTextBox.Text);
            // An existing subfolder is refused outright, so a project never shares a folder with
            // earlier files.
            if (IODir.Exists(folder))
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_021_MSGTEXT, Properties.Resources.MSGBOX_ERROR_021_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            try     // フォルダを作成
            {
                // On failure the dialog shows an error and stays open; nothing has been created.
                IODir.CreateDirectory(folder);
            }
            catch (Exception)
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_016_MSGTEXT, Properties.Resources.MSGBOX_ERROR_016_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            path = IOPath.Combine(folder, ProjNameTextBox.Text + ".eciproj");    // 上で成功しているので作成できるはず

            // The folder was just created, so this file normally does not exist. Declining the
            // overwrite closes the dialog without setting DialogResult.
            if (IOFile.Exists(path) && MsgBox.Show(Properties.Resources.MSGBOX_WARN_003_MSGTEXT, Properties.Resources.MSGBOX_WARN_003_CAPTION,
                                                   System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.OK)
            {
                Close();
                return;
            }

            /* プロジェクト作成 */
            EciProjMgmt.CreateNewProject(path);

            /* EgBoot.xml作成 */
            edgebootPath = IOPath.Combine(folder, "EgBoot.xml");
            // An existing boot file is kept as it is, and the user is only informed.
            if (IOFile.Exists(edgebootPath))
            {
                MsgBox.Show(Properties.Resources.MSGBOX_INFO_000_MSGTEXT, Properties.Resources.MSGBOX_INFO_000_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            else
            {
                RTedgeXmlObj.RTedge xmlFile = new RTedgeXmlObj.RTedge();
                xmlFile.Tags = new System.Collections.Generic.List<RTedgeXmlObj.Tag>();
                xmlFile.Datasets = new System.Collections.Generic.List<RTedgeXmlObj.Dataset>();
                xmlFile.Services = new System.Collections.Generic.List<RTedgeXmlObj.Service>();
                RTedgeXmlObj.Service service = new RTedgeXmlObj.Service();
                service.TagRefs = new System.Collections.Generic.List<RTedgeXmlObj.TagRef>();
                service.TagRefs_IN = new System.Collections.Generic.List<RTedgeXmlObj.TagRef>();
                service.TagRefs_OUT = new System.Collections.Generic.List<RTedgeXmlObj.TagRef>();
                service.Collectors = new System.Collections.Generic.List<RTedgeXmlObj.Collector>();
                service.CollectorRefs = new System.Collections.Generic.List<RTedgeXmlObj.CollectorRef>();
                service.MailBoxes = new System.Collections.Generic.List<RTedgeXmlObj.MailBox>();
                // The boot service gets the fixed name EgBoot rather than the project name.
                service.Name = "EgBoot";
                xmlFile.Services.Add(service);

                EgBoot.MnXmlUtility.SaveToFile(edgebootPath, xmlFile, typeof(RTedgeXmlObj.RTedge));
            }

            MainWindow.projMgmt = EciProjMgmt.ReadProjectFile(path, out errfiles);   // プロジェクトを作った後なので失敗してもファイルは見れるようになる
            // Lists the file name of each file that failed to load, one per line, in a single
            // message.
            if (0 < errfiles.Count)
            {
                foreach (string failedPath in errfiles)
                {
                    try
                    {
                        errfile += IOPath.GetFileName(failedPath) + "\n";
                    }
                    catch
                    {
                        // If a name cannot be extracted, an empty line keeps one line per failed
                        // file.
                        errfile += "\n";
                    }
                }
                MsgBox.Show(string.Format(Properties.Resources.MSGBOX_ERROR_003_MSGTEXT, errfile), Properties.Resources.MSGBOX_ERROR_003_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }

            ObservableCollection<TreeItem> newTreeItems = TreeItem.EciProjMgmt2TreeItem(MainWindow.projMgmt); // 木構造を更新
            // Refills the existing shared collection rather than replacing it, so the same
            // collection object is kept.
            MainWindow.treeItems.Clear();
            foreach (TreeItem item in newTreeItems)
            {
                MainWindow.treeItems.Add(item);
            }
            MainWindow.isFileChanged.Clear();       //EgBoot分も含めて設定
            // One false flag per tree item, index-aligned with treeItems.
            for (int i = 0; i < MainWindow.treeItems.Count; i++)
            {
                MainWindow.isFileChanged.Add(false);
            }

            MainWindow.fsw.Path = IOPath.GetDirectoryName(MainWindow.projMgmt.eciProjName); // プロジェクトフォルダを監視対象にする。プロジェクトファイルはXMLの中身を見られなくするため
            MainWindow.fsw.EnableRaisingEvents = true;      // フォルダ内のファイル一覧表示を更新してみる
            // Setting DialogResult marks success for whoever opened this dialog, before the shared
            // close below.
            this.DialogResult = true;
            MainWindow.CreateNewProject.Close();
        }
    }
}

/*
 * Collects a name and a folder, checks them, and writes a new service XML file named after the
 * name. It holds a single RTedge object with one empty service. Each failed check shows its own
 * message and leaves the dialog open for correction. On success Path holds the full file path and
 * DialogResult becomes true, so a caller reads Path only after a true result. The one-argument
 * constructor fixes the folder and hides the folder controls.
 */
using EgBoot;
using System;
using System.Windows;
using MsgBox = System.Windows.Forms.MessageBox;
using IOPath = System.IO.Path;
using IODir = System.IO.Directory;
using IOFile = System.IO.File;

namespace DorreNix
{
    /// <summary>
    /// createnewfile.xaml の相互作用ロジック
    /// </summary>
    public partial class CreateNewFile : Window
    {
        /// <summary>
        /// Stays empty unless a file was written.
        /// </summary>
        public string Path { get; set; } = "";
        public CreateNewFile()
        {
            InitializeComponent();

            // Defaults to the application's base directory, which the user can change.
            SaveFolderTextBox.Text = System.AppDomain.CurrentDomain.BaseDirectory;
        }

        public CreateNewFile(string dir)
        {
            InitializeComponent();

            SaveFolderTextBox.Text = dir;
            // The folder is fixed by the caller, so the controls that would change it are hidden.
            FolderLbl.Visibility = Visibility.Hidden;
            SaveFolderTextBox.Visibility = Visibility.Hidden;
            RefBtn.Visibility = Visibility.Hidden;
        }

        private void ReferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            using (System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                dialog.Description = "フォルダを選択してください";
                // The browser starts at the current folder text, and a cancelled browse leaves
                // that text unchanged.
                dialog.SelectedPath = SaveFolderTextBox.Text;
                dialog.ShowNewFolderButton = false;
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK) { return; }
                SaveFolderTextBox.Text = dialog.SelectedPath;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            string path;
            // The name check runs first, and each error code it returns selects its own message.
            // Any other code lets the remaining checks run.
            int ret = CheckConsistencyOfElem.ServiceName(FileNameTextBox.Text);
            if (ret == Define.ErrorCode.NULL)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_000_MSGTEXT, Properties.Resources.MSGBOX_ERROR_000_CAPTION, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            else if (ret == Define.ErrorCode.EXCEPT_HWAC)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_001_MSGTEXT, Properties.Resources.MSGBOX_ERROR_001_CAPTION, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            else if (ret == Define.ErrorCode.OVER_BYTE)
            {
                // The message gives the same byte limit that the name check applies.
                MsgBox.Show(string.Format(Properties.Resources.MSGBOX_ERROR_002_MSGTEXT, Define.DEF_EG_MAX_SERVICENAME), Properties.Resources.MSGBOX_ERROR_002_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            // The folder checks run only after the name has passed.
            if (SaveFolderTextBox.Text == "")
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_004_MSGTEXT, Properties.Resources.MSGBOX_ERROR_004_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            if (0 <= FileNameTextBox.Text.IndexOfAny(IOPath.GetInvalidFileNameChars()))    // OS規定のファイル名を使用していないかをここでチェック
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_009_MSGTEXT, Properties.Resources.MSGBOX_ERROR_009_CAPTION,
                                                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            if (!IODir.Exists(SaveFolderTextBox.Text))
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_005_MSGTEXT, Properties.Resources.MSGBOX_ERROR_005_CAPTION,
                            System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                return;
            }

            try
            {
                // Example: the folder Work with the name Pump gives Work\Pump.xml, with a service
                // also named Pump.
                path = IOPath.Combine(SaveFolderTextBox.Text, FileNameTextBox.Text + ".xml");   // フォルダはあるはず
            }
            catch (Exception)
            {
                // If combining the two parts throws, the click does nothing and the dialog stays
                // open.
                return;
            }

            // Declining the overwrite closes the dialog without setting DialogResult, so Path
            // stays empty and the caller sees no success.
            if (IOFile.Exists(path) && MsgBox.Show(Properties.Resources.MSGBOX_WARN_004_MSGTEXT, Properties.Resources.MSGBOX_WARN_004_CAPTION,
                                                   System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Warning) != System.Windows.Forms.DialogResult.OK)
            {
                Close();
                return;
            }

            /* サービスXMLを作成 */
            RTedgeXmlObj.RTedge xmlFile = new RTedgeXmlObj.RTedge();
            // The file's and the service's collections are all created empty rather than left
            // null.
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
            service.Name = FileNameTextBox.Text;
            xmlFile.Services.Add(service);

            MnXmlUtility.SaveToFile(path, xmlFile, typeof(RTedgeXmlObj.RTedge));
            // Records the absolute form of the path, even when the folder text was relative.
            Path = System.IO.Path.GetFullPath(path);
            DialogResult = true;
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

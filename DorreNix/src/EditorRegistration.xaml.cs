/*
 * Edits the external editor's executable path and startup arguments, stored in a settings XML in
 * the application's base directory. The constructor loads them from there, falling back to
 * defaults. OK writes both values back to the same file. The browse button picks only an .exe
 * file.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using IOPath = System.IO.Path;

namespace DorreNix
{
    /// <summary>
    /// EditorRegistration.xaml の相互作用ロジック
    /// </summary>
    public partial class EditorRegistration : Window
    {
        /// <summary>
        /// Settings file path, set once in the constructor and reused by OK for saving.
        /// </summary>
        private string path;
        public EditorRegistration()
        {
            InitializeComponent();

            DorreNixXML xml;
            string dir = System.AppDomain.CurrentDomain.BaseDirectory;
            path = IOPath.Combine(dir, Define.Editor.CONFIG_NAME);

            // EgXmlEditor.xmlからパス及び起動オプションを読み込む
            if (File.Exists(path))
            {
                xml = EgBoot.MnXmlUtility.LoadFromFile<DorreNixXML>(path);
                // A file that exists but loads as null gets the same defaults as a missing file.
                if (xml != null)
                {
                    this.EditorPathTBX.Text = xml.Editor.Path;
                    this.StartupArgsTBX.Text = xml.Editor.Args;
                }
                else
                {
                    this.EditorPathTBX.Text = Define.Editor.DEFAULT_EDITOR_PATH;
                    this.StartupArgsTBX.Text = Define.Editor.DEFAULT_EDITOR_ARGS;
                }
            }
            // EgXmlEditor.xmlが無ければデフォルト値を入力する
            else
            {
                this.EditorPathTBX.Text = Define.Editor.DEFAULT_EDITOR_PATH;
                this.StartupArgsTBX.Text = Define.Editor.DEFAULT_EDITOR_ARGS;
            }
        }

        private void ReferenceBtn_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            try
            {
                // Text that is not a valid path makes GetDirectoryName throw, so the dialog then
                // starts with no initial folder.
                dialog.InitialDirectory = IOPath.GetDirectoryName(EditorPathTBX.Text);
            }
            catch (Exception)
            {
                dialog.InitialDirectory = "";
            }
            dialog.FileName = "";
            dialog.Filter = "実行可能ファイル|*.exe";       // フィルタリング
            dialog.FilterIndex = 0;                 // 0以上を指定することで所望の拡張子のファイル一覧表示

            // ShowDialog returns a nullable bool, so both false and null leave the path unchanged.
            if (dialog.ShowDialog() != true) { return; }
            EditorPathTBX.Text = dialog.FileName;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            DorreNixXML edi = new DorreNixXML();
            // Both values are saved exactly as typed, without checking that the path exists.
            edi.Editor.Path = EditorPathTBX.Text;
            edi.Editor.Args = StartupArgsTBX.Text;
            try
            {
                // A failed save is reported and the window stays open; the previous settings
                // remain on disk.
                EgBoot.MnXmlUtility.SaveToFile(path, edi, typeof(DorreNixXML));
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show(Properties.Resources.MSGBOX_ERROR_012_MSGTEXT, Properties.Resources.MSGBOX_ERROR_012_CAPTION,
                                                     System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }
            Close();
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * A small confirmation dialog for one XML file path, whose constructor picks one of three modes.
 * The modes offer to add an existing file to the project, offer to create it, or report that it
 * was created and added. Each mode sets the label text, shows the matching buttons and attaches
 * one Click handler. The Yes handlers register the file through MainWindow.projMgmt, then append
 * one entry each to MainWindow.treeItems and MainWindow.isFileChanged, so both lists grow
 * together.
 */
using System.Collections.Generic;

using RTedgeXmlObj;

using System.Windows;

namespace DorreNix
{
    /// <summary>
    /// AddService.xaml の相互作用ロジック
    /// </summary>
    public partial class AddService : Window
    {
        /// <summary>
        /// AddXML and CreateXML ask a yes/no question, while AddedXML only informs and shows just
        /// the OK button.
        /// </summary>
        public enum Mode
        {
            AddXML,
            CreateXML,
            AddedXML
        }

        Mode mode;
        string xmlFilename;
        MainWindow mainWindow;

        public AddService(Mode mode,string xmlFilename,MainWindow mainWindow)
        {
            InitializeComponent();
            this.mode = mode;
            this.xmlFilename = xmlFilename;
            this.mainWindow = mainWindow;

            // The mode is fixed here and never changes afterwards, so each dialog instance
            // attaches exactly one extra Click handler.
            switch (this.mode)
            {
                case Mode.AddXML:
                    AddXML();
                    break;
                case Mode.CreateXML:
                    CreateXML();
                    break;
                case Mode.AddedXML:                    
                    AddedXML();
                    break;
            }
        }

        private void AddXML()
        {
            // Only the file name part is shown, so C:\proj\pump.xml appears in the label as
            // pump.xml.
            string filename = System.IO.Path.GetFileName(xmlFilename);

            ExplanationLbl.Content = filename + "が既に存在しています。\nプロジェクトに追加しますか？";
            Yes_Btn.Visibility = Visibility.Visible;
            No_Btn.Visibility = Visibility.Visible;

            Yes_Btn.Click += AddXML_YES_Click;
        }        
        
        private void CreateXML()
        {
            string filename = System.IO.Path.GetFileName(xmlFilename);

            ExplanationLbl.Content = filename + "を新規作成しますか？";
            Yes_Btn.Visibility = Visibility.Visible;
            No_Btn.Visibility = Visibility.Visible;

            Yes_Btn.Click += CreateXML_YES_Click;
        }

        private void AddedXML()
        {
            string filename = System.IO.Path.GetFileName(xmlFilename);

            ExplanationLbl.Content = filename + "を新規作成し、\nプロジェクトに追加しました。";
            Yes_Btn.Visibility = Visibility.Hidden;
            No_Btn.Visibility = Visibility.Hidden;
            OK_Btn.Visibility = Visibility.Visible;

            OK_Btn.Click += OK_Btn_Click;
        }

        private void OK_Btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        // プロジェクトに追加
        private void AddXML_YES_Click(object sender, RoutedEventArgs e)
        {
            MainWindow.projMgmt.AddEciFile(this.xmlFilename);
            // The new file is read back as the last entry of eciList, so this relies on AddEciFile
            // having appended it at the end.
            TreeItem fileItem = TreeItem.EciFileMgmt2TreeItem(MainWindow.projMgmt.eciList[MainWindow.projMgmt.eciList.Count - 1]);

            MainWindow.treeItems.Add(fileItem);
            // One entry is added to each list in the same step, keeping them the same length, and
            // the new file starts marked as unchanged.
            MainWindow.isFileChanged.Add(false);

            Close();
        }

        // プロジェクトに新規ファイルとして追加
        private void CreateXML_YES_Click(object sender, RoutedEventArgs e)
        {            
            string filename = System.IO.Path.GetFileName(this.xmlFilename);
            
            // 新規作成
            RTedge rtedge = new RTedge();

            // Every list is created empty rather than left null, so code that later adds to these
            // lists can do so directly.
            rtedge.Tags = new List<Tag>();
            rtedge.Datasets = new List<Dataset>();
            rtedge.Services = new List<Service>();

                Service service = new Service();
                service.TagRefs = new List<TagRef>();
                service.TagRefs_IN = new List<TagRef>();
                service.TagRefs_OUT = new List<TagRef>();
                service.Collectors = new List<Collector>();
                service.CollectorRefs = new List<CollectorRef>();
                service.MailBoxes = new List<MailBox>();

                // The service is named after the file without its extension, so pump.xml gives
                // pump. Replace removes every occurrence and matches case-sensitively, so a name
                // ending in .XML keeps its extension.
                service.Name = filename.Replace(".xml", "");

            rtedge.Services.Add(service);
             
            // The file is written before it is registered, so the project entry refers to a file
            // that already exists on disk.
            EgBoot.MnXmlUtility.SaveToFile(xmlFilename, rtedge, typeof(RTedge));

            // プロジェクトに追加
            MainWindow.projMgmt.AddEciFile(this.xmlFilename);
            TreeItem fileItem = TreeItem.EciFileMgmt2TreeItem(MainWindow.projMgmt.eciList[MainWindow.projMgmt.eciList.Count - 1]);

            MainWindow.treeItems.Add(fileItem);
            MainWindow.isFileChanged.Add(false);

            // Only this path sets DialogResult to true, which WPF accepts only for a window opened
            // with ShowDialog; the other buttons just close.
            this.DialogResult = true;         
            this.Close();
        }

        private void No_Btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

using System;
using System.Windows;
using System.Diagnostics;
using System.Reflection;

namespace DorreNix
{
    /// <summary>
    /// VersionInformation.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionInformation : Window
    {
        public string Product { get; set; }
        public string Version { get; set; }
        public string CopyRight { get; set; }
        public VersionInformation()
        {
            InitializeComponent();

            // This is the assembly version from the assembly name, which can differ from the file
            // version stored in the version resource read below.
            System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
            this.Version = version.ToString();

            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Product = versionInfo.ProductName;
            CopyRight = versionInfo.LegalCopyright;
            // Set after the properties are filled, since they raise no change notification.
            this.DataContext = this;
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}

/*
 * Confirms and performs deletion of the node selected in the main window's XML tree. The
 * constructor reads the selection to build the prompt. The OK handler dispatches on the caller's
 * item type to one remover, which reads the selection again and removes the matching data through
 * MainWindow.projMgmt. For a group or item, the remover then detaches the node from the tree; for
 * a file entry, it drops the entry from the shared tree and change-flag lists. The selection must
 * therefore stay the same between opening the dialog and pressing OK.
 */
using System.Collections.Generic;
using System.Windows;

namespace DorreNix
{
    /// <summary>
    /// RemoveElement.xaml の相互作用ロジック
    /// </summary>
    public partial class RemoveElement : Window
    {
        /// <summary>
        /// Kind of node being removed; it chooses both the prompt wording and which remover OK
        /// calls.
        /// </summary>
        private ItemType type;
        /// <summary>
        /// Owner window whose tree view supplies the selected node each time one is needed.
        /// </summary>
        private MainWindow mainWindow;
        private string _elemType;
        private string _explanation;

        /// <summary>
        /// Holds the enum name of the item type, for example "Tags", and is set once in the
        /// constructor.
        /// </summary>
        public string ElemType
        {
            get { return this._elemType; }
            set { this._elemType = value; }
        }

        /// <summary>
        /// Prompt chosen by item type in the constructor; it stays null for a type the switch does
        /// not list.
        /// </summary>
        public string Explanation
        {
            get { return this._explanation; }
            set { this._explanation = value; }
        }


        /// <summary>
        /// The prompt names the selected node, while OK acts on type, so the caller must pass the
        /// type that matches that node.
        /// </summary>
        public RemoveElement(ItemType type, MainWindow mainWindow)
        {
            InitializeComponent();
            this.type = type;
            this.mainWindow = mainWindow;

            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            // With nothing selected, ElemType, Explanation and DataContext all stay unset, so the
            // dialog shows no text and OK removes nothing.
            if (ti == null)
            {
                return;
            }
            ElemType = this.type.ToString();

            string name = ti.Name;

            // Single items are named in the prompt, while collection types are named by ElemType;
            // for example, Tags gives "Tagsに定義されている…". Dataset and Service are single nodes but
            // get the collection wording with the node's name.
            switch (this.type)
            {
                case ItemType.ECI:
                    Explanation = $"ツリーから{name}を除外します。よろしいですか?\nファイルを削除する場合は、エクスプローラから直接削除してください。";
                    break;
                case ItemType.Tag:
                case ItemType.DatasetTagRef:
                case ItemType.TagRef:
                case ItemType.TagRefIN:
                case ItemType.TagRefOUT:
                case ItemType.Collector:
                case ItemType.CollectorRef:
                case ItemType.MailBox:
                    Explanation = $"{name}を削除します。よろしいですか?";
                    break;
                case ItemType.Tags:
                case ItemType.Datasets:
                case ItemType.DatasetTagRefs:
                case ItemType.TagRefs:
                case ItemType.TagRefsIN:
                case ItemType.TagRefsOUT:
                case ItemType.Collectors:
                case ItemType.CollectorRefs:
                case ItemType.MailBoxes:
                case ItemType.Services:
                    Explanation = $"{ElemType}に定義されているすべての項目を削除します。\nよろしいですか?";
                    break;
                case ItemType.Dataset:
                case ItemType.Service:
                    Explanation = $"{name}に定義されているすべての項目を削除します。\nよろしいですか?";
                    break;
            }
            // The window binds its title and text to its own ElemType and Explanation; set after
            // they are filled, since they raise no change notification.
            this.DataContext = this;
        }

        /// <summary>
        /// Each listed item type maps to exactly one remover. A type with no case removes nothing,
        /// and the window closes either way.
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            switch (this.type)
            {
                case ItemType.ECI:
                    RemoveECI();
                    break;

                case ItemType.Tags:
                    RemoveTags();
                    break;
                case ItemType.Tag:
                    RemoveTag();
                    break;

                case ItemType.Datasets:
                    RemoveDatasets();
                    break;
                case ItemType.Dataset:
                    RemoveDataset();
                    break;

                case ItemType.DatasetTagRefs:
                    RemoveDatasetTagRefs();
                    break;
                case ItemType.DatasetTagRef:
                    RemoveDatasetTagRef();
                    break;

                case ItemType.TagRefs:
                    RemoveTagRefs();
                    break;
                case ItemType.TagRef:
                    RemoveTagRef();
                    break;

                case ItemType.TagRefsIN:
                    RemoveTagRefsIN();
                    break;
                case ItemType.TagRefIN:
                    RemoveTagRefIN();
                    break;

                case ItemType.TagRefsOUT:
                    RemoveTagRefsOUT();
                    break;
                case ItemType.TagRefOUT:
                    RemoveTagRefOUT();
                    break;

                case ItemType.Collectors:
                    RemoveCollectors();
                    break;
                case ItemType.Collector:
                    RemoveCollector();
                    break;

                case ItemType.CollectorRefs:
                    RemoveCollectorRefs();
                    break;
                case ItemType.CollectorRef:
                    RemoveCollectorRef();
                    break;

                case ItemType.MailBoxes:
                    RemoveMailboxes();
                    break;
                case ItemType.MailBox:
                    RemoveMailbox();
                    break;

                case ItemType.Services:
                    RemoveServices();
                    break;
                case ItemType.Service:
                    RemoveService();
                    break;
            }
            
            // When no remover set DialogResult, closing here leaves the caller's ShowDialog result
            // false.
            Close();
        }

        /// <summary>
        /// Closes without touching the project or the tree.
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Unlike the other removers, this does not detach a child node. The project returns the
        /// position of the removed file, and that position indexes both MainWindow.treeItems and
        /// MainWindow.isFileChanged. Those two lists must therefore stay aligned with the project's
        /// file order.
        /// </summary>
        private void RemoveECI()
        {
            int indexNo = 0, cnt = 0;

            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                // ファイルをツリーから外す
                indexNo = MainWindow.projMgmt.RemoveEciFile(ti.Filename);
                // Must follow the project call, since that call supplies the index.
                MainWindow.treeItems.RemoveAt(indexNo);

                // Renumbers the remaining items so Index again runs from 0 to n-1. For example,
                // after removing position 1 of three items, the old item 2 becomes 1.
                foreach (TreeItem item in MainWindow.treeItems)
                {
                    item.Index = (cnt++);
                }
                // V3.4.4 ファイル変更状態（強調表示）も削除する
                MainWindow.isFileChanged.RemoveAt(indexNo);

                // Set only when a node was selected. Without a selection nothing is removed and
                // DialogResult stays unset.
                this.DialogResult = true;
            }
        }

        // ****************************************************
        // AL Tag 関連
        // ****************************************************
        private void RemoveTags()
        {
            // Like every remover below, this reads the selection afresh rather than reusing the
            // node seen in the constructor.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                // Project data is removed first, then the node is detached from the tree. Every
                // group and item remover below keeps this same order.
                MainWindow.projMgmt.RemoveTags(ti);
                ti.Remove();
                // Setting DialogResult to true reports success to the caller and closes a window
                // opened with ShowDialog.
                this.DialogResult = true;
            }
        }

        // ****************************************************
        // AL Tag 関連
        // ****************************************************
        private void RemoveTag()
        {
            // Serves ItemType.Tag and passes the single selected tag node to the project.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveTag(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveDatasets()
        {
            // Serves ItemType.Datasets; the selected container node is what gets passed and
            // detached.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveDatasets(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveDataset()
        {
            // Serves ItemType.Dataset, whose prompt names the dataset and warns that everything
            // defined in it goes too.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveDataset(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }



        private void RemoveDatasetTagRefs()
        {
            // Serves ItemType.DatasetTagRefs, removing the selected reference group as a whole.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveDatasetTagRefs(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveDatasetTagRef()
        {
            // Serves ItemType.DatasetTagRef and removes one reference node.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveDatasetTagRef(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        // ****************************************************
        // Datagen DatagenTagRef 関連
        // ****************************************************
        private void RemoveTagRefs()
        {
            // Serves ItemType.TagRefs; its prompt uses the collection wording built from ElemType.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveTagRefs(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveTagRef()
        {
            // Serves ItemType.TagRef, whose prompt names the single selected reference.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveTagRef(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }


        // ****************************************************
        // TAG IN 関連
        // ****************************************************

        private void RemoveTagRefsIN()
        {
            // Serves ItemType.TagRefsIN and removes the selected IN reference group.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveTagRefsIN(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveTagRefIN()
        {
            // Serves ItemType.TagRefIN and removes one IN reference node.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveTagRefIN(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }


        // ****************************************************
        // TAG OUT 関連
        // ****************************************************
        private void RemoveTagRefsOUT()
        {
            // Serves ItemType.TagRefsOUT and removes the selected OUT reference group.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveTagRefsOUT(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveTagRefOUT()
        {
            // Serves ItemType.TagRefOUT and removes one OUT reference node.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveTagRefOUT(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        // ****************************************************
        // UTAGE Collector 関連
        // ****************************************************
        private void RemoveCollectors()
        {
            // Serves ItemType.Collectors and removes the selected collector group.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveCollectors(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveCollector()
        {
            // Serves ItemType.Collector and removes one collector node.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveCollector(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        // ****************************************************
        // UTAGE CollectorRef 関連
        // ****************************************************
        private void RemoveCollectorRefs()
        {
            // Serves ItemType.CollectorRefs and removes the selected collector reference group.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveCollectorRefs(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveCollectorRef()
        {
            // Serves ItemType.CollectorRef and removes one collector reference node.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveCollectorRef(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }


        // ****************************************************
        // MailBox 関連
        // ****************************************************
        private void RemoveMailboxes()
        {
            // Serves ItemType.MailBoxes and removes the selected mailbox group.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveMailboxes(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        private void RemoveMailbox()
        {
            // Serves ItemType.MailBox and removes one mailbox node.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveMailbox(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }


        // ****************************************************
        // AL Service 関連
        // ****************************************************
        private void RemoveServices()
        {
            // Serves ItemType.Services and removes the selected services group.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveServices(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }

        // ****************************************************
        // AL Service 関連
        // ****************************************************
        private void RemoveService()
        {
            // Serves ItemType.Service, whose prompt names the service and warns that everything
            // defined in it goes too.
            TreeItem ti = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if (ti != null)
            {
                MainWindow.projMgmt.RemoveService(ti);
                ti.Remove();
                this.DialogResult = true;
            }
        }
    }
}

/*
 * Lets the user reorder the services under the selected tree item's Services node, then applies
 * that order on OK. The constructor copies the node's children into an observable list. The up and
 * down buttons only move entries in that list. OK then moves each tree child into place and makes
 * the same move in the project's service list. It marks the file as changed the first time
 * anything actually moves, and the Cancel button discards the edited order.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace DorreNix
{
    /// <summary>
    /// BootOrderSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class BootOrderSetting : Window
    {
        /// <summary>
        /// Owner window, reached only for its tree view's current selection.
        /// </summary>
        private MainWindow mainWindow;
        /// <summary>
        /// Working copy of the order; the up and down buttons edit only this, so Cancel leaves the
        /// tree untouched.
        /// </summary>
        private ObservableCollection<ListItem> listItems = new ObservableCollection<ListItem>();
        /// <summary>
        /// Services node whose children are reordered; stays null when no such node is found from
        /// the root.
        /// </summary>
        private TreeItem services;
        /// <summary>
        /// Change-tracking record for the Services node's file, whose isChanged flag OK sets on the
        /// first real move.
        /// </summary>
        private EciFileMgmt eciFileMgmt;

        /// <summary>
        /// List row that keeps the original TreeItem reference, so OK can find the same child by
        /// reference equality.
        /// </summary>
        private class ListItem
        {
            public string Name { get; set; }
            public TreeItem Data { get; set; }
        }

        public BootOrderSetting(MainWindow mainWindow)
        {
            this.InitializeComponent();
            this.mainWindow = mainWindow;

            // BootOrderSettingが呼ばれる項目はTreeViewで選択中のものしか変更できない
            TreeItem treeItem = this.mainWindow.XmlTreeView.SelectedItem as TreeItem;
            // With no selected item no button handlers are attached, so every button in the window
            // does nothing.
            if (treeItem != null)
            {
                this.OK_btn.Click += this.OK_btn_Click;
                this.CANCEL_btn.Click += this.CANCEL_btn_Click;
                this.UpRow_btn.Click += this.UpRow_btn_Click;
                this.DownRow_btn.Click += this.DownRow_btn_Click;
                this.services = treeItem.SearchForItemFromRoot(ItemType.Services);
                if (this.services != null)
                {
                    foreach (TreeItem item in services.Children)
                    {
                        listItems.Add(new ListItem { Name = item.Name, Data = item });
                    }

                    // Name is what the list shows, and Data holds the tree item behind each row.
                    listBox.ItemsSource = this.listItems;
                    listBox.DisplayMemberPath = "Name";
                    listBox.SelectedValuePath = "Data";

                    this.eciFileMgmt = MainWindow.projMgmt.SearchEciFileMgmt(this.services.Filename);
                }
            }
        }

        private void OK_btn_Click(object sender, RoutedEventArgs e)
        {
            // Works like a selection sort: after pass loop, children 0..loop match the list.
            // Example: the list is C,A,B and the children are A,B,C. Pass 0 finds C at 2 and moves
            // it to 0, giving C,A,B. Passes 1 and 2 find their item already in place.
            for (int loop = 0; loop < this.listItems.Count; loop++)
            {
                // The search starts at loop because the earlier positions are already settled.
                for (int i = loop; i < services.Children.Count; i++)
                {
                    if (this.listItems[loop].Data == services.Children[i])
                    {
                        // Already in place, so nothing moves and the file is not marked as
                        // changed.
                        if (loop == i)
                        {
                            break;
                        }

                        // TreeView
                        services.Children.Move(i, loop);

                        // ProjMgmt
                        object itemData = MainWindow.projMgmt.GetItemData(services);
                        if (itemData != null)
                        {
                            List<RTedgeXmlObj.Service> list = itemData as List<RTedgeXmlObj.Service>;
                            if (list != null)
                            {
                                // Mirrors the tree move on the project's service list, relying on
                                // index i meaning the same service in both.
                                RTedgeXmlObj.Service selected_item = list[i];
                                list.RemoveAt(i);
                                list.Insert(loop, selected_item);
                            }
                        }

                        // Flags every tree item of this file only once, on the first move.
                        if (!eciFileMgmt.isChanged)
                        {
                            foreach (TreeItem tree in MainWindow.treeItems)
                            {
                                if (tree.Filename == services.Filename)
                                {
                                    tree.IsChanged = true;
                                }
                            }
                            eciFileMgmt.isChanged = true;
                        }
                        break;
                    }
                }
            }

            // Without a Services node there is nothing to reorder, and OK only closes.
            if (services != null)
            {
                services.UpdateIndexOfChildren();   // 念のためchildrenのindexを更新しておく
            }

            this.Close();
        }

        private void CANCEL_btn_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void UpRow_btn_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = listBox.SelectedIndex;
            // Also covers no selection (-1), because the top row cannot move up.
            if (selectedIndex <= 0)
            {
                return;
            }

            ListItem selectedItem = this.listBox.SelectedItem as ListItem;
            if (selectedItem != null)
            {
                // collectionに対して移動する事でviewの項目の位置が移動する
                this.listItems.Move(selectedIndex, selectedIndex - 1);
            }
        }

        private void DownRow_btn_Click(object sender, RoutedEventArgs e)
        {
            int selectedIndex = listBox.SelectedIndex;
            // Moves only when a row is selected and it is not already the last one.
            if ((0 <= selectedIndex) && (selectedIndex < listBox.Items.Count - 1))
            {
                this.listItems.Move(selectedIndex, selectedIndex + 1);
            }
        }
    }
}

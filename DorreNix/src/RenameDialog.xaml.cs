/*
 * Renames the item selected in the main window's XmlTreeView. The constructor fills CurrentNameTBX
 * from that selection, and OkBtn_Click reads the selection again, fetches its data object through
 * MainWindow.projMgmt.GetItemData and picks a branch by the object's runtime type. For an
 * RTedgeECI the file on disk is moved first, then eciList and the Filename of the tree item and
 * all its descendants are updated. Tags, datasets, mailboxes, services and collectors are checked
 * by CheckConsistencyOfElem before their Name and the tree item's Name are set. Tag and collector
 * references set both names and reselect the matching combo box entry. A rejected name shows a
 * message and leaves the dialog open; otherwise DialogResult becomes true and the window closes.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.IO;

namespace DorreNix
{
    /// <summary>
    /// ダイアログの動作
    /// </summary>
    public partial class RenameDialog : Window
    {
        /// <summary>
        /// Kept so OkBtn_Click can read the tree selection and the TagRefComboBox and
        /// CollectorComboBox of the window that opened the dialog.
        /// </summary>
        public MainWindow mainWindow;

        private string _currentName;
        public string CurrentName { get { return _currentName; } set { _currentName = value; } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public RenameDialog(MainWindow mainWindow)
        {
            InitializeComponent();

            // メインウィンドウ保存
            this.mainWindow = mainWindow;

            // With no selection, or a selected item that is not a TreeItem, the current-name box
            // is left as it was loaded.
            TreeItem ti = mainWindow.XmlTreeView.SelectedItem as TreeItem;
            if(ti != null)
            {
                if(ti.ItemType == (int)ItemType.ECI)
                {
                    // Replace removes every ".xml" in the name, not only a trailing one;
                    // "PLANT.xml" shows as "PLANT", matching the way the OK branch appends ".xml"
                    // again.
                    this.CurrentNameTBX.Text = ti.Name.Replace(".xml", "");
                }
                else
                {
                    this.CurrentNameTBX.Text = ti.Name;
                }
            }
        }

        /// <summary>
        /// OKボタン押下
        /// </summary>
        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // The selection is read again at OK time instead of being stored by the constructor.
            // If nothing is selected, the method returns and the dialog stays open with no
            // message.
            TreeItem ti = mainWindow.XmlTreeView.SelectedItem as TreeItem;

            if (ti == null)
            {
                return;
            }

            // The runtime type of the returned object alone decides which branch below runs. A
            // type with none of these branches renames nothing and still falls through to the
            // close at the end.
            object objElement = MainWindow.projMgmt.GetItemData(ti);

            if (objElement is RTedgeECI)
            {
                // eci.index is the position of this file in MainWindow.projMgmt.eciList and is
                // used for both the old path and the update after the move.
                RTedgeECI eci = (RTedgeECI)objElement;
                // An empty name, or one CheckEciFile refuses (over 8 characters or a character
                // that is not one byte), shows a message and leaves the dialog open.
                if (string.IsNullOrWhiteSpace(this.RenameTBX.Text))
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_000_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_000_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (!this.CheckEciFile())
                {
                    // The "8" in this message is the same limit that CheckEciFile enforces.
                    System.Windows.Forms.MessageBox.Show(string.Format(DorreNix.Properties.Resources.MSGBOX_ERROR_002_MSGTEXT, "8"),
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_002_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                // The new file keeps the old directory and always gets ".xml".
                string file = System.IO.Path.Combine(
                                System.IO.Path.GetDirectoryName(MainWindow.projMgmt.eciList[eci.index].eciFileName),
                                this.RenameTBX.Text + ".xml");

                // The move runs before any in-memory state is updated. If File.Move throws, for
                // example because the target exists, an error is shown, the dialog stays open and
                // eciList and the tree keep the old name.
                try
                {
                    File.Move(MainWindow.projMgmt.eciList[eci.index].eciFileName, file);
                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_016_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_016_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                // Only runs once the move has succeeded. For example, old path "C:\p\OLD.xml" with
                // input "NEW" becomes "C:\p\NEW.xml", the tree item shows "NEW.xml", and every
                // tree item below it gets the full new path as Filename.
                MainWindow.projMgmt.eciList[eci.index].eciFileName = file;
                ti.Name = System.IO.Path.GetFileName(file);
                this.UpdateFilename(file, ti);
            }

            // This is a new if chain, not an else of the ECI test; an RTedgeECI matches none of
            // the types below and goes straight on to close the dialog.
            if (objElement is RTedgeXmlObj.Tag)
            {
                RTedgeXmlObj.Tag tag = (RTedgeXmlObj.Tag)objElement;
                
                // Only the three codes NULL, EXCEPT_HWAC and OVER_BYTE are turned into messages.
                // Any other return value is taken as acceptance and the rename goes ahead.
                int result = CheckConsistencyOfElem.TagName(this.RenameTBX.Text);
                if (result == Define.ErrorCode.NULL)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_000_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_000_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.EXCEPT_HWAC)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_001_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_001_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.OVER_BYTE)
                {
                    // The length limit in the message is given per type: 48 for tags, 32 for
                    // datasets, 24 for services and 8 for mailboxes and collectors. Each check
                    // result is only mapped to that text here, so a limit changed in the check must
                    // also be changed in its message.
                    System.Windows.Forms.MessageBox.Show(string.Format(DorreNix.Properties.Resources.MSGBOX_ERROR_002_MSGTEXT, "48"),
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_002_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                // The data object and the tree item are both given the same text so the tree shows
                // what will be saved.
                tag.Name = this.RenameTBX.Text;
                ti.Name = this.RenameTBX.Text;
            }
            else if (objElement is RTedgeXmlObj.Dataset)
            {
                RTedgeXmlObj.Dataset dataset = (RTedgeXmlObj.Dataset)objElement;

                int result = CheckConsistencyOfElem.DatasetName(this.RenameTBX.Text);
                if (result == Define.ErrorCode.NULL)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_000_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_000_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.EXCEPT_HWAC)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_001_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_001_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.OVER_BYTE)
                {
                    // Datasets use the same three checks as tags, with 32 as the length shown in
                    // the message.
                    System.Windows.Forms.MessageBox.Show(string.Format(DorreNix.Properties.Resources.MSGBOX_ERROR_002_MSGTEXT, "32"),
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_002_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                dataset.Name = this.RenameTBX.Text;
                ti.Name = this.RenameTBX.Text;
            }
            else if (objElement is RTedgeXmlObj.TagRef)
            {
                int i = 0;
                RTedgeXmlObj.TagRef tagRef = (RTedgeXmlObj.TagRef)objElement;
                ComboBox tagRefComboBox = mainWindow.TagRefComboBox;
                // A tag reference takes the typed text as its name directly, with no
                // CheckConsistencyOfElem call or message, and then has its combo box selection
                // refreshed.
                tagRef.Name = this.RenameTBX.Text;
                ti.Name = this.RenameTBX.Text;
                

                // The new Name is looked up in the combo box source. With no match the selection is
                // cleared to -1 instead of going out of range.
                for(i = 0; i < MainWindow.tagRefNames.Count; i++)
                {
                    // The == operator compares strings ordinally and case-sensitively, and the
                    // loop stops at the first match, so of two equal names the lower index wins.
                    if(MainWindow.tagRefNames[i].Name == tagRef.Name)
                    {
                        break;
                    }
                }

                // When no entry matched, the loop ends with i equal to Count. For example, with 3
                // names and no match, i is 3 and is turned into -1.
                if(MainWindow.tagRefNames.Count <= i)
                {
                    i = -1;
                }

                // An index of -1 clears the combo box selection, so a renamed reference that
                // matches no known tag shows as unselected.
                tagRefComboBox.SelectedIndex = i;
            }
            else if (objElement is RTedgeXmlObj.MailBox)
            {
                RTedgeXmlObj.MailBox mailbox = (RTedgeXmlObj.MailBox)objElement;

                int result = CheckConsistencyOfElem.MailboxName(this.RenameTBX.Text);
                if (result == Define.ErrorCode.NULL)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_000_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_000_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.EXCEPT_HWAC)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_001_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_001_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.OVER_BYTE)
                {
                    // Mailboxes use the same three checks, with 8 as the length shown in the
                    // message.
                    System.Windows.Forms.MessageBox.Show(string.Format(DorreNix.Properties.Resources.MSGBOX_ERROR_002_MSGTEXT, "8"),
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_002_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                mailbox.Name = this.RenameTBX.Text;
                ti.Name = this.RenameTBX.Text;
            }
            else if (objElement is RTedgeXmlObj.Service)
            {
                RTedgeXmlObj.Service service = (RTedgeXmlObj.Service)objElement;  

                int result = CheckConsistencyOfElem.ServiceName(this.RenameTBX.Text);
                if (result == Define.ErrorCode.NULL)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_000_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_000_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.EXCEPT_HWAC)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_001_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_001_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.OVER_BYTE)
                {
                    // Unlike the other branches, the length here comes from
                    // Define.DEF_EG_MAX_SERVICENAME rather than a literal, so it follows that
                    // constant.
                    System.Windows.Forms.MessageBox.Show(string.Format(DorreNix.Properties.Resources.MSGBOX_ERROR_002_MSGTEXT, Define.DEF_EG_MAX_SERVICENAME),
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_002_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                service.Name = this.RenameTBX.Text;
                ti.Name = this.RenameTBX.Text;
            }                 
            else if (objElement is RTedgeXmlObj.Collector)
            {
                // Collectors use the same three checks as mailboxes, with 8 as the length shown in
                // the message.
                RTedgeXmlObj.Collector collector = (RTedgeXmlObj.Collector)objElement;

                int result = CheckConsistencyOfElem.CollectorName(this.RenameTBX.Text);
                if (result == Define.ErrorCode.NULL)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_000_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_000_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.EXCEPT_HWAC)
                {
                    System.Windows.Forms.MessageBox.Show(DorreNix.Properties.Resources.MSGBOX_ERROR_001_MSGTEXT,
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_001_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }
                else if (result == Define.ErrorCode.OVER_BYTE)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format(DorreNix.Properties.Resources.MSGBOX_ERROR_002_MSGTEXT, "8"),
                                                         DorreNix.Properties.Resources.MSGBOX_ERROR_002_CAPTION,
                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                         System.Windows.Forms.MessageBoxIcon.Error);
                    return;
                }

                collector.Name = this.RenameTBX.Text;
                ti.Name = this.RenameTBX.Text;
            }
            else if (objElement is RTedgeXmlObj.CollectorRef)
            {
                ComboBox collectorComboBox = mainWindow.CollectorComboBox;
                int i = 0;
                RTedgeXmlObj.CollectorRef collectorRef = (RTedgeXmlObj.CollectorRef)objElement;
                // Like the tag reference branch, the name is set directly and then looked up in
                // MainWindow.collectorNames to refresh CollectorComboBox; no match selects -1.
                collectorRef.Name = this.RenameTBX.Text;
                ti.Name = this.RenameTBX.Text;

                for (i = 0; i < MainWindow.collectorNames.Count; i++)
                {
                    if (MainWindow.collectorNames[i].Name == collectorRef.Name)
                    {
                        break;
                    }
                }

                if (MainWindow.collectorNames.Count <= i)
                {
                    i = -1;
                }

                collectorComboBox.SelectedIndex = i;

            }

            // ウィンドウを閉じる
            this.DialogResult = true;
            // Reached after every branch that did not return early, including objects of a type
            // with no branch, so the caller sees true even when nothing was renamed.
            this.Close();
        }

        /// <summary>
        /// ECIファイルの名称更新
        /// </summary>
        private void UpdateFilename(string newFileName, TreeItem treeItem)
        {
            // Depth-first recursion: children are updated before their parent, and items whose
            // Children is null are treated as leaves.
            if (treeItem.Children != null)
            {
                foreach (TreeItem child in treeItem.Children)
                {
                    UpdateFilename(newFileName, child);
                }
            }

            // Filename receives the full path, unlike Name, which holds only the file name.
            treeItem.Filename = newFileName;
        }

        /// <summary>
        /// ECIファイルの名称チェック
        /// </summary>
        private bool CheckEciFile()
        {
            bool result = false;

            // Shift_JIS encodes each one-byte character as one byte, so equal byte and character
            // counts mean every character is one byte. "ABC" gives 3 bytes for 3 characters and
            // passes, while a full-width character adds 2 bytes and fails. Names over 8 characters
            // also fail. An empty string would pass here, but OkBtn_Click rejects blank input
            // before calling this.
            if (Encoding.GetEncoding("Shift_JIS").GetByteCount(this.RenameTBX.Text) == this.RenameTBX.Text.Length &&
                   this.RenameTBX.Text.Length <= 8)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// キャンセルボタン押下
        /// </summary>
        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // ウィンドウを閉じる
            this.Close();
        }
    }

    /// <summary>
    /// Identifies a tree item as an ECI file in OkBtn_Click's type test and carries its position in
    /// MainWindow.projMgmt.eciList.
    /// </summary>
    public class RTedgeECI
    {
        /// <summary>
        /// Index into MainWindow.projMgmt.eciList; it is not range-checked when the list is read in
        /// OkBtn_Click.
        /// </summary>
        public int index;
        public RTedgeECI(int index)
        {  
            this.index = index;
        }
    }
}

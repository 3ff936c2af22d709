/*
 * The main editor window holds the open project, or a single opened file, in static members that
 * the dialogs it opens also read and change: projMgmt, treeItems, isFileChanged, fsw and the two
 * reference-name lists. Each edit handler changes projMgmt and the matching tree item together,
 * then calls MarkChanged to flag the file and UpdateState to pick the menu states. Opening a
 * project or file replaces projMgmt, rebuilds the tree with SetTree and points the watcher at the
 * file's folder. The watcher reloads files changed on disk unless they hold unsaved edits, and
 * Save switches the watcher off while it writes. Replacing or closing the work goes through
 * ConfirmSave first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MsgBox = System.Windows.Forms.MessageBox;
using MsgButtons = System.Windows.Forms.MessageBoxButtons;
using MsgIcon = System.Windows.Forms.MessageBoxIcon;
using MsgResult = System.Windows.Forms.DialogResult;

namespace DorreNix
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region 各ダイアログと共有するメンバ
        /// <summary>
        /// 編集中のプロジェクト。eciProjName が "" なら未オープン、null なら単一ファイル
        /// </summary>
        public static EciProjMgmt projMgmt = new EciProjMgmt();

        /// <summary>
        /// ツリーのファイル要素（projMgmt.eciList と同じ順）
        /// </summary>
        public static ObservableCollection<TreeItem> treeItems = new ObservableCollection<TreeItem>();

        /// <summary>
        /// ファイルの変更状態（treeItems と同じ順）
        /// </summary>
        public static List<bool> isFileChanged = new List<bool>();

        /// <summary>
        /// プロジェクトフォルダの監視
        /// </summary>
        public static FileSystemWatcher fsw = new FileSystemWatcher();

        /// <summary>
        /// 表示中の新規プロジェクト作成ダイアログ
        /// </summary>
        public static CreateNewProject CreateNewProject;

        /// <summary>
        /// 参照できるタグ名（TagRef の選択肢）とコレクタ（CollectorRef の選択肢）
        /// </summary>
        public static ObservableCollection<RTedgeXmlObj.TagRef> tagRefNames = new ObservableCollection<RTedgeXmlObj.TagRef>();
        /// <summary>
        /// Unlike tagRefNames, which gets new TagRef objects built from tag names, this list holds
        /// the project's own Collector objects.
        /// </summary>
        public static ObservableCollection<RTedgeXmlObj.Collector> collectorNames = new ObservableCollection<RTedgeXmlObj.Collector>();
        #endregion

        #region プロパティ画面の選択肢
        /// <summary>
        /// Each enum value becomes one entry that carries its integer value and its name as the
        /// display text. The lists are built once, when the class is first used.
        /// </summary>
        public static List<DataType> dataTypes = Enum.GetValues(typeof(Define.PropertyWindow.TagType)).Cast<Define.PropertyWindow.TagType>()
                                                     .Select(type => new DataType((int)type, type.ToString())).ToList();
        public static List<ServiceEnable> serviceEnables = Enum.GetValues(typeof(Define.PropertyWindow.Enable)).Cast<Define.PropertyWindow.Enable>()
                                                               .Select(flag => new ServiceEnable((int)flag, flag.ToString())).ToList();
        public static List<ServiceOwnerFlag> serviceOwnerFlags = Enum.GetValues(typeof(Define.PropertyWindow.Boolean)).Cast<Define.PropertyWindow.Boolean>()
                                                                     .Select(flag => new ServiceOwnerFlag((int)flag, flag.ToString())).ToList();
        #endregion

        /// <summary>
        /// メニューの有効状態と要素追加メニューの表示状態
        /// </summary>
        public ButtonVisibility Buttons { get; private set; }
        /// <summary>
        /// Both properties have private setters, so bindings see new values only through the
        /// PropertyChanged event that UpdateState raises.
        /// </summary>
        public AddElemVis AddVis { get; private set; }

        /// <summary>
        /// UpdateState raises this with a null property name, which WPF bindings treat as a change
        /// to every property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public MainWindow()
        {
            InitializeComponent();

            // Setting the filter and events does not start watching. Events only arrive once
            // WatchFolder sets a Path and enables raising.
            fsw.Filter = Define.FILE_EXT_000;
            // Only last-write changes are reported, so renames and deletions in the folder raise
            // nothing here.
            fsw.NotifyFilter = NotifyFilters.LastWrite;
            fsw.Changed += Fsw_Changed;

            // Binding to the window itself lets the XAML read Buttons and AddVis directly.
            this.DataContext = this;
            UpdateState();
        }

        #region 状態管理
        /// <summary>
        /// 状態（未オープン／プロジェクト／単一ファイル）と選択中の要素からメニューを決める
        /// </summary>
        private void UpdateState()
        {
            // eciProjName null means a single opened file, "" means nothing is open, and any other
            // value means a project. The selection bits below are ORed onto this base state.
            int state = (projMgmt.eciProjName == null) ? Define.STATE_FILE : (projMgmt.eciProjName == "") ? Define.STATE_INI : Define.STATE_PROJ;
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            ButtonVisibility buttons;

            if (item != null)
            {
                // ECI and RTedge are tested before the parity check, so those two types get their
                // own masks whatever the parity of their numbers.
                if (item.ItemType == (int)ItemType.ECI)
                {
                    state |= Define.MASK_SELECTED_ECI;
                }
                else if (item.ItemType == (int)ItemType.RTedge)
                {
                    state |= Define.MASK_SELECTED_RTEDGE;
                }
                else if (item.ItemType % 2 == 0)
                {
                    // グループ（Tags, Datasets, ... Services）
                    state |= Define.MASK_SELECTED_PER;
                }
                else
                {
                    // 要素（Tag, Dataset, ... Service）
                    state |= Define.MASK_SELECTED_CHL;
                }
            }
            // Not every state-and-selection combination has its own entry. When it is missing, the
            // lookup falls back to the base state with the selection bits masked off, so every
            // base state needs an entry.
            if (!Define.ButtonVisibilityDic.TryGetValue(state, out buttons))
            {
                buttons = Define.ButtonVisibilityDic[state & Define.MASK_STATE];
            }

            Buttons = buttons;
            // The add-element menus depend only on the selected item's type, not on the open
            // state.
            AddVis = GetAddElemVis(item);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(null));
        }

        /// <summary>
        /// 選択中の要素に追加できる要素（TreeItem の Search* が追加先を見つけられるもの）
        /// </summary>
        private static AddElemVis GetAddElemVis(TreeItem item)
        {
            // With no selection the type is -1, which matches no ItemType, so every add-element
            // item is collapsed.
            int type = (item == null) ? -1 : item.ItemType;
            bool file = (type == (int)ItemType.ECI || type == (int)ItemType.RTedge);
            bool service = (type == (int)ItemType.Service);
            bool dataset = (type == (int)ItemType.Dataset || type == (int)ItemType.DatasetTagRefs || type == (int)ItemType.DatasetTagRef);

            // The arguments follow the order of the AddElemVis constructor. Selecting a Service,
            // for example, shows every item except the third (dataset tag references) and the last
            // (services).
            return new AddElemVis(Vis(file || service || type == (int)ItemType.Tags || type == (int)ItemType.Tag),
                                  Vis(file || service || dataset || type == (int)ItemType.Datasets),
                                  Vis(dataset),
                                  Vis(service || type == (int)ItemType.TagRefs || type == (int)ItemType.TagRef),
                                  Vis(service || type == (int)ItemType.TagRefsIN || type == (int)ItemType.TagRefIN),
                                  Vis(service || type == (int)ItemType.TagRefsOUT || type == (int)ItemType.TagRefOUT),
                                  Vis(service || type == (int)ItemType.Collectors || type == (int)ItemType.Collector),
                                  Vis(service || type == (int)ItemType.CollectorRefs || type == (int)ItemType.CollectorRef),
                                  Vis(service || type == (int)ItemType.MailBoxes || type == (int)ItemType.MailBox),
                                  Vis(file || type == (int)ItemType.Services));
        }

        private static Visibility Vis(bool visible)
        {
            // Collapsed, unlike Hidden, takes no layout space, so hidden menu items leave no gaps.
            return visible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// ファイルを変更済みにする（プロジェクト、ツリーの太字、isFileChanged）
        /// </summary>
        private static void MarkChanged(string filename)
        {
            // Three records are kept in step here: the project's flag, each tree item whose
            // Filename matches exactly, and then isFileChanged through RefreshChanged.
            projMgmt.SetIsChanged2EciFile(true, filename);
            foreach (TreeItem item in treeItems)
            {
                if (item.Filename == filename)
                {
                    item.IsChanged = true;
                }
            }
            RefreshChanged();
        }

        /// <summary>
        /// isFileChanged をツリーの変更状態に合わせる
        /// </summary>
        private static void RefreshChanged()
        {
            // The loop stops at the shorter list, so any extra entries in either list are left as
            // they are.
            for (int i = 0; i < treeItems.Count && i < isFileChanged.Count; i++)
            {
                isFileChanged[i] = treeItems[i].IsChanged;
            }
        }

        /// <summary>
        /// projMgmt からツリーを作り直す
        /// </summary>
        private void SetTree()
        {
            // Both lists are cleared and refilled together so that index i in each refers to the
            // same file, and every file starts out unchanged.
            treeItems.Clear();
            isFileChanged.Clear();
            foreach (TreeItem item in TreeItem.EciProjMgmt2TreeItem(projMgmt))
            {
                treeItems.Add(item);
                isFileChanged.Add(false);
            }
            // The old error entries point at tree items that no longer exist, so the error list is
            // emptied.
            ErrorListGrid.ItemsSource = null;
            UpdateState();
        }

        /// <summary>
        /// フォルダを監視対象にする
        /// </summary>
        private static void WatchFolder(string folder)
        {
            // Events are switched off while Path changes and then switched on again for the new
            // folder.
            fsw.EnableRaisingEvents = false;
            fsw.Path = folder;
            fsw.EnableRaisingEvents = true;
        }

        /// <summary>
        /// タグ名とコレクタの選択肢をプロジェクトの全ファイルから作り直す
        /// </summary>
        private static void UpdateRefNames()
        {
            // The lists are rebuilt from scratch each time. Tags come from both the top level and
            // every service, collectors only from services, and a name used in several files
            // appears once per use.
            tagRefNames.Clear();
            collectorNames.Clear();
            foreach (EciFileMgmt eciFile in projMgmt.eciList)
            {
                foreach (RTedgeXmlObj.Tag tag in eciFile.eciData.Tags)
                {
                    tagRefNames.Add(new RTedgeXmlObj.TagRef { Name = tag.Name });
                }
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    foreach (RTedgeXmlObj.Tag tag in service.Tags)
                    {
                        tagRefNames.Add(new RTedgeXmlObj.TagRef { Name = tag.Name });
                    }
                    foreach (RTedgeXmlObj.Collector collector in service.Collectors)
                    {
                        collectorNames.Add(collector);
                    }
                }
            }
        }

        /// <summary>
        /// 読み込めなかったファイルを一覧で表示する
        /// </summary>
        private static void ShowReadFailures(List<string> readFailures)
        {
            // Only the file names are listed, one per line, and the result is formatted into the
            // resource message.
            string errfile = "";
            foreach (string failedPath in readFailures)
            {
                errfile += System.IO.Path.GetFileName(failedPath) + "\n";
            }
            MsgBox.Show(string.Format(Properties.Resources.MSGBOX_ERROR_003_MSGTEXT, errfile), Properties.Resources.MSGBOX_ERROR_003_CAPTION, MsgButtons.OK, MsgIcon.Hand);
        }

        /// <summary>
        /// 変更されたファイルがあれば保存するか尋ねる
        /// </summary>
        /// <returns>true:続行 false:中止</returns>
        private bool ConfirmSave(string text, string caption)
        {
            List<string> paths;
            // When no file is changed, there is nothing to ask, so the caller continues.
            if (!projMgmt.GetChangedFilename(out paths))
            {
                return true;
            }

            // Yes continues only if every save succeeds, No continues without saving, and Cancel
            // stops the caller.
            MsgResult result = MsgBox.Show(text, caption, MsgButtons.YesNoCancel, MsgIcon.Warning);
            if (result == MsgResult.Yes)
            {
                return Save();
            }
            return (result == MsgResult.No);
        }

        /// <summary>
        /// 全て保存（単一ファイルのときはプロジェクトファイルなし）
        /// </summary>
        private bool Save()
        {
            bool ret = true;

            // 自分で書いたファイルは読み込み直さない
            fsw.EnableRaisingEvents = false;
            // In single-file mode each file is saved on its own. The call comes before "&& ret",
            // so every file is still tried after an earlier one fails.
            if (projMgmt.eciProjName == null)
            {
                foreach (EciFileMgmt eciFile in projMgmt.eciList)
                {
                    ret = projMgmt.SaveFile(eciFile.eciFileName) && ret;
                }
            }
            else
            {
                ret = projMgmt.SaveAll();
            }
            fsw.EnableRaisingEvents = true;

            // The changed marks are rebuilt from each file's own flag, so a file that failed to
            // save stays marked.
            foreach (TreeItem item in treeItems)
            {
                EciFileMgmt eciFile = projMgmt.SearchEciFileMgmt(item.Filename);
                item.IsChanged = (eciFile != null && eciFile.isChanged);
            }
            RefreshChanged();

            if (!ret)
            {
                // The error is shown once, however many files failed.
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_012_MSGTEXT, Properties.Resources.MSGBOX_ERROR_012_CAPTION, MsgButtons.OK, MsgIcon.Error);
            }
            return ret;
        }

        /// <summary>
        /// 単一ファイルを開く
        /// </summary>
        private void OpenFile(string filename)
        {
            EciProjMgmt eci = EciProjMgmt.ReadEciFile(filename);
            // A failed read shows up as a null first entry. In that case the current project, tree
            // and watcher are left untouched.
            if (eci.eciList[0] == null)
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_011_MSGTEXT, Properties.Resources.MSGBOX_ERROR_011_CAPTION, MsgButtons.OK, MsgIcon.Error);
                return;
            }
            // projMgmt is replaced only after the read succeeds, and SetTree must follow so the
            // tree matches the new data.
            projMgmt = eci;
            SetTree();
            WatchFolder(System.IO.Path.GetDirectoryName(filename));
        }

        /// <summary>
        /// 新しい要素の名前（種類ごとにプロジェクト内の数＋1）
        /// </summary>
        private static string NewName(string prefix, ItemType type)
        {
            // The count covers every file in the tree. With three Tag items already present, the
            // new name is "Tag4".
            return prefix + (CountItems(treeItems, type) + 1);
        }

        private static int CountItems(IEnumerable<TreeItem> items, ItemType type)
        {
            // Each item counts itself when its type matches, plus every match among its
            // descendants, found by recursion.
            return items.Sum(item => ((item.ItemType == (int)type) ? 1 : 0) + CountItems(item.Children, type));
        }
        #endregion

        #region ファイル
        private void CreateNewProject_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfirmSave(Properties.Resources.MSGBOX_WARN_007_MSGTEXT, Properties.Resources.MSGBOX_WARN_007_CAPTION))
            {
                return;
            }
            // ダイアログが projMgmt, treeItems, isFileChanged, fsw を設定する
            CreateNewProject = new CreateNewProject() { Owner = this };
            // The dialog itself sets up the new project, tree and watcher, so only the error list
            // and menus are refreshed here.
            if (CreateNewProject.ShowDialog() == true)
            {
                ErrorListGrid.ItemsSource = null;
                UpdateState();
            }
        }

        private void CreateNewFile_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfirmSave(Properties.Resources.MSGBOX_WARN_007_MSGTEXT, Properties.Resources.MSGBOX_WARN_007_CAPTION))
            {
                return;
            }
            CreateNewFile dialog = new CreateNewFile() { Owner = this };
            if (dialog.ShowDialog() == true)
            {
                // The dialog's path is opened as a single file, replacing whatever was open.
                OpenFile(dialog.Path);
            }
        }

        private void OpenProject_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfirmSave(Properties.Resources.MSGBOX_WARN_007_MSGTEXT, Properties.Resources.MSGBOX_WARN_007_CAPTION))
            {
                return;
            }
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog() { Filter = "eciprojファイル|*.eciproj" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            // The project file is parsed once as a check. A null result means it is not a readable
            // project file, and nothing is replaced.
            if (EgBoot.MnXmlUtility.LoadFromFile<EciProject>(dialog.FileName) == null)
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_010_MSGTEXT, Properties.Resources.MSGBOX_ERROR_010_CAPTION, MsgButtons.OK, MsgIcon.Error);
                return;
            }

            List<string> readFailures;
            // Files that fail to load are reported, but the project still opens with the files
            // that did load.
            projMgmt = EciProjMgmt.ReadProjectFile(dialog.FileName, out readFailures);
            if (0 < readFailures.Count)
            {
                ShowReadFailures(readFailures);
            }
            SetTree();
            WatchFolder(System.IO.Path.GetDirectoryName(dialog.FileName));
        }

        private void OpenFile_Click(object sender, RoutedEventArgs e)
        {
            if (!ConfirmSave(Properties.Resources.MSGBOX_WARN_007_MSGTEXT, Properties.Resources.MSGBOX_WARN_007_CAPTION))
            {
                return;
            }
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog() { Filter = "xmlファイル|" + Define.FILE_EXT_000 };
            if (dialog.ShowDialog() == true)
            {
                OpenFile(dialog.FileName);
            }
        }

        /// <summary>
        /// プロジェクトフォルダに新規ファイルを作成してプロジェクトに追加する
        /// </summary>
        private void AddNewFile_Click(object sender, RoutedEventArgs e)
        {
            // The new file dialog starts in the project file's folder.
            CreateNewFile dialog = new CreateNewFile(System.IO.Path.GetDirectoryName(projMgmt.eciProjName)) { Owner = this };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            // Duplicates are checked by file name only, so two files with the same name in
            // different folders count as the same.
            if (projMgmt.SearchListForSameName(System.IO.Path.GetFileName(dialog.Path)))
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_014_MSGTEXT, Properties.Resources.MSGBOX_ERROR_014_CAPTION, MsgButtons.OK, MsgIcon.Error);
                return;
            }

            // The new entry is the last one in eciList. Its tree item and change flag are appended
            // to match, and marking it changed makes the next save write it.
            projMgmt.AddEciFile(dialog.Path);
            treeItems.Add(TreeItem.EciFileMgmt2TreeItem(projMgmt.eciList[projMgmt.eciList.Count - 1]));
            isFileChanged.Add(false);
            MarkChanged(projMgmt.eciList[projMgmt.eciList.Count - 1].eciFileName);
            // The notice dialog is shown only after the file is added; it lets the user close it
            // and nothing more.
            new AddService(AddService.Mode.AddedXML, dialog.Path, this) { Owner = this }.ShowDialog();
            UpdateState();
        }

        /// <summary>
        /// 既存ファイルをプロジェクトに追加する（無ければ新規作成するか尋ねる）
        /// </summary>
        private void AddExistingFile_Click(object sender, RoutedEventArgs e)
        {
            // CheckFileExists is off so the user can type a name that does not exist yet, which
            // leads to the create prompt below.
            Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Filter = "xmlファイル|" + Define.FILE_EXT_000,
                CheckFileExists = false,
                InitialDirectory = System.IO.Path.GetDirectoryName(projMgmt.eciProjName)
            };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            if (projMgmt.SearchListForSameName(System.IO.Path.GetFileName(dialog.FileName)))
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_014_MSGTEXT, Properties.Resources.MSGBOX_ERROR_014_CAPTION, MsgButtons.OK, MsgIcon.Error);
                return;
            }

            // The list size is recorded before the dialog runs. AddService appends only when Yes
            // is chosen, so a larger list means the new file sits at index count.
            int count = projMgmt.eciList.Count;
            if (File.Exists(dialog.FileName))
            {
                // The file is read only to test that it loads, and the result is discarded.
                // AddEciFile reads it again if the user agrees.
                if (EciFileMgmt.ReadEciFile(dialog.FileName) == null)
                {
                    MsgBox.Show(Properties.Resources.MSGBOX_ERROR_011_MSGTEXT, Properties.Resources.MSGBOX_ERROR_011_CAPTION, MsgButtons.OK, MsgIcon.Error);
                    return;
                }
                new AddService(AddService.Mode.AddXML, dialog.FileName, this) { Owner = this }.ShowDialog();
            }
            else
            {
                new AddService(AddService.Mode.CreateXML, dialog.FileName, this) { Owner = this }.ShowDialog();
            }
            // 追加したファイルは未保存（全て保存でプロジェクトフォルダとプロジェクトファイルに書く）
            if (projMgmt.eciList.Count > count)
            {
                // Only a file that was actually added is marked. Choosing No leaves the list size
                // unchanged.
                MarkChanged(projMgmt.eciList[count].eciFileName);
            }
            UpdateState();
        }

        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            // Save shows its own error message, so its result is not needed here.
            Save();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            new ExportPack() { Owner = this }.ShowDialog();
        }

        private void Import_Click(object sender, RoutedEventArgs e)
        {
            // Import replaces the project, so unsaved changes are offered for saving first.
            if (!ConfirmSave(Properties.Resources.MSGBOX_WARN_008_MSGTEXT, Properties.Resources.MSGBOX_WARN_008_CAPTION))
            {
                return;
            }
            // ダイアログが projMgmt を読み込み直すので、ツリーはここで作り直す
            if (new ImportPack() { Owner = this }.ShowDialog() == true)
            {
                // The tree is rebuilt only when the import succeeds.
                SetTree();
            }
        }

        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled when the user cancels, or when Yes was chosen and a save
            // failed.
            e.Cancel = !ConfirmSave(Properties.Resources.MSGBOX_WARN_000_MSGTEXT, Properties.Resources.MSGBOX_WARN_000_CAPTION);
        }

        /// <summary>
        /// 外部で変更されたファイルを読み込み直す（編集中のファイルはそのまま）
        /// </summary>
        private void Fsw_Changed(object sender, FileSystemEventArgs e)
        {
            // FileSystemWatcher raises its events on a worker thread, so the work is queued onto
            // the UI thread before it touches projMgmt or the tree.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                int idx = projMgmt.SearchEciIndex(e.FullPath);
                // Files with unsaved edits are not reloaded, so edits made in the editor are not
                // overwritten by the file on disk.
                if (idx < 0 || projMgmt.eciList[idx].isChanged)
                {
                    return;
                }
                // A negative index means the reload failed, and then the tree is left as it was.
                idx = projMgmt.UpdateEciFile(e.FullPath);
                if (idx < 0)
                {
                    return;
                }
                for (int i = 0; i < treeItems.Count; i++)
                {
                    if (treeItems[i].Filename == e.FullPath)
                    {
                        // The file's whole tree item is rebuilt from the reloaded data, and its
                        // Index is set to its position in the tree.
                        TreeItem item = TreeItem.EciFileMgmt2TreeItem(projMgmt.eciList[idx]);
                        item.Index = i;
                        treeItems[i] = item;
                    }
                }
                UpdateState();
            }));
        }
        #endregion

        #region 編集
        private void AddElement_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            if (item == null)
            {
                return;
            }

            bool added = true;
            // The menu item's Tag text must match an AddElemType member name exactly, or
            // Enum.Parse throws.
            Define.Edit.AddElemType type = (Define.Edit.AddElemType)Enum.Parse(typeof(Define.Edit.AddElemType), (string)((MenuItem)sender).Tag);
            switch (type)
            {
                case Define.Edit.AddElemType.Tag:
                    // The element is added to the data through projMgmt and then to the tree item,
                    // so both hold the same object.
                    RTedgeXmlObj.Tag tag = new RTedgeXmlObj.Tag() { Name = NewName("Tag", ItemType.Tag) };
                    projMgmt.AddTag(item, tag);
                    item.AddTag2Tags(tag);
                    break;
                case Define.Edit.AddElemType.Collector:
                    RTedgeXmlObj.Collector collector = new RTedgeXmlObj.Collector() { Name = NewName("Clct", ItemType.Collector) };
                    projMgmt.AddCollector(item, collector);
                    item.AddCollector(0, collector);
                    break;
                case Define.Edit.AddElemType.Mailbox:
                    RTedgeXmlObj.MailBox mailBox = new RTedgeXmlObj.MailBox() { Name = NewName("MBox", ItemType.MailBox) };
                    projMgmt.AddMailbox(item, mailBox);
                    item.AddMailbox2Mailboxes(mailBox);
                    break;
                case Define.Edit.AddElemType.Service:
                    RTedgeXmlObj.Service service = new RTedgeXmlObj.Service() { Name = NewName("Service", ItemType.Service) };
                    projMgmt.AddService(item.Filename, service);
                    item.AddService2Services(service);
                    break;
                case Define.Edit.AddElemType.Dataset:
                    UpdateRefNames();
                    RTedgeXmlObj.Dataset dataset = new RTedgeXmlObj.Dataset() { Name = NewName("Dataset", ItemType.Dataset) };
                    // Datasets and references are added through a dialog that does both adds
                    // itself. Choosing cancel leaves added false, so nothing is marked changed.
                    added = (new AddElemRef(type, this, dataset) { Owner = this }.ShowDialog() == true);
                    break;
                default:
                    // 参照（DatasetTagRef, TagRef, TagRefIN, TagRefOUT, CollectorRef）は選択して追加する
                    UpdateRefNames();
                    added = (new AddElemRef(type, this) { Owner = this }.ShowDialog() == true);
                    break;
            }

            if (added)
            {
                // After an add, the selected item is expanded and its file marked changed. The
                // names are rebuilt so a new tag or collector can be chosen as a reference at
                // once.
                item.IsExpanded = true;
                MarkChanged(item.Filename);
                UpdateRefNames();
            }
        }

        private void RemoveElement_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            if (item == null)
            {
                return;
            }
            if (new RemoveElement((ItemType)item.ItemType, this) { Owner = this }.ShowDialog() == true)
            {
                // File (ECI) items are not marked changed when removed.
                if (item.ItemType != (int)ItemType.ECI)
                {
                    MarkChanged(item.Filename);
                }
                // A removed tag or collector must leave the reference choices, and the menus must
                // follow the new selection.
                UpdateRefNames();
                UpdateState();
            }
        }

        private void RenameElement_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            if (item == null)
            {
                return;
            }
            // ファイルの名前の変更ではディスク上のファイルも移動する
            if (new RenameDialog(this) { Owner = this }.ShowDialog() == true)
            {
                // RenameDialog also moves the file on disk when a file item is renamed.
                MarkChanged(item.Filename);
                // プロパティ画面の名前も新しくする
                ShowProperty();
            }
        }

        private void UpRow_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            // Index 0 cannot move up. The file is marked only when UpRow reports a move.
            if (item != null && 0 < item.Index && item.UpRow())
            {
                MarkChanged(item.Filename);
            }
        }

        private void DownRow_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            // A top-level item, which has no Parent, or the last child cannot move down.
            if (item != null && item.Parent != null && item.Index < item.Parent.Children.Count - 1 && item.DownRow())
            {
                MarkChanged(item.Filename);
            }
        }

        private void AscSort_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            // true gives ascending order and false descending. The file is marked only when
            // SortRow reports a change.
            if (item != null && item.SortRow(true))
            {
                MarkChanged(item.Filename);
            }
        }

        private void DesSort_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            if (item != null && item.SortRow(false))
            {
                MarkChanged(item.Filename);
            }
        }
        #endregion

        #region ツール
        private void ErrorCheck_Click(object sender, RoutedEventArgs e)
        {
            // Each result row may carry the TreeItem it refers to, which the double-click handler
            // below uses.
            ErrorListGrid.ItemsSource = CheckConsistencyOfElem.CheckProjConsistency(treeItems, projMgmt);
        }

        /// <summary>
        /// エラーチェックの結果から該当する要素を選択する
        /// </summary>
        private void ErrorListGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ElemCheckMsg msg = ErrorListGrid.SelectedItem as ElemCheckMsg;
            if (msg == null || msg.TreeItem == null)
            {
                return;
            }
            // Every ancestor is expanded so the element is visible in the tree when it is
            // selected.
            for (TreeItem parent = msg.TreeItem.Parent; parent != null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }
            msg.TreeItem.IsSelected = true;
        }

        private void BootOrder_Click(object sender, RoutedEventArgs e)
        {
            // ダイアログがサービスの順序とファイルの変更状態を更新する
            new BootOrderSetting(this) { Owner = this }.ShowDialog();
            // The dialog changes the tree items' IsChanged flags, which are copied into
            // isFileChanged here.
            RefreshChanged();
        }

        /// <summary>
        /// 選択中のファイルを登録したエディタで開く
        /// </summary>
        private void StartupEditor_Click(object sender, RoutedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            if (item == null)
            {
                return;
            }

            // The editor settings file is read from the program's folder. When it is missing or
            // unreadable, the default editor and arguments are used.
            DorreNixXML xml = EgBoot.MnXmlUtility.LoadFromFile<DorreNixXML>(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Define.Editor.CONFIG_NAME));
            if (xml == null)
            {
                xml = new DorreNixXML();
                xml.Editor.Path = Define.Editor.DEFAULT_EDITOR_PATH;
                xml.Editor.Args = Define.Editor.DEFAULT_EDITOR_ARGS;
            }
            // 引数が空ならファイルパスだけを渡す
            string args = string.IsNullOrEmpty(xml.Editor.Args) ? "\"" + item.Filename + "\"" : Define.Editor.ReplaceArguments(xml.Editor.Args, item.Filename);

            try
            {
                // Any failure to start the editor, such as a wrong path, ends in the error
                // message.
                Process.Start(xml.Editor.Path, args);
            }
            catch (Exception)
            {
                MsgBox.Show(Properties.Resources.MSGBOX_ERROR_015_MSGTEXT, Properties.Resources.MSGBOX_ERROR_015_CAPTION, MsgButtons.OK, MsgIcon.Error);
            }
        }

        private void SettingEditor_Click(object sender, RoutedEventArgs e)
        {
            new EditorRegistration() { Owner = this }.ShowDialog();
        }

        private void Version_Click(object sender, RoutedEventArgs e)
        {
            new VersionInformation() { Owner = this }.ShowDialog();
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 選択中の要素のデータをプロパティ画面に出す
        /// </summary>
        private void XmlTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            ShowProperty();
        }

        private void ShowProperty()
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;

            // The names are rebuilt first so the combo box indexes below match the current lists.
            UpdateRefNames();
            // Setting null first makes the bindings refresh even when the new data is the same
            // object as before.
            PropertyTabs.DataContext = null;
            PropertyTabs.DataContext = (item == null) ? null : projMgmt.GetItemData(item);

            RTedgeXmlObj.TagRef tagRef = PropertyTabs.DataContext as RTedgeXmlObj.TagRef;
            // The match is by name. -1 leaves the box empty, and setting the index here does not
            // mark the file, because the change handler ignores a selection whose name is
            // unchanged.
            TagRefComboBox.SelectedIndex = (tagRef == null) ? -1 : tagRefNames.ToList().FindIndex(name => name.Name == tagRef.Name);
            RTedgeXmlObj.CollectorRef collectorRef = PropertyTabs.DataContext as RTedgeXmlObj.CollectorRef;
            CollectorComboBox.SelectedIndex = (collectorRef == null) ? -1 : collectorNames.ToList().FindIndex(collector => collector.Name == collectorRef.Name);

            UpdateState();
        }

        /// <summary>
        /// プロパティ画面で値を変えたファイルを変更済みにする
        /// </summary>
        private void Property_SourceUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // SourceUpdated fires when a binding writes an edited value back to the data, so each
            // property edit marks the selected item's file.
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            if (item != null)
            {
                MarkChanged(item.Filename);
            }
        }

        /// <summary>
        /// 参照するタグを選び直す
        /// </summary>
        private void TagRefComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            RTedgeXmlObj.TagRef tagRef = PropertyTabs.DataContext as RTedgeXmlObj.TagRef;
            RTedgeXmlObj.TagRef selected = TagRefComboBox.SelectedItem as RTedgeXmlObj.TagRef;
            // Equal names are ignored, which keeps ShowProperty from marking a file just by
            // selecting the current name.
            if (item != null && tagRef != null && selected != null && tagRef.Name != selected.Name)
            {
                tagRef.Name = selected.Name;
                // The data and the tree label are renamed together so the tree shows the new
                // reference.
                item.Name = selected.Name;
                MarkChanged(item.Filename);
            }
        }

        /// <summary>
        /// 参照するコレクタを選び直す
        /// </summary>
        private void CollectorComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TreeItem item = XmlTreeView.SelectedItem as TreeItem;
            RTedgeXmlObj.CollectorRef collectorRef = PropertyTabs.DataContext as RTedgeXmlObj.CollectorRef;
            RTedgeXmlObj.Collector selected = CollectorComboBox.SelectedItem as RTedgeXmlObj.Collector;
            // The same checks and equal-name guard as for tag references apply here, and the data
            // and the tree label are updated together.
            if (item != null && collectorRef != null && selected != null && collectorRef.Name != selected.Name)
            {
                collectorRef.Name = selected.Name;
                item.Name = selected.Name;
                MarkChanged(item.Filename);
            }
        }
        #endregion
    }
}

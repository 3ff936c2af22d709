/*
 * Keeps one project, a project XML file plus a list of EciFileMgmt entries, and moves it between
 * disk, a zip pack and the editor tree. ReadProjectFile loads the project file through
 * MnXmlUtility, resolves each listed name inside the project file's folder and loads it with
 * EciFileMgmt.ReadEciFile, collecting the paths that fail. SaveEciProject writes the list back as
 * bare file names, and SaveAll follows it by saving every entry. Export and Import carry the
 * project file and its files in one flat zip, and Import swaps in a freshly read list. Tree-driven
 * lookups, additions and removals pick the list entry by TreeItem.Filename, then walk TreeItem
 * Index values up the Parent chain, with SearchService choosing between file-level and
 * service-level lists. isEciListChanged and each entry's isChanged together drive
 * GetChangedFilename.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;

using EgBoot;

namespace DorreNix
{
    /// <summary>
    /// ECIプロジェクト情報を管理するクラス
    /// </summary>
    public class EciProjMgmt
    {
        #region メンバ変数

        /// <summary>
        /// ECIプロジェクトファイルパス
        /// </summary>
        public string eciProjName;

        /// <summary>
        /// ECIファイルリスト
        /// </summary>
        public List<EciFileMgmt> eciList;

        /// <summary>
        /// ECIファイルを除外し、プロジェクトファイルが未保存
        /// </summary>
        public bool isEciListChanged;
        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public EciProjMgmt()
        {
            // Starts as an empty string, not null. RemoveEciFile treats an empty or null name as
            // "no project file", so an instance built here never marks isEciListChanged until a
            // project path is assigned.
            this.eciProjName = "";
            // Every method below iterates or searches this list without a null check, so it has to
            // stay non-null for the life of the instance; Import replaces it wholesale with
            // another instance's list.
            this.eciList = new List<EciFileMgmt>();
        }
        #endregion

        #region ECIプロジェクト操作関数
        /// <summary>
        /// 初期プロジェクトファイル作成
        /// </summary>
        /// <param name="filename">プロジェクトファイルパス</param>
        public static void CreateNewProject(string filename)
        {
            var file_ver = Assembly.GetExecutingAssembly().GetName().Version;

            // Element and attribute names match the EciProject, Version and EciFile classes below
            // as XmlSerializer maps them (root EciProject, Version with ToolVer, EciFiles holding
            // EciFile items with Name), so ReadProjectFile can load this file later. The one
            // listed name, EgBoot.xml, is resolved against the project file's folder on reading,
            // so that file is looked for beside the new project file.
            var doc = new XDocument(
                          new XDeclaration("1.0", "UTF-8", "true"),

                              new XElement("EciProject",
                                  new XElement("Version", new XAttribute("ToolVer", file_ver.ToString())),

                                  new XElement("EciFiles",
                                      new XElement("EciFile", new XAttribute("Name", "EgBoot.xml"))
                                  )
                              )
                      );
            // XDocument.Save overwrites an existing file; nothing here catches exceptions, so a
            // bad path or locked file propagates to the caller.
            doc.Save(filename);
        }

        /// <summary>
        /// ZIPファイルに圧縮
        /// </summary>
        /// <param name="path">圧縮先ファイル名</param>
        public bool Export(string path)
        {
            // Stays false unless every entry was written and the archive closed without an
            // exception.
            bool ret = false;
            try
            {
                string name = "";
                // Update mode opens an existing archive or creates one when the path does not
                // exist, so the target may already hold entries from an earlier export.
                using (ZipArchive archive = ZipFile.Open(path, ZipArchiveMode.Update))
                {
                    // 既存ファイルを削除
                    for (int entryCnt = archive.Entries.Count - 1; 0 <= entryCnt; entryCnt--)
                    {
                        // Deleting removes the entry from archive.Entries, so the loop runs from
                        // the end; counting upward would shift indices and skip entries, e.g. with
                        // three entries, deleting index 0 and then index 1 would leave the
                        // original third entry behind.
                        archive.Entries[entryCnt].Delete();
                    }

                    // プロジェクトファイル圧縮
                    name = Path.GetFileName(eciProjName);
                    // The project file goes in under its bare name at the archive root, without
                    // compression; Import later recognises it only by ".eciproj" appearing in the
                    // entry name.
                    archive.CreateEntryFromFile(eciProjName, name, CompressionLevel.NoCompression);

                    // XMLファイル圧縮
                    foreach (EciFileMgmt eciFile in eciList)
                    {
                        name = Path.GetFileName(eciFile.eciFileName);
                        // Each file is read from disk at its current path and stored flat under
                        // its bare name, matching ReadProjectFile, which resolves every listed
                        // name in the project file's own folder. In-memory edits in an entry are
                        // not included unless they were saved to disk before Export.
                        archive.CreateEntryFromFile(eciFile.eciFileName, name, CompressionLevel.NoCompression);
                    }
                    // Set inside the using block; the archive is actually written when it is
                    // disposed, and a failure there still lands in the catch below.
                    ret = true;
                }
            }
            catch (Exception)
            {
                // Also reached when disposal fails after ret was already true, which is why it is
                // reset here. A missing source file, a locked target or an invalid existing
                // archive all end as a plain false with no detail for the caller.
                ret = false;
                // 返り値で判断する。なし！
            }
            return ret;
        }

        /// <summary>
        /// ZIPファイル展開
        /// </summary>
        /// <param name="filepath">展開先ECIプロジェクトファイル名(フルパス)</param>
        public bool Import(string filepath, string folderpath)
        {
            // Becomes true once all entries are extracted and is returned unchanged at the end
            // even when some listed files then fail to load.
            bool ret = false;
            EciProjMgmt imported;
            string errXmlList;
            string projpath;
            List<string> readFailures;

            // projpath stays empty when no entry name contains ".eciproj", and that empty path is
            // what the project check after extraction receives.
            projpath = "";
            errXmlList = "";

            try
            {
                // Opened read-only, so the pack itself is never changed.
                using (ZipArchive archive = ZipFile.OpenRead(filepath))
                {
                    // Each entry is written by its Name, the last path segment, so any folders
                    // inside the pack are flattened into folderpath. ExtractToFile without an
                    // overwrite flag throws when the target already exists; the catch then returns
                    // false, and files extracted earlier in this loop stay on disk.
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        // 展開
                        entry.ExtractToFile(Path.Combine(folderpath, entry.Name));

                        // 解凍したプロジェクトファイル名を保持
                        if (entry.Name.Contains(".eciproj"))
                        {
                            // Contains matches anywhere in the name, so "a.eciproj.bak" also
                            // qualifies, and with several matches the last one wins. For a
                            // root-level entry FullName equals Name, so this is the path the file
                            // was just extracted to.
                            projpath = Path.Combine(folderpath, entry.FullName);
                        }
                    }
                    // Reached only after every entry was extracted without an exception.
                    ret = true;
                }
            }
            catch (Exception)
            {
                // Any failure while opening or extracting returns false before eciProjName or
                // eciList are touched, so the current project stays as it was.
                return ret;
            }
            // プロジェクトファイルが無い・読めないパックは取り込まない
            if (MnXmlUtility.LoadFromFile<EciProject>(projpath) == null)
            {
                // The project file is parsed here only to reject a pack without a loadable
                // project; the current project is still unchanged, and ReadProjectFile parses the
                // file a second time below.
                return false;
            }
            //読込失敗に備えてTempで引越し
            imported = EciProjMgmt.ReadProjectFile(projpath, out readFailures);
            eciProjName = imported.eciProjName;
            eciList = imported.eciList;

            // readFailures holds paths that resolved outside the project folder or whose file
            // could not be read; those files are missing from eciList, yet the import still counts
            // as successful.
            if (0 < readFailures.Count)
            {
                foreach (var errXml in readFailures)
                {
                    try
                    {
                        // Only the file name is shown, one per line; if extracting it throws, an
                        // empty line is added instead so every failure still gets a line.
                        errXmlList += (Path.GetFileName(errXml) + "\n");
                    }
                    catch (Exception)
                    {

                        errXmlList += "\n";
                    }
                }
                // The error text resource is formatted with the newline-separated name list as
                // argument 0, and the box waits for the user to dismiss it before Import returns.
                System.Windows.Forms.MessageBox.Show(string.Format(Properties.Resources.MSGBOX_ERROR_003_MSGTEXT, errXmlList), Properties.Resources.MSGBOX_ERROR_003_CAPTION, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

            return ret;
        }

        /// <summary>
        /// ECIプロジェクトファイル保存
        /// </summary>
        /// <returns>true:保存完了 false:保存失敗</returns>
        public bool SaveEciProject()
        {
            // Stays false unless SaveToFile returns without throwing.
            bool ret = false;
            // Version here resolves to DorreNix.Version, the serialization class below, not
            // System.Version; file_ver further down is the System.Version of the assembly.
            var prj = new EciProject();
            prj.Version = new Version();
            prj.EciFiles = new List<EciFile>();

            EciFile eciFile;
            var file_ver = Assembly.GetExecutingAssembly().GetName().Version;

            // The project file is always stamped with the running tool's version, so saving a
            // project made by another version rewrites ToolVer.
            prj.Version.ToolVer = file_ver.ToString();

            foreach (EciFileMgmt eci in eciList)
            {
                eciFile = new EciFile();
                // Only the bare file name is stored, never the folder; ReadProjectFile resolves it
                // against the project file's folder, so a list entry whose eciFileName points
                // elsewhere will be looked for in the project folder on the next load. AddEciFile
                // points new entries at the project folder, which keeps this round trip
                // consistent.
                eciFile.Name = Path.GetFileName(eci.eciFileName);

                prj.EciFiles.Add(eciFile);
            }

            try
            {
                // Rewrites the whole project file at eciProjName from the current list.
                MnXmlUtility.SaveToFile(eciProjName, prj, typeof(EciProject));

                // Cleared only after a successful write; on an exception the flag stays set, so
                // GetChangedFilename keeps reporting unsaved project changes.
                isEciListChanged = false;
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// プロジェクトファイル読込
        /// </summary>
        /// <param name="filename">プロジェクトファイル名(フルパス)</param>
        /// <returns>ECIファイル情報管理変数</returns>
        static public EciProjMgmt ReadProjectFile(string filename, out List<string> readFailures)
        {
            // A new instance is built and returned, so reading never changes the caller's project;
            // the caller decides whether to adopt the result, as Import does.
            EciProjMgmt eciProj = new EciProjMgmt();
            string filename_next;
            EciFileMgmt eciFileMgmt;
            // Always created, even when nothing fails, so callers can check Count without a null
            // test.
            readFailures = new List<string>();

            eciProj.eciProjName = filename;

            // Import confirms this load succeeds before calling here; the loop below reads
            // project.EciFiles directly.
            EciProject project = MnXmlUtility.LoadFromFile<EciProject>(filename);

            foreach (EciFile eciFile in project.EciFiles)
            {
                // Names are resolved next to the project file, e.g. C:\p\a.eciproj with Name
                // "x.xml" gives C:\p\x.xml. A rooted Name makes Path.Combine return the Name
                // itself, and ".." segments can lead out of the folder; the check below handles
                // both.
                filename_next = System.IO.Path.Combine(Path.GetDirectoryName(filename), eciFile.Name);

                // Names resolving outside the project folder are recorded as failures and never
                // read, e.g. "..\y.xml" beside C:\p\a.eciproj becomes C:\y.xml and fails the
                // check.
                if (!IsInsideFolder(Path.GetDirectoryName(filename), filename_next))
                {
                    readFailures.Add(filename_next);
                    continue;
                }

                // A null result counts as a read failure: the file is left out of eciList but
                // reported back to the caller.
                eciFileMgmt = EciFileMgmt.ReadEciFile(filename_next);
                if (eciFileMgmt != null)
                {
                    eciProj.eciList.Add(eciFileMgmt);
                }
                else
                {
                    readFailures.Add(filename_next);
                }
            }
            return eciProj;
        }

        /// <summary>
        /// パスがフォルダ配下にあるか判定
        /// </summary>
        /// <param name="folder">フォルダパス</param>
        /// <param name="path">判定するパス</param>
        /// <returns>true:フォルダ配下 false:フォルダ外</returns>
        private static bool IsInsideFolder(string folder, string path)
        {
            // An empty or null folder means the current directory. GetFullPath resolves "." and
            // ".." segments, so the comparison below sees the real location rather than the
            // spelled one.
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator keeps a sibling folder with the same prefix out: base C:\p\
            // does not prefix C:\p2\x.xml, while a bare C:\p would.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // Ordinal and case-insensitive, so C:\P\x.xml counts as inside C:\p\. The folder
            // itself, C:\p, is not inside, since it lacks the trailing separator.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        /// <summary>
        /// ECIファイル読込
        /// </summary>
        /// <param name="filename">ECIファイル名(フルパス)</param>
        /// <returns>ECIファイル情報管理変数リスト</returns>
        static public EciProjMgmt ReadEciFile(string filename)
        {
            // Wraps a single file in an instance that has no project file; eciProjName is set to
            // null below rather than left at the constructor's empty string.
            EciProjMgmt eci = new EciProjMgmt();
            EciFileMgmt eciFile = EciFileMgmt.ReadEciFile(filename);

            // With no project name, RemoveEciFile leaves isEciListChanged false for this instance.
            // The ReadEciFile result is added as returned, a null one included; GetChangedFilename
            // skips null entries.
            eci.eciProjName = null;

            // ECI変数リストに追加
            eci.eciList.Add(eciFile);   

            return eci;
        }

        /// <summary>
        /// ECIファイルデータ更新
        /// </summary>
        /// <param name="filename">ECIファイル名(フルパス)</param>
        /// <returns>成功:更新したリストのインデックス > 失敗:-1</returns>
        public int UpdateEciFile(string filename)
        {
            EciFileMgmt eciFile;
            int idx;
            // The match is by exact full-path string equality, so the same file spelled with
            // different case or a relative path is not found.
            idx = SearchEciIndex(filename);

            // -1 when no entry has this path; nothing is changed.
            if (idx < 0)
            {
                // 検索失敗
                return idx;
            }

            // Rereads the file from disk; if that fails, the old entry stays in place and -1 is
            // returned.
            eciFile = EciFileMgmt.ReadEciFile(filename);
            if (eciFile == null)
            {
                return -1;
            }

            // 古いエレメントの情報を削除する
            eciList.RemoveAt(idx);

            // After the old entry is removed, idx < Count means it was not the last one, so Insert
            // puts the new entry at the same position; otherwise it was last and Add appends it.
            // E.g. with three entries and idx 1, Count drops to 2 and the insert lands at 1; with
            // idx 2, Count is 2 and the entry is appended at 2. Either way the position is
            // unchanged, so tree items holding it still line up.
            if ((idx) < eciList.Count)
            {
                // 新しいエレメントを挿入する
                eciList.Insert(idx, eciFile);
            }
            else
            {
                eciList.Add(eciFile);
                // Count - 1 here equals the original idx, because only the last position reaches
                // this branch.
                idx = (eciList.Count - 1);
            }

            return idx;
        }

        #region ファイル操作関数
        /// <summary>
        /// 変更したファイルのパスを取得
        /// </summary>
        /// <param name="paths">変更状態のファイルパス</param>
        /// <returns>true : 変更したファイルあり false : 変更したファイルなし</returns>
        public bool GetChangedFilename(out List<string> paths)
        {
            // Starts from the project-level flag, so a removed file alone makes the result true
            // while paths stays empty.
            bool ret = isEciListChanged;

            paths = new List<string>();

            foreach (var eciFile in eciList)
            {
                // Null entries can be in the list when the static ReadEciFile wrapped a file that
                // failed to load.
                if (eciFile == null)
                {
                    continue;
                }

                // Every changed entry's full path is collected; the result is true if any entry is
                // changed or the project list itself changed.
                if (eciFile.isChanged)
                {
                    if (!ret)
                    {
                        ret = true;
                    }

                    paths.Add(eciFile.eciFileName);
                }
            }

            return ret;
        }

        /// <summary>
        /// プロジェクトにECIファイルを追加
        /// </summary>
        /// <param name="filename"></param>
        public void AddEciFile(string filename)
        {
            string name;
            string path;

            // The project file's folder is the target for every added file; an open project is
            // needed for eciProjName to supply it.
            string dirPath = System.IO.Path.GetDirectoryName(eciProjName);

            name = System.IO.Path.GetFileName(filename);
            // Only the file name of the source is kept, e.g. project C:\p\a.eciproj and filename
            // D:\in\x.xml give C:\p\x.xml.
            path = System.IO.Path.Combine(dirPath, name); // ← pathもらってくる

            // ECIファイル追加
            EciFileMgmt eciFile = EciFileMgmt.ReadEciFile(filename);
            // Content comes from the source file, but from here on the entry is known by its
            // project-folder path, so SearchEciIndex, SaveFile and tree Filename lookups have to
            // use that path, not the source path.
            eciFile.eciFileName = path;
            // Adding a file whose name is already in the list yields two entries with the same
            // path; SearchListForSameName can detect that beforehand. isEciListChanged is not set
            // here, yet the entry's isChanged below makes GetChangedFilename report it.
            eciList.Add(eciFile);

            // 保存は他で（変更済みにしておき、全て保存でプロジェクトフォルダに書く）
            eciFile.isChanged = true;
        }

        /// <summary>
        /// プロジェクトからECIファイルを除外
        /// </summary>
        /// <param name="filename">ECIファイル名</param>
        /// <returns> 成功:除外したECIファイルのインデックス 失敗:-1</returns>
        public int RemoveEciFile(string filename)
        {
            int idx;
            // Only the list entry goes; the file on disk is left where it is.
            idx = SearchEciIndex(filename);
            if (idx < 0)
            {
                return idx;
            }

            // プロジェクトから除外（プロジェクトを開いているときはプロジェクトファイルが未保存になる）
            eciList.RemoveAt(idx);
            // True only when a project file is open: an instance from the constructor ("") or from
            // the static ReadEciFile (null) has no project file to rewrite.
            isEciListChanged = !string.IsNullOrEmpty(eciProjName);
            return idx;
        }

        /// <summary>
        /// ECIファイル保存
        /// </summary>
        /// <param name="filename">ファイル名</param>
        /// <returns>true:保存完了 false:保存失敗</returns>
        public bool SaveFile(string filename)
        {
            bool ret = false;
            int idx = 0;

            // Exact path match; with no match the result stays false, and with one it is whatever
            // that entry's Save returns.
            idx = eciList.FindIndex(eciFile => (eciFile.eciFileName == filename));
            if (idx >= 0)
            {
                ret = eciList[idx].Save();
            }

            return ret;
        }

        /// <summary>
        /// 全て保存
        /// </summary>
        /// <returns>true:保存完了 false:保存失敗</returns>
        public bool SaveAll()
        {
            bool ret = false;

            // ECIプロジェクトの保存
            ret = SaveEciProject();
            if (!ret)
            {
                return ret;
            }

            // ECIファイルの保存
            foreach (var eciFile in eciList)
            {
                // Save is called before the && so every entry is attempted even after one fails;
                // written the other way round, a false ret would skip the remaining saves. The
                // result is true only when the project file and all entries saved.
                ret = eciFile.Save() && ret;
            }

            return ret;
        }

        /// <summary>
        /// ECIファイルの編集ステータスを変更
        /// </summary>
        /// <param name="isChanged">true:編集済み false:保存後の状態</param>
        /// <param name="filename">ECIファイル名</param>
        /// <returns>true:正常に設定完了 false:失敗</returns>
        public bool SetIsChanged2EciFile(bool isChanged, string filename)
        {
            bool ret = false;
            int idx = -1;

            // Exact path match; false when no entry has this path, otherwise the flag is set as
            // given and true returned.
            idx = eciList.FindIndex(eciFile => (eciFile.eciFileName == filename));
            if (idx < 0)
            {
                return ret;
            }

            eciList[idx].isChanged = isChanged;
            ret = true;

            return ret;
        }
        #endregion

        #region XMLデータ操作関数
        /// <summary>
        /// Getter各要素
        /// </summary>
        #region データ実体取得
        /// <summary>
        /// ECIデータ実体取得
        /// </summary>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>ECIファイル情報管理変数リストの要素</returns>
        public object GetItemData(TreeItem treeItem)
        {
            // Unmatched item types and out-of-range indices return a boxed int 0 rather than null;
            // every Get*Data helper except GetEciData starts from the same default.
            object ret = 0;
            // listNo comes from FindIndex on treeItem.Filename and is -1 when no entry has that
            // exact path.
            int listNo = 0;

            // ECI要素のリストアドレス
            listNo = eciList.FindIndex(eciFile => (eciFile.eciFileName == treeItem.Filename));

            // TreeItemタイプによって読み分け
            switch (treeItem.ItemType)
            {
                // TreeItem.ItemType is compared as an int, so each case casts the ItemType member;
                // a type with no case here leaves ret at 0.
                case (int)ItemType.ECI:
                    ret = GetEciData(listNo);
                    break;
                case (int)ItemType.Tags:
                    ret = GetTagsData(listNo, treeItem);
                    break;
                case (int)ItemType.Tag:
                    ret = GetTagData(listNo, treeItem);
                    break;
                case (int)ItemType.Datasets:
                    ret = GetDatasetsData(listNo, treeItem);
                    break;
                case (int)ItemType.Dataset:
                    ret = GetDatasetData(listNo, treeItem);
                    break;
                case (int)ItemType.DatasetTagRefs:
                    ret = GetDatasetTagRefsData(listNo, treeItem);
                    break;
                case (int)ItemType.DatasetTagRef:
                    ret = GetDatasetTagRefData(listNo, treeItem);
                    break;
                case (int)ItemType.TagRefs:
                    ret = GetTagRefsData(listNo, treeItem);
                    break;
                case (int)ItemType.TagRef:
                    ret = GetTagRefData(listNo, treeItem);
                    break;
                case (int)ItemType.TagRefsIN:
                    ret = GetTagRefsINData(listNo, treeItem);
                    break;
                case (int)ItemType.TagRefIN:
                    ret = GetTagRefINData(listNo, treeItem);
                    break;
                case (int)ItemType.TagRefsOUT:
                    ret = GetTagRefsOUTData(listNo, treeItem);
                    break;
                case (int)ItemType.TagRefOUT:
                    ret = GetTagRefOUTData(listNo, treeItem);
                    break;
                case (int)ItemType.Services:
                    ret = GetServicesData(listNo);
                    break;
                case (int)ItemType.Service:
                    ret = GetServiceData(listNo, treeItem);
                    break;
                case (int)ItemType.Collectors:
                    ret = GetCollectorsData(listNo, treeItem);
                    break;
                case (int)ItemType.Collector:
                    ret = GetCollectorData(listNo, treeItem);
                    break;
                case (int)ItemType.CollectorRefs:
                    ret = GetCollectorRefsData(listNo, treeItem);
                    break;
                case (int)ItemType.CollectorRef:
                    ret = GetCollectorRefData(listNo, treeItem);
                    break;
                case (int)ItemType.MailBoxes:
                    ret = GetMailboxesData(listNo, treeItem);
                    break;
                case (int)ItemType.MailBox:
                    ret = GetMailboxData(listNo, treeItem);
                    break;
            }
            return ret;
        }

        /// <summary>
        /// ECI要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <returns>ECI要素データ実体</returns>
        private object GetEciData(int listNo)
        {
            // Builds a new RTedgeECI from the list number alone; no bounds check is made here.
            return new RTedgeECI(listNo);
        }

        #region Tags
        /// <summary>
        /// Tags要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>Tags要素データ実体</returns>
        private object GetTagsData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;
            TreeItem serviceItem;

            // A Service ancestor means the node belongs to that service's own lists; null means
            // the file-level lists.
            serviceItem = treeItem.SearchService();

            if (listNo < this.eciList.Count)
            {
                if (serviceItem == null)
                {
                    ret = this.eciList[listNo].eciData.Tags;
                }
                else
                {
                    // A Tags node under a service hangs directly off the Service node, so
                    // Parent.Index is the service position, e.g. the Tags child of Services[2]
                    // gives 2.
                    nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                    if (nListNo < this.eciList[listNo].eciData.Services.Count)
                    {
                        ret = this.eciList[listNo].eciData.Services[nListNo].Tags;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Tag要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>Tag要素データ実体</returns>
        private object GetTagData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;
            TreeItem serviceItem;

            serviceItem = treeItem.SearchService();

            if (listNo < this.eciList.Count)
            {
                if (serviceItem == null)
                {
                    // File-level tag: treeItem.Index is its position in eciData.Tags.
                    if (treeItem.Index < this.eciList[listNo].eciData.Tags.Count)
                    {
                        ret = this.eciList[listNo].eciData.Tags[treeItem.Index];
                    }
                }
                else
                {
                    // A Tag under a service sits at Service → Tags → Tag, so the grandparent's
                    // Index picks the service and treeItem.Index the tag within it.
                    nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                    if (nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].Tags.Count)
                    {
                        ret = this.eciList[listNo].eciData.Services[nListNo].Tags[treeItem.Index];
                    }
                }
            }

            return ret;
        }
        #endregion

        #region Datasets
        /// <summary>
        /// Datasets要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>Datasets要素データ実体</returns>
        private object GetDatasetsData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;
            TreeItem serviceItem;

            serviceItem = treeItem.SearchService();

            if (listNo < this.eciList.Count)
            {
                if (serviceItem == null)
                {
                    // File-level Datasets list of the entry, returned as the list object itself.
                    ret = this.eciList[listNo].eciData.Datasets;
                }
                else
                {
                    // A Datasets node under a service is a direct child of the Service node, so
                    // Parent.Index is the service position.
                    nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                    if (nListNo < this.eciList[listNo].eciData.Services.Count)
                    {
                        ret = this.eciList[listNo].eciData.Services[nListNo].Datasets;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Dataset要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>Dataset要素データ実体</returns>
        private object GetDatasetData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;
            TreeItem serviceItem;

            serviceItem = treeItem.SearchService();

            if (listNo < this.eciList.Count)
            {
                if (serviceItem == null)
                {
                    // File-level dataset: treeItem.Index is its position in eciData.Datasets.
                    if (treeItem.Index < this.eciList[listNo].eciData.Datasets.Count)
                    {
                        ret = this.eciList[listNo].eciData.Datasets[treeItem.Index];
                    }
                }
                else
                {
                    // Service → Datasets → Dataset: the grandparent's Index picks the service,
                    // treeItem.Index the dataset.
                    nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                    if (nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].Datasets.Count)
                    {
                        ret = this.eciList[listNo].eciData.Services[nListNo].Datasets[treeItem.Index];
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// DatasetTagRefs要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>DatasetTagRefs要素データ実体</returns>
        private object GetDatasetTagRefsData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;
            TreeItem serviceItem;

            serviceItem = treeItem.SearchService();

            if (listNo < this.eciList.Count && treeItem.Parent != null)
            {
                // A DatasetTagRefs node hangs off its Dataset node, so Parent.Index is the dataset
                // position in whichever Datasets list applies.
                nListNo = treeItem.Parent.Index;    // Datasets要素リストアドレス
                if (serviceItem == null)
                {
                    if (nListNo < this.eciList[listNo].eciData.Datasets.Count)
                    {
                        ret = this.eciList[listNo].eciData.Datasets[nListNo].TagRefs;
                    }
                }
                else
                {
                    // serviceItem is the Service ancestor, so its Index selects the service whose
                    // datasets are searched.
                    if (nListNo < this.eciList[listNo].eciData.Services[serviceItem.Index].Datasets.Count)
                    {
                        ret = this.eciList[listNo].eciData.Services[serviceItem.Index].Datasets[nListNo].TagRefs;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// DatasetTagRef要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>DatasetTagRef要素データ実体</returns>
        private object GetDatasetTagRefData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;
            TreeItem serviceItem;

            serviceItem = treeItem.SearchService();

            if (listNo < this.eciList.Count && treeItem.Parent != null)
            {
                // The chain is Dataset → DatasetTagRefs → DatasetTagRef, so the grandparent's
                // Index is the dataset and treeItem.Index the TagRef within it.
                nListNo = GetIndexOfParentList(treeItem);    // Datasets要素リストアドレス
                if (serviceItem == null)
                {
                    if (nListNo < this.eciList[listNo].eciData.Datasets.Count && treeItem.Index < this.eciList[listNo].eciData.Datasets[nListNo].TagRefs.Count)
                    {
                        ret = this.eciList[listNo].eciData.Datasets[nListNo].TagRefs[treeItem.Index];
                    }
                }
                else
                {
                    if (nListNo < this.eciList[listNo].eciData.Services[serviceItem.Index].Datasets.Count && treeItem.Index < this.eciList[listNo].eciData.Services[serviceItem.Index].Datasets[nListNo].TagRefs.Count)
                    {
                        ret = this.eciList[listNo].eciData.Services[serviceItem.Index].Datasets[nListNo].TagRefs[treeItem.Index];
                    }
                }

            }
            return ret;
        }
        #endregion

        #region TagRefs
        /// <summary>
        /// TagRefs要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>TagRefs要素データ実体</returns>
        private object GetTagRefsData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            // TagRefs exist only under a service, so no SearchService check is made; the Service
            // node is taken as the direct parent.
            if (treeItem.Parent != null)
            {
                nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].TagRefs;
                }
            }

            return ret;
        }

        /// <summary>
        /// TagRef要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>TagRef要素データ実体</returns>
        private object GetTagRefData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Service → TagRefs → TagRef: the grandparent's Index picks the service,
                // treeItem.Index the TagRef.
                nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].TagRefs.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].TagRefs[treeItem.Index];
                }
            }

            return ret;
        }
        #endregion

        #region TagRefsIN
        /// <summary>
        /// TagRefs_IN要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>TagRefs_IN要素データ実体</returns>
        private object GetTagRefsINData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Same layout as TagRefs, reading the service's TagRefs_IN list instead.
                nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].TagRefs_IN;
                }
            }

            return ret;
        }
        /// <summary>
        /// TagRef_IN要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>TagRef_IN要素データ実体</returns>
        private object GetTagRefINData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Service → TagRefsIN → TagRefIN, so the grandparent's Index picks the service.
                nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].TagRefs_IN.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].TagRefs_IN[treeItem.Index];
                }
            }
            return ret;
        }
        #endregion

        #region TagRefsOUT
        /// <summary>
        /// TagRefs_OUT要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>TagRefs_OUT要素データ実体</returns>
        private object GetTagRefsOUTData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Same layout as TagRefs, reading the service's TagRefs_OUT list.
                nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].TagRefs_OUT;
                }
            }

            return ret;
        }
        /// <summary>
        /// TagRef_OUT要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>TagRef_OUT要素データ実体</returns>
        private object GetTagRefOUTData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Service → TagRefsOUT → TagRefOUT, so the grandparent's Index picks the service.
                nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].TagRefs_OUT.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].TagRefs_OUT[treeItem.Index];
                }
            }
            return ret;
        }
        #endregion

        #region Services
        /// <summary>
        /// Services要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <returns>Services要素データ実体</returns>
        private object GetServicesData(int listNo)
        {
            object ret = 0;

            if (listNo < this.eciList.Count)
            {
                // Services are kept only at file level, so the list number alone selects them.
                ret = this.eciList[listNo].eciData.Services;
            }

            return ret;
        }

        /// <summary>
        /// Service要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>Service要素データ実体</returns>
        private object GetServiceData(int listNo, TreeItem treeItem)
        {
            object ret = 0;

            // A Service node's own Index is its position in the file's Services list.
            if (listNo < this.eciList.Count && treeItem.Index < this.eciList[listNo].eciData.Services.Count)
            {
                ret = this.eciList[listNo].eciData.Services[treeItem.Index];
            }

            return ret;
        }
        #endregion

        #region Collectors
        /// <summary>
        /// Collectors要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>Collectors要素データ実体</returns>
        private object GetCollectorsData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // A Collectors node is a direct child of its Service node, whose Index picks the
                // service.
                nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].Collectors;
                }
            }

            return ret;
        }

        /// <summary>
        /// Collector要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>Collector要素データ実体</returns>
        private object GetCollectorData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Service → Collectors → Collector: the grandparent's Index picks the service.
                nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].Collectors.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].Collectors[treeItem.Index];
                }
            }

            return ret;
        }
        #endregion

        #region CollectorRefs
        /// <summary>
        /// CollectorRefs要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>CollectorRefs要素データ実体</returns>
        private object GetCollectorRefsData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // CollectorRefs node directly under its Service node, so Parent.Index is the
                // service.
                nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].CollectorRefs;
                }
            }

            return ret;
        }

        /// <summary>
        /// CollectorRef要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>CollectorRef要素データ実体</returns>
        private object GetCollectorRefData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Service → CollectorRefs → CollectorRef: the grandparent's Index picks the
                // service.
                nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].CollectorRefs.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].CollectorRefs[treeItem.Index];
                }
            }
            return ret;
        }
        #endregion

        #region Mailboxes
        /// <summary>
        /// MailBoxes要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>MailBoxes要素データ実体</returns>
        private object GetMailboxesData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // MailBoxes node directly under its Service node, so Parent.Index is the service.
                nListNo = treeItem.Parent.Index;    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].MailBoxes;
                }
            }

            return ret;
        }

        /// <summary>
        /// MailBox要素のデータ取得
        /// </summary>
        /// <param name="listNo">ECIファイルリスト番号</param>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>MailBox要素データ実体</returns>
        private object GetMailboxData(int listNo, TreeItem treeItem)
        {
            object ret = 0;
            int nListNo = 0;

            if (treeItem.Parent != null)
            {
                // Service → MailBoxes → MailBox: the grandparent's Index picks the service.
                nListNo = GetIndexOfParentList(treeItem);    // サービス要素リストアドレス
                if (listNo < this.eciList.Count && nListNo < this.eciList[listNo].eciData.Services.Count && treeItem.Index < this.eciList[listNo].eciData.Services[nListNo].MailBoxes.Count)
                {
                    ret = this.eciList[listNo].eciData.Services[nListNo].MailBoxes[treeItem.Index];
                }
            }

            return ret;
        }
        #endregion
        #endregion

        #region XMLデータ操作共通

        /// <summary>
        /// 親リストアドレス取得
        /// </summary>
        /// <param name="treeItem">TreeItem</param>
        /// <returns>親リストアドレス</returns>
        private int GetIndexOfParentList(TreeItem treeItem)
        {
            // Needs both Parent and Parent.Parent to be set. For a Tag at Services[1].Tags[4],
            // Parent is the Tags node and Parent.Parent the Service node with Index 1, so 1 is
            // returned while the Tag's own Index stays 4.
            return treeItem.Parent.Parent.Index;
        }

        /// <summary>
        /// Tag要素の追加
        /// </summary>
        /// <param name="treeItem">TreeItem</param>
        /// <param name="tag">追加する要素</param>
        public void AddTag(TreeItem treeItem, RTedgeXmlObj.Tag tag)
        {
            TreeItem serviceItem;
            // The Service ancestor decides the target: the file-level tags when there is none,
            // otherwise that service's tags at serviceItem.Index.
            serviceItem = treeItem.SearchService();
            int listNo;

            listNo = SearchEciIndex(treeItem.Filename);
            // Nothing happens when treeItem.Filename matches no entry.
            if (0 <= listNo)
            {
                if (serviceItem == null)
                {
                    this.eciList[listNo].AddTag(tag);
                }
                else
                {
                    this.eciList[listNo].AddServiceTag(serviceItem.Index, tag);
                }
            }
        }

        /// <summary>
        /// Mailboxes are stored only inside services, so the node passed needs a Service ancestor
        /// whose Index picks the service; the mailbox is added through the entry's AddMailbox.
        /// </summary>
        public void AddMailbox(TreeItem treeItem, RTedgeXmlObj.MailBox mailBox)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;

            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                this.eciList[listNo].AddMailbox(serviceItem.Index, mailBox);
            }
        }

        /// <summary>
        /// Collector要素の追加
        /// </summary>
        /// <param name="treeItem">TreeItem</param>
        /// <param name="collector">追加する要素</param>
        public void AddCollector(TreeItem treeItem, RTedgeXmlObj.Collector collector)
        {
            TreeItem serviceItem;
            // The Service ancestor of the clicked node picks the target service by its Index.
            serviceItem = treeItem.SearchService();
            int listNo;

            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                // Collectors exist only inside a service, as mailboxes do.
                this.eciList[listNo].AddCollector(serviceItem.Index, collector);
            }
        }

        /// <summary>
        /// Dataset要素の追加
        /// </summary>
        /// <param name="treeItem">TreeItem</param>
        /// <param name="dataset">追加する要素</param>
        public void AddDatasetElem(TreeItem treeItem, RTedgeXmlObj.Dataset dataset)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;

            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                if (serviceItem == null)
                {
                    // File-level datasets are appended straight to the entry's eciData.Datasets;
                    // service datasets go through AddServiceDataset with the service position.
                    this.eciList[listNo].eciData.Datasets.Add(dataset);
                }
                else
                {
                    this.eciList[listNo].AddServiceDataset(serviceItem.Index, dataset);
                }
            }
        }

        /// <summary>
        /// Service要素の追加
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        /// <param name="service">追加する要素</param>
        public void AddService(string filename, RTedgeXmlObj.Service service)
        {
            // Keyed by file path rather than a tree node, since services sit directly under a
            // file; a path matching no entry adds nothing.
            int idx = this.eciList.FindIndex(eciFile => (eciFile.eciFileName == filename));
            if (0 <= idx)
            {
                this.eciList[idx].AddService(service);
            }
        }
        #endregion

        #region 検索系
        /// <summary>
        /// ファイルパスをキーに、ECIファイル情報管理変数リストからデータを取得する
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        /// <returns>ECIファイル情報管理変数</returns>
        public EciFileMgmt SearchEciFileMgmt(string filename)
        {
            EciFileMgmt ret = null;
            int idx = -1;

            // Exact path comparison; the first matching entry is returned, or null when there is
            // none.
            idx = eciList.FindIndex(eciFile => (eciFile.eciFileName == filename));
            if (0 <= idx)
            {
                ret = eciList[idx];
            }
            return ret;
        }

        /// <summary>
        /// ファイルパスをキーに、ECIファイル情報管理変数リストのインデックスを取得する
        /// </summary>
        /// <param name="filename">ファイルパス</param>
        /// <returns>-1 or インデックス</returns>
        public int SearchEciIndex(string filename)
        {
            // String == is ordinal and case-sensitive, so only the identical path spelling
            // matches; with duplicates the first index is returned.
            return eciList.FindIndex(eciFile => (eciFile.eciFileName == filename));
        }

        /// <summary>
        /// 全てのプロジェクトの中からファイル名を検索する。
        /// </summary>
        /// <param name="name">ファイル名</param>
        /// <returns>true : 同名のファイル  false : 同名のファイルなし</returns>
        public bool SearchListForSameName(string name)
        {
            bool ret = false;

            // Only the file-name part is compared, e.g. "x.xml" matches both C:\p\x.xml and
            // D:\q\x.xml; comparison is case-sensitive. Because AddEciFile places every file in
            // the project folder, a hit means an added file of that name would share an existing
            // entry's path.
            if (eciList.FindIndex(eciFile => (System.IO.Path.GetFileName(eciFile.eciFileName) == name)) >= 0)
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 構成DATASET定義のインスタンス取得
        /// </summary>
        /// <param name="treeItem">TreeItem</param>
        /// <returns></returns>
        public RTedgeXmlObj.Dataset GetDataset(TreeItem treeItem)
        {
            // A new empty Dataset is returned when nothing matches, so callers always get an
            // object, but edits to that default are not stored anywhere.
            RTedgeXmlObj.Dataset ret = new RTedgeXmlObj.Dataset();
            EciFileMgmt eciFile;

            // The switch walks up to the Dataset node: the item itself for Dataset, its parent for
            // DatasetTagRefs, its grandparent for DatasetTagRef; e.g. a TagRef at
            // Datasets[3].TagRefs[0] gives 3. Other types keep their own Index.
            int nListNo = treeItem.Index;     // Datasets or TagRef要素リストアドレス

            switch (treeItem.ItemType)
            {
                case (int)ItemType.Dataset:
                    nListNo = treeItem.Index;
                    break;
                case (int)ItemType.DatasetTagRefs:
                    nListNo = treeItem.Parent.Index;
                    break;
                case (int)ItemType.DatasetTagRef:
                    nListNo = treeItem.Parent.Parent.Index;
                    break;
            }

            // 親TreeItemがサービスか判定
            TreeItem serviceItem = treeItem.SearchService();

            eciFile = SearchEciFileMgmt(treeItem.Filename);
            if (eciFile == null)
            {
                return ret;
            }

            if (serviceItem == null)
            {
                if (nListNo < eciFile.eciData.Datasets.Count)
                {
                    ret = eciFile.eciData.Datasets[nListNo];
                }
            }
            else
            {
                // Only the service branch checks for a null Datasets list before reading its
                // Count.
                if (eciFile.eciData.Services[serviceItem.Index].Datasets != null)
                {
                    if (nListNo < eciFile.eciData.Services[serviceItem.Index].Datasets.Count)
                    {
                        ret = eciFile.eciData.Services[serviceItem.Index].Datasets[nListNo];
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// 構成SERVICE定義のインスタンス取得
        /// </summary>
        /// <param name="treeItem">TreeItem</param>
        /// <returns></returns>
        public RTedgeXmlObj.Service GetService(TreeItem treeItem)
        {
            RTedgeXmlObj.Service ret = new RTedgeXmlObj.Service();
            EciFileMgmt eciFile;

            // The switch walks up to the Service node: one level for list nodes (TagRefs,
            // Collectors, CollectorRefs, MailBoxes, TagRefsIN, TagRefsOUT), two levels for their
            // items. E.g. a TagRefIN at Services[2].TagRefs_IN[5] gives 2. A Service node keeps
            // its own Index.
            int nListNo = treeItem.Index;     // Service or TagRef要素リストアドレス

            switch (treeItem.ItemType)
            {
                case (int)ItemType.TagRefs:
                case (int)ItemType.Collectors:
                case (int)ItemType.CollectorRefs:
                case (int)ItemType.MailBoxes:
                    nListNo = treeItem.Parent.Index;
                    break;
                case (int)ItemType.TagRef:
                case (int)ItemType.Collector:
                case (int)ItemType.CollectorRef:
                case (int)ItemType.MailBox:
                    nListNo = treeItem.Parent.Parent.Index;
                    break;
                case (int)ItemType.TagRefsIN:
                case (int)ItemType.TagRefsOUT:
                    nListNo = treeItem.Parent.Index;
                    break;
                case (int)ItemType.TagRefIN:
                case (int)ItemType.TagRefOUT:
                    nListNo = treeItem.Parent.Parent.Index;
                    break;
            }

            eciFile = SearchEciFileMgmt(treeItem.Filename);
            if (eciFile == null)
            {
                return ret;
            }

            // Out of range returns the new empty Service made above, not null.
            if (nListNo < eciFile.eciData.Services.Count)
            {
                ret = eciFile.eciData.Services[nListNo];
            }

            return ret;
        }
        #endregion

        #region 削除系
        /// <summary>
        /// Clears the file-level tags when there is no Service ancestor, otherwise the tags of the
        /// service at serviceItem.Index.
        /// </summary>
        public void RemoveTags(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;

            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                if (serviceItem == null)
                {
                    this.eciList[listNo].RemoveTags();
                }
                else
                {
                    this.eciList[listNo].RemoveTags(serviceItem.Index);
                }
            }
        }

        /// <summary>
        /// The node itself is passed on, so EciFileMgmt decides from it which tag to remove.
        /// </summary>
        public void RemoveTag(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;
            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                if (serviceItem == null)
                {
                    this.eciList[listNo].RemoveTag(treeItem);
                }
                else
                {
                    this.eciList[listNo].RemoveTag(serviceItem.Index, treeItem);
                }

            }
        }

        /// <summary>
        /// Same split as RemoveTags: file-level datasets, or those of the service at
        /// serviceItem.Index.
        /// </summary>
        public void RemoveDatasets(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;
            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                if (serviceItem == null)
                {
                    this.eciList[listNo].RemoveDatasets();
                }
                else
                {
                    this.eciList[listNo].RemoveDatasets(serviceItem.Index);
                }

            }
        }

        /// <summary>
        /// The dataset node is passed on; with a service, its position picks the service's Datasets
        /// list.
        /// </summary>
        public void RemoveDataset(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;
            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                if (serviceItem == null)
                {
                    this.eciList[listNo].RemoveDataset(treeItem);
                }
                else
                {
                    this.eciList[listNo].RemoveDataset(serviceItem.Index, treeItem);
                }
            }
        }

        public void RemoveDatasetTagRefs(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;

            // The Dataset ancestor identifies whose TagRefs are cleared; with none found, nothing
            // is removed.
            TreeItem parentTreeItem = treeItem.SearchDataset();
            if (parentTreeItem != null)
            {
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    if (serviceItem == null)
                    {
                        this.eciList[listNo].RemoveDatasetTagRefs(parentTreeItem);
                    }
                    else
                    {
                        this.eciList[listNo].RemoveDatasetTagRefs(serviceItem.Index, parentTreeItem);
                    }
                }
            }
        }

        public void RemoveDatasetTagRef(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            int listNo;

            TreeItem parentTreeItem = treeItem.SearchDataset();
            if (parentTreeItem != null)
            {
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    if (serviceItem == null)
                    {
                        // The dataset is passed by its position among its siblings together with
                        // the TagRef node to remove.
                        this.eciList[listNo].RemoveDatasetTagRef(parentTreeItem.Index, treeItem);
                    }
                    else
                    {
                        this.eciList[listNo].RemoveDatasetTagRef(serviceItem.Index, parentTreeItem.Index, treeItem);
                    }
                }

            }
        }

        public void RemoveTagRefs(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            // TagRefs exist only under a service, so without a Service ancestor nothing happens.
            if (serviceItem != null)
            {
                int listNo;

                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveTagRefs(serviceItem.Index);
                }
            }
        }

        public void RemoveTagRef(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            if (serviceItem != null)
            {
                int listNo;
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    // The TagRef node is passed on so EciFileMgmt can find it within the service
                    // at serviceItem.Index.
                    this.eciList[listNo].RemoveTagRef(serviceItem.Index, treeItem);
                }
            }
        }

        public void RemoveTagRefsIN(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            // TagRefs_IN exist only under a service; no Service ancestor means no change.
            if (serviceItem != null)
            {
                int listNo;

                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveTagRefsIN(serviceItem.Index);
                }
            }
        }

        public void RemoveTagRefIN(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            if (serviceItem != null)
            {
                int listNo;
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveTagRefIN(serviceItem.Index, treeItem);
                }
            }
        }

        public void RemoveTagRefsOUT(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            // TagRefs_OUT exist only under a service; no Service ancestor means no change.
            if (serviceItem != null)
            {
                int listNo;

                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveTagRefsOUT(serviceItem.Index);
                }
            }
        }

        public void RemoveTagRefOUT(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            if (serviceItem != null)
            {
                int listNo;
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveTagRefOUT(serviceItem.Index, treeItem);
                }
            }
        }

        public void RemoveCollectors(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            // Collectors are service-only, so the Service ancestor is required.
            if (serviceItem != null)
            {
                int listNo;

                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveCollectors(serviceItem.Index);
                }
            }
        }

        public void RemoveCollector(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            if (serviceItem != null)
            {
                int listNo;
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveCollector(serviceItem.Index, treeItem);
                }
            }
        }

        public void RemoveCollectorRefs(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            // CollectorRefs are service-only, so the Service ancestor is required.
            if (serviceItem != null)
            {
                int listNo;

                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveCollectorRefs(serviceItem.Index);
                }
            }
        }

        public void RemoveCollectorRef(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            if (serviceItem != null)
            {
                int listNo;
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveCollectorRef(serviceItem.Index, treeItem);
                }
            }
        }

        public void RemoveMailboxes(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            // Mailboxes are service-only, so the Service ancestor is required.
            if (serviceItem != null)
            {
                int listNo;

                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveMailboxes(serviceItem.Index);
                }
            }
        }

        public void RemoveMailbox(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            if (serviceItem != null)
            {
                int listNo;
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    this.eciList[listNo].RemoveMailbox(serviceItem.Index, treeItem);
                }
            }
        }

        /// <summary>
        /// Services hang directly off the file, so no Service ancestor is looked up; the entry's
        /// whole Services list is cleared.
        /// </summary>
        public void RemoveServices(TreeItem treeItem)
        {
            int listNo;

            listNo = SearchEciIndex(treeItem.Filename);
            if (0 <= listNo)
            {
                this.eciList[listNo].RemoveServices();
            }
        }

        public void RemoveService(TreeItem treeItem)
        {
            TreeItem serviceItem;
            serviceItem = treeItem.SearchService();
            if (serviceItem != null)
            {
                int listNo;
                listNo = SearchEciIndex(treeItem.Filename);
                if (0 <= listNo)
                {
                    // The position removed is the node's own Index; serviceItem only has to be
                    // non-null for anything to happen.
                    this.eciList[listNo].RemoveService(treeItem.Index);
                }
            }
        }
        #endregion
        #endregion
    }

    #region ECIプロジェクトシリアライズ用クラス
    /// <summary>
    /// ECIプロジェクトファイルのシリアライズ用クラス
    /// </summary>
    public class EciProject
    {
        /// <summary>
        /// プロジェクト情報
        /// </summary>
        public Version Version;

        /// <summary>
        /// ECIファイルリスト
        /// </summary>
        public List<EciFile> EciFiles;
    }

    /// <summary>
    /// ツールバージョン情報
    /// </summary>
    [Serializable]
    public class Version
    {
        /// <summary>
        /// ツールバージョン
        /// </summary>
        [XmlAttribute("ToolVer")]
        public string ToolVer;
    }

    /// <summary>
    /// ECIファイルパス
    /// </summary>
    [Serializable]
    public class EciFile
    {
        /// <summary>
        /// ECIファイル名
        /// </summary>
        [XmlAttribute("Name")]
        public string Name;
    }
    #endregion

    #region 設定ファイル用クラス

    /// <summary>
    /// Settings file layout: an DorreNix root with one Editor element holding Path and Args.
    /// </summary>
    [XmlRoot("DorreNix")]
    public class DorreNixXML
    {
        /// <summary>
        /// Nested inside the root, this element name, not Editor's own XmlRoot, decides how the
        /// element is written.
        /// </summary>
        [XmlElement("Editor")]
        public Editor Editor;

        public DorreNixXML()
        {
            // XmlSerializer runs this constructor before reading, so a settings file without an
            // Editor element still leaves a usable Editor with empty Path and Args.
            Editor = new Editor();
        }
    }

    /// <summary>
    /// XmlRoot applies only when an Editor is serialized on its own.
    /// </summary>
    [XmlRoot("Editor")]
    public class Editor
    {
        /// <summary>
        /// Inside Editor this field named Path hides System.IO.Path, so path helpers here would
        /// need the full System.IO.Path name.
        /// </summary>
        [XmlElement("Path")]
        public string Path;

        [XmlElement("Args")]
        public string Args;

        public Editor()
        {
            // Empty strings rather than null, so a file missing Path or Args reads back as "" for
            // the absent element.
            this.Path = "";
            this.Args = "";
        }
    }

    #endregion
}

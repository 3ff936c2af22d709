/*
 * Gathers the program's shared constants and lookup tables into one static class. A toolbar key is
 * built by OR-ing one window state (INI 0, PROJ 0x1000, FILE 0x2000) with at most one tab code
 * from 1 to 4, and ButtonVisibilityDic maps each of its eleven keys to the buttons shown; for
 * example STATE_PROJ | MASK_SELECTED_PER is 0x1000 | 3 = 0x1003. Only INI alone is a key, INI with
 * a tab code is not, and reading an absent key through the dictionary indexer throws
 * KeyNotFoundException. ErrorMsg maps ErrorCode values to composite format strings: the four plain
 * input-error templates use {0} and {1}, NUM_OUT_OF_RANGE adds {2}, the cross-reference ones use
 * only {0}, and NOT_SATISFIED_SRVDEP has no placeholder. The nested classes add tree labels,
 * property enums and tab indexes, the element-kind enum and the external editor settings.
 */
using System.Collections.Generic;

namespace DorreNix
{
	/// <summary>
	/// The state and tab constants must stay declared above ButtonVisibilityDic. Static fields
	/// initialize in textual order, so moving the dictionary above them would read zeros and add
	/// key 0 twice.
	/// </summary>
	public static class Define
    {
        /// <summary>
        /// ファイルの拡張子
        /// </summary>
        public static string FILE_EXT_000 = "*.xml";

        /// <summary>
        /// ファイルのフィルタ情報
        /// </summary>
        public static string FILE_FILTER_000 = @"ecipackファイル|*.ecipack";

        /// <summary>
        /// メインウィンドウのステータス
        /// </summary>
        public static readonly int STATE_INI = 0b_0000_0000_0000;
        /// <summary>
        /// The state bits sit at bit 12 and above, clear of the tab values in the low bits. PROJ is
        /// 0x1000 and FILE is 0x2000.
        /// </summary>
        public static readonly int STATE_PROJ = 0b_0001_0000_0000_0000;        // プロジェクトオープン
        /// <summary>
        /// As separate bits, STATE_PROJ | STATE_FILE would be 0x3000, which is not a key in
        /// ButtonVisibilityDic. MASK_STATE, derived next, is ~(0x1000 - 1) = ~0x0FFF, so AND-ing a
        /// key with it keeps bit 12 and up: 0x2003 &amp; MASK_STATE gives 0x2000, which is
        /// STATE_FILE. Across the dictionary, FILE rows hide AddFile, AddNewFile, AddExistingFile
        /// and Export, which PROJ rows show, and every other flag matches tab for tab. These
        /// constants are static readonly, not const, so they cannot serve as switch case labels;
        /// compare them with == instead.
        /// </summary>
        public static readonly int STATE_FILE = 0b_0010_0000_0000_0000;         // ファイルオープン

        /// <summary>
        /// ステータスのマスク
        /// </summary>
        public static readonly int MASK_STATE = ~(STATE_PROJ - 1);

        /// <summary>
        /// 選択されているタブのマスク
        /// </summary>
        public static readonly int MASK_SELECTED_ECI = 0b_001;
        /// <summary>
        /// The tab codes are plain numbers from 1 to 4 in the low three bits, not one bit each. The
        /// tab part of a key is key &amp; ~MASK_STATE, that is key &amp; 0x0FFF; for 0x1002 that is
        /// 2. With this tab the toolbar shows AddElement but hides RemoveElement, RenameElement,
        /// UpRow, DownRow and both sorts.
        /// </summary>
        public static readonly int MASK_SELECTED_RTEDGE = 0b_010;
        /// <summary>
        /// 0b011 equals ECI | RTEDGE, so a test such as (key &amp; MASK_SELECTED_ECI) != 0 is also
        /// true for this tab; compare the whole tab part for equality instead. Its rows show
        /// AddElement and RemoveElement and hide RenameElement, the row moves and the sorts.
        /// </summary>
        public static readonly int MASK_SELECTED_PER = 0b_011;
        /// <summary>
        /// At 4 this is the highest tab code and still below 0x1000, so it never reaches the state
        /// bits. Its rows show exactly the same buttons as the ECI rows in the same state. Every
        /// tab row shows BootOrder and StartupEditor, which no bare-state row shows.
        /// </summary>
        public static readonly int MASK_SELECTED_CHL = 0b_100;

        /// <summary>
        /// サービス名の長さ（byte数）
        /// </summary>
        public static readonly int DEF_EG_MAX_SERVICENAME = 24;

        /// <summary>
        /// 共通サービス名
        /// </summary>
        public static string COMMON_SERVICE_NAME = "*";

        /// <summary>
        /// 表示するツールボタンの管理
        /// </summary>
        public static readonly Dictionary<int, ButtonVisibility> ButtonVisibilityDic = new Dictionary<int, ButtonVisibility>(){
            {STATE_INI, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = false,
                AddNewFile = false,
                AddExistingFile = false,
                SaveAll = false,
                Export = false,
                Import = true,
                Exit = true,
                AddElement = false,
                RemoveElement = false,
                RenameElement = false,
                UpRow = false,
                DownRow = false,
                AscSort = false,
                DesSort = false,
                ErrorCheck = false,
                BootOrder = false,
                StartupEditor = false,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_PROJ, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = true,
                AddNewFile = true,
                AddExistingFile = true,
                SaveAll = true,
                Export = true,
                Import = true,
                Exit = true,
                AddElement = false,
                RemoveElement = false,
                RenameElement = false,
                UpRow = false,
                DownRow = false,
                AscSort = false,
                DesSort = false,
                ErrorCheck = true,
                BootOrder = false,
                StartupEditor = false,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_PROJ | MASK_SELECTED_ECI, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = true,
                AddNewFile = true,
                AddExistingFile = true, 
                SaveAll = true,
                Export = true,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = true,
                RenameElement = true,
                UpRow = true,
                DownRow = true,
                AscSort = true,
                DesSort = true,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_PROJ | MASK_SELECTED_RTEDGE, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = true,
                AddNewFile = true,
                AddExistingFile = true,
                SaveAll = true,
                Export = true,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = false,
                RenameElement = false,
                UpRow = false,
                DownRow = false,
                AscSort = false,
                DesSort = false,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_PROJ | MASK_SELECTED_PER, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = true,
                AddNewFile = true,
                AddExistingFile = true,
                SaveAll = true,
                Export = true,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = true,
                RenameElement = false,
                UpRow = false,
                DownRow = false,
                AscSort = false,
                DesSort = false,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_PROJ | MASK_SELECTED_CHL, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = true,
                AddNewFile = true,
                AddExistingFile = true,
                SaveAll = true,
                Export = true,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = true,
                RenameElement = true,
                UpRow = true,
                DownRow = true,
                AscSort = true,
                DesSort = true,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_FILE, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = false,
                AddNewFile = false,
                AddExistingFile = false,
                SaveAll = true,
                Export = false,
                Import = true,
                Exit = true,
                AddElement = false,
                RemoveElement = false,
                RenameElement = false,
                UpRow = false,
                DownRow = false,
                AscSort = false,
                DesSort = false,
                ErrorCheck = true,
                BootOrder = false,
                StartupEditor = false,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_FILE | MASK_SELECTED_ECI, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = false,
                AddNewFile = false,
                AddExistingFile = false, 
                SaveAll = true,
                Export = false,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = true,
                RenameElement = true,
                UpRow = true,
                DownRow = true,
                AscSort = true,
                DesSort = true,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_FILE | MASK_SELECTED_RTEDGE, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = false,
                AddNewFile = false,
                AddExistingFile = false,
                SaveAll = true,
                Export = false,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = false,
                RenameElement = false,
                UpRow = false,
                DownRow = false,
                AscSort = false,
                DesSort = false,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_FILE | MASK_SELECTED_PER, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = false,
                AddNewFile = false,
                AddExistingFile = false,
                SaveAll = true,
                Export = false,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = true,
                RenameElement = false,
                UpRow = false,
                DownRow = false,
                AscSort = false,
                DesSort = false,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }},
            {STATE_FILE | MASK_SELECTED_CHL, new ButtonVisibility(){
                Create = true,
                CreateNewProject = true,
                CreateNewFile = true,
                Open = true,
                OpenProject = true,
                OpenFile = true,
                AddFile = false,
                AddNewFile = false,
                AddExistingFile = false,
                SaveAll = true,
                Export = false,
                Import = true,
                Exit = true,
                AddElement = true,
                RemoveElement = true,
                RenameElement = true,
                UpRow = true,
                DownRow = true,
                AscSort = true,
                DesSort = true,
                ErrorCheck = true,
                BootOrder = true,
                StartupEditor = true,
                Setting = true,
                SettingEditor = true,
                Version = true
            }}
        };

        /// <summary>
        /// ITEM_NAME_006 and ITEM_NAME_008 hold the same text, so a lookup by this text alone
        /// cannot tell the two nodes apart.
        /// </summary>
        public static class TreeView
        {
            /// <summary>
            /// The suffix numbers step by two and belong only to the names; nothing in Define ties
            /// them to the enum values or tab indexes elsewhere.
            /// </summary>
            public static readonly string ITEM_NAME_002 = "Tags";
            public static readonly string ITEM_NAME_004 = "Datasets";
            public static readonly string ITEM_NAME_006 = "TagRefs";
            public static readonly string ITEM_NAME_008 = "TagRefs";
            /// <summary>
            /// A prefix match on "TagRefs" would hit ITEM_NAME_006, 008, 010 and 012 alike; only an
            /// exact comparison separates 010 and 012 from the rest.
            /// </summary>
            public static readonly string ITEM_NAME_010 = "TagRefs_IN";
            public static readonly string ITEM_NAME_012 = "TagRefs_OUT";
            public static readonly string ITEM_NAME_014 = "Collectors";
            public static readonly string ITEM_NAME_016 = "CollectorRefs";
            /// <summary>
            /// "MailBoxes" has a capital B, while AddElemType spells Mailbox; ordinal comparisons
            /// treat the two spellings as different text.
            /// </summary>
            public static readonly string ITEM_NAME_018 = "MailBoxes";
            public static readonly string ITEM_NAME_020 = "Services";
        }

        /// <summary>
        /// Inside this class the name Boolean resolves to the nested enum below, not
        /// System.Boolean, so code here that needs the built-in type must write bool.
        /// </summary>
        public static class PropertyWindow
        {
            /// <summary>
            /// False is 0 and True is 1, the same numbers Convert.ToInt32 returns for false and
            /// true, so (Boolean)Convert.ToInt32(true) gives Boolean.True.
            /// </summary>
            public enum Boolean
            {
                /// <summary>
                /// Being 0, False is also default(Boolean), so an unset field or array slot of this
                /// enum reads as False.
                /// </summary>
                False = 0,
                /// <summary>
                /// True takes 1 because an unvalued member is one more than the one before; casting
                /// any other int, such as 2, gives a value that is neither member and prints as
                /// "2".
                /// </summary>
                True
            }
            /// <summary>
            /// 連結の定義可否
            /// </summary>
            public enum Enable
            {
                /// <summary>
                /// Enable carries the same 0 and 1 as Boolean but is a distinct type, so moving a
                /// value between the two needs an explicit cast.
                /// </summary>
                False = 0,
                /// <summary>
                /// Enum.Parse(typeof(Enable), "True") returns this member; the parse is
                /// case-sensitive unless ignoreCase is passed.
                /// </summary>
                True
            }

            /// <summary>
            /// Numbering starts at 1, so 0 matches no tag type.
            /// </summary>
            public enum TagType
            {
                /// <summary>
                /// Each later member takes the next number: SByte 2, Byte 3, Int16 4, UInt16 5,
                /// Int32 6, UInt32 7, Int64 8, UInt64 9, Float 10, Double 11.
                /// </summary>
                Boolean = 1,
                SByte,
                Byte,
                Int16,
                UInt16,
                /// <summary>
                /// Adding or reordering a member above this point shifts every later number, so
                /// Int32 would no longer be 6 wherever that number was stored or compared.
                /// </summary>
                Int32,
                UInt32,
                Int64,
                UInt64,
                /// <summary>
                /// Enum.IsDefined(typeof(TagType), 12) is false, since Double at 11 is the last
                /// member.
                /// </summary>
                Float,
                Double
            }

            /// <summary>
            /// -1 means no property tab is shown. The others run 0 through 6.
            /// </summary>
            public static readonly int Tab_None = -1;
            /// <summary>
            /// These indexes do not line up with AddElemType in Edit: Tab_TagRef is 1 where
            /// AddElemType.Dataset is 1, and Tab_Dataset is 6 where AddElemType.Collector is 6, so
            /// casting a number from one to the other picks the wrong kind.
            /// </summary>
            public static readonly int Tab_Tag = 0;
            public static readonly int Tab_TagRef = 1;
            /// <summary>
            /// Tab_Container has no matching member in AddElemType and no label in TreeView.
            /// </summary>
            public static readonly int Tab_Container = 2;
            public static readonly int Tab_Collector = 3;
            public static readonly int Tab_CollectorRef = 4;
            public static readonly int Tab_MailBox = 5;
            /// <summary>
            /// Tab_Dataset is last at 6, even though Dataset comes before TagRef both in
            /// AddElemType and among the TreeView labels.
            /// </summary>
            public static readonly int Tab_Dataset = 6;
        }

        /// <summary>
        /// Low values (1 to 5) are per-field input errors. The 0xN0NN codes are cross-reference and
        /// duplicate checks, where the high digit groups the area: 1 for Tags, 2 for Datasets, 3
        /// for Collectors, 4 for Services.
        /// </summary>
        public static class ErrorCode
        {
            /// <summary>
            /// NONE has no entry in ErrorMsg, so it must not be looked up there.
            /// </summary>
            public static readonly int NONE = 0;

            /// <summary>
            /// nullはあり得ない
            /// </summary>
            public static readonly int NULL = 1;

            /// <summary>
            /// 半角英数字以外   
            /// </summary>
            public static readonly int EXCEPT_HWAC = 2;

            /// <summary>
            /// 数値以外 
            /// </summary>
            public static readonly int EXCEPT_NUM = 3;

            /// <summary>
            /// サイズオーバー
            /// </summary>
            public static readonly int OVER_BYTE = 4;

            /// <summary>
            /// 数値の配置が不正
            /// </summary>
            public static readonly int NUM_OUT_OF_RANGE = 5;

            /// <summary>
            /// TagsのTagによる存在しないTagRef.Name参照
            /// </summary>
            public static readonly int NOT_EXIST_TAGREF_IN_TAGS = 0x1101;

            /// <summary>
            /// TagsのTagによる存在しないTagRefIN.Name参照
            /// </summary>
            public static readonly int NOT_EXIST_TAGREFIN_IN_TAGS = 0x1201;

            /// <summary>
            /// TagsのTagによる存在しないTagRefOUT.Name参照
            /// </summary>
            public static readonly int NOT_EXIST_TAGREFOUT_IN_TAGS = 0x1301;

            /// <summary>
            /// DatasetsのDatasetによる存在しないTagRef.Name参照
            /// </summary>
            public static readonly int NOT_EXIST_DSETTAGREF_IN_TAGS = 0x2001;

            /// <summary>
            /// DatasetsのDatasetによる存在しているDataset.Name参照（重複エラー）
            /// </summary>
            public static readonly int EXIST_SAME_NAMES_IN_DSET = 0x2002;

            /// <summary>
            /// CollectorsのCollectorによる存在しているCollector.Name参照（重複エラー）
            /// </summary>
            public static readonly int EXIST_SAME_NAMES_IN_COLL = 0x3002;

            /// <summary>
            /// ServicesによるServices参照時に存在しているService.Name（重複エラー）
            /// </summary>
            public static readonly int EXIST_SAME_NAMES_IN_SRV = 0x4002;

            /// <summary>
            /// CollectorsのCollectorによる存在しないDataset.Name参照
            /// </summary>
            public static readonly int NOT_EXIST_COLLDSET_IN_DSETS = 0x3001;

            /// <summary>
            /// CollectorRefsのCollectorRefによる存在しないCollector.Name参照
            /// </summary>
            public static readonly int NOT_EXIST_COLLREF_IN_COLLREFS = 0x3201;

            /// <summary>
            /// Service.Dependentによる存在しないService参照
            /// </summary>
            public static readonly int NOT_EXIST_DEP_IN_SRVS = 0x4001;

            /// <summary>
            /// Service.Dependentによる存在しないService参照(コンテナ起動の依存関係が不正)
            /// </summary>
            public static readonly int NOT_SATISFIED_SRVDEP = 0x4010;
        }


        /// <summary>
        /// エラーメッセージを生成する時に[ServiceName]を入れるとここで生成される
        /// </summary>
        public static Dictionary<int, string> ErrorMsg = new Dictionary<int, string>()
        {
            {ErrorCode.NULL, "[{0}]{1}が未定義です。"},
            {ErrorCode.EXCEPT_HWAC, "[{0}]{1}に使用できない文字が含まれています。半角英数字で設定してください。"},
            {ErrorCode.OVER_BYTE, "[{0}]{1}がサイズオーバーです。文字数を調節してください。"},
            {ErrorCode.EXCEPT_NUM, "[{0}]{1}に使用できない文字が含まれています。数値を設定してください。"},
            {ErrorCode.NUM_OUT_OF_RANGE, "[{0}]{1}が範囲外です。設定範囲:{2}"},
            {ErrorCode.NOT_EXIST_TAGREF_IN_TAGS, "{0}というTagは存在しません。TagRefのNameを見直してください。"},
            {ErrorCode.NOT_EXIST_TAGREFIN_IN_TAGS, "{0}というTagは存在しません。TagRef_INのNameを見直してください。"},
            {ErrorCode.NOT_EXIST_TAGREFOUT_IN_TAGS, "{0}というTagは存在しません。TagRef_OUTのNameを見直してください。"},
            {ErrorCode.NOT_EXIST_DSETTAGREF_IN_TAGS, "{0}というTagは存在しません。TagRefのNameを見直してください。"},
            {ErrorCode.EXIST_SAME_NAMES_IN_DSET, "{0}というDatasetの名前が重複しています。Datasetの重複定義はできません。"},
            {ErrorCode.EXIST_SAME_NAMES_IN_COLL, "{0}というCollectorの名前が重複しています。Collectorの重複定義はできません。"},
            {ErrorCode.EXIST_SAME_NAMES_IN_SRV, "{0}というServiceの名前が重複しています。Serviceの重複定義はできません。"},
            {ErrorCode.NOT_EXIST_COLLDSET_IN_DSETS, "{0}というDatasetは存在しません。DatasetのNameを見直してください。"},
            {ErrorCode.NOT_EXIST_COLLREF_IN_COLLREFS, "{0}というCollectorは存在しません。CollectorRefのNameを見直してください。"},
            {ErrorCode.NOT_EXIST_DEP_IN_SRVS, "{0}というServiceは存在しません。Dependentを見直してください。"},
            {ErrorCode.NOT_SATISFIED_SRVDEP, "コンテナ起動の依存関係が不正です。Dependentを見直してください。"}
        };


        /// <summary>
        /// 追加する要素の種類
        /// </summary>
        public static class Edit
        {
            /// <summary>
            /// The order matters wherever these values are stored or compared as numbers. Tag is 0
            /// and Service is 9.
            /// </summary>
            public enum AddElemType
            {
                /// <summary>
                /// Being 0, Tag is also default(AddElemType), so an unset value of this type reads
                /// as Tag rather than as no kind at all.
                /// </summary>
                Tag = 0,
                Dataset,
                /// <summary>
                /// DatasetTagRef is 2, between Dataset at 1 and TagRef at 3, so the three TagRef
                /// kinds take 3, 4 and 5.
                /// </summary>
                DatasetTagRef,
                TagRef,
                /// <summary>
                /// Enum.Parse on the tree labels fails here: "TagRefs_IN" is not the member name
                /// TagRefIN, so tree text cannot be turned into an element kind by parsing alone.
                /// </summary>
                TagRefIN,
                TagRefOUT,
                Collector,
                CollectorRef,
                /// <summary>
                /// Mailbox, at 8, has a lowercase b, unlike Tab_MailBox and the "MailBoxes" label,
                /// so a case-sensitive Enum.Parse of "MailBox" throws.
                /// </summary>
                Mailbox,
                /// <summary>
                /// Service has no Tab_ index in PropertyWindow, whose indexes stop at Tab_Dataset.
                /// </summary>
                Service
            }
        }

        /// <summary>
        /// Settings for launching an external text editor on a file.
        /// </summary>
        public static class Editor
        {
            /// <summary>
            /// 設定ファイルの名称
            /// </summary>
            public static readonly string CONFIG_NAME = @"EgXmlEditor.xml";

            /// <summary>
            /// デフォルトの起動パス
            /// </summary>
            public static readonly string DEFAULT_EDITOR_PATH = @"C:\WINDOWS\system32\notepad.exe";

            /// <summary>
            /// デフォルトの起動パスの引数
            /// </summary>
            public static readonly string DEFAULT_EDITOR_ARGS = @"";

            /// <summary>
            /// ファイル入力パス置き換え用文字
            /// </summary>
            public static readonly string REPLACE_PATH = @"$filepath";

            /// <summary>
            /// 引数の置き換え用文字をファイルパスに置き換える
            /// </summary>
            /// <param name="args"></param>
            /// <param name="path"></param>
            /// <returns></returns>
            public static string ReplaceArguments(string args, string path)
            {
                // Every occurrence of "$filepath" is replaced, case-sensitively. For example, "-n
                // $filepath" with "C:\a.xml" gives "-n C:\a.xml". A null args value throws.
                return args.Replace(REPLACE_PATH, path);
            }
        }
    }
}

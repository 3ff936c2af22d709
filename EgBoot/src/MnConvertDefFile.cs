/*
 * Turns parsed XML definition data into runtime objects through the EGAPI field: it sets up the
 * tag table and system limits, creates tags and datasets, launches or waits for services, and
 * mails each service its tag references, collectors, mailboxes and messages. InitEgBootXml sets
 * the RTCD, tag table size, system limits and log mailbox. ConvertEgBootXml2Obj or a
 * ConvertXml2Obj overload then creates global tags and datasets before handing the Service list to
 * AttachServices. LinkTagTbl is filled as tags are created and consulted when references are sent,
 * so a tag's link entry exists only once the tag has been created. BootingSet, a wait list of
 * InitWait entries and each service's State2Depend tag decide when a service with dependencies may
 * start, and ServiceWaitFlag chooses between starting services one after another or on pool
 * threads.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using RTedge;
using RTedgeXmlObj;
using EGFunctionForManager;

namespace EgBoot
{
    /// <summary>
    /// Holds state shared by all the Attach methods: tag values read from XML, the link-tag table,
    /// the names being booted and the pending tag triggers. When ServiceWaitFlag is 0,
    /// AttachServices runs AttachService on pool threads, so the same instance is used by several
    /// threads at once.
    /// </summary>
    public class MnConvertDefFile
    {
        /// <summary>
        /// Used as the log source in every _PrintSysLog call and as the sender name in every
        /// EgMailboxSendSC call; InitEgBootXml also finds its own Service entry by this name.
        /// </summary>
        public static readonly string CORE_SERVICE_NAME = "EgBoot";

        /// <summary>
        /// Default file name, combined with the application's startup folder in InitEgBootXml
        /// unless an EgSysDef= argument gives another path.
        /// </summary>
        public static readonly string EGSYSDEF_FILE_NAME = "EgSysDef.xml";

        /// <summary>
        /// In seconds: multiplied by 1000 for _waitTime_ms, and used by AttachService as the boot
        /// wait when a Service has no Timeout.
        /// </summary>
        public static readonly UInt32 SERVICE_INIT_WAIT_TIME = 30;

        public static readonly Byte NOT_USE_TRIGGER = 0xFF;

        /// <summary>
        /// Value the SERVICE.&lt;name&gt;.State2Depend tag must hold for IsExistContainer to treat
        /// that service as ready for the services that depend on it.
        /// </summary>
        public static readonly Byte SERVICE_STATE_2_DEPEND_INITEND = 0x10;

        /// <summary>
        /// Filled by EgMailboxCreate in InitEgBootXml when the log mailbox is created.
        /// </summary>
        public edge_API.RTCDMEMINFO m_LogMBoxInfo;
        //サービス状態保存用
        public ObjList<TagVal> TagVals;             //全てのタグ情報
        /// <summary>
        /// Names seen by ReadXmlFile; the result of Add decides whether a tag is new (appended to
        /// TagVals) or a repeat (its stored value overwritten).
        /// </summary>
        public StrHashSet TagExistNames;                 //全てのタグ情報HashSet
        /// <summary>
        /// Names of services this instance is launching. AttachService adds a name before creating
        /// the process and removes it when it returns, and IsExistContainer removes it once the
        /// service reports init end. GetTargetFromXml and GetTargetFromWaitList read it to hold
        /// dependents back.
        /// </summary>
        public StrHashSet BootingSet;

        /// <summary>
        /// Tag triggers gathered per service by AttachService; AttachServiceTagTrigger later sends
        /// the ones whose tags exist and marks them as sent.
        /// </summary>
        public ObjList<TagTriggerInfo> ListTagTriggers;
        
        private edge_API EGAPI;

        //リンクタグ情報格納
        public LinkTag LinkTagTbl = new LinkTag();
        public object LinkTagDicLock = new object();

        /// <summary>
        /// 30 s × 1000 = 30000 ms; with _sleepTime at 50, GetTargetContainer polls the wait list up
        /// to 30000 / 50 = 600 times.
        /// </summary>
        public int _waitTime_ms = (int)SERVICE_INIT_WAIT_TIME * 1000;
        /// <summary>
        /// Poll interval in milliseconds, used both for the service boot wait and for the
        /// dependency wait.
        /// </summary>
        public int _sleepTime = 50;

        //global用lock
        private object _Lock_TagAdd = new object();
        /// <summary>
        /// Set from the WaitF= argument in InitEgBootXml. Nonzero makes AttachServices run
        /// AttachService inline, one service at a time; 0 starts each on a pool thread without
        /// waiting for it.
        /// </summary>
        public UInt32 ServiceWaitFlag = 0;

        /// <summary>
        /// One tag's definition as text, as kept in TagVals by ReadXmlFile.
        /// </summary>
        public class TagVal
        {
            public string Name;
            public string Type;
            public string Value;
            public string InitGroup;

            public TagVal()
            {
                Name = ""; Type = ""; Value = ""; InitGroup = "";
            }

            public TagVal(string _name, string _type, string _value, string _initGroup)
            {
                Name = _name; Type = _type; Value = _value; InitGroup = _initGroup;
            }
        }

        /** <summary>リンクタグ内容保存用クラス</summary> */
        public class LinkTagDetail
        {
            /// <summary>
            /// Name to use in place of the referenced tag.
            /// </summary>
            public string TagName;

            /// <summary>
            /// Service the entry applies to. AttachTag stores the creating service's name here, so
            /// tags created with an empty sender give entries with an empty name, which
            /// GetLinkTagName can return to any service that has no entry of its own.
            /// </summary>
            public string ServiceName;

            /// <summary>コンストラクタ</summary>
            public LinkTagDetail()
            {
                TagName = string.Empty;
                ServiceName = string.Empty;
            }

            /// <summary>コンストラクタ</summary>
            /// <param name="stTagName">宛先のタグ名</param>
            /// <param name="stServiceName">宛先のサービス名</param>
            public LinkTagDetail(string stTagName, string stServiceName)
            {
                TagName = stTagName;
                ServiceName = stServiceName;
            }
        }

        /// <summary>
        /// Maps a tag's hash code, read through the tag's "Hash" property, to the link names
        /// recorded for it by AttachTag, one list per hash in insertion order.
        /// </summary>
        public class LinkTag
        {
            /// <summary>
            /// The lists inside are plain List&lt;T&gt;; AddLinkTag and the copy taken in
            /// GetLinkTagName guard them with _lock.
            /// </summary>
            public ConcurrentDictionary<UInt64, List<LinkTagDetail>> dic;

            private readonly object _lock = new object();

            /// <summary>リンクタグ用クラスコンストラクタ</summary>
            public LinkTag()
            {
                dic = new ConcurrentDictionary<UInt64, List<LinkTagDetail>>();
            }

            /// <summary>サービスにより使用する名称を取得</summary>
            /// <param name="hash">指定タグHashCode</param>
            /// <param name="stServiceName">サービス名</param>
            /// <returns>対象サービスに対応した名称 未設定の場合はリンクタグリストの先頭</returns>
            public string GetLinkTagName(UInt64 hash, string stServiceName)
            {
                try
                {
                    // Example: entries added as [A with service "", B with "S1", C with ""] are
                    // searched as C, B, A. For "S1", C becomes the fallback and then B matches, so
                    // B is returned; for "S2" nothing matches and C is returned. With no list for
                    // the hash, or no entry with an empty service, the result is empty.
                    string fallbackName = "";
                    List<LinkTagDetail> linkTags;
                    if (dic.TryGetValue(hash, out linkTags))
                    {
                        // The search runs over a reversed copy, taken under AddLinkTag's lock, so the
                        // most recently added entries are checked first while the stored list keeps
                        // insertion order.
                        List<LinkTagDetail> tmpL;
                        lock (_lock) { tmpL = linkTags.ToList(); }
                        tmpL.Reverse();

                        foreach (LinkTagDetail detail in tmpL)
                        {
                            // 先頭があればそれを仮名称に
                            if (fallbackName.Length == 0 && detail.ServiceName.Length == 0)
                            {
                                fallbackName = detail.TagName;
                            }


                            if (detail.ServiceName == stServiceName)
                            {
                                return detail.TagName;
                            }
                        }
                    }

                    return fallbackName;
                }
                catch (System.Exception ex)
                {
                    String tracemsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", tracemsg);
                    // Callers treat an empty result as unresolved and fall back to the tag's own
                    // name.
                    return "";
                }
            }

            /// <summary>リンクタグ追加を行う</summary>
            /// <param name="hash">指定タグHashCode</param>
            /// <param name="detail">追加するリンクタグ情報</param>
            public void AddLinkTag(UInt64 hash, LinkTagDetail detail)
            {
                // The list for a hash is created on its first entry. Services may create tags on
                // several threads at once (WaitF=0), so lists change only under the lock.
                lock (_lock)
                {
                    if (!dic.ContainsKey(hash))
                    {
                        dic[hash] = new List<LinkTagDetail>();
                    }
                    dic[hash].Add(detail);
                }
            }

            /// <summary>リンクタグ情報削除を行う</summary>
            /// <param name="hash">指定タグHashCode</param>
            /// <param name="detail">削除するリンクタグ情報</param>
            /// <returns>True．削除に成功 , False．削除失敗</returns>
            public bool RemoveLinkTag(UInt64 hash, LinkTagDetail detail)
            {
                List<LinkTagDetail> linkTags;
                if (dic.TryGetValue(hash, out linkTags))
                {
                    // List.Remove uses Equals, which LinkTagDetail does not override, so only the
                    // very instance that was added is removed; a new object with the same fields
                    // returns false.
                    return linkTags.Remove(detail);
                }
                return false;
            }

            /// <summary>辞書情報削除を行う</summary>
            /// <param name="hash">指定タグHashCode</param>
            /// <returns>True．削除に成功 , False．削除失敗</returns>
            public bool RemoveKey(UInt64 hash)
            {
                List<LinkTagDetail> tmp;
                // Drops every link entry for the hash at once; false when the hash has none.
                return dic.TryRemove(hash, out tmp);
            }
        }

        /// <summary>
        /// A service held back until every name in Dependents reports init end through its
        /// State2Depend tag.
        /// </summary>
        public class InitWait
        {
            public string Name;
            public List<string> Dependents;

            public InitWait()
            {
                Name = string.Empty;
                Dependents = new List<string>();
            }

            public InitWait(Service serv)
            {
                Name = serv.Name;
                Dependents = new List<string>();
                // Dependent is split on ';', so "A;B" gives two names, each of which must be ready
                // before GetTargetFromWaitList hands the service out.
                Dependents.AddRange(serv.Dependent.Split(';').ToList());
            }
        }

        /** <summary>TAG情報型⇔RTedgeXmlObj.Tag型 変換</summary> */
        public static TagVal ToTagVal(RTedgeXmlObj.Tag tag)
        {
            // The object initialiser runs the parameterless constructor first, so Type and
            // InitGroup stay empty strings; only Name and Value are copied from the tag.
            return new TagVal { Name = tag.Name, Value = tag.Value };
        }

        /// <summary>コンストラクタ</summary>
        public MnConvertDefFile(ref edge_API egEGAPI, ref edge_API.RTCDMEMINFO LogMBoxInfo)
        {
            EGAPI = egEGAPI;
            m_LogMBoxInfo = LogMBoxInfo;
            // The collections start empty; ReadXmlFile, AttachService and AttachTag fill them over
            // the object's life.
            TagVals = new ObjList<TagVal>();
            TagExistNames = new StrHashSet();

            BootingSet = new StrHashSet();

            ListTagTriggers = new ObjList<TagTriggerInfo>();
        }  //--- <<< MnConvertDefFile() コンストラクタ

        
        /** <summary>Tag作成処理</summary>
         * <param name="stSendServiceName">呼出もと情報(アイテム名)</param>
         * <param name="Tag">タグ情報</param>
         * <returns>設定結果</returns>
         */
        public int AttachTag(string stSendServiceName, Tag Tag)
        {
            // -1 is returned if an exception occurs before a create call has returned.
            int ret = -1;
            try
            {
                object linkName = String.Empty;
                UInt16 linkFlag = 0;

                // The type text picks the create call: string types need a segment size, FIFO
                // types a record size and count, and every other type is created with its address
                // only.
                switch (egCommonFunc.SetString2TagType(Tag.Type))
                {
                    case (EGDEFINE.egTagDataType.eg_TYPE_STRING):
                    case (EGDEFINE.egTagDataType.eg_TYPE_WSTRING):
                        ret = EGAPI.EgTagCreateSegment(Tag.Name, (UInt16)egCommonFunc.SetString2TagType(Tag.Type),
                        CUtility.fStringToUshort(Tag.Size), Tag.Address, Tag.Comment, ref linkName, ref linkFlag);
                        break;

                    case (EGDEFINE.egTagDataType.eg_TYPE_FIFO8):
                    case (EGDEFINE.egTagDataType.eg_TYPE_FIFO16):
                    case (EGDEFINE.egTagDataType.eg_TYPE_FIFO32):
                    case (EGDEFINE.egTagDataType.eg_TYPE_FIFOD):
                        // FIFO tags are created from Size and RecordCount; Address is not passed.
                        ret = EGAPI.EgTagCreateFIFO(Tag.Name,
                        CUtility.fStringToUshort(Tag.Size),
                        CUtility.fStringToUshort(Tag.RecordCount),
                        false,
                        Tag.Comment, ref linkName, ref linkFlag);
                        break;

                    default:
                        ret = EGAPI.EgTagCreateSp(Tag.Name, (UInt16)egCommonFunc.SetString2TagType(Tag.Type), Tag.Address, Tag.Comment, ref linkName, ref linkFlag);
                        break;
                }

                // The initial value, the link entry and the hash lookup all depend on the create
                // status; a failed create is only logged and its status returned.
                if (ret == 0)
                {
                    //初期値設定　なぜかここ
                    if ((Tag.Value != null) && (Tag.Value.Length > 0))
                    {
                        // The value text is converted to the tag's data type first; null means the
                        // text does not fit that type, and nothing is written.
                        object value = egCommonFunc.GetTagAnyDataFromString(Tag.Value, egCommonFunc.SetString2TagType(Tag.Type));
                        if (value != null)
                        {
                            int stWriteState = 0;
                            // String types are written with EgTagWriteString and a string; all
                            // other types take the converted object.
                            switch (egCommonFunc.SetString2TagType(Tag.Type))
                            {
                                case (EGDEFINE.egTagDataType.eg_TYPE_STRING):
                                case (EGDEFINE.egTagDataType.eg_TYPE_WSTRING):
                                    stWriteState = EGAPI.EgTagWriteString(Tag.Name, (string)value);
                                    break;

                                default:
                                    stWriteState = EGAPI.EgTagWrite(Tag.Name, value);
                                    break;
                            }

                            // A failed write is only logged: the method still returns the create
                            // status 0, so AttachTags counts the tag as created.
                            if (stWriteState != 0)
                            {
                                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgTagCreate -> EgTagWrite Error. Name : {0}, state : {1}", Tag.Name, stWriteState.ToString("X8"));
                            }
                        }
                        else
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgTagCreateSp -> EgTagWrite Value is Invalid Data. Name : {0}, Value : {1}", Tag.Name, Tag.Value);
                    }

                    //リンクタグ解決用にハッシュ値とタグ名の紐づけ
                    object hashCode = null;
                    // The hash read here is the same key that AttachDSetTagRefs and the
                    // AttachServiceTagRefs methods read from a referenced tag, which is how a
                    // later reference finds this link entry.
                    if (EGAPI.EgTagGetProperty(Tag.Name, "Hash", ref hashCode) == 0)
                    {
                        ulong hash = ((edge_API.HASHCODE)hashCode).code;

                        // linkFlag and linkName are set by the create call; with a flag of 0 no
                        // link entry is stored.
                        if (linkFlag != 0)
                        {
                            // linkName holds the name returned by the create call. It is
                            // stored with the creating service's name so that service's references
                            // resolve to it.
                            LinkTagTbl.AddLinkTag(hash, new LinkTagDetail((string)linkName, stSendServiceName));
                        }
                    }
                    else
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgTagCreateSp -> EgTagGetProperty ERROR. Name : {0}, State : {1}", Tag.Name, ret.ToString("X8"));
                    }
                }
                else
                {
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgTagCreateSp ERROR. Name : {0}, State : {1}", Tag.Name, ret.ToString("X8"));
                }

                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return ret;
            }

        }

        public int AttachTags(string stSendServiceName, List<RTedgeXmlObj.Tag> Tags)
        {
            int ret = 0;
            int i = 0;
            try
            {
                foreach (RTedgeXmlObj.Tag tag in Tags)
                {
                    ret = AttachTag(stSendServiceName, tag);
                    if (ret != 0)
                    {
                        // Only EDGE_TTABLE_NOEMPTY stops the loop and is returned; any other
                        // failure has already been logged by AttachTag and is reset to 0 so the
                        // next tag is still tried.
                        if (ret == EGDEFINE.EDGE_TTABLE_NOEMPTY)
                        {
                            break;
                        }
                        else
                        {
                            ret = 0;
                        }
                    }

                    i++;
                    // Pauses 100 ms after every 1000 tags and once more at the end: 2500 tags give
                    // pauses after tags 1000 and 2000 plus the final one, and an empty list gives
                    // just the final one.
                    if (i % 1000 == 0) System.Threading.Thread.Sleep(100);
                }
                System.Threading.Thread.Sleep(100);

                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }


        /** <summary>Datasetへのタグ追加処理</summary>
         * <param name="stSendServiceName">呼出もと情報(アイテム名)</param>
         * <param name="DSetName">Dataset名</param>
         * <param name="TagRefs">タグリファレンス情報</param>
         * <returns>設定結果</returns>
         */
        public int AttachDSetTagRefs(string stSendServiceName, string DSetName, List<TagRef> TagRefs)
        {
            int ret = 0;
            try
            {
                string tagOrLink = string.Empty;
                object hashCode = null;

                foreach (RTedgeXmlObj.TagRef refTag in TagRefs)
                {
                    tagOrLink = refTag.Name;
                    // If the hash cannot be read, the reference is added under its own name.
                    ret = EGAPI.EgTagGetProperty(tagOrLink, "Hash", ref hashCode);
                    if (ret == 0)
                    {
                        edge_API.HASHCODE hash = (edge_API.HASHCODE)hashCode;

                        // Unlike the service reference methods, the link table is consulted only
                        // when it has a list for this hash, so a plain tag is added without an
                        // error line.
                        if (LinkTagTbl.dic.ContainsKey(hash.code))
                        {
                            tagOrLink = LinkTagTbl.GetLinkTagName(hash.code, stSendServiceName);
                            // A list exists but no entry matches this service and none has an
                            // empty service name, so the plain name is used.
                            if (tagOrLink.Length == 0)
                            {
                                tagOrLink = refTag.Name;
                                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgDatasetAddTag GetLinkTagName ERROR. DatasetName : {0}, TagName : {1}", DSetName, refTag.Name);
                            }
                        }
                    }

                    ret = EGAPI.EgDatasetAddTag(DSetName, tagOrLink);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgDatasetAddTag ERROR. DatasetName : {0}, TagName : {1}, LinkTag : {2}, State : 0x{3}", DSetName, refTag.Name, tagOrLink, ret.ToString("X8"));
                    }
                    else
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "OPE", "EgDatasetAddTag SUCCESS. DatasetName : {0}, TagName : {1}, LinkTag : {2}, State : 0x{3}", DSetName, refTag.Name, tagOrLink, ret.ToString("X8"));
                    }

                }
                // The returned status is that of the last EgDatasetAddTag call; earlier failures
                // are only logged.
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /** <summary>Dataset作成処理</summary>
         * <param name="stSendServiceName">呼出もと情報(アイテム名)</param>
         * <param name="DSet">Dataset情報</param>
         * <returns>設定結果</returns>
         */
        public int AttachDataset(string stSendServiceName, Dataset DSet)
        {
            int ret = 0;
            try
            {
                // The dataset has to be created before tags are added to it; on failure its
                // references are skipped and the create status is returned.
                ret = EGAPI.EgDatasetCreate(DSet.Name);
                if (ret != 0)
                {
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgDatasetCreate ERROR. Name : {0}, State : 0x{1}", DSet.Name, ret.ToString("X8"));
                    return ret;
                }

                ret = AttachDSetTagRefs(stSendServiceName, DSet.Name, DSet.TagRefs);
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        public void AttachDatasets(string stSendServiceName, List<Dataset> DSets)
        {
            try
            {
                int i = 0;
                foreach (Dataset DSet in DSets)
                {
                    AttachDataset(stSendServiceName, DSet);
                    i++;
                    // Every dataset is attempted whatever the result of the one before; the thread
                    // pauses 100 ms after each tenth.
                    if (i % 10 == 0) System.Threading.Thread.Sleep(100);
                }
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
            }
        }

        public int AttachCollectors(string stSendServiceName, List<Collector> Collectors)
        {
            int ret = 0;
            try
            {
                foreach (RTedgeXmlObj.Collector Col in Collectors)
                {
                    // Defaults when the text is missing or not an unsigned number: interval 100,
                    // priority 150, column size 2048, row size 1024, and no dataset.
                    UInt32 _interval = 100;
                    // TryParse writes 0 to the out variable on failure, so the default has to be
                    // put back afterwards.
                    if (!UInt32.TryParse(Col.Interval, out _interval)) _interval = 100;

                    int Priority = 150;
                    if ((Col.Priority != null) && (Col.Priority.Length > 0))
                    {
                        // chgStrPriority turns a band name or a plain number into an int; "200"
                        // gives 200 and becomes the byte priority, while "300" parses but falls
                        // outside a byte.
                        Priority = chgStrPriority(Col.Priority);
                    }

                    byte _priority = 150;
                    // A priority outside 0 to 255, or text chgStrPriority does not know (-1),
                    // falls back to 150.
                    if (Priority >= 0 && Priority < 256)
                        _priority = (byte)Priority;

                    UInt32 _colsize = 2048;
                    if (!UInt32.TryParse(Col.ColSize, out _colsize)) _colsize = 2048;

                    UInt32 _rowsize = 1024;
                    if (!UInt32.TryParse(Col.RowSize, out _rowsize)) _rowsize = 1024;

                    string _datasetref = "";
                    if (Col.DatasetName != null) _datasetref = Col.DatasetName;

                    // The collector is created under the calling service's name and then announced
                    // to that service's mailbox by its ASCII name; the method returns the status
                    // of the last collector processed.
                    ret = EGAPI.EgCollectorCreate(Col.Name, stSendServiceName, _interval, _priority, _colsize, _rowsize, _datasetref);
                    if (ret == 0)
                    {
                        byte[] name = Encoding.ASCII.GetBytes(Col.Name);
                        ret = EGAPI.EgMailboxSendSC(stSendServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_COLLECTOR, name);
                        if (ret != 0)
                        {
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgMailboxSend ERROR. Name : {0}, State : 0x{1}", stSendServiceName, ret.ToString("X8"));
                        }
                    }
                    else
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgCollectorCreate ERROR. Name : {0}, State : 0x{1}", Col.Name, ret.ToString("X8"));
                    }

                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        public int AttachServiceMessages(string stSendServiceName, List<RTedgeXmlObj.Message> Messages)
        {
            int ret = 0;
            try
            {
                if (Messages.Count == 0) return ret;

                // Each message is marshalled into a byte buffer of the native EGMESSAGEOBJ size
                // before it is mailed.
                UInt32 _arySize = (UInt32)Marshal.SizeOf(typeof(EGMESSAGEOBJ));
                foreach (RTedgeXmlObj.Message _message in Messages)
                {
                    EGMESSAGEOBJ msgObj = new EGMESSAGEOBJ();
                    msgObj.Name = _message.Name;
                    msgObj.No = CUtility.fStringToUint(_message.No);
                    msgObj.DestName = _message.DestName;
                    msgObj.ExecTiming = (byte)CUtility.fStringToUint(_message.ExecTiming);
                    msgObj.Timer = (byte)CUtility.fStringToUint(_message.Timer);
                    msgObj.ArgType = (byte)egCommonFunc.SetString2TagType(_message.ArgType);
                    // Size is set only for string-or-later types and for the any type; for other
                    // types it keeps its default.
                    if (msgObj.ArgType >= (byte)EGDEFINE.egTagDataType.eg_TYPE_STRING ||
                        msgObj.ArgType == (byte)EGDEFINE.egTagDataType.eg_TYPE_ANY)
                    {
                        msgObj.Size = CUtility.fStringToUint(_message.Size);
                    }
                    // The argument buffer is one byte longer than EG_MESSAGE_ARG_SIZE. Converted
                    // Args longer than this make Array.Copy throw, and the catch returns -1, so
                    // the remaining messages are not sent.
                    msgObj.Args = new Byte[EGDEFINE.EG_MESSAGE_ARG_SIZE + 1];
                    byte[] args = egCommonFunc.ConvertToByteArray(_message.Args, (EGDEFINE.egTagDataType)msgObj.ArgType);
                    Array.Copy(args, msgObj.Args, args.Length);

                    byte[] aryData = new byte[_arySize];
                    // A marshalling failure skips only this message; ret still holds that failure
                    // if it was the last message.
                    ret = egCommonFunc.fnObjToBy(msgObj, ref aryData);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceMessages ARG ERROR. Name : {0}, State : 0x{1}", _message.Name, ret.ToString("X8"));
                        continue;
                    }

                    ret = EGAPI.EgMailboxSendSC(stSendServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_MESSAGE, aryData);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceMessages ERROR. Name : {0}, State : 0x{1}", _message.Name, ret.ToString("X8"));
                    }
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        public int AttachServiceClctRefs(string stSendServiceName, List<CollectorRef> clctRefs)
        {
            int ret = 0;
            try
            {
                // Collector references are sent in list order, and the first mailbox failure stops
                // the rest and is returned.
                foreach (RTedgeXmlObj.CollectorRef clctRef in clctRefs)
                {
                    byte[] name = Encoding.ASCII.GetBytes(clctRef.Name);
                    ret = EGAPI.EgMailboxSendSC(stSendServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFCOLLECTOR, name);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceClctRefs ERROR. Name : {0}, State : 0x{1}", clctRef.Name, ret.ToString("X8"));
                        break;
                    }
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Sends each referenced tag to the service's mailbox under the name that service should
        /// use: its own link name from LinkTagTbl, else an empty-service fallback, else the tag's
        /// own name. The first send failure stops the loop and is returned.
        /// </summary>
        public int AttachServiceTagRefs(string stSendServiceName, List<TagRef> tagRefs)
        {
            int ret = 0;
            try
            {
                string tagOrLink = string.Empty;
                object hashCode = null;

                int i = 0;
                foreach (RTedgeXmlObj.TagRef _tagRef in tagRefs)
                {
                    tagOrLink = _tagRef.Name;
                    // Unlike AttachDSetTagRefs, GetLinkTagName is called for every tag whose hash
                    // can be read, so a tag with no link entry gets an empty result, is sent under
                    // its own name and also produces the error line below.
                    ret = EGAPI.EgTagGetProperty(tagOrLink, "Hash", ref hashCode);
                    if (ret == 0)
                    {
                        edge_API.HASHCODE hash = (edge_API.HASHCODE)hashCode;
                        tagOrLink = LinkTagTbl.GetLinkTagName(hash.code, stSendServiceName);
                        if (tagOrLink.Length == 0)
                        {
                            tagOrLink = _tagRef.Name;
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagRefs GetLinkTagName ERROR. TagName : {0}", _tagRef.Name);
                        }
                    }

                    // The name travels as ASCII bytes; characters outside ASCII become '?' in the
                    // message.
                    byte[] name = Encoding.ASCII.GetBytes(tagOrLink);
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "DBG", "AttachServiceTagRefs. ServeName : {0}, TagRefName : {1}", stSendServiceName, tagOrLink);
                    ret = EGAPI.EgMailboxSendSC(stSendServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFTAG, name);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagRefs ERROR. Name : {0}, State : 0x{1}", tagOrLink, ret.ToString("X8"));
                        break;
                    }
                    i++;
                    // Pauses 100 ms after every hundred references sent.
                    if (i % 100 == 0) System.Threading.Thread.Sleep(100);
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Same resolution and stopping rule as AttachServiceTagRefs, applied to the TagRefs_OUT
        /// list and announced with the ADD_REFTAG_OUT signal.
        /// </summary>
        public int AttachServiceTagRefs_OUT(string stSendServiceName, List<TagRef> tagRefs)
        {
            int ret = 0;
            try
            {
                string tagOrLink = string.Empty;
                object hashCode = null;

                int i = 0;
                foreach (RTedgeXmlObj.TagRef _tagRef in tagRefs)
                {
                    tagOrLink = _tagRef.Name;
                    ret = EGAPI.EgTagGetProperty(tagOrLink, "Hash", ref hashCode);
                    if (ret == 0)
                    {
                        edge_API.HASHCODE hash = (edge_API.HASHCODE)hashCode;
                        tagOrLink = LinkTagTbl.GetLinkTagName(hash.code, stSendServiceName);
                        if (tagOrLink.Length == 0)
                        {
                            tagOrLink = _tagRef.Name;
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagRefs_OUT GetLinkTagName ERROR. TagName : {0}", _tagRef.Name);
                        }
                    }

                    byte[] name = Encoding.ASCII.GetBytes(tagOrLink);
                    ret = EGAPI.EgMailboxSendSC(stSendServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFTAG_OUT, name);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagRefs_OUT ERROR. Name : {0}, State : 0x{1}", tagOrLink, ret.ToString("X8"));
                        break;
                    }
                    i++;
                    if (i % 100 == 0) System.Threading.Thread.Sleep(100);
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Same as AttachServiceTagRefs for the TagRefs_IN list, sent with the ADD_REFTAG_IN
        /// signal; its error line also names the target mailbox.
        /// </summary>
        public int AttachServiceTagRefs_IN(string stSendServiceName, List<TagRef> tagRefs)
        {
            int ret = 0;
            try
            {
                string tagOrLink = string.Empty;
                object hashCode = null;

                int i = 0;
                foreach (RTedgeXmlObj.TagRef _tagRef in tagRefs)
                {
                    tagOrLink = _tagRef.Name;

                    ret = EGAPI.EgTagGetProperty(tagOrLink, "Hash", ref hashCode);
                    if (ret == 0)
                    {
                        edge_API.HASHCODE hash = (edge_API.HASHCODE)hashCode;
                        tagOrLink = LinkTagTbl.GetLinkTagName(hash.code, stSendServiceName);
                        if (tagOrLink.Length == 0)
                        {
                            tagOrLink = _tagRef.Name;
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagRefs_IN GetLinkTagName ERROR. TagName : {0}", _tagRef.Name);
                        }
                    }

                    byte[] name = Encoding.ASCII.GetBytes(tagOrLink);
                    ret = EGAPI.EgMailboxSendSC(stSendServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_REFTAG_IN, name);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagRefs_IN ERROR. Name : {0}, Mbox{1} : State : 0x{2}", tagOrLink, stSendServiceName, ret.ToString("X8"));
                        break;
                    }
                    i++;
                    if (i % 100 == 0) System.Threading.Thread.Sleep(100);
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Mailbox definitions are marshalled into EGWMAILBOXINFO and mailed one by one; a
        /// marshalling or send failure is logged and the next mailbox is still tried.
        /// </summary>
        public int AttachServiceMailBoxes(string stSendServiceName, List<MailBox> mailBoxes)
        {
            int ret = 0;
            try
            {
                foreach (RTedgeXmlObj.MailBox _mailBox in mailBoxes)
                {
                    // 送信引数に設定
                    EGDEFINE.EGWMAILBOXINFO mailboxInfo = new EGDEFINE.EGWMAILBOXINFO();
                    mailboxInfo.MailBoxName = _mailBox.Name;
                    mailboxInfo.dwColSize = CUtility.fStringToUint(_mailBox.ColSize);
                    mailboxInfo.dwRowSize = CUtility.fStringToUint(_mailBox.RowSize);

                    byte[] aryData = new byte[Marshal.SizeOf(typeof(EGDEFINE.EGWMAILBOXINFO))];
                    ret = egCommonFunc.fnObjToBy(mailboxInfo, ref aryData);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceMailBoxes ARG ERROR. Name : {0}, State : 0x{1}", _mailBox.Name, ret.ToString("X8"));
                        continue;
                    }

                    ret = EGAPI.EgMailboxSendSC(stSendServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_MAILBOX,
                    aryData);
                    if (ret != 0)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceMailBoxes ERROR. Name : {0}, State : 0x{1}", _mailBox.Name, ret.ToString("X8"));
                    }
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Records the service name and its distinct trigger tag names, each marked as not yet
        /// sent; nothing is mailed here.
        /// </summary>
        public int EntryTagTriggerInfos(string stSendServiceName, List<TagTrigger> tagTriggers, ref TagTriggerInfo tagTrigInfo)
        {
            int ret = 0;
            try
            {
                string stTgName = string.Empty;
                bool bDetectedChk = false;
                int currentCount = 0;

                tagTrigInfo.ServiceName = stSendServiceName;

                foreach (RTedgeXmlObj.TagTrigger TgTrig in tagTriggers)
                {
                    stTgName = TgTrig.Name;
                    // A name is skipped when it matches any earlier entry of the input list, so
                    // ["A","B","A"] adds A and B once each.
                    for (int i = 0; i < currentCount; i++)
                    {
                        if (stTgName.Equals(tagTriggers[i].Name))
                        {
                            bDetectedChk = true;
                            break;
                        }
                    }
                    currentCount++;

                    if (bDetectedChk)
                    {
                        bDetectedChk = false;
                        continue;
                    }
                    else
                    {
                        tagTrigInfo.TagTriggers.Add(new Tuple<string, bool>(stTgName, false));
                    }
                }
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Sends every pending trigger in ListTagTriggers whose tag exists, then marks it as sent
        /// so later calls do not send it again. A missing tag stays pending and is logged only when
        /// terminal is true, so the method can be called repeatedly and then once more as a final
        /// terminal pass.
        /// </summary>
        public int AttachServiceTagTrigger(bool terminal)
        {
            int ret = 0;
            try
            {
                string stTgName = string.Empty;
                object hashCode = null;
                bool bToBeAttached = false;
                int counter = 0;

                for (int i = 0; i < ListTagTriggers.Count; i++)
                {
                    TagTriggerInfo ListInfo = ListTagTriggers[i];
                    for (int j = 0; j < ListInfo.TagTriggers.Count; j++)
                    {
                        if (!ListInfo.TagTriggers[j].Item2)
                        {
                            stTgName = ListInfo.TagTriggers[j].Item1;
                            // The hash lookup only tests that the tag exists; the value read is
                            // not used.
                            ret = EGAPI.EgTagGetProperty(stTgName, "Hash", ref hashCode);
                            if (ret != 0)
                            {
                                if (terminal)
                                {
                                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagTriggers ERROR. Tag is not exist. ServiceName : {0}, TagName : {1}", ListInfo.ServiceName, stTgName);
                                }
                                continue;
                            }
                            byte[] name = Encoding.ASCII.GetBytes(stTgName);
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "DBG", "AttachServiceTagTriggers. ServeName : {0}, TagTriggerName : {1}", ListInfo.ServiceName, stTgName);
                            // A send failure stops the triggers of this service only; the outer
                            // loop goes on with the next service, and the failed trigger stays
                            // pending.
                            ret = EGAPI.EgMailboxSendSC(ListInfo.ServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_ADD_TAGTRIGGER, name);
                            if (ret != 0)
                            {
                                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "AttachServiceTagTriggers ERROR. Name : {0}, State : 0x{1}", stTgName, ret.ToString("X8"));
                                break;
                            }
                            // The status of this second send is not checked; the trigger is marked
                            // sent once the first send succeeds.
                            EGAPI.EgMailboxSendSC(ListInfo.ServiceName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_GET_TAGTRIGGER_INFO_BEGIN, null);
                            counter++;
                            if (counter % 100 == 0)
                                System.Threading.Thread.Sleep(100);

                            ListInfo.TagTriggers[j] = new Tuple<string, bool>(stTgName, true);

                            if (!bToBeAttached)
                            {
                                bToBeAttached = true;
                            }
                        }
                    }
                    ListTagTriggers[i] = ListInfo;
                }
                if (terminal)
                {
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "DBG", "AttachServiceTagTriggers Finished.");
                }
                // Returns the status of the last lookup or send, so a missing tag at the end makes
                // the result nonzero even when others were sent.
                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }


        /** <summary>Service作成処理</summary>
         * <param name="senderName">呼出もと情報(アイテム名)</param>
         * <param name="serv">サービス情報</param>
         */
        public void AttachService(string senderName, Service serv)
        {
            // bootingAdded records that this call added the name to BootingSet, so the finally block
            // removes only an entry it owns.
            bool bootingAdded = false;

            try
            {
                object nameValue = new object();
                object resultValue = new object();

                // 作成時のレスポンスウエイト制御
                UInt32 waitTime = SERVICE_INIT_WAIT_TIME;
                // A Timeout that is not an unsigned number gives 5 s; a missing or empty one keeps
                // 30 s.
                if ((serv.Timeout != null) && (serv.Timeout.Length > 0))
                {
                    if (!UInt32.TryParse(serv.Timeout, out waitTime)) waitTime = 5;
                }

                int waitTime_ms = (int)waitTime * 1000;
                // Number of polls at _sleepTime: 30 s gives 30000 / 50 = 600, and a Timeout of "0"
                // gives 0, which means launching without waiting for the status tag.
                int retryMax = (waitTime_ms == 0) ? 0 : waitTime_ms / _sleepTime;

                // Status tag the service is expected to set; it is read both before launch and
                // during the boot wait.
                string tagName = "SERVICE." + serv.Name + ".Status";

                int iRet = 0;
                bool BootChk = true;

                if ((serv.Path != null) && (serv.Path.Length > 0))
                {
                    #region サービス起動
                    // ステータスタグの存在チェック
                    if ((EGAPI.EgTagGetProperty(tagName, "Name", ref nameValue) == 0) &&
                        (EGAPI.EgTagRead(tagName, ref resultValue, false) == 0) && 
                        ((Byte)resultValue != 0))
                    {
                        // A status tag that exists and reads nonzero means the service is already
                        // up, so no new process is created; it is still configured below.
                        BootChk = false;
                    }

                    if (BootChk)
                    {
                        // Added before the process exists, so GetTargetFromXml does not queue the
                        // same service while it starts.
                        BootingSet.Add(serv.Name);
                        bootingAdded = true;

                        long _pid = 0;
                        string argument = "";

                        int _priority = -1;
                        if ((serv.Priority != null) && (serv.Priority.Length > 0))
                        {
                            _priority = chgStrPriority(serv.Priority);
                        }

                        int _colsize = 0;
                        if ((serv.ColSize != null) && (serv.ColSize.Length > 0))
                        {
                            _colsize = CUtility.fStringToInt(serv.ColSize);
                        }

                        int _rowsize = 0;
                        if ((serv.RowSize != null) && (serv.RowSize.Length > 0))
                        {
                            _rowsize = CUtility.fStringToInt(serv.RowSize);
                        }

                        string _eci = "";
                        // ECI paths of 257 characters or more are left out of the arguments.
                        if ((serv.ECIPath != null) && (serv.ECIPath.Length > 0) && (serv.ECIPath.Length < 257))
                        {
                            _eci = serv.ECIPath;
                        }

                        // Example: Priority "200", ColSize "1024", Name "Svc1" and Argument "x"
                        // give "-priority 200 -colsize 1024 -name Svc1 x"; without a priority the
                        // string starts with a space.
                        if (_priority > -1)
                        {
                            argument = "-priority " + _priority.ToString();
                        }
                        if (_colsize > 0)
                        {
                            argument += " -colsize " + _colsize.ToString();
                        }
                        if (_rowsize > 0)
                        {
                            argument += " -rowsize " + _rowsize.ToString();
                        }
                        if (serv.Name.Length > 0)
                        {
                            argument += " -name " + serv.Name;
                        }
                        if (_eci.Length > 0)
                        {
                            argument += " -eci " + _eci;
                        }
                        argument += " " + serv.Argument;

                        // A path with no root is taken relative to the current directory, and the
                        // Service object itself is changed, so later log lines show the full path.
                        if (System.IO.Path.GetPathRoot(serv.Path) == "")
                        {
                            serv.Path = Environment.CurrentDirectory + "\\" + serv.Path;
                        }

                        //サービスを開始
                        edge_API.EDGESERVICECONFIG sConf = new edge_API.EDGESERVICECONFIG();
                        if ((serv.Node != null) && (serv.Node.Length > 0))
                        {
                            sConf.NodeName = serv.Node;
                        }
                        if ((serv.Class != null) && (serv.Class.Length > 0))
                        {
                            sConf.Class = CUtility.fStringToUshort(serv.Class);
                        }
                        // On a failed create the method returns at once: no tags, datasets or
                        // init-end request are sent, and the finally block clears the BootingSet
                        // entry.
                        iRet = EGAPI.EgServiceCreateEx(serv.Name, serv.Path, argument, ref _pid, sConf);
                        if (iRet != 0)
                        {
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgServiceCreate ERROR. Path : {0}, State : 0x{1}", serv.Path, iRet.ToString("X8"));
                            return;
                        }

                        if (retryMax == 0)
                        {
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "OPE", "EgServiceCreate SUCCESS No Wait Created. Path : {0}, State : {1}", serv.Path, iRet.ToString());
                        }
                    }
                    #endregion
                }
                else
                {
                    // Without a Path nothing is launched; the wait below still checks that a
                    // service started elsewhere reports booting or running.
                    BootChk = false;
                }

                #region 起動完了待ち
                // Each pass reads the status tag, then sleeps _sleepTime and counts down; with
                // retryMax 600 that is 601 reads over about 30 s. Booting and running both end the
                // wait.
                if (retryMax != 0)
                {
                    bool bootEnd = false;
                    while (true)
                    {
                        if ((EGAPI.EgTagGetProperty(tagName, "Name", ref nameValue) == 0) &&
                            (EGAPI.EgTagRead(tagName, ref resultValue, false) == 0))
                        {
                            if (((byte)resultValue == (byte)EGDEFINE.SERVICE_STATE.SERVICE_STATE_BOOTING) ||
                                ((byte)resultValue == (byte)EGDEFINE.SERVICE_STATE.SERVICE_STATE_RUNNING))
                            {
                                bootEnd = true;
                                break;
                            }
                        }

                        if (retryMax == 0)
                            break;

                        System.Threading.Thread.Sleep(_sleepTime);

                        retryMax--;
                    }

                    // Services launched here log success or timeout; for services not launched
                    // here only a missing status is reported.
                    if (BootChk)
                    {
                        if (bootEnd)
                        {
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "OPE", "EgServiceCreate SUCCESS. Path : {0}, State : {1}", serv.Path, iRet.ToString("x8"));
                        }
                        else
                        {
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgServiceCreate Time Out ERROR . Path : {0}, State : {1}", serv.Path, iRet.ToString("x8"));
                        }
                    }
                    else
                    {
                        if (!bootEnd)
                        {
                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgService not exist. Name : {0}", serv.Name);
                        }
                    }
                }
                #endregion

                #region tag Create
                // Configuration goes on after a boot timeout too. Tags come first so that the link
                // entries they add exist when the datasets and references below resolve names.
                iRet = AttachTags(serv.Name, serv.Tags);
                // A full tag table ends the configuration: the user sees an error box and the
                // service gets no init-end request.
                if (iRet == EGDEFINE.EDGE_TTABLE_NOEMPTY)
                {
                    MessageBox.Show("Failed to TAG create." + Environment.NewLine + "Please check the config." + Environment.NewLine + "EgTagCreate error: 0x" + iRet.ToString("X8"),
                                    "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                #endregion

                AttachDatasets(serv.Name, serv.Datasets);
                AttachServiceTagRefs(serv.Name, serv.TagRefs);
                AttachServiceTagRefs_OUT(serv.Name, serv.TagRefs_OUT);
                AttachServiceTagRefs_IN(serv.Name, serv.TagRefs_IN);
                AttachCollectors(serv.Name, serv.Collectors);
                AttachServiceClctRefs(serv.Name, serv.CollectorRefs);
                AttachServiceMailBoxes(serv.Name, serv.MailBoxes);
                // Triggers are only queued in ListTagTriggers here; AttachServiceTagTrigger sends
                // them later, when their tags may exist.
                if (serv.TagTriggers.Count != 0)
                {
                    TagTriggerInfo tagTrigInfo = new TagTriggerInfo(0);
                    EntryTagTriggerInfos(serv.Name, serv.TagTriggers, ref tagTrigInfo);
                    ListTagTriggers.Add(tagTrigInfo);
                }
                AttachServiceMessages(serv.Name, serv.Messages);

                // The protect request goes only to a service this call launched; every service
                // that reaches this point gets the init-end request last, after all its
                // configuration.
                if (BootChk)
                {
                    EGAPI.EgMailboxSendSC(serv.Name, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_PROTECTOWN_REQ, null);
                }
                EGAPI.EgMailboxSendSC(serv.Name, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_INITEND_REQ, null);
                return;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return;
            }
            finally
            {
                if (bootingAdded)
                    BootingSet.Remove(serv.Name);
            }
            
        }  //--- <<< AttachService メソッド終端

        /// <summary>
        /// Creates the tags and datasets of the entry that stands for the calling process, under
        /// its name; its references, collectors, mailboxes and messages follow in
        /// AttachServiceCommonAfter once the other services have been handled.
        /// </summary>
        public void AttachServiceCommonBefore(string senderName, Service serv)
        {
            try
            {
                #region tag Create
                int iRet = AttachTags(serv.Name, serv.Tags);
                if (iRet == EGDEFINE.EDGE_TTABLE_NOEMPTY)
                {
                    MessageBox.Show("Failed to TAG create." + Environment.NewLine + "Please check the config." + Environment.NewLine + "EgTagCreate error: 0x" + iRet.ToString("X8"),
                                    "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                #endregion

                AttachDatasets(serv.Name, serv.Datasets);
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return;
            }

        }

        public void AttachServiceCommonAfter(string senderName, Service serv)
        {
            try
            {
                string srvName = "";
                // The caller's name is used when the entry has no name, or has an empty or "*"
                // name together with no Path; otherwise the entry's own name.
                if ((serv.Name == null) ||
                    ((serv.Name == "*") || (serv.Name.Length == 0)) && ((serv.Path == null) || (serv.Path.Length == 0)))
                    srvName = senderName;
                else
                    srvName = serv.Name;

                AttachServiceTagRefs(srvName, serv.TagRefs);
                AttachServiceTagRefs_OUT(srvName, serv.TagRefs_OUT);
                AttachServiceTagRefs_IN(srvName, serv.TagRefs_IN);
                AttachCollectors(srvName, serv.Collectors);
                AttachServiceClctRefs(srvName, serv.CollectorRefs);
                AttachServiceMailBoxes(srvName, serv.MailBoxes);
                AttachServiceMessages(srvName, serv.Messages);

                // Ends with the init-end request to that mailbox; no protect request is sent and
                // no tag triggers are queued for this entry.
                EGAPI.EgMailboxSendSC(srvName, MnConvertDefFile.CORE_SERVICE_NAME, (UInt16)EGDEFINE.EGFW_SIGNAL.SIG_EGFW_INITEND_REQ, null);
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return;
            }
        }

        /** <summary>Service作成処理</summary>
         * <param name="senderName">呼出もと情報(アイテム名)</param>
         * <param name="Services">サービス情報</param>
         */
        public void AttachServices(string senderName, List<Service> Services)
        {
            try
            {
                // owner remembers the entry standing for the calling process, so its second half
                // runs only after every other service has been started.
                Service owner = null;

                foreach (Service serv in Services)
                {
                    // EgLog is started by StartEgLog, so it is passed over here.
                    if (serv.Name == "EgLog")
                    {
                        continue;
                    }

                    // An Enabled value that converts to 0 disables the entry; a missing Enabled
                    // keeps it.
                    if (!String.IsNullOrEmpty(serv.Enabled) && CUtility.fStringToUshort(serv.Enabled) == 0)
                    {
                        continue;
                    }

                    if (!IsContinueService(serv, senderName))
                    {
                        continue;
                    }

                    // An entry with no name, or with "*", and no Path stands for the calling
                    // process itself. It takes the caller's name first, so its tags and their link
                    // entries are registered under it; its tags and datasets are created now and
                    // the rest after the loop. When there are several such entries, only the last
                    // one reaches AttachServiceCommonAfter.
                    if ((serv.Name == null) ||
                        (serv.Name.Length == 0) || (serv.Name == "*"))
                    {
                        if ((serv.Path == null) || (serv.Path.Length == 0))
                        {
                            owner = serv;
                            owner.Name = senderName;
                            AttachServiceCommonBefore(senderName, owner);
                            continue;
                        }
                    }

                    // With WaitF 0 each service gets its own pool task and the loop does not wait,
                    // so several services boot and change shared state at the same time. The
                    // foreach variable is a new variable on each pass, so each task sees its own
                    // serv.
                    if (ServiceWaitFlag != 0)
                    {
                        AttachService(senderName, serv);

                    }
                    else
                    {
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            AttachService(senderName, serv);
                        });
                    }

                    // A 10 ms gap between service starts.
                    System.Threading.Thread.Sleep(10);
                }
                if (owner != null)
                {
                    AttachServiceCommonAfter(senderName, owner);
                }
                
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return;
            }
        }

        /// <summary>
        /// Same processing as the other overload, but the services come from GetTargetContainer,
        /// which orders them by their Dependent lists and skips disabled ones; initWaits holds the
        /// services still waiting on dependencies.
        /// </summary>
        public void AttachServices(string senderName, List<Service> Services, List<InitWait> initWaits)
        {
            try
            {
                Service owner = null;

                int index = 0;
                while (true)
                {
                    // null ends the loop: every service has been handed out, waiting services
                    // timed out, or an exception was logged.
                    Service serv = GetTargetContainer(Services, ref index, initWaits);
                    if (serv == null) break;

                    if (serv.Name == "EgLog")
                    {
                        continue;
                    }

                    if (!IsContinueService(serv, senderName))
                    {
                        continue;
                    }

                    if ((serv.Name == null) ||
                        (serv.Name.Length == 0) || (serv.Name == "*"))
                    {
                        if ((serv.Path == null) || (serv.Path.Length == 0))
                        {
                            owner = serv;
                            owner.Name = senderName;
                            AttachServiceCommonBefore(senderName, owner);
                            continue;
                        }
                    }

                    if (ServiceWaitFlag != 0)
                    {
                        AttachService(senderName, serv);

                    }
                    else
                    {
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            AttachService(senderName, serv);
                        });
                    }

                    System.Threading.Thread.Sleep(10);
                }
                if (owner != null)
                {
                    AttachServiceCommonAfter(senderName, owner);
                }
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return;
            }
        }

        /// <summary>
        /// Reads settings from the Argument of the Service named EgBoot and sets up the runtime in
        /// this order: RTCD, tag table size, system limits, log mailbox, system tags, then tag
        /// segments. Returns the tag init status if it is nonzero, else the RTCD status; 0 also
        /// when there is no data or no EgBoot entry.
        /// </summary>
        public int InitEgBootXml(RTedgeXmlObj.RTedge edgeXmlData)
        {
            try
            {
                int stateRTCD = 0;
                int state = 0;

                if (edgeXmlData == null)
                {
                    return stateRTCD;
                }

                //    1)	ヘッダ部引数部から定義ファイルパスを取る
                Service egServiceBoot = edgeXmlData.Services.FirstOrDefault(s => s.Name == MnConvertDefFile.CORE_SERVICE_NAME);
                if (egServiceBoot == null)
                {
                    return stateRTCD;
                }

                #region 引数取り出し
                string rtcdName = string.Empty;
                string stPathOfSysDef = System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, EGSYSDEF_FILE_NAME);
                UInt32 tagMaxNum = 0;

                // Argument has the form
                // "RTCD=name;TagMaxNum=5000;EgSysDef=path;CreateSysTagF=1;WaitF=1". Unknown keys
                // are ignored, and a known key without '=' makes wk[1] throw, which returns -1
                // through the catch.
                string[] argList = egServiceBoot.Argument.Split(';');
                UInt32 createSysTagFlag = 0;

                foreach (string item in argList)
                {
                    string[] wk = item.Split('=');
                    if (wk[0].Trim() == "RTCD")
                    {
                        rtcdName = wk[1].Trim();
                    }
                    else if (wk[0].Trim() == "TagMaxNum")
                    {
                        // A value that does not parse leaves tagMaxNum at 0, so EgTagInit is
                        // skipped.
                        UInt32.TryParse(wk[1].Trim(), out tagMaxNum);
                    }
                    else if (wk[0].Trim() == "EgSysDef")
                    {
                        stPathOfSysDef = wk[1].Trim();
                    }
                    else if (wk[0].Trim() == "CreateSysTagF")
                    {
                        UInt32.TryParse(wk[1].Trim(), out createSysTagFlag);
                    }
                    else if (wk[0].Trim() == "WaitF")
                    {
                        // Written straight into ServiceWaitFlag; a value that does not parse makes
                        // it 0, so services start on pool threads.
                        UInt32.TryParse(wk[1].Trim(), out ServiceWaitFlag);
                    }
                }
                #endregion 引数取り出し

                // RTCDの設定
                if (!string.IsNullOrEmpty(rtcdName))
                {
                    stateRTCD = EGAPI.EgSetRTCD(rtcdName);
                }

                //    3)	定義ファイルから読み込んだ最大タグ数をAPIのタグエントリーに渡す
                if (tagMaxNum > 0)
                {
                    state = EGAPI.EgTagInit(tagMaxNum);
                }

                //    4)	定義ファイルから読み込んだAPI情報パラメータをAPIに渡す
                //      処理の途中でAPIからバッファは渡されるので先に呼び出す
                int stateSetSysDefData = 0;
                // A missing or unreadable file gives -1, which is only logged as a warning;
                // startup goes on.
                RTedgeXmlObj.RTedgeSysDef sysDefObj = ReadSysDefFile(stPathOfSysDef);
                if (sysDefObj != null)
                {
                    stateSetSysDefData = SetSysDefData2API(sysDefObj);
                }
                else
                {
                    stateSetSysDefData = -1;
                }

                // 通知用BOXの生成
                int stateCreateMB = EGAPI.EgMailboxCreate(EGDEFINE.EG_MBOX_NAME_LOG, ref m_LogMBoxInfo);
                // A mailbox failure is shown to the user but does not change the return value.
                if (stateCreateMB != 0)
                {
                    MessageBox.Show("Cannot Create Mailbox. Status=[" + stateCreateMB.ToString("X8") + "]",
                                    "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "OPE", "EgSetRTCD() RTCD={0} ret={1}", rtcdName, stateRTCD.ToString());

                if (tagMaxNum > 0)
                {
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "OPE", "EgTagInit() TagMaxNum={0} ret_tag={1}", tagMaxNum.ToString(), state.ToString());
                }

                if (stateSetSysDefData == -1)
                {
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "WRN", "Cannot Read SysDef File EgSysDefPath={0}", stPathOfSysDef);
                }
                else if (stateSetSysDefData != 0)
                {
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "WRN", "Cannot Set SysDef File Data. EgSysDefPath={0}", stPathOfSysDef);
                }

                // システムタグ生成
                if (createSysTagFlag > 0)
                {
                    edge_API._C__EgSysTagCreate();
                }

                // Segment init runs only if EgTagInit succeeded or was skipped, leaving state at
                // 0.
                if (state == 0)
                {
                    state = EGAPI.EgTagInitSegment();
                    edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "OPE", "EgTagPtrInit() ret_tag={0}", state.ToString());
                }


                if (state != 0)
                {
                    return state;
                }

                return stateRTCD;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Starts from the API defaults and overrides a limit only when its text converts to a
        /// value above 0, so "0" keeps the default; null data sends the defaults unchanged.
        /// </summary>
        public int SetSysDefData2API(RTedgeXmlObj.RTedgeSysDef SysDefData)
        {
            try
            {
                UInt32 sysDef = 0;
                edge_API.EDGESYSTEMCONFIG syConf = EGAPI.EDGE_SYSTEMCONFIG_DEFAULT;

                if (SysDefData != null)
                {
                    sysDef = CUtility.fStringToUint(SysDefData.DSETENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxDsetEntry = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.DSETLINK);
                    if (sysDef > 0)
                    {
                        syConf.MaxDsetLink = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.CLCTENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxClctEntry = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.SERVICEENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxServiceEntry = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.MAILBOXENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxMailboxEntry = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.FW_C2C_MAILBOXCOL);
                    if (sysDef > 0)
                    {
                        syConf.MaxC2CMailboxCol = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.FW_C2C_MAILBOXROW);
                    if (sysDef > 0)
                    {
                        syConf.MaxC2CMailboxRow = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.FW_CLCTENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxFwClctEntry = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.FW_MAILBOXENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxFwMailboxEntry = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.FW_TAGREFENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxFwTagRefEntry = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.MAXTAGPTRNUM);
                    if (sysDef > 0)
                    {
                        syConf.MaxTagPtrNum = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.MAXTAGPTRSIZE);
                    if (sysDef > 0)
                    {
                        syConf.MaxTagPtrSize = sysDef;
                    }

                    sysDef = CUtility.fStringToUint(SysDefData.MAXTAGPTRRETRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxTagPtrRetry = sysDef;
                    }
                    sysDef = CUtility.fStringToUint(SysDefData.FW_TAGTRIGGERENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxTagTriggerNum = sysDef;
                    }
                    sysDef = CUtility.fStringToUint(SysDefData.FW_MESSAGEENTRY);
                    if (sysDef > 0)
                    {
                        syConf.MaxFwMessageEntry = sysDef;
                    }
                }

                return EGAPI._EgSysDefSetting(syConf);
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Starts the EgLog service on its own, with an empty sender name, since AttachServices
        /// passes over it; returns 0 whether or not EgLog is present.
        /// </summary>
        public int StartEgLog(RTedgeXmlObj.RTedge edgeXmlData)
        {
            try
            {
                int ret = 0;

                if (edgeXmlData == null)
                {
                    return ret;
                }

                Service service = edgeXmlData.Services.FirstOrDefault(s => s.Name == "EgLog");
                if (service == null)
                {
                    return ret;
                }

                AttachService("", service);

                return ret;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        /// <summary>
        /// Reads a definition file whose path arrives as a marshalled RGMSPRAMTSTRING1 parameter
        /// and applies it under the sender's name. A parameter that cannot be unmarshalled, or a
        /// file that cannot be read, ends the call without any action.
        /// </summary>
        public void ConvertXml2Obj(string senderName, byte[] paramArray)
        {
            try
            {
                Object wk = new EGDEFINE.RGMSPRAMTSTRING1();
                if (RTedge.egCommonFunc.fnByToObj(paramArray, ref wk) != 0)
                    return;
                EGDEFINE.RGMSPRAMTSTRING1 pathParam = (EGDEFINE.RGMSPRAMTSTRING1)wk;
                string fileName = pathParam.stParam;
                // The name without its extension is compared with "xml", so "def.txt" becomes
                // "def.xml" and "def.xml" stays as it is.
                if (System.IO.Path.GetFileNameWithoutExtension(fileName) != "xml")
                {
                    fileName = System.IO.Path.ChangeExtension(fileName, "xml");
                }
                RTedgeXmlObj.RTedge edgeXmlData = ReadXmlFile(fileName);
                ConvertXml2Obj(senderName, edgeXmlData);
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
            }
        }

        /// <summary>
        /// Returns null when the file is missing or lacks Tags, Datasets or Services; only the
        /// second case is logged.
        /// </summary>
        public RTedgeXmlObj.RTedge ReadXmlFile(string stXmlPath)
        {
            if (!File.Exists(stXmlPath))
                return null;

            RTedgeXmlObj.RTedge edgeXmlData = MnXmlUtility.LoadFromFile<RTedgeXmlObj.RTedge>(stXmlPath);
            if (edgeXmlData == null || edgeXmlData.Tags == null || edgeXmlData.Datasets == null || edgeXmlData.Services == null)
            {
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "Reading failed because the xml file format is incorrect. [{0}]", stXmlPath);
                return null;
            }

            // TagVals and TagExistNames live on the instance, so repeated reads merge: a name seen
            // before, in this file or an earlier one, only has its value replaced.
            foreach (RTedgeXmlObj.Tag tmpTag in edgeXmlData.Tags)
            {
                if (tmpTag != null)
                {
                    //タグリストに存在しなければ追加
                    if (TagExistNames.Add(tmpTag.Name))
                    {
                        if (tmpTag.Value == null)
                        {
                            // A missing value is stored as an empty string.
                            TagVals.Add(new TagVal(tmpTag.Name, tmpTag.Type, "", tmpTag.InitGroup));
                        }
                        else
                        {
                            TagVals.Add(new TagVal(tmpTag.Name, tmpTag.Type, tmpTag.Value, tmpTag.InitGroup));
                        }
                    }
                    else
                    {
                        //タグリスト上にすでにあったら値を上書きし、tagsリスト（今後作られるタグリスト）には入れない
                        TagVal tmpTagVal = TagVals.Find((tv) => { return tv.Name == tmpTag.Name; });
                        if (!tmpTagVal.Equals(null))
                        {
                            // The returned object's Tags list is not filtered here, so repeated
                            // names still reach AttachTags.
                            tmpTagVal.Value = tmpTag.Value;
                        }
                    }
                }
            }

            return edgeXmlData;
        }

        /// <summary>
        /// Applies the EgBoot definition: global tags and datasets with an empty sender, so their
        /// link entries serve as fallbacks for every service, then the services in dependency order
        /// under the framework's real service name.
        /// </summary>
        public void ConvertEgBootXml2Obj(RTedgeXmlObj.RTedge edgeXmlData)
        {
            try
            {
                if (edgeXmlData != null)
                {
                    #region tag Create
                    int iRet = AttachTags("", edgeXmlData.Tags);
                    if (iRet == EGDEFINE.EDGE_TTABLE_NOEMPTY)
                    {
                        MessageBox.Show("Failed to TAG create." + Environment.NewLine + "Please check the config." + Environment.NewLine + "EgTagCreate error: 0x" + iRet.ToString("X8"),
                                        "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    #endregion

                    #region Dataset Create
                    AttachDatasets("", edgeXmlData.Datasets);
                    #endregion

                    List<InitWait> initWaits = new List<InitWait>();
                    AttachServices(EGAPI.EGFW.ServiceRealName, edgeXmlData.Services, initWaits);
                }
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
            }
        }

        /// <summary>
        /// Same as ConvertEgBootXml2Obj, but tags and datasets are registered under senderName and
        /// services start in file order with no dependency waiting.
        /// </summary>
        public void ConvertXml2Obj(string senderName, RTedgeXmlObj.RTedge edgeXmlData)
        {
            try
            {
                if (edgeXmlData != null)
                {
                    #region tag Create
                    int iRet = AttachTags(senderName, edgeXmlData.Tags);
                    if (iRet == EGDEFINE.EDGE_TTABLE_NOEMPTY)
                    {
                        MessageBox.Show("Failed to TAG create." + Environment.NewLine + "Please check the config." + Environment.NewLine + "EgTagCreate error: 0x" + iRet.ToString("X8"),
                                        "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }

                    #endregion

                    #region Dataset Create
                    AttachDatasets(senderName, edgeXmlData.Datasets);
                    #endregion


                    #region サービス作成
                    AttachServices(senderName, edgeXmlData.Services);
                    #endregion

                }
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
            }
        }

        /// <summary>
        /// Band names, compared without case, map to EG_PRIORITY_CLASS values; any other text is
        /// parsed as an integer, and -1 means neither worked. A null string throws inside the try
        /// and also gives -1.
        /// </summary>
        public int chgStrPriority(string stPriority)
        {
            try
            {
                if (stPriority.Equals("EG_PRIORITY_240_255", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_H;
                if (stPriority.Equals("EG_PRIORITY_232_239", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_G;
                if (stPriority.Equals("EG_PRIORITY_224_231", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_F;
                if (stPriority.Equals("EG_PRIORITY_216_223", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_E;
                if (stPriority.Equals("EG_PRIORITY_208_215", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_D;
                if (stPriority.Equals("EG_PRIORITY_200_207", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_C;
                if (stPriority.Equals("EG_PRIORITY_192_199", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_B;
                if (stPriority.Equals("EG_PRIORITY_184_191", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_A;
                if (stPriority.Equals("EG_PRIORITY_176_183", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_9;
                if (stPriority.Equals("EG_PRIORITY_168_175", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_8;
                if (stPriority.Equals("EG_PRIORITY_160_167", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_7;
                if (stPriority.Equals("EG_PRIORITY_152_159", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_6;
                if (stPriority.Equals("EG_PRIORITY_144_151", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_5;
                if (stPriority.Equals("EG_PRIORITY_136_143", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_4;
                if (stPriority.Equals("EG_PRIORITY_128_135", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_EG_3;

                if (stPriority.Equals("EG_PRIORITY_80_127", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_2;
                if (stPriority.Equals("EG_PRIORITY_72_79", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_LOW_1;
                if (stPriority.Equals("EG_PRIORITY_64_71", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_LOW_0;
                if (stPriority.Equals("EG_PRIORITY_56_63", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_BACK_3;
                if (stPriority.Equals("EG_PRIORITY_48_55", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_BACK_2;
                if (stPriority.Equals("EG_PRIORITY_8_47", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_BACK_1;
                if (stPriority.Equals("EG_PRIORITY_0_7", StringComparison.OrdinalIgnoreCase))
                    return (int)EGDEFINE.EG_PRIORITY_CLASS.EG_PRIORITY_CLASS_BACK_0;

                // Example: "180" returns 180 and "abc" returns -1; AttachService then adds no
                // -priority argument and AttachCollectors keeps 150.
                int val = 0;
                if (Int32.TryParse(stPriority, out val))
                    return val;
                return -1;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return -1;
            }
        }

        

        /// <summary>
        /// Picks the next service to start: first a waiting service whose dependencies are ready,
        /// then the next usable one from the list. When the list is used up but services still
        /// wait, it polls every _sleepTime for up to _waitTime_ms (600 × 50 ms = 30 s), then logs
        /// each remaining name and returns null, which ends AttachServices.
        /// </summary>
        public RTedgeXmlObj.Service GetTargetContainer(List<Service> Services, ref int index, List<InitWait> waitList)
        {
            try
            {
                Service target = GetTargetFromWaitList(Services, waitList);
                if (target != null)
                {
                    return target;
                }

                target = GetTargetFromXml(Services, ref index, waitList);
                if (target != null)
                {
                    return target;
                }

                if (waitList.Count > 0)
                {
                    int waitLimit = _waitTime_ms / _sleepTime;
                    for (int i = 0; i < waitLimit; i++)
                    {
                        target = GetTargetFromWaitList(Services, waitList);
                        if (target != null)
                        {
                            return target;
                        }

                        System.Threading.Thread.Sleep(_sleepTime);
                    }

                    foreach (InitWait one in waitList)
                    {
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "ERR", "EgServiceCreate Time Out ERROR. Name : {0}", one.Name);
                    }
                }

                return null;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return null;
            }

        }

        /// <summary>
        /// Walks Services from index, which stays advanced across calls so each entry is examined
        /// once. Disabled entries are skipped, entries with no Dependent or with all dependencies
        /// ready are returned, and the rest go to waitList unless their name is in BootingSet, in
        /// which case they are passed over.
        /// </summary>
        public RTedgeXmlObj.Service GetTargetFromXml(List<Service> Services, ref int index, List<InitWait> waitList)
        {
            try
            {
                bool exist = false;
                while (Services.Count > index)
                {
                    var container = Services[index++];

                    if (!String.IsNullOrEmpty(container.Enabled) && CUtility.fStringToUshort(container.Enabled) == 0)
                    {
                        continue;
                    }

                    if (String.IsNullOrEmpty(container.Dependent))
                    {
                        return container;
                    }

                    // Every listed name has to pass IsExistContainer; the first one not ready ends
                    // the check.
                    string[] dependents = container.Dependent.Split(';');
                    for (int i = 0; i < dependents.Length; i++)
                    {
                        exist = IsExistContainer(dependents[i]);
                        if (!exist)
                        {
                            break;
                        }
                    }
                    if (exist)
                    {
                        return container;
                    }
                    else if (!BootingSet.Contains(container.Name))
                    {
                        waitList.Add(new InitWait(container));
                        edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "DBG", "Add {0} to waiting list.", container.Name);
                    }
                }

                return null;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return null;
            }
        }

        /// <summary>
        /// Returns the first waiting service whose dependencies all report init end and are not in
        /// BootingSet, removing it from waitList.
        /// </summary>
        public RTedgeXmlObj.Service GetTargetFromWaitList(List<Service> Services, List<InitWait> waitList)
        {
            try
            {
                if (waitList.Count != 0)
                {
                    foreach (InitWait target in waitList)
                    {
                        bool exist = false;
                        foreach (string one in target.Dependents)
                        {
                            exist = IsExistContainer(one);
                            if (!exist)
                            {
                                break;
                            }
                            else if (BootingSet.Contains(one))
                            {
                                exist = false;
                            }
                        }
                        if (exist)
                        {
                            // Find gives null if no service has that name, and GetTargetContainer
                            // then moves on as if none were ready.
                            Service start = Services.Find(x => x.Name == target.Name);
                            // The list is changed inside its own foreach, which works only because
                            // the method returns right after, before the enumerator moves on.
                            waitList.Remove(target);

                            edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "DBG", "Remove {0} from waiting list.", target.Name);

                            return start;
                        }
                    }
                }

                return null;
            }
            catch (System.Exception ex)
            {
                String stTraceMsg = System.Reflection.MethodBase.GetCurrentMethod().Name + " : " + ex.Message;
                edge_FW._PrintSysLog(MnConvertDefFile.CORE_SERVICE_NAME, "FER", "{0}", stTraceMsg);
                return null;
            }
        }

        /// <summary>
        /// True only when SERVICE.&lt;name&gt;.State2Depend exists, can be read and holds
        /// SERVICE_STATE_2_DEPEND_INITEND; a ready service is also removed from BootingSet.
        /// </summary>
        public bool IsExistContainer(string name)
        {
            object value = new object();
            object value2 = new object();

            string stateTagName = string.Format("SERVICE.{0}.State2Depend", name);

            if ((EGAPI.EgTagGetProperty(stateTagName, "Name", ref value) == 0) &&
                (EGAPI.EgTagRead(stateTagName, ref value2, false) == 0) && (byte)value2 == SERVICE_STATE_2_DEPEND_INITEND)
            {
                if (BootingSet.Contains(name)) BootingSet.Remove(name);
                return true;
            }
            return false;
        }

        /// <summary>起動処理継続可能か？</summary>
        /// <param name="s">起動対象サービス</param>
        /// <param name="senderName">自アイテム名</param>
        /// <returns>True.起動処理継続 , False.起動処理中断</returns>
        /// <remarks>以下の場合起動処理継続不可
        ///          ・「オーナーのみ起動」が「True」、「1」以外
        ///          ・起動対象サービス名と自アイテム名が不一致
        ///        </remarks>
        public bool IsContinueService(Service s, string senderName)
        {
            bool retVal = true;

            try
            {
                // Example: OnlyOwner "true" with Name "SvcA" goes on only when senderName is
                // "svca" in any case; OnlyOwner "false" or empty always goes on; an empty Name
                // with OnlyOwner "1" never does.
                if (!String.IsNullOrEmpty(s.OnlyOwner))
                {
                    if (String.Compare(s.OnlyOwner, "TRUE", true) == 0 ||
                        String.Compare(s.OnlyOwner, "1", true) == 0)
                    {
                        retVal = false;
                        if ((s.Name != null) && (s.Name.Length > 0) && (String.Compare(senderName, s.Name, true) == 0))
                        {
                            return true;
                        }
                    }
                }
                return retVal;
            }
            catch
            {
                return retVal;
            }
        }

        /// <summary>
        /// A missing file returns null without a message; a file that does not load shows a message
        /// box and returns null, which InitEgBootXml logs as a warning.
        /// </summary>
        public RTedgeXmlObj.RTedgeSysDef ReadSysDefFile(string stXmlPath)
        {
            if (!File.Exists(stXmlPath))
                return null;

            RTedgeXmlObj.RTedgeSysDef sysDef = MnXmlUtility.LoadFromFile<RTedgeXmlObj.RTedgeSysDef>(stXmlPath);
            if (sysDef == null)
            {
                MessageBox.Show("Reading failed because the EgSysDef xml file format is incorrect. [" + stXmlPath + "]",
                                "EgBoot error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }

            return sysDef;
        }
    }  //--- <<< MnConvertDefFile クラス終端
}

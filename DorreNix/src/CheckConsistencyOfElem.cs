/*
 * Validates every element of a loaded project tree and turns each failure into an ElemCheckMsg for
 * display. CheckProjConsistency walks the root items, one per file, and CheckTreeItem recurses
 * depth-first through them. For each child it fetches the data through EciProjMgmt.GetItemData and
 * chooses checks by ItemType. Field validators such as TagName or CollectorInterval test one
 * string and return a Define.ErrorCode value. Cross-reference lookups search eciProjMgmt.eciList
 * for a matching tag, dataset, collector or service. A nonzero code becomes text through
 * Define.ErrorMsg and string.Format, reference failures are downgraded from Error to Info when
 * eciProjName is null, and all methods are static and keep no state between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DorreNix
{
    /// <summary>
    /// Validates a project's element tree and builds the list of check messages that the
    /// check-result screen shows.
    /// </summary>
    public class CheckConsistencyOfElem
    {
        /// <summary>
        /// Each root tree item stands for one file. The result is never empty: when no check fails,
        /// a single Info entry is returned.
        /// </summary>
        public static ObservableCollection<ElemCheckMsg> CheckProjConsistency(
                        ObservableCollection<TreeItem> treeItems, EciProjMgmt eciProjMgmt)
        {
            // A new collection is created on every call, so results of an earlier run are never
            // mixed in. It is filled only at the end, from errList.
            ObservableCollection<ElemCheckMsg> errs = new ObservableCollection<ElemCheckMsg>();
            // errList gathers the messages of all files in order. A plain List is used while
            // checking, and its entries are copied to the observable collection afterwards.
            List<ElemCheckMsg> errList = new List<ElemCheckMsg>();
            // filename and servicename are set again for each root item and passed unchanged down
            // the whole recursion. Every message from one file therefore carries that file's
            // names, even for deeply nested items.
            string filename = "";
            string servicename = "";

            // With an empty treeItems the loop does not run, errList stays empty, and the result
            // holds only the Info entry below.
            foreach (TreeItem rootTreeItem in treeItems)
            {
                // The service name comes from the file name with every ".xml" removed, so
                // "Boiler.xml" becomes "Boiler".
                filename = rootTreeItem.Name;
                // Replace is case-sensitive, so "Boiler.XML" keeps its extension and its service
                // name stays "Boiler.XML".
                servicename = filename.Replace(".xml", "");
                // Messages are kept in file order and then in depth-first tree order within each
                // file.
                errList.AddRange(CheckTreeItem(rootTreeItem, eciProjMgmt, filename, servicename));  
            }

            //エラーが検出されなかった場合
            if (errList.Count == 0)
            {
                // This placeholder entry keeps the result list from being empty when every check
                // passes.
                errList.Add(new ElemCheckMsg(ErrorKind.Info.ToString(), Define.ErrorCode.NONE, "", "", "", "[エラーチェック]の結果、エラーはありませんでした。", new TreeItem()));
            }
            //Listの内容をObservableCollectionに移し替える(画面一覧表示用)
            foreach (ElemCheckMsg errdata in errList)
            {
                // Copying keeps the order of errList: files in tree order, and within a file each
                // parent before its children.
                errs.Add(errdata);
            }
            return errs;
        }
        /// <summary>
        /// Walks the children of treeItem and checks each one whose ItemType has a case here. It
        /// then recurses into every child, including children with no case, so no descendant is
        /// skipped.
        /// </summary>
        private static List<ElemCheckMsg> CheckTreeItem(TreeItem treeItem, EciProjMgmt eciProjMgmt, string filename, string servicename)
        {
            // Each call returns only the messages for the descendants of treeItem, not for
            // treeItem itself. A child's own checks run in its parent's call, so the root items
            // passed in from CheckProjConsistency are never checked as elements.
            List<ElemCheckMsg> errList = new List<ElemCheckMsg>();
            ElemCheckMsg errmsg;
            // errCode is reassigned by each check just before it is tested. A code left over from
            // an earlier item or check therefore never decides whether a message is added.
            int errCode = Define.ErrorCode.NONE;
            string elemName = "";
            string msg = "";
            // errKind is set in both arms of every Info/Error choice before it is used, so its
            // value from an earlier item does not reach a new message.
            string errKind = "";

            // A leaf item has no children, so the body does not run and an empty list is returned,
            // which ends the recursion.
            foreach (TreeItem childItem in treeItem.Children)
            {
                // The item type decides which data type the item is cast to. A cast that gives
                // null makes the item produce no message of its own.
                switch (childItem.ItemType)
                {
                    // A Tag item is checked on its own fields only, through CheckTagData.
                    case (int)ItemType.Tag:
                        //タグデータ チェック
                        RTedgeXmlObj.Tag tag = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.Tag;
                        // The as cast gives null when the stored data is not a Tag. Such an item
                        // adds no messages, but the recursion after the switch still walks its
                        // children.
                        if (tag != null)
                        {
                            // CheckTagData uses its own element name "Tag" and this child item, so
                            // the shared elemName is not touched for tags.
                            errList.AddRange(CheckTagData(tag, filename, servicename, childItem));
                        }
                        break;

                    case (int)ItemType.Dataset:
                        //dataset チェック
                        RTedgeXmlObj.Dataset dset = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.Dataset;
                        // A dataset can get two independent messages here, one for a duplicate
                        // name and one for an invalid name, and both can be added for the same
                        // item.
                        if (dset != null)
                        {
                            elemName = "Dataset";
                            //EG_DATASET内における接続先出力定義とデータセットIDの一意性チェック
                            errCode = CheckSameDatasetName(dset, eciProjMgmt.eciList);
                            // A duplicate dataset name is always reported as Error. Unlike the
                            // reference checks, it is not downgraded when only one file is open.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    // The dataset's own name is the only format argument, so the
                                    // message shows the duplicated value.
                                    msg = string.Format(msg, dset.Name);
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_DATASET_IDの値の正当性チェック
                            errCode = DatasetName(dset.Name);
                            // This name check runs even when the duplicate check above failed, so
                            // a duplicate and a malformed name are shown as separate entries.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    // The element and attribute names are fixed strings passed as
                                    // the first two format arguments. Every field check in this
                                    // method follows the same pattern.
                                    msg = string.Format(msg, "Dataset", "Name");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }

                        }
                        break;

                    case (int)ItemType.DatasetTagRef:
                        //taglistref in dataset チェック
                        RTedgeXmlObj.TagRef dsetTagRef = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.TagRef;
                        // Dataset tag references and service tag references are both stored as
                        // TagRef objects, so ItemType alone decides which lookup and error code
                        // apply.
                        if (dsetTagRef != null)
                        {
                            // The element name matches the one used for the TagRef case below. On
                            // screen the two kinds differ only by their error code.
                            elemName = "TagRef";
                            //EG_DATASETレコード内のタグが定義済のタグにあることチェック
                            errCode = CheckDatasetTagRefInTags(dsetTagRef, eciProjMgmt.eciList);
                            // The lookup searches the global tags and the service tags of every
                            // loaded file, stopping at the first match.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    // The referenced tag name is formatted into the message, so
                                    // the user sees which name was not found.
                                    msg = string.Format(msg, dsetTagRef.Name);
                                }
                                // When only one file is open, the referenced tag may live in a
                                // file that is not loaded. A missing reference is then shown as
                                // Info, not as Error.
                                if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                {
                                    errKind = ErrorKind.Info.ToString();
                                }
                                else    // EGファイルを編集しているとき
                                {
                                    errKind = ErrorKind.Error.ToString();
                                }
                                errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                    case (int)ItemType.Service:
                        //dependent attribute チェック
                        RTedgeXmlObj.Service srv = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.Service;
                        // The as cast gives null when the item's data is not a Service. The
                        // service's checks and the EgBoot scan are then skipped, but its children
                        // are still visited.
                        if (srv != null)
                        {
                            // Up to eight messages can come from one service: the dependency
                            // lookup, Name, Path, Priority, Timeout, Node, the EgBoot dependency
                            // check and ECIPath.
                            elemName = "Service";
                            // An empty Dependent makes this check pass, so only a service that
                            // names a dependency can fail here.
                            errCode = CheckSrvdepInServices(srv, eciProjMgmt.eciList);
                            // A failure means at least one name in Dependent matches no top-level
                            // service in any loaded file.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    // The whole Dependent string is formatted in. For "A;B" with
                                    // only B missing, the message still shows "A;B".
                                    msg = string.Format(msg, srv.Dependent);
                                }
                                if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                {
                                    errKind = ErrorKind.Info.ToString();
                                }
                                else    // EGファイルを編集しているとき
                                {
                                    errKind = ErrorKind.Error.ToString();
                                }
                                errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }

                            //EG_SERVICE属性群のチェック
                            //EG_SERVICE_NAME
                            errCode = ServiceName(srv.Name);
                            // The name must be nonblank and half-width. Its byte limit comes from
                            // Define.DEF_EG_MAX_SERVICENAME, not from a literal as in the other
                            // name checks.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Service", "Name");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_SERVICE_PATH
                            errCode = ServicePath(srv.Path);
                            // Path uses ServicePath, which checks only the byte length, so an
                            // empty or null Path passes.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Service", "Path");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_SERVICE_PRIORITY
                            errCode = ServicePriority(srv.Priority);
                            // Priority may be empty. When set, it must parse as an int between 0
                            // and 255 inclusive.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    if (errCode == Define.ErrorCode.NUM_OUT_OF_RANGE)
                                    {
                                        // Only the out-of-range template gets the third argument
                                        // with the allowed range. The not-a-number template gets
                                        // just the element and attribute names.
                                        msg = string.Format(msg, "Service", "Priority", "0～255");
                                    }
                                    else
                                    {
                                        msg = string.Format(msg, "Service", "Priority");
                                    }
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_SERVICE_TIMEOUT
                            errCode = ServiceTimeout(srv.Timeout);
                            // Timeout has no range limit. Any value that int.TryParse accepts
                            // passes, including 0 and negative numbers.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Service", "Timeout");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_SERVICE_NODE
                            errCode = ServiceNode(srv.Node);
                            // A null Node is treated as an empty string by the helper methods and
                            // passes both checks.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Service", "Node");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }

                            //EG_SERVICE_load属性群のチェック
                            int i = 0;
                            // Every loaded file is scanned for one named EgBoot.xml. If none is
                            // loaded, this block adds nothing and the EgBoot dependency check is
                            // skipped.
                            foreach (EciFileMgmt eciFile in eciProjMgmt.eciList)
                            {
                                // Names containing invalid path characters are skipped, because
                                // Path.GetFileName throws on them in .NET Framework.
                                if (!(eciFile.eciFileName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0))
                                {
                                    // GetFileName keeps only the last path segment, so the file
                                    // counts from any folder. The comparison below is
                                    // case-sensitive, so "egboot.xml" does not match.
                                    string strName = System.IO.Path.GetFileName(eciFile.eciFileName);
                                    // Only the first EgBoot.xml found is used. The loop ends after
                                    // it whether or not the check passes.
                                    if (strName == "EgBoot.xml")
                                    {
                                        // The dependency must name a service that is defined in
                                        // EgBoot.xml itself.
                                        errCode = CheckServiceDependent(srv, eciProjMgmt.eciList[i]);
                                        // A service with an empty Dependent passes at once inside
                                        // CheckServiceDependent, so only services that name
                                        // dependencies can fail here.
                                        if (errCode == Define.ErrorCode.NONE)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            if (Define.ErrorMsg.ContainsKey(errCode))
                                            {
                                                // The template is used as stored, with no format
                                                // arguments, unlike the other messages in this
                                                // method.
                                                msg = Define.ErrorMsg[errCode];
                                            }
                                            // As with the other reference checks, a failure is
                                            // shown as Info when only one file is open.
                                            if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                            {
                                                errKind = ErrorKind.Info.ToString();
                                            }
                                            else    // EGファイルを編集しているとき
                                            {
                                                errKind = ErrorKind.Error.ToString();
                                            }
                                            errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                            errList.Add(errmsg);
                                            break;
                                        }
                                    }

                                }
                                // i advances on every pass, including passes for skipped names, so
                                // eciList[i] is always the same entry as eciFile.
                                i++;
                            }

                            //eci属性の正当性チェック
                            errCode = ServicePath(srv.ECIPath);
                            // ECIPath is checked with the same 260-byte rule as Path, and its
                            // message names the ECIPath attribute.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Service", "ECIPath");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                    case (int)ItemType.TagRef:
                        //taglistref チェック
                        RTedgeXmlObj.TagRef srvTagRef = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.TagRef;
                        // This case handles TagRef items outside datasets. Dataset references use
                        // the DatasetTagRef case and a different error code.
                        if (srvTagRef != null)
                        {
                            elemName = "TagRef";
                            //EG_TAGLISTREFレコード内のタグが定義済のタグにあることチェック
                            errCode = CheckTagRefInTags(srvTagRef, eciProjMgmt.eciList);
                            // A failure means no tag with the referenced name exists in any file's
                            // global tags or in any service's tags.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, srvTagRef.Name);
                                }
                                if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                {
                                    errKind = ErrorKind.Info.ToString();
                                }
                                else    // EGファイルを編集しているとき
                                {
                                    errKind = ErrorKind.Error.ToString();
                                }
                                errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                    case (int)ItemType.TagRefIN:
                        //taglistinref チェック
                        RTedgeXmlObj.TagRef tagInRef = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.TagRef;
                        // IN references are looked up in the same tag lists as plain TagRef items.
                        // They differ only in the error code and in the element name shown.
                        if (tagInRef != null)
                        {
                            elemName = "TagRefIN";
                            //EG_TAGLISTINREFレコード内のタグが定義済のタグにあることチェック
                            errCode = CheckTagRefINInTags(tagInRef, eciProjMgmt.eciList);
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, tagInRef.Name);
                                }
                                if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                {
                                    errKind = ErrorKind.Info.ToString();
                                }
                                else    // EGファイルを編集しているとき
                                {
                                    errKind = ErrorKind.Error.ToString();
                                }
                                errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                    case (int)ItemType.TagRefOUT:
                        //taglistoutref チェック
                        RTedgeXmlObj.TagRef tagOutRef = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.TagRef;
                        // OUT references follow the same search as IN references and get their own
                        // error code and element name.
                        if (tagOutRef != null)
                        {
                            elemName = "TagRefOUT";
                            //EG_TAGLISTOUTREFレコード内のタグが定義済のタグにあることチェック
                            errCode = CheckTagRefOUTInTags(tagOutRef, eciProjMgmt.eciList);
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, tagOutRef.Name);
                                }
                                if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                {
                                    errKind = ErrorKind.Info.ToString();
                                }
                                else    // EGファイルを編集しているとき
                                {
                                    errKind = ErrorKind.Error.ToString();
                                }
                                errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                    case (int)ItemType.Collector:
                        //collector チェック
                        RTedgeXmlObj.Collector clct = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.Collector;
                        // A collector can add up to eight messages: duplicate name, missing
                        // dataset, Name, Interval, Priority, DatasetName, ColSize and RowSize.
                        if (clct != null)
                        {
                            elemName = "Collector";
                            //EG_COLLECTOR内のコレクタ名の一意性チェック
                            errCode = CheckSameCollectorName(clct, eciProjMgmt.eciList);
                            // Duplicate collector names are reported as Error whether or not a
                            // project is open.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, clct.Name);
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }

                            //接続データセットIDに対応するデータセットが存在する(データセットが定義されている)ことチェック
                            errCode = CheckCollectorInDataset(clct, eciProjMgmt.eciList);
                            // If DatasetName is blank, this lookup fails unless some dataset has
                            // the same blank name. CollectorDatasetName below then adds its own
                            // NULL message, so one blank field can give two entries.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    // The message shows the dataset name the collector points to,
                                    // not the collector's own name.
                                    msg = string.Format(msg, clct.DatasetName);
                                }
                                if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                {
                                    errKind = ErrorKind.Info.ToString();
                                }
                                else    // EGファイルを編集しているとき
                                {
                                    errKind = ErrorKind.Error.ToString();
                                }
                                errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }

                            //EG_COLLECTOR属性群のチェック
                            //EG_COLLECTOR_NAME
                            errCode = CollectorName(clct.Name);
                            // Collector names are limited to 8 Shift_JIS bytes. "COLLECT1" passes,
                            // while "COLLECTOR" is 9 bytes and gives OVER_BYTE.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Collector", "Name");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_COLLECTOR_INTERVAL
                            errCode = CollectorInterval(clct.Interval);
                            // An empty Interval passes, and a set Interval only has to parse as an
                            // int.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Collector", "Interval");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_COLLECTOR_PRIORITY
                            errCode = CollectorPriority(clct.Priority);
                            // Collector priority uses the same 0 to 255 rule and the same two
                            // message shapes as the service priority above.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    if (errCode == Define.ErrorCode.NUM_OUT_OF_RANGE)
                                    {
                                        msg = string.Format(msg, "Collector", "Priority", "0～255");
                                    }
                                    else
                                    {
                                        msg = string.Format(msg, "Collector", "Priority");
                                    }
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_COLLECTOR_DATASETNAME
                            errCode = CollectorDatasetName(clct.DatasetName);
                            // The DatasetName field is validated like a dataset's own Name:
                            // nonblank, half-width and at most 32 bytes.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Collector", "DatasetName");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_COLLECTOR_COLSIZE
                            errCode = CollectorColsize(clct.ColSize);
                            // ColSize and RowSize only have to parse as an int when set. Empty
                            // values pass, and no range is enforced.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Collector", "ColSize");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_COLLECTOR_ROWSIZE
                            errCode = CollectorRowsize(clct.RowSize);
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "Collector", "RowSize");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                    case (int)ItemType.CollectorRef:
                        //collectorref チェック
                        RTedgeXmlObj.CollectorRef clctRef = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.CollectorRef;
                        // A collector reference is matched by name against the collector lists
                        // inside services only.
                        if (clctRef != null)
                        {
                            elemName = "CollectorRef";
                            //EG_COLLECTORREFレコード内の接続先入力定義が"データセットID"を参照できること(データセットが定義されていること)をチェック
                            errCode = CheckCollectorRefInCollectors(clctRef, eciProjMgmt.eciList);
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    // The referenced collector name is formatted into the message.
                                    msg = string.Format(msg, clctRef.Name);
                                }
                                if (eciProjMgmt.eciProjName == null)    // 単一ファイルだけを編集しているとき
                                {
                                    errKind = ErrorKind.Info.ToString();
                                }
                                else    // EGファイルを編集しているとき
                                {
                                    errKind = ErrorKind.Error.ToString();
                                }
                                errmsg = new ElemCheckMsg(errKind, errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                    case (int)ItemType.MailBox:
                        //mailbox チェック
                        RTedgeXmlObj.MailBox mb = eciProjMgmt.GetItemData(childItem) as RTedgeXmlObj.MailBox;
                        // A mailbox is checked only on its own fields, with no cross-reference
                        // lookup.
                        if (mb != null)
                        {
                            elemName = "MailBox";

                            //EG_MAILBOX属性群のチェック
                            //EG_MAILBOX_NAME
                            errCode = MailboxName(mb.Name);
                            // Mailbox names must be nonblank and half-width before the byte limit
                            // is applied.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "MailBox", "Name");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_MAILBOX_COLSIZE
                            errCode = MailboxColsize(mb.ColSize);
                            // ColSize passes when empty. A set value gives EXCEPT_NUM unless it
                            // parses as an int.
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "MailBox", "ColSize");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                            //EG_MAILBOX_ROWSIZE
                            errCode = MailboxRowsize(mb.RowSize);
                            if (errCode != Define.ErrorCode.NONE)
                            {
                                if (Define.ErrorMsg.ContainsKey(errCode))
                                {
                                    msg = Define.ErrorMsg[errCode];
                                    msg = string.Format(msg, "MailBox", "RowSize");
                                }
                                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, childItem);
                                errList.Add(errmsg);
                            }
                        }
                        break;

                }               
                // The recursion runs after the switch, so a parent's messages always come before
                // those of its children.
                errList.AddRange(CheckTreeItem(childItem, eciProjMgmt, filename, servicename));
            }
            // In the returned list, the messages of each child's subtree follow directly after
            // that child's own messages.
            return errList;
        }
        /// <summary>
        /// Checks the Name, Address, Type and Value fields of one tag. Each field adds at most one
        /// message.
        /// </summary>
        private static List<ElemCheckMsg> CheckTagData(RTedgeXmlObj.Tag tag, string filename, string servicename, TreeItem treeItem)
        {
            List<ElemCheckMsg> errList = new List<ElemCheckMsg>();
            ElemCheckMsg errmsg;
            int errCode = Define.ErrorCode.NONE;
            string elemName = "";
            string msg = "";

            // elemName fills the element column of each message and is also the first format
            // argument of every template in this method.
            elemName = "Tag";
            //EG_TAG属性群のチェック
            //EG_TAG_NAME
            errCode = TagName(tag.Name);
            // The four fields are checked independently, so one tag can add up to four messages.
            if (errCode != Define.ErrorCode.NONE)
            {
                if (Define.ErrorMsg.ContainsKey(errCode))
                {
                    msg = Define.ErrorMsg[errCode];
                    msg = string.Format(msg, elemName, "Name");
                }
                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, treeItem);
                errList.Add(errmsg);
            }
            //EG_TAG_ADDRESS
            errCode = TagAddress(tag.Address);
            if (errCode != Define.ErrorCode.NONE)
            {
                if (Define.ErrorMsg.ContainsKey(errCode))
                {
                    msg = Define.ErrorMsg[errCode];
                    msg = string.Format(msg, elemName, "Address");
                }
                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, treeItem);
                errList.Add(errmsg);
            }
            //EG_TAG_TYPE
            errCode = TagType(tag.Type);
            if (errCode != Define.ErrorCode.NONE)
            {
                if (Define.ErrorMsg.ContainsKey(errCode))
                {
                    msg = Define.ErrorMsg[errCode];
                    if (errCode == Define.ErrorCode.NUM_OUT_OF_RANGE)
                    {
                        // This range text is written out literally and is not derived from the
                        // enum bounds that TagType uses.
                        msg = string.Format(msg, elemName, "Type", "1～11");
                    }
                    else
                    {
                        msg = string.Format(msg, elemName, "Type");
                    }
                }
                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, treeItem);
                errList.Add(errmsg);
            }
            //EG_TAG_VALUE
            string range;
            // Value is checked against the stored Type string even when Type itself failed above.
            // An unrecognised type adds no Value message.
            errCode = TagValue(tag.Type, tag.Value, out range);
            // TagValue returns only NONE or NUM_OUT_OF_RANGE, so only the out-of-range message
            // shape is needed.
            if (errCode != Define.ErrorCode.NONE)
            {
                if (Define.ErrorMsg.ContainsKey(errCode))
                {
                    msg = Define.ErrorMsg[errCode];
                    // range is filled only for known types and is used only in the out-of-range
                    // message.
                    if (errCode == Define.ErrorCode.NUM_OUT_OF_RANGE)
                    {
                        msg = string.Format(msg, elemName, "Value", range);
                    }
                }
                errmsg = new ElemCheckMsg(ErrorKind.Error.ToString(), errCode, filename, servicename, elemName, msg, treeItem);
                errList.Add(errmsg);
            }
            return errList;
        }
        /// <summary>
        /// タグ名称の正当性チェック
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int TagName(string name)
        {
            // errCode is returned only when no check fails. Every failure returns its code
            // directly.
            int errCode = Define.ErrorCode.NONE;

            // The order of checks sets which error is reported: blank first, then non-half-width,
            // then length. Only the first failure is returned.
            if (IsStrWhiteSpace(name))
            {
                // Null, empty and whitespace-only names all give NULL, for example "   ".
                return Define.ErrorCode.NULL;
            }
            else if(!IsStrHWAC(name))
            {
                // A name with any full-width character, such as "タグ1", fails here before its
                // length is checked.
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            else if (IsStrOverByteNum(name, 48))
            {
                // By this point every character is one byte, so the 48-byte limit is a
                // 48-character limit: 48 characters pass and 49 fail.
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// タグアドレスの正当性チェック
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static int TagAddress(string address)
        {
            int errCode = Define.ErrorCode.NONE;

            // Unlike the name, the address may be empty. An empty string passes both checks.
            if (!IsStrHWAC(address))
            {
                // A full-width character anywhere in the address gives EXCEPT_HWAC.
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            else if (IsStrOverByteNum(address, 48))
            {
                // The address shares the 48-byte limit with the tag name.
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// タグタイプ(番号)の正当性チェック
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int TagType(string type)
        {
            // A null or empty type fails IsStrNum and gives EXCEPT_NUM.
            int errCode = Define.ErrorCode.NONE;

            // Because IsStrNum uses int.TryParse, "abc" gives EXCEPT_NUM while "0" or "12" passes
            // on to the range check.
            if (!IsStrNum(type))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            // The range is inclusive: 1 and 11 pass, 0 and 12 give NUM_OUT_OF_RANGE.
            if (!IsStrWithinRange(type, (int)Define.PropertyWindow.TagType.Boolean, (int)Define.PropertyWindow.TagType.Double))
            {
                return Define.ErrorCode.NUM_OUT_OF_RANGE;
            }
            return errCode;
        }
        /// <summary>
        /// タグ値の正当性チェック
        /// </summary>
        /// <param name="type"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int TagValue(string type, string value, out String range)
        {
            // Text that is not a number at all is also reported as NUM_OUT_OF_RANGE, because every
            // branch relies on a single TryParse or regex test.
            int errCode = Define.ErrorCode.NONE;
            string min = "";
            string max = "";
            range = ""; //メッセージの範囲表示用

            //値がブランクの場合は何もしない
            if (String.IsNullOrEmpty(value))
            {
                // A null or empty value is accepted for every type, before the type is even looked
                // at.
                return errCode;
            }

            //タグタイプに対応した範囲内にあるかチェック
            if (type == ((int)Define.PropertyWindow.TagType.Boolean).ToString())
            {
                // type is compared as text with the enum value's decimal string, so it must match
                // exactly. A form such as " 1" matches no branch even though TagType accepts it.
                min = "0";
                max = "1";
                // The range text lists the two words as well as the numbers, and it is used only
                // when the value fails.
                range = min + "～" + max + ", True, False";
                // Accepts 0, 1, or true/false in any letter case. For example "TRUE" and "False"
                // pass, while "2" and "yes" fail.
                if (!System.Text.RegularExpressions.Regex.IsMatch(value, "^[0]$|^[1]$|^[tT][rR][uU][eE]$|^[fF][aA][lL][sS][eE]$"))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }

            else if (type == ((int)Define.PropertyWindow.TagType.SByte).ToString())
            {
                // The range text is built from the .NET type's own bounds, and the parse below
                // enforces those same bounds.
                min = sbyte.MinValue.ToString();
                max = sbyte.MaxValue.ToString();
                range = min + "～" + max;
                sbyte _value;
                // TryParse fails both on text that is not a number and on numbers outside the
                // type's bounds. For example "128" fails for Int8 and "-1" fails for UInt8.
                if (!sbyte.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }
            else if (type == ((int)Define.PropertyWindow.TagType.Byte).ToString())
            {
                min = byte.MinValue.ToString();
                max = byte.MaxValue.ToString();
                range = min + "～" + max;
                byte _value;
                // byte has no sign, so "-1" and "256" both fail TryParse.
                if (!byte.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }

            else if (type == ((int)Define.PropertyWindow.TagType.Int16).ToString())
            {
                min = short.MinValue.ToString();
                max = short.MaxValue.ToString();
                range = min + "～" + max;
                short _value;
                if (!short.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }
            else if (type == ((int)Define.PropertyWindow.TagType.UInt16).ToString())
            {
                min = ushort.MinValue.ToString();
                max = ushort.MaxValue.ToString();
                range = min + "～" + max;
                // For UInt16 the bounds are 0 and 65535, so "65536" fails.
                ushort _value;
                if (!ushort.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }

            else if (type == ((int)Define.PropertyWindow.TagType.Int32).ToString())
            {
                min = int.MinValue.ToString();
                max = int.MaxValue.ToString();
                range = min + "～" + max;
                int _value;
                // TryParse with default styles accepts surrounding whitespace and a leading sign,
                // so " +5 " passes. "1,000" fails because thousands separators are not allowed.
                if (!int.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }
            else if (type == ((int)Define.PropertyWindow.TagType.UInt32).ToString())
            {
                min = uint.MinValue.ToString();
                max = uint.MaxValue.ToString();
                range = min + "～" + max;
                uint _value;
                if (!uint.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }

            else if (type == ((int)Define.PropertyWindow.TagType.Int64).ToString())
            {
                min = long.MinValue.ToString();
                max = long.MaxValue.ToString();
                range = min + "～" + max;
                long _value;
                if (!long.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }
            else if (type == ((int)Define.PropertyWindow.TagType.UInt64).ToString())
            {
                min = ulong.MinValue.ToString();
                max = ulong.MaxValue.ToString();
                range = min + "～" + max;
                ulong _value;
                // One above ulong.MaxValue fails to parse and gives NUM_OUT_OF_RANGE.
                if (!ulong.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }

            else if (type == ((int)Define.PropertyWindow.TagType.Float).ToString())
            {
                // float.MinValue and MaxValue are turned into text with the current culture, so
                // the range text shown can vary by machine.
                min = float.MinValue.ToString();
                max = float.MaxValue.ToString();
                range = min + "～" + max;
                float _value;
                // float and double parsing follows the current culture, so the decimal separator
                // that is accepted depends on the machine's settings.
                if (!float.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }
            else if (type == ((int)Define.PropertyWindow.TagType.Double).ToString())
            {
                min = double.MinValue.ToString();
                max = double.MaxValue.ToString();
                range = min + "～" + max;
                double _value;
                // double.TryParse accepts exponent forms such as "1e10" as well as plain decimals.
                if (!double.TryParse(value, out _value))
                {
                    errCode = Define.ErrorCode.NUM_OUT_OF_RANGE;
                }
            }

            // If type matches no branch, for example non-numeric text, errCode stays NONE and
            // range stays empty.
            return errCode;
        }
        /// <summary>
        /// データセット名称の正当性チェック
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int DatasetName(string name)
        {
            // Dataset names must be nonblank, half-width and at most 32 bytes, so a 33-character
            // half-width name gives OVER_BYTE.
            int errCode = Define.ErrorCode.NONE;

            if (IsStrWhiteSpace(name))
            {
                return Define.ErrorCode.NULL;
            }
            else if (!IsStrHWAC(name))
            {
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            else if (IsStrOverByteNum(name, 32))
            {
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// サービス名称の正当性チェック
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int ServiceName(string name)
        {
            // Service names follow the same order of checks as the other names: blank, then
            // half-width, then length.
            int errCode = Define.ErrorCode.NONE;

            if (IsStrWhiteSpace(name))
            {
                return Define.ErrorCode.NULL;
            }
            else if (!IsStrHWAC(name))
            {
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            else if (IsStrOverByteNum(name, Define.DEF_EG_MAX_SERVICENAME))
            {
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// サービスパスの正当性チェック
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static int ServicePath(string path)
        {
            int errCode = Define.ErrorCode.NONE;

            // Only length is checked, with 260 bytes allowed. Full-width characters are allowed
            // and count as two bytes each.
            if (IsStrOverByteNum(path, 260))
            {
                return Define.ErrorCode.OVER_BYTE;
             }
            return errCode;
        }
        /// <summary>
        /// サービス優先度の正当性チェック
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public static int ServicePriority(string priority)
        {
            // A value that is not set passes, and null counts as not set here.
            int errCode = Define.ErrorCode.NONE;

            //未設定の場合は戻る
            if (String.IsNullOrEmpty(priority))
            {
                return Define.ErrorCode.NONE;
            }
            // Text such as "abc" or "1.5" gives EXCEPT_NUM before the range is checked.
            if (!IsStrNum(priority))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            // Negative text such as "-1" passes IsStrNum but fails this 0-255 range check.
            if (!IsStrWithinRange(priority, 0, 255))
            {
                // For example, "256" parses but is above 255, so it gives NUM_OUT_OF_RANGE.
                return Define.ErrorCode.NUM_OUT_OF_RANGE;
            }
            return errCode;
        }
        /// <summary>
        /// サービスタイムアウトのチェック
        /// </summary>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static int ServiceTimeout(string timeout)
        {
            // Timeout must be empty or parse as an int, so "5s" gives EXCEPT_NUM.
            int errCode = Define.ErrorCode.NONE;

            //未設定の場合は戻る
            if (String.IsNullOrEmpty(timeout))
            {
                return Define.ErrorCode.NONE;
            }
            if (!IsStrNum(timeout))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            return errCode;
        }
        /// <summary>
        /// サービスノードのチェック
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public static int ServiceNode(string node)
        {
            int errCode = Define.ErrorCode.NONE;

            // Node may be empty. When set, it must be half-width and at most 64 bytes.
            if (!IsStrHWAC(node))
            {
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            // Up to 64 bytes are allowed. Since the half-width check passed, that means up to 64
            // characters.
            if (IsStrOverByteNum(node, 64))
            {
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// コレクター名称の正当性チェック
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int CollectorName(string name)
        {
            // Collector names allow only 8 bytes, far fewer than tag or dataset names.
            int errCode = Define.ErrorCode.NONE;

            if (IsStrWhiteSpace(name))
            {
                return Define.ErrorCode.NULL;
            }
            else if (!IsStrHWAC(name))
            {
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            else if (IsStrOverByteNum(name, 8))
            {
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// コレクターインターバルのチェック
        /// </summary>
        /// <param name="interval"></param>
        /// <returns></returns>
        public static int CollectorInterval(string interval)
        {
            int errCode = Define.ErrorCode.NONE;

            //未設定の場合は戻る
            if (String.IsNullOrEmpty(interval))
            {
                return Define.ErrorCode.NONE;
            }
            // The interval only has to parse as an int. No range is enforced.
            if (!IsStrNum(interval))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            return errCode;
        }
        /// <summary>
        /// コレクタープライオリティの正当性チェック
        /// </summary>
        /// <param name="priority"></param>
        /// <returns></returns>
        public static int CollectorPriority(string priority)
        {
            // These are the same rules as ServicePriority: empty passes, otherwise the value must
            // be an int from 0 to 255.
            int errCode = Define.ErrorCode.NONE;

            //未設定の場合は戻る
            if (String.IsNullOrEmpty(priority))
            {
                return Define.ErrorCode.NONE;
            }
            if (!IsStrNum(priority))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            if (!IsStrWithinRange(priority, 0, 255))
            {
                return Define.ErrorCode.NUM_OUT_OF_RANGE;
            }
            return errCode;
        }
        /// <summary>
        /// コレクター入力先データセット名称の正当性チェック
        /// </summary>
        /// <param name="datasetName"></param>
        /// <returns></returns>
        public static int CollectorDatasetName(string datasetName)
        {
            int errCode = Define.ErrorCode.NONE;

            // Unlike the dataset's own name check, each step here is a separate if. Each step
            // still returns on the first failure, so the order of steps is the same.
            if (IsStrWhiteSpace(datasetName))
            {
                return Define.ErrorCode.NULL;
            }
            if (!IsStrHWAC(datasetName))
            {
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            if (IsStrOverByteNum(datasetName, 32))
            {
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// コレクターカラムサイズのチェック
        /// </summary>
        /// <param name="colSize"></param>
        /// <returns></returns>
        public static int CollectorColsize(string colSize)
        {
            int errCode = Define.ErrorCode.NONE;

            // An empty size passes. A set size only has to parse as an int.
            if (String.IsNullOrEmpty(colSize))
            {
                return Define.ErrorCode.NONE;
            }
            if (!IsStrNum(colSize))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            return errCode;
        }
        /// <summary>
        /// コレクターロウサイズのチェック
        /// </summary>
        /// <param name="rowSize"></param>
        /// <returns></returns>
        public static int CollectorRowsize(string rowSize)
        {
            // These are the same rules as CollectorColsize: empty passes, otherwise any int.
            int errCode = Define.ErrorCode.NONE;

            if (String.IsNullOrEmpty(rowSize))
            {
                return Define.ErrorCode.NONE;
            }
            if (!IsStrNum(rowSize))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            return errCode;
        }
        /// <summary>
        /// メールボックス名称のチェック
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int MailboxName(string name)
        {
            // The name is required, so a blank name gives NULL before any other check.
            int errCode = Define.ErrorCode.NONE;

            if (IsStrWhiteSpace(name))
            {
                return Define.ErrorCode.NULL;
            }
            if (!IsStrHWAC(name))
            {
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            // Mailbox names share the 8-byte limit with collector names.
            if (IsStrOverByteNum(name, 8))
            {
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// メールボックスカラムサイズのチェック
        /// </summary>
        /// <param name="colSize"></param>
        /// <returns></returns>
        public static int MailboxColsize(string colSize)
        {
            // Mailbox sizes use the same empty-or-int rule as the collector sizes.
            int errCode = Define.ErrorCode.NONE;

            if (String.IsNullOrEmpty(colSize))
            {
                return Define.ErrorCode.NONE;
            }
            if (!IsStrNum(colSize))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            return errCode;
        }
        /// <summary>
        /// メールボックスロウサイズのチェック
        /// </summary>
        /// <param name="rowSize"></param>
        /// <returns></returns>
        public static int MailboxRowsize(string rowSize)
        {
            int errCode = Define.ErrorCode.NONE;

            if (String.IsNullOrEmpty(rowSize))
            {
                return Define.ErrorCode.NONE;
            }
            if (!IsStrNum(rowSize))
            {
                return Define.ErrorCode.EXCEPT_NUM;
            }
            return errCode;
        }
        /// <summary>
        /// TAGLISTREF(EG_SERVICE、EG_COLLECT_DATASET)内のTAGが、TAGの中にあるかチェックする
        /// </summary>
        /// <param name="tagRef"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public static int CheckTagRefInTags(RTedgeXmlObj.TagRef tagRef, List<RTedgeXmlObj.Tag> tags)
        {
            // The four wrappers turn the shared bool lookup IsTagRefInTags into a kind-specific
            // error code and differ only in that code.
            int ret = Define.ErrorCode.NONE;

            if (!IsTagRefInTags(tagRef, tags))
            {
                ret = Define.ErrorCode.NOT_EXIST_TAGREF_IN_TAGS;
            }
            return ret;
        }
        /// <summary>
        /// TAGLISTREF(EG_SHAREDBUF、EG_CUSTOMSERVICE)内のTAGが、TAGの中にあるかチェックする
        /// </summary>
        /// <param name="tagRef"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public static int CheckTagRefINInTags(RTedgeXmlObj.TagRef tagRef, List<RTedgeXmlObj.Tag> tags)
        {
            // This wrapper returns NONE when the name is found and the IN-specific code otherwise.
            int ret = Define.ErrorCode.NONE;

            if (!IsTagRefInTags(tagRef, tags))
            {
                ret = Define.ErrorCode.NOT_EXIST_TAGREFIN_IN_TAGS;
            }
            return ret;
        }
        /// <summary>
        /// Same as CheckTagRefINInTags, except that a missing tag gives the OUT error code.
        /// </summary>
        public static int CheckTagRefOUTInTags(RTedgeXmlObj.TagRef tagRef, List<RTedgeXmlObj.Tag> tags)
        {
            int ret = Define.ErrorCode.NONE;

            if (!IsTagRefInTags(tagRef, tags))
            {
                ret = Define.ErrorCode.NOT_EXIST_TAGREFOUT_IN_TAGS;
            }
            return ret;
        }
        /// <summary>
        /// TAGLISTREF(EG_DATASET_DEFINE)内のTAGが、TAGの中にあるかチェックする
        /// </summary>
        /// <param name="tagRef"></param>
        /// <param name="tags"></param>
        /// <returns></returns>
        public static int CheckDatasetTagRefInTags(RTedgeXmlObj.TagRef tagRef, List<RTedgeXmlObj.Tag> tags)
        {
            // A missing tag gives the dataset-specific code, which CheckTreeItem reports for
            // DatasetTagRef items.
            int ret = Define.ErrorCode.NONE;

            if (!IsTagRefInTags(tagRef, tags))
            {
                ret = Define.ErrorCode.NOT_EXIST_DSETTAGREF_IN_TAGS;
            }
            return ret;
        }
        /// <summary>
        /// EG_DATASET_DEFINE/@name の値が一意であるかチェックする
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="datasets"></param>
        /// <returns></returns>
        public static int CheckSameDatasetName(RTedgeXmlObj.Dataset dataset, List<RTedgeXmlObj.Dataset> datasets)
        {
            // A null datasets list would make the foreach throw. The file-list overload passes
            // service lists only after a null check.
            int ret = Define.ErrorCode.NONE;
            bool check = false;

            //EG_DATASET_DEFINENAMEが一意であるかチェック
            foreach (RTedgeXmlObj.Dataset _dataset in datasets)
            {
                // Comparing references skips the dataset itself when it appears in the list. A
                // second dataset with the same name is a duplicate even when it is in another
                // list.
                if (dataset != _dataset && dataset.Name == _dataset.Name)
                {
                    check = true;
                    break;
                }
            }
            // check is true only when a different object with an equal Name was found.
            if (check)
            {
                ret = Define.ErrorCode.EXIST_SAME_NAMES_IN_DSET;
            }
            return ret;
        }
        /// <summary>
        /// EG_COLLECTOR/@name の値が一意であるかチェックする
        /// </summary>
        /// <param name="collector"></param>
        /// <param name="collectors"></param>
        /// <returns></returns>
        public static int CheckSameCollectorName(RTedgeXmlObj.Collector collector, List<RTedgeXmlObj.Collector> collectors)
        {
            // This overload looks only within the one list it is given. The file-list overload
            // calls it once per service.
            int ret = Define.ErrorCode.NONE;
            bool check = false;

            //EG_COLLECTOR属性のNAMEが一意であるかチェック
            foreach (RTedgeXmlObj.Collector _collector in collectors)
            {
                // The collector itself is skipped by reference, so a collector that appears only
                // once never matches itself.
                if (collector != _collector && collector.Name == _collector.Name)
                {
                    check = true;
                    break;
                }
            }
            if (check)
            {
                ret = Define.ErrorCode.EXIST_SAME_NAMES_IN_COLL;
            }
            return ret;
        }

        /// <summary>
        /// コレクターが参照するデータセットIDがデータセットにあることチェック
        /// </summary>
        /// <param name="collector"></param>
        /// <param name="datasets"></param>
        /// <returns></returns>
        public static int CheckCollectorInDataset(RTedgeXmlObj.Collector collector, List<RTedgeXmlObj.Dataset> datasets)
        {
            // check becomes true at the first dataset whose Name equals the collector's
            // DatasetName.
            int ret = Define.ErrorCode.NONE;
            bool check = false;

            //EG_COLLECT属性のDATASETが、EG_DATASET属性のNAMEにあるかチェック
            foreach (RTedgeXmlObj.Dataset _dataset in datasets)
            {
                // Matching is exact and case-sensitive string equality.
                if (collector.DatasetName == _dataset.Name)
                {
                    check = true;
                    break;
                }
            }
            // An empty datasets list leaves check false, so the result reports a missing dataset.
            if (!check)
            {
                ret = Define.ErrorCode.NOT_EXIST_COLLDSET_IN_DSETS;
            }
            return ret;
        }
        /// <summary>
        /// コレクターの参照データがコレクターに定義されていることをチェックする
        /// </summary>
        /// <param name="collectorRef"></param>
        /// <param name="collectors"></param>
        /// <returns></returns>
        public static int CheckCollectorRefInCollectors(RTedgeXmlObj.CollectorRef collectorRef, List<RTedgeXmlObj.Collector> collectors)
        {
            int ret = Define.ErrorCode.NONE;
            bool check = false;

            //EG_COLLECTORREFが参照しているEG_COLLECTOR属性のNAMEにあるかチェック
            foreach (RTedgeXmlObj.Collector _collector in collectors)
            {
                // The match is an exact, case-sensitive comparison between the reference's Name
                // and a collector's Name.
                if (collectorRef.Name == _collector.Name)
                {
                    check = true;
                    break;
                }
            }
            // An empty collectors list leaves check false and gives the not-found code.
            if (!check)
            {
                ret = Define.ErrorCode.NOT_EXIST_COLLREF_IN_COLLREFS;
            }
            return ret;
        }
        /// <summary>
        /// EG_SERVICE/@dependent が参照するサービスが存在することチェックする
        /// </summary>
        /// <param name="service"></param>
        /// <param name="services"></param>
        /// <returns></returns>
        public static int CheckSrvdepInServices(RTedgeXmlObj.Service service, List<RTedgeXmlObj.Service> services)
        {
            int ret = Define.ErrorCode.NONE;
            bool check = false;

            //dependent属性が未指定の場合はここで戻る
            if (String.IsNullOrEmpty(service.Dependent))
            {
                // An unset Dependent needs no lookup and passes for any services list, even an
                // empty one.
                return ret;
            }
            // Dependent は ';' 区切り（EgBoot と同じ）。全ての名前がサービスにあること
            check = service.Dependent.Split(';').All(name => services.Exists(_service => name == _service.Name));
            // For example, Dependent "A;B" passes when services A and B both exist and fails with
            // only A. Pieces are not trimmed, so "A; B" needs a service named " B", and the empty
            // piece from "A;" needs a service whose Name is the empty string.
            if (!check)
            {
                ret = Define.ErrorCode.NOT_EXIST_DEP_IN_SRVS;
            }
            return ret;
        }
        /// <summary>
        /// EG_SERVICE/@name の値が一意であるかチェックする
        /// </summary>
        /// <param name="service"></param>
        /// <param name="services"></param>
        /// <returns></returns>
        public static int CheckSameServiceName(RTedgeXmlObj.Service service, List<RTedgeXmlObj.Service> services)
        {
            // The service itself is skipped by reference, so only a second Service object with the
            // same Name sets check.
            int ret = Define.ErrorCode.NONE;
            bool check = false;

            //EG_SERVICE属性のNAMEが一意であるかチェック
            foreach (RTedgeXmlObj.Service _service in services)
            {
                // The service itself is skipped by reference. Only another service with the same
                // Name counts as a duplicate.
                if (service != _service && service.Name == _service.Name)
                {
                    check = true;
                    break;
                }
            }
            if (check)
            {
                ret = Define.ErrorCode.EXIST_SAME_NAMES_IN_SRV;
            }
            return ret;
        }
        /// <summary>
        /// EG_SERVICE/@dependent が参照するBootServicesが存在することチェックする
        /// </summary>
        /// <param name="service"></param>
        /// <param name="eciFile"></param>
        /// <returns></returns>
        public static int CheckServiceDependent(RTedgeXmlObj.Service service, EciFileMgmt eciFile)
        {
            int ret = Define.ErrorCode.NONE;
            bool check = false;

            //dependent属性が未指定の場合はここで戻る
            if (String.IsNullOrEmpty(service.Dependent))
            {
                // This is the same early return as in CheckSrvdepInServices, so an unset Dependent
                // passes for any file.
                return ret;
            }
            // Only services listed at the top level of this one file are searched.
            check = CheckSrvdepInServices(service, eciFile.eciData.Services) == Define.ErrorCode.NONE;
            // Any failure of the inner lookup is mapped to NOT_SATISFIED_SRVDEP, a code distinct
            // from the general dependency-not-found code.
            if (!check)
            {
                ret = Define.ErrorCode.NOT_SATISFIED_SRVDEP;
            }
            return ret;
        }
        /// <summary>
        /// TAGLISTREF(EG_SERVICE、EG_COLLECTOR)内のTAGが、TAGの中にあるかチェックする
        /// </summary>
        /// <param name="tagRef"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckTagRefInTags(RTedgeXmlObj.TagRef tagRef, List<EciFileMgmt> eciFiles)
        {
            // ret starts as NONE, so an empty file list counts as found. A miss in every searched
            // list leaves the not-found code in ret.
            int ret = Define.ErrorCode.NONE;

            //グローバル
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                // eciData.Tags is iterated without a null check, so every loaded file must carry a
                // global tag list, even if it is empty.
                ret = CheckTagRefInTags(tagRef, eciFile.eciData.Tags);
                // A file's global tags are searched before the tags of its services.
                if (ret == Define.ErrorCode.NONE) break;

                //サービス
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    // A service without its own tag list is skipped, not treated as a miss.
                    if (service.Tags != null)
                    {
                        // Each service's tags are searched in order, and the first service holding
                        // the name ends the inner loop.
                        ret = CheckTagRefInTags(tagRef, service.Tags);
                        if (ret == Define.ErrorCode.NONE) break;
                    }
                }
                // Carries a match found in an inner service out of the file loop.
                if (ret == Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// TAGLISTREF(EG_SHAREDBUF、EG_CUSTOMSERVICE)内のTAGが、TAGの中にあるかチェックする
        /// </summary>
        /// <param name="tagRef"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckTagRefINInTags(RTedgeXmlObj.TagRef tagRef, List<EciFileMgmt> eciFiles)
        {
            // The search order is the same as in the TagRef lookup: each file's global tags, then
            // each service's tags, stopping at the first match.
            int ret = Define.ErrorCode.NONE;

            //グローバル
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                ret = CheckTagRefINInTags(tagRef, eciFile.eciData.Tags);
                if (ret == Define.ErrorCode.NONE) break;

                //サービス
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    if (service.Tags != null)
                    {
                        ret = CheckTagRefINInTags(tagRef, service.Tags);
                        if (ret == Define.ErrorCode.NONE) break;
                    }
                }
                if (ret == Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// Same search as the other reference lookups, but reports the OUT error code.
        /// </summary>
        public static int CheckTagRefOUTInTags(RTedgeXmlObj.TagRef tagRef, List<EciFileMgmt> eciFiles)
        {
            // Like the IN lookup, an empty file list returns NONE, and a miss everywhere returns
            // the OUT-specific code.
            int ret = Define.ErrorCode.NONE;

            //グローバル
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                ret = CheckTagRefOUTInTags(tagRef, eciFile.eciData.Tags);
                if (ret == Define.ErrorCode.NONE) break;

                //サービス
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    if (service.Tags != null)
                    {
                        ret = CheckTagRefOUTInTags(tagRef, service.Tags);
                        if (ret == Define.ErrorCode.NONE) break;
                    }
                }
                if (ret == Define.ErrorCode.NONE) break;
            }
            return ret;
        }

        /// <summary>
        /// TAGLISTREF(EG_DATASET_DEFINE)内のTAGが、TAGの中にあるかチェックする
        /// </summary>
        /// <param name="tagRef"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckDatasetTagRefInTags(RTedgeXmlObj.TagRef tagRef, List<EciFileMgmt> eciFiles)
        {
            // Dataset tag references use the same file-then-service search, so a dataset may refer
            // to a tag defined inside any service of any file.
            int ret = Define.ErrorCode.NONE;

            //グローバル
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                ret = CheckDatasetTagRefInTags(tagRef, eciFile.eciData.Tags);
                if (ret == Define.ErrorCode.NONE) break;

                //サービス
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    if (service.Tags != null)
                    {
                        ret = CheckDatasetTagRefInTags(tagRef, service.Tags);
                        if (ret == Define.ErrorCode.NONE) break;
                    }
                }
                if (ret == Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// EG_DATASET_DEFINE/@name の値が一意であるかチェックする
        /// </summary>
        /// <param name="dataset"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckSameDatasetName(RTedgeXmlObj.Dataset dataset, List<EciFileMgmt> eciFiles)
        {
            // Unlike the lookups, this loop stops at the first failure, so a duplicate in any
            // file-level or service-level dataset list ends the search.
            int ret = Define.ErrorCode.NONE;

            //グローバル
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                // The dataset is skipped only by reference, so the same object in its own list is
                // ignored, while a different object with an equal Name counts as a duplicate.
                ret = CheckSameDatasetName(dataset, eciFile.eciData.Datasets);
                if (ret != Define.ErrorCode.NONE) break;

                //サービス
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    if (service.Datasets != null)
                    {
                        ret = CheckSameDatasetName(dataset, service.Datasets);
                        if (ret != Define.ErrorCode.NONE) break;
                    }
                }
                if (ret != Define.ErrorCode.NONE) break;
            }
            // An empty file list returns NONE, meaning no duplicate was found.
            return ret;
        }
        /// <summary>
        /// EG_COLLECTOR/@name の値が一意であるかチェックする
        /// </summary>
        /// <param name="collector"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckSameCollectorName(RTedgeXmlObj.Collector collector, List<EciFileMgmt> eciFiles)
        {
            // ret becomes nonzero only at a duplicate. With no services anywhere it stays NONE.
            int ret = Define.ErrorCode.NONE;

            //サービス
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                // Only service-level collector lists are searched. Collectors outside services are
                // not part of this check.
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    // service.Collectors is passed without a null check, so each service must hold
                    // a collector list, which may be empty.
                    ret = CheckSameCollectorName(collector, service.Collectors);
                    if (ret != Define.ErrorCode.NONE) break;
                }
                if (ret != Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// コレクターが参照するデータセットIDがデータセットにあることチェック
        /// </summary>
        /// <param name="collector"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckCollectorInDataset(RTedgeXmlObj.Collector collector, List<EciFileMgmt> eciFiles)
        {
            // An empty file list returns NONE, so the dataset reference counts as found.
            int ret = Define.ErrorCode.NONE;

            //グローバル
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                // File-level datasets are searched first, then the datasets of each service.
                ret = CheckCollectorInDataset(collector, eciFile.eciData.Datasets);
                // File-level Datasets are iterated without a null check, while the service-level
                // lists below are skipped when null.
                if (ret == Define.ErrorCode.NONE) break;

                //サービス
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    if (service.Datasets != null)
                    {
                        ret = CheckCollectorInDataset(collector, service.Datasets);
                        if (ret == Define.ErrorCode.NONE) break;
                    }
                }
                if (ret == Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// コレクターの参照データがコレクターに定義されていることをチェックする
        /// </summary>
        /// <param name="collectorRef"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckCollectorRefInCollectors(RTedgeXmlObj.CollectorRef collectorRef, List<EciFileMgmt> eciFiles)
        {
            // ret is set only inside the service loop, so if no file has any service the reference
            // is reported as found.
            int ret = Define.ErrorCode.NONE;

            //サービス
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                foreach (RTedgeXmlObj.Service service in eciFile.eciData.Services)
                {
                    // The search stops at the first service whose collectors contain the
                    // referenced name.
                    ret = CheckCollectorRefInCollectors(collectorRef, service.Collectors);
                    // The first service whose collectors contain the name ends both loops through
                    // the matching check after the inner loop.
                    if (ret == Define.ErrorCode.NONE) break;
                }
                if (ret == Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// EG_SERVICE/@dependent が参照するサービスが存在することチェックする
        /// </summary>
        /// <param name="service"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckSrvdepInServices(RTedgeXmlObj.Service service, List<EciFileMgmt> eciFiles)
        {
            // With an empty file list the loop does not run and NONE is returned.
            int ret = Define.ErrorCode.NONE;

            // Each file's top-level services are searched in turn. The dependency counts as
            // resolved at the first file that defines it.
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                ret = CheckSrvdepInServices(service, eciFile.eciData.Services);
                if (ret == Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// EG_SERVICE/@name の値が一意であるかチェックする
        /// </summary>
        /// <param name="service"></param>
        /// <param name="eciFiles"></param>
        /// <returns></returns>
        public static int CheckSameServiceName(RTedgeXmlObj.Service service, List<EciFileMgmt> eciFiles)
        {
            // ret becomes nonzero at the first file whose top-level services hold another object
            // with the same Name.
            int ret = Define.ErrorCode.NONE;

            //グローバル
            foreach (EciFileMgmt eciFile in eciFiles)
            {
                // Only top-level service lists are compared. The loop stops at the first duplicate
                // found.
                ret = CheckSameServiceName(service, eciFile.eciData.Services);
                if (ret != Define.ErrorCode.NONE) break;
            }
            return ret;
        }
        /// <summary>
        /// プロジェクト名称のチェック
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static int ProjectName(string name)
        {
            // Project names must be nonblank, half-width and at most 100 bytes.
            int errCode = Define.ErrorCode.NONE;

            if (IsStrWhiteSpace(name))
            {
                return Define.ErrorCode.NULL;
            }
            else if (!IsStrHWAC(name))
            {
                return Define.ErrorCode.EXCEPT_HWAC;
            }
            else if (IsStrOverByteNum(name, 100))
            {
                return Define.ErrorCode.OVER_BYTE;
            }
            return errCode;
        }
        /// <summary>
        /// 文字列が空白かどうかチェック
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static bool IsStrWhiteSpace(string str)
        {
            // String.IsNullOrWhiteSpace also treats the full-width ideographic space as
            // whitespace, so a name of only such spaces counts as blank.
            bool check = false;

            //stringの内容が空文字またはnullまたは空白文字("　"と" "で判定)ならtrueを返す
            if (String.IsNullOrWhiteSpace(str))
            {
                check = true;
            }
            return check;
        }
        /// <summary>
        /// 文字列のバイト数が規定値以上かどうかチェック
        /// </summary>
        /// <param name="str"></param>
        /// <param name="byteNum"></param>
        /// <returns></returns>
        private static bool IsStrOverByteNum(string str, int byteNum)
        {
            // Null is counted as an empty string, so it never exceeds a limit of zero or more.
            int s_byte;
            bool check = false;

            //Shift_JISのバイト数を取得する
            s_byte = System.Text.Encoding.GetEncoding("Shift_JIS").GetByteCount(str ?? "");
            // A length equal to byteNum passes. With a limit of 48, "ABC" is 3 bytes and passes,
            // while 25 full-width characters make 50 bytes and fail.
            if (byteNum < s_byte)
            {
                check = true;
            }

            return check;
        }
        /// <summary>
        /// 文字のバイト数と文字数が一致する(半角文字のみ)かどうかチェック
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static bool IsStrHWAC(string str)
        {
            // A string passes only when every character encodes to one Shift_JIS byte. "ABC" gives
            // 3 bytes for 3 characters and passes, "Aあ" gives 3 bytes for 2 characters and fails,
            // and null and empty strings pass.
            bool check = false;

            //Shift_JISのバイト数と文字数が一致するか判定
            if (System.Text.Encoding.GetEncoding("Shift_JIS").GetByteCount(str ?? "") == (str ?? "").Length)
            {
                check = true;
            }
            return check;
        }
        /// <summary>
        /// 数字かどうかチェック
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static bool IsStrNum(string str)
        {
            bool check = false;

            // num is discarded; only whether the text parses matters.
            int num;
            // Accepts anything int.TryParse accepts, including a leading sign and surrounding
            // whitespace. Numbers outside the int range fail.
            check = int.TryParse(str, out num);
            return check;
        }
        /// <summary>
        /// Both bounds are inclusive. Text that does not parse as an int is treated as out of
        /// range.
        /// </summary>
        private static bool IsStrWithinRange(string str, int min, int max)
        {
            // With bounds 0 and 255, "0" and "255" pass, "256" and "-1" fail, and "x" fails
            // because it does not parse.
            int num;
            bool check;

            //文字から数字に変換
            if (int.TryParse(str, out num))
            {
                //数字の範囲内にあるかチェック
                if (num >= min && num <= max)
                {
                    check = true;
                }
                else
                {
                    check = false;
                }
            }
            else
            {
                check = false;
            }
            return check;
        }
        /// <summary>
        /// Name matching is exact and case-sensitive. An empty tag list never matches.
        /// </summary>
        private static bool IsTagRefInTags(RTedgeXmlObj.TagRef tagRef, List<RTedgeXmlObj.Tag> tags)
        {
            // The loop stops at the first tag with the same Name, so duplicate names in the list
            // do not change the result.
            bool check = false;

            //タグ参照がタグの中にあるかチェック
            foreach (RTedgeXmlObj.Tag tag in tags)
            {
                if (tagRef.Name == tag.Name)
                {
                    check = true;
                    break;
                }
            }
            return check;
        }
    }
}

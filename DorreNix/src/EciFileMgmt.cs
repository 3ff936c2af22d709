/*
 * Wraps one ECI file: its path, the RTedge object tree read from it, and a changed flag.
 * ReadEciFile builds an instance from disk, the add and remove methods edit the lists under
 * eciData in place, and Save writes the whole tree back to the same path. Services are addressed
 * by position in eciData.Services and items by a TreeItem's Index, so these must match current
 * list positions when a method is called. Indexes at or past a list's Count make a method return
 * without change, and only Save touches isChanged, clearing it.
 */
using System;
using System.Collections.Generic;

namespace DorreNix
{
    public class EciFileMgmt
    {
        /// <summary>
        /// ECIファイル名
        /// </summary>
        public string eciFileName;

        /// <summary>
        /// ECIファイルの読み込みデータ         TreeViewの要素と同じなので，保存する時は一々Treeと連携を取る必要はない
        /// </summary>
        public RTedgeXmlObj.RTedge eciData;

        /// <summary>
        /// ファイルの変更状態
        /// </summary>
        public bool isChanged;        


        /// <summary>
        /// ECIファイルを読み込んで管理対象にする
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static EciFileMgmt ReadEciFile(string filename)
        {
            // Stays null unless loading succeeds and gives a non-null object, so callers receive
            // null both for an unreadable file and for an empty result.
            EciFileMgmt eciMgmt = null;

            // Any exception from loading, such as a missing file or XML that does not fit RTedge,
            // is caught and dropped, leaving the null result.
            try
            {
                RTedgeXmlObj.RTedge data = EgBoot.MnXmlUtility.LoadFromFile<RTedgeXmlObj.RTedge>(filename);

                if (data != null)
                {
                    eciMgmt = new EciFileMgmt();
                    // The path is stored exactly as given, and Save later overwrites the file at
                    // this same path.
                    eciMgmt.eciFileName = filename;
                    eciMgmt.eciData = data;
                }
            }
            catch (Exception)
            {
                // 読み込めないファイルを選択時の処理
            }

            return eciMgmt;
        }

        /// <summary>
        /// 現在の状態を保存
        /// </summary>
        /// <returns></returns>
        public bool Save()
        {
            bool ret = false;
            try
            {
                // Serializes the entire eciData tree in one call, replacing the file's previous
                // contents.
                EgBoot.MnXmlUtility.SaveToFile(eciFileName, eciData, typeof(RTedgeXmlObj.RTedge));
                // Cleared only after the write returns, so a failed save leaves isChanged as it
                // was.
                this.isChanged = false;
                ret = true;
            }
            catch (Exception)
            {
                // Exceptions are swallowed here, so the false return value is the only sign that
                // the save failed.
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// ECIへのTagの追加
        /// </summary>
        /// <param name="tag"></param>
        public void AddTag(RTedgeXmlObj.Tag tag)
        {
            // Appends to the top-level Tags list, which must already be non-null because this
            // method does not create it.
            eciData.Tags.Add(tag);
        }


        /// <summary>
        /// ECIへのサービスの追加
        /// </summary>
        /// <param name="service"></param>
        public void AddService(RTedgeXmlObj.Service service)
        {
            // As with Tags, the Services list must already exist for this append to work.
            eciData.Services.Add(service);
        }


        /// <summary>
        /// 特定のServiceへのTagの追加
        /// </summary>
        /// <param name="serviceIndex"></param>
        /// <param name="tag"></param>
        public void AddServiceTag(int serviceIndex, RTedgeXmlObj.Tag tag)
        {
            // Only the upper bound is checked. With 2 services, index 2 returns without adding,
            // while index 1 appends to the second service.
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので追加不可
                return;
            }

            // The per-service list may be null, so it is created on first use instead of failing.
            if (eciData.Services[serviceIndex].Tags == null)
            {
                eciData.Services[serviceIndex].Tags = new List<RTedgeXmlObj.Tag>();
            }
            eciData.Services[serviceIndex].Tags.Add(tag);
        }

        /// <summary>
        /// 特定のServiceへのDatasetの追加
        /// </summary>
        /// <param name="serviceIndex"></param>
        /// <param name="dataset"></param>
        public void AddServiceDataset(int serviceIndex, RTedgeXmlObj.Dataset dataset)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので追加不可
                return;
            }
            // The same lazy creation as for Tags applies here, for the service's Datasets list.
            if (eciData.Services[serviceIndex].Datasets == null)
            {
                eciData.Services[serviceIndex].Datasets = new List<RTedgeXmlObj.Dataset>();
            }
            eciData.Services[serviceIndex].Datasets.Add(dataset);
        }

        /// <summary>
        /// 特定のServiceへのMailboxの追加
        /// </summary>
        /// <param name="serviceIndex"></param>
        /// <param name="mailBox"></param>
        public void AddMailbox(int serviceIndex, RTedgeXmlObj.MailBox mailBox)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので追加不可
                return;
            }
            // MailBoxes is created on demand in the same way before the append.
            if (eciData.Services[serviceIndex].MailBoxes == null)
            {
                eciData.Services[serviceIndex].MailBoxes = new List<RTedgeXmlObj.MailBox>();
            }
            eciData.Services[serviceIndex].MailBoxes.Add(mailBox);
        }

        /// <summary>
        /// 特定のServiceへのCollectorの追加
        /// </summary>
        /// <param name="serviceIndex"></param>
        /// <param name="collector"></param>
        public void AddCollector(int serviceIndex, RTedgeXmlObj.Collector collector)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので追加不可
                return;
            }
            // Collectors is created on demand in the same way before the append.
            if (eciData.Services[serviceIndex].Collectors == null)
            {
                eciData.Services[serviceIndex].Collectors = new List<RTedgeXmlObj.Collector>();
            }
            eciData.Services[serviceIndex].Collectors.Add(collector);
        }

        /// <summary>
        /// Tagsの全消去
        /// </summary>
        public void RemoveTags()
        {
            // Empties the existing list in place; the list object itself stays attached to
            // eciData.
            eciData.Tags.Clear();
        }

        /// <summary>
        /// Removes the top-level tag at treeItem.Index, so that Index must be the tag's position in
        /// eciData.Tags. Later tags shift down by one: removing index 1 from [a, b, c] leaves [a,
        /// c], and c moves to index 1.
        /// </summary>
        public void RemoveTag(TreeItem treeItem)
        {
            if (treeItem.Index >= eciData.Tags.Count)
            {
                return;
            }
            eciData.Tags.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのTagsの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveTags(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            // Requires the service's Tags list to exist, since this method does not create it the
            // way AddServiceTag does.
            eciData.Services[serviceIndex].Tags.Clear();
        }

        /// <summary>
        /// The service index is checked first, and the || short-circuit stops the Tags count check
        /// from indexing a service that does not exist.
        /// </summary>
        public void RemoveTag(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].Tags.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].Tags.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// Datasetsの全消去
        /// </summary>
        public void RemoveDatasets()
        {
            eciData.Datasets.Clear();
        }

        /// <summary>
        /// Dataset単体の削除
        /// </summary>
        /// <param name="treeItem"></param>
        public void RemoveDataset(TreeItem treeItem)
        {
            if (treeItem.Index >= eciData.Datasets.Count)
            {
                return;
            }
            eciData.Datasets.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのDatasetsの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveDatasets(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            eciData.Services[serviceIndex].Datasets.Clear();
        }

        /// <summary>
        /// 特定のServiceのDataset単体の削除
        /// </summary>
        /// <param name="serviceIndex"></param>
        /// <param name="treeItem"></param>
        public void RemoveDataset(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].Datasets.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].Datasets.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のDatasetのTagRefsの全消去
        /// </summary>
        /// <param name="treeItem"></param>
        public void RemoveDatasetTagRefs(TreeItem treeItem)
        {
            // Here treeItem.Index selects a top-level dataset, not a tag reference, and that
            // dataset's whole TagRefs list is emptied.
            if (treeItem.Index >= eciData.Datasets.Count)
            {
                // 無効なデータセットなので削除不可
                return;
            }
            eciData.Datasets[treeItem.Index].TagRefs.Clear();
        }

        /// <summary>
        /// datasetIndex picks the top-level dataset, and treeItem.Index picks the tag reference
        /// inside that dataset's TagRefs.
        /// </summary>
        public void RemoveDatasetTagRef(int datasetIndex, TreeItem treeItem)
        {
            if (datasetIndex >= eciData.Datasets.Count || treeItem.Index >= eciData.Datasets[datasetIndex].TagRefs.Count)
            {
                // 無効なデータセットなので削除不可
                return;
            }
            eciData.Datasets[datasetIndex].TagRefs.RemoveAt(treeItem.Index);
        }


        /// <summary>
        /// 特定のServiceのDataset.TagRefsの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveDatasetTagRefs(int serviceIndex, TreeItem treeItem)
        {
            // The service is checked on its own first so that the dataset check below can safely
            // index into it.
            if (serviceIndex >= eciData.Services.Count)
            {
                return;
            }
            // In this overload, treeItem.Index names a dataset within the chosen service.
            if (treeItem.Index >= eciData.Services[serviceIndex].Datasets.Count)
            {
                // 無効なデータセットなので削除不可
                return;
            }

            eciData.Services[serviceIndex].Datasets[treeItem.Index].TagRefs.Clear();
        }

        /// <summary>
        /// A three-level removal: the service by serviceIndex, a dataset within it by datasetIndex,
        /// then the tag reference at treeItem.Index. Each level is range-checked before the next is
        /// indexed.
        /// </summary>
        public void RemoveDatasetTagRef(int serviceIndex, int datasetIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                return;
            }
            if (datasetIndex >= eciData.Services[serviceIndex].Datasets.Count || treeItem.Index >= eciData.Services[serviceIndex].Datasets[datasetIndex].TagRefs.Count)
            {
                // 無効なデータセットなので削除不可
                return;
            }

            eciData.Services[serviceIndex].Datasets[datasetIndex].TagRefs.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのTagRefsの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveTagRefs(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            eciData.Services[serviceIndex].TagRefs.Clear();
        }

        /// <summary>
        /// TagRefs, TagRefs_IN and TagRefs_OUT are separate lists on a service. treeItem.Index is a
        /// position in only one of them, so the method used must match the list the item belongs
        /// to.
        /// </summary>
        public void RemoveTagRef(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].TagRefs.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].TagRefs.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのTagRefs_INの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveTagRefsIN(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            eciData.Services[serviceIndex].TagRefs_IN.Clear();
        }

        /// <summary>
        /// This removes from the TagRefs_IN list only, using the same two-step range check as the
        /// other single-item removers.
        /// </summary>
        public void RemoveTagRefIN(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].TagRefs_IN.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].TagRefs_IN.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのTagRefs_OUTの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveTagRefsOUT(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            eciData.Services[serviceIndex].TagRefs_OUT.Clear();
        }

        /// <summary>
        /// 特定のServiceのTagRefs_OUTの特定の削除
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveTagRefOUT(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].TagRefs_OUT.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].TagRefs_OUT.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのCollectorsの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveCollectors(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            eciData.Services[serviceIndex].Collectors.Clear();
        }

        /// <summary>
        /// Collectors and CollectorRefs are distinct lists, and this method removes from
        /// Collectors.
        /// </summary>
        public void RemoveCollector(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].Collectors.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].Collectors.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのCollectorRefsの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveCollectorRefs(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            eciData.Services[serviceIndex].CollectorRefs.Clear();
        }

        /// <summary>
        /// This removes from the CollectorRefs list, leaving the service's Collectors unchanged.
        /// </summary>
        public void RemoveCollectorRef(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].CollectorRefs.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].CollectorRefs.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// 特定のServiceのMailboxesの全消去
        /// </summary>
        /// <param name="serviceIndex"></param>
        public void RemoveMailboxes(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                // 無効なサービスなので削除不可
                return;
            }
            eciData.Services[serviceIndex].MailBoxes.Clear();
        }

        /// <summary>
        /// The service's mailboxes are kept in its MailBoxes list, which is where this removal
        /// happens.
        /// </summary>
        public void RemoveMailbox(int serviceIndex, TreeItem treeItem)
        {
            if (serviceIndex >= eciData.Services.Count || treeItem.Index >= eciData.Services[serviceIndex].MailBoxes.Count)
            {
                return;
            }
            eciData.Services[serviceIndex].MailBoxes.RemoveAt(treeItem.Index);
        }

        /// <summary>
        /// Servicesの全消去
        /// </summary>
        public void RemoveServices()
        {
            // Removes every service. Any serviceIndex held from before then fails the range
            // checks, so the per-service methods do nothing.
            eciData.Services.Clear();
        }

        /// <summary>
        /// Later services shift down by one. Removing index 0 of three services moves the former
        /// index 2 to index 1, and index 2 becomes out of range.
        /// </summary>
        public void RemoveService(int serviceIndex)
        {
            if (serviceIndex >= eciData.Services.Count)
            {
                return;
            }
            eciData.Services.RemoveAt(serviceIndex);
        }
    }//class
}//namespace

/*
 * Builds and edits an in-memory tree of TreeItem nodes that mirrors EciFileMgmt data: a file node
 * holds an RTedge node, whose groups are Tags, Datasets and Services, and each service holds eight
 * fixed groups. The static builders walk EciProjMgmt and EciFileMgmt top-down and number the
 * entries of each data list from 0. The Search methods climb through Parent or descend through
 * Children by ItemType. When a group is missing on an RTedge, Service or Dataset node, they create
 * it and place it through the matching Add method. UpRow, DownRow and SortRow reorder siblings
 * together with the data list that MainWindow.projMgmt returns for their parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace DorreNix
{
    /// <summary>
    /// One node of the editor tree. Parent and Children form the hierarchy, and Index is meant to
    /// equal the node's position in Parent.Children. ItemType holds an DorreNix.ItemType value as
    /// int, and Filename names the configuration file the node belongs to. Each property raises
    /// PropertyChanged only when the new value differs.
    /// </summary>
    public class TreeItem : System.ComponentModel.INotifyPropertyChanged
    {
        // メンバ変数
        private string _name;
        /// <summary>
        /// Back link used by every upward search and by SearchRoot. The builders and the Add
        /// methods set it on each node they attach. Nodes returned by the Create and ...2TreeItem
        /// helpers have it null until a caller attaches them.
        /// </summary>
        private TreeItem _parent;
        /// <summary>
        /// The parameterless constructor always leaves an empty collection here. The six-argument
        /// constructor stores the given reference as is, so a caller passing null would make
        /// SearchItemType and the Add methods throw on it.
        /// </summary>
        private ObservableCollection<TreeItem> _children;
        private string _filename;
        /// <summary>
        /// Every Search method switches on this value. Nodes from the parameterless constructor
        /// keep 0 until it is set, and the file node built by EciFileMgmt2TreeItem is never given a
        /// type.
        /// </summary>
        private int _itemType;
        /// <summary>
        /// No method here reads Index to locate a node. Lookups go by ItemType or by position in
        /// Children, so a stale Index does not affect them; it only matters to whatever displays or
        /// reads it.
        /// </summary>
        private int _index;
        private bool _isSelected;
        private bool _isExpanded;
        /// <summary>
        /// UpRow and DownRow set this to true on each MainWindow.treeItems entry whose Filename
        /// matches the moved node. Nothing in this class sets it back to false.
        /// </summary>
        private bool _isChanged;

        // コンストラクタ
        public TreeItem()
        {
            // Goes through the setter, so Name starts as an empty string rather than null; no
            // handler can be attached yet, so no event fires.
            Name = "";
            Children = new ObservableCollection<TreeItem>();
        }

        /// <summary>
        /// Assigns the backing fields directly, so no PropertyChanged is raised and IsSelected,
        /// IsExpanded and IsChanged stay false. The Search methods use it to make a missing group
        /// with parent, file and type in one step. The index they pass is provisional, because most
        /// of the Add methods they call renumber all children afterwards.
        /// </summary>
        public TreeItem(string name, TreeItem parent, ObservableCollection<TreeItem> children, string filename, int itemType, int index)
        {
            this._name = name;
            this._parent = parent;
            this._children = children;
            this._filename = filename;
            this._itemType = itemType;
            this._index = index;
        }

        // プロパティ
        public string Name
        {
            set 
            {
                // Strings compare by value here, so assigning an equal name raises nothing.
                if (this._name != value)
                {
                    this._name = value;
                    this.NotifyPropertyChanged("Name");
                }
            }
            get
            {
                return this._name;
            }
        }

        public TreeItem Parent
        {
            set
            {
                // Parent is compared by reference. Re-assigning the same node, as
                // EciFileMgmt2TreeItem does for the RTedge and Services nodes, raises no event.
                if (this._parent != value)
                {
                    this._parent = value;
                    this.NotifyPropertyChanged("Parent");
                }
            }
            get
            {
                return this._parent;
            }
        }

        public ObservableCollection<TreeItem> Children
        {
            set
            {
                // Only replacing the whole collection raises a Children notification. Adding,
                // removing or moving entries inside it is reported by the ObservableCollection's
                // own CollectionChanged event instead.
                if (this._children != value)
                {
                    this._children = value;
                    this.NotifyPropertyChanged("Children");
                }
            }
            get
            {
                return this._children;
            }
        }

        public string Filename
        {
            set
            {
                if (this._filename != value)
                {
                    this._filename = value;
                    this.NotifyPropertyChanged("Filename");
                }
            }
            get
            {
                return this._filename;
            }
        }

        public int ItemType
        {
            set
            {
                if (this._itemType != value)
                {
                    this._itemType = value;
                    this.NotifyPropertyChanged("ItemType");
                }
            }
            get
            {
                return this._itemType;
            }
        }

        public int Index
        {
            set
            {
                // UpdateIndexOfChildren relies on this check: after a renumber, only siblings
                // whose position actually changed raise an event.
                if (this._index != value)
                {
                    this._index = value;
                    this.NotifyPropertyChanged("Index");
                }
            }
            get
            {
                return this._index;
            }
        }

        public bool IsSelected
        {
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.NotifyPropertyChanged("IsSelected");
                }
            }
            get
            {
                return this._isSelected;
            }
        }

        public bool IsExpanded
        {
            set
            {
                if (this._isExpanded != value)
                {
                    this._isExpanded = value;
                    this.NotifyPropertyChanged("IsExpanded");
                }
            }
            get
            {
                return this._isExpanded;
            }
        }

        public bool IsChanged
        {
            set
            {
                if (this._isChanged != value)
                {
                    this._isChanged = value;
                    this.NotifyPropertyChanged("IsChanged");
                }
            }
            get
            {
                return this._isChanged;
            }
        }

        /// <summary> 変更通知プロパティ </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary> PropertyChanged イベント(プロパティ値が変わったことを通知するイベント)を発行 </summary>
        private void NotifyPropertyChanged([System.Runtime.CompilerServices.CallerMemberNameAttribute] string propertyName = "")
        {
            // Nothing is raised while no handler is attached. Each setter passes its property name
            // explicitly, so the caller-member default is not relied on.
            if (this.PropertyChanged != null)
            {
                //propertyNameが指定されていたらpropertyNameを、なければ呼び出し元メソッドの名前を入れてイベントを発生させる
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// EciProjMgmtを ObservableCollection に変換する
        /// </summary>
        /// <param name="eciProjMgmt"></param>
        /// <returns></returns>
        public static ObservableCollection<TreeItem> EciProjMgmt2TreeItem(EciProjMgmt eciProjMgmt)
        {
            ObservableCollection<TreeItem> items = new ObservableCollection<TreeItem>();
            TreeItem item;
            int index = 0;

            // One file node per entry of eciList, in list order; an empty list gives an empty
            // collection.
            foreach (EciFileMgmt obj in eciProjMgmt.eciList)
            {
                item = EciFileMgmt2TreeItem(obj);
                // Post-increment: the first file gets 0 and the third gets 2, so Index equals the
                // node's position in items.
                item.Index = index++;
                items.Add(item);
            }

            return items;
        }

        /// <summary>
        /// EciFileMgmtを TreeItem に変換する
        /// </summary>
        /// <param name="eciFileMgmt"></param>
        /// <returns></returns>
        public static TreeItem EciFileMgmt2TreeItem(EciFileMgmt eciFileMgmt)
        {
            // The file node gets no Parent and no ItemType. It is the root at which SearchRoot
            // stops for every node of this file.
            TreeItem fileItem = new TreeItem();
            TreeItem rtedgeItem;
            TreeItem groupItem;
            // Name keeps only the last path segment, so "cfg/a.xml" shows as "a.xml". Filename
            // keeps the full value, and the builders copy it to every node below.
            fileItem.Name = System.IO.Path.GetFileName(eciFileMgmt.eciFileName);
            fileItem.Filename = eciFileMgmt.eciFileName;
            fileItem.Children = new ObservableCollection<TreeItem>();

            // The groups are added in the order Tags, Datasets, Services, so they sit at positions
            // 0, 1 and 2 of the RTedge children. SearchDatasetTagRef and SearchMailboxes(int)
            // index into exactly these positions. Each group's own Index stays 0 as its builder
            // set it.
            rtedgeItem = GetListRTedge(eciFileMgmt, fileItem);
            groupItem = GetListTags(eciFileMgmt);
            // GetListTags and GetListDatasets leave Parent unset, so the link is made here.
            // Without it, SearchRoot would stop at the group and SearchForItemFromRoot would
            // search only inside it.
            groupItem.Parent = rtedgeItem;
            rtedgeItem.Children.Add(groupItem);
            groupItem = GetListDatasets(eciFileMgmt);
            groupItem.Parent = rtedgeItem;
            rtedgeItem.Children.Add(groupItem);
            groupItem = GetListServices(eciFileMgmt, rtedgeItem);
            groupItem.Parent = rtedgeItem;
            rtedgeItem.Children.Add(groupItem);
            rtedgeItem.Parent = fileItem;
            fileItem.Children.Add(rtedgeItem);

            return fileItem;
        }

        /// <summary>
        /// クラス EciFileMgmt から　TreeItem　「RTedge」要素を作成する
        /// </summary>
        /// <param name="eciFile"></param>
        /// <returns></returns>
        public static TreeItem GetListRTedge(EciFileMgmt eciFile, TreeItem parentItem)
        {
            // Returns an RTedge node already linked to parentItem but not yet in its Children; the
            // caller adds it, as EciFileMgmt2TreeItem does.
            return new TreeItem
            {
                Children = new ObservableCollection<TreeItem>(),
                Name = "RTedge",
                Parent = parentItem,
                Filename = eciFile.eciFileName,
                ItemType = (int)DorreNix.ItemType.RTedge, // RTedgeの場合は1
                Index = 0
            };
        }

        /// <summary>
        /// クラス EciFileMgmt から　TreeItem　「Tags」要素を作成する
        /// </summary>
        /// <param name="eciFile"></param>
        /// <returns></returns>
        public static TreeItem GetListTags(EciFileMgmt eciFile)
        {
            TreeItem item;
            int index = 0;

            // Parent is left null here; the caller links the group into the tree.
            item = new TreeItem
            {
                Name = "Tags",
                Filename = eciFile.eciFileName,
                ItemType = (int)DorreNix.ItemType.Tags, // Tagsの場合は2
                Index = 0
            };

            // The default constructor has already given the group an empty collection, so it has
            // Children even when the file has no tags; this only swaps in a fresh empty one.
            if (0 < eciFile.eciData.Tags.Count)
            {
                item.Children = new ObservableCollection<TreeItem>();
            }

            foreach (RTedgeXmlObj.Tag obj in eciFile.eciData.Tags)
            {
                // Each tag node's Index is its position in eciData.Tags: three tags get 0, 1 and
                // 2.
                TreeItem itemdata = new TreeItem
                {
                    Name = obj.Name,
                    Parent = item,
                    Filename = eciFile.eciFileName,
                    ItemType = (int)DorreNix.ItemType.Tag, // Tagの場合は3
                    Index = index++
                };
                item.Children.Add(itemdata);
            }

            return item;
        }

        /// <summary>
        /// クラス EciFileMgmt から　TreeItem　「Datasets」要素を作成する
        /// </summary>
        /// <param name="eciFile"></param>
        /// <returns></returns>
        public static TreeItem GetListDatasets(EciFileMgmt eciFile)
        {
            // dataset_index runs across all datasets of the file. tagRef_index is reset to 0 at
            // the top of each dataset, so every TagRefs list is numbered on its own.
            int dataset_index = 0;
            int tagRef_index = 0;
            TreeItem datasets;
            TreeItem dataset;
            TreeItem tagRefs;
            TreeItem tagRef;

            datasets = new TreeItem
            {
                Name = "Datasets",
                Filename = eciFile.eciFileName,
                ItemType = (int)DorreNix.ItemType.Datasets, // Datasetsの場合は4
                Index = 0
            };
            datasets.Children = new ObservableCollection<TreeItem>();

            foreach (RTedgeXmlObj.Dataset obj in eciFile.eciData.Datasets)
            {
                tagRef_index = 0;

                // Each Dataset node starts with an empty collection that receives exactly one
                // child, the TagRefs group built below.
                dataset = new TreeItem
                {
                    Children = new ObservableCollection<TreeItem>(),
                    Parent = datasets,
                    Name = obj.Name,
                    Filename = eciFile.eciFileName,
                    ItemType = (int)DorreNix.ItemType.Dataset, // Datasetの場合は5
                    Index = dataset_index++
                };

                // The TagRefs group gets no Index, so it keeps 0, which is also its position as
                // the Dataset's only child.
                tagRefs = new TreeItem();
                if (0 < obj.TagRefs.Count)
                {
                    tagRefs.Children = new ObservableCollection<TreeItem>();
                }

                tagRefs.Parent = dataset;
                tagRefs.Name = "TagRefs";
                tagRefs.Filename = eciFile.eciFileName;
                tagRefs.ItemType = (int)DorreNix.ItemType.DatasetTagRefs;

                foreach (RTedgeXmlObj.TagRef val in obj.TagRefs)
                {
                    tagRef = new TreeItem
                    {
                        Name = val.Name,
                        Parent = tagRefs,
                        Filename = eciFile.eciFileName,
                        ItemType = (int)DorreNix.ItemType.DatasetTagRef, // Dataset_TagRefの場合は7
                        Index = tagRef_index++
                    };
                    tagRefs.Children.Add(tagRef);
                }

                dataset.Children.Add(tagRefs);
                datasets.Children.Add(dataset);
            }

            return datasets;
        }

        /// <summary>
        /// クラス EciFileMgmt から　TreeItem　「Services」要素を作成する
        /// </summary>
        /// <param name="eciFile"></param>
        /// <returns></returns>
        public static TreeItem GetListServices(EciFileMgmt eciFile, TreeItem parentItem)
        {
            // Counters for the numbered lists. Each restarts at 0 for every service, and
            // datasetTagRefs_index also for every dataset, so numbering never carries over from
            // one service to the next.
            int service_index = 0;
            int tag_index = 0;
            int dataset_index = 0;
            int datasetTagRefs_index = 0;
            int tagRefs_index = 0;
            int tagRefsOUT_index = 0;
            int tagRefsIN_index = 0;
            int collectors_index = 0;
            int collectorRefs_index = 0;
            int mailboxes_index = 0;

            // Unlike the Tags and Datasets builders, this one links the group to parentItem
            // itself.
            TreeItem services = new TreeItem();
            services.Name = "Services";
            services.Parent = parentItem;
            services.Filename = eciFile.eciFileName;
            services.ItemType = (int)DorreNix.ItemType.Services;// Servicesの場合は20
            services.Index = 0;

            if (0 < eciFile.eciData.Services.Count)
            {
                services.Children = new ObservableCollection<TreeItem>();
            }
            foreach (RTedgeXmlObj.Service obj in eciFile.eciData.Services)
            {
                TreeItem service = new TreeItem();
                service.Name = obj.Name;
                service.Parent = services;
                service.Filename = eciFile.eciFileName;
                service.ItemType = (int)DorreNix.ItemType.Service;
                service.Index = service_index++;

                // 配下アイテムのクリア
                tag_index = 0;
                dataset_index = 0;
                datasetTagRefs_index = 0;
                tagRefs_index = 0;
                tagRefsOUT_index = 0;
                tagRefsIN_index = 0;
                collectors_index = 0;
                collectorRefs_index = 0;
                mailboxes_index = 0;

                // The eight groups get fixed Index values 0 to 7. They are appended to the service
                // at the end of the loop in the same order: Tags, Datasets, TagRefs, TagRefs_OUT,
                // TagRefs_IN, Collectors, CollectorRefs, MailBoxes. SearchMailboxes(int) takes
                // child 7 as MailBoxes on that basis.
                TreeItem tags = new TreeItem();
                tags.Name = "Tags";
                tags.Parent = service;
                tags.Filename = eciFile.eciFileName;
                tags.ItemType = (int)DorreNix.ItemType.Tags;
                tags.Index = 0;
                foreach (RTedgeXmlObj.Tag val in obj.Tags)
                {
                    TreeItem tag = new TreeItem();
                    tag.Filename = eciFile.eciFileName;
                    tag.Parent = tags;
                    tag.Name = val.Name;
                    tag.ItemType = (int)DorreNix.ItemType.Tag;
                    tag.Index = tag_index++;
                    tags.Children.Add(tag);
                }

                TreeItem datasets = new TreeItem();
                datasets.Name = "Datasets";
                datasets.Parent = service;
                datasets.Filename = eciFile.eciFileName;
                datasets.ItemType = (int)DorreNix.ItemType.Datasets;
                datasets.Index = 1;
                datasets.Children = new ObservableCollection<TreeItem>();
                foreach (RTedgeXmlObj.Dataset val in obj.Datasets)
                {
                    datasetTagRefs_index = 0;
                    TreeItem dataset = new TreeItem();
                    dataset.Children = new ObservableCollection<TreeItem>();
                    dataset.Parent = datasets;
                    dataset.Name = val.Name;
                    dataset.Filename = eciFile.eciFileName;
                    dataset.ItemType = (int)DorreNix.ItemType.Dataset;
                    dataset.Index = dataset_index++;

                    // Each dataset of a service gets its own DatasetTagRefs group, typed like the
                    // file-level one, so SearchDataset and SearchDatasetTagRefs behave the same
                    // under either Datasets group.
                    TreeItem datasetTagRefs = new TreeItem();
                    if (0 < val.TagRefs.Count)
                    {
                        datasetTagRefs.Children = new ObservableCollection<TreeItem>();
                    }
                    datasetTagRefs.Parent = dataset;
                    datasetTagRefs.Name = "TagRefs";
                    datasetTagRefs.Filename = eciFile.eciFileName;
                    datasetTagRefs.ItemType = (int)DorreNix.ItemType.DatasetTagRefs;
                    foreach (RTedgeXmlObj.TagRef tagRefData in val.TagRefs)
                    {
                        TreeItem datasetTagRef = new TreeItem();
                        datasetTagRef.Name = tagRefData.Name;
                        datasetTagRef.Parent = datasetTagRefs;
                        datasetTagRef.Filename = eciFile.eciFileName;
                        datasetTagRef.ItemType = (int)DorreNix.ItemType.DatasetTagRef;
                        datasetTagRef.Index = datasetTagRefs_index++;
                        datasetTagRefs.Children.Add(datasetTagRef);
                    }
                    dataset.Children.Add(datasetTagRefs);
                    datasets.Children.Add(dataset);
                }

                // This service-level group is typed TagRefs with TagRef entries, not
                // DatasetTagRefs. SearchTagRefs finds it, and SearchDatasetTagRefs does not.
                TreeItem tagRefs = new TreeItem();
                tagRefs.Name = "TagRefs";
                tagRefs.Parent = service;
                tagRefs.Filename = eciFile.eciFileName;
                tagRefs.ItemType = (int)DorreNix.ItemType.TagRefs;
                tagRefs.Index = 2;
                foreach (RTedgeXmlObj.TagRef val in obj.TagRefs)
                {
                    TreeItem tagRef = new TreeItem();
                    tagRef.Name = val.Name;
                    tagRef.Parent = tagRefs;
                    tagRef.Filename = eciFile.eciFileName;
                    tagRef.ItemType = (int)DorreNix.ItemType.TagRef;
                    tagRef.Index = tagRefs_index++;
                    tagRefs.Children.Add(tagRef);
                }

                // Built from obj.TagRefs_OUT, while the IN group below reads obj.TagRefs_IN. Both
                // groups exist, empty, when their source lists are empty.
                TreeItem tagRefsOUT = new TreeItem();
                tagRefsOUT.Name = "TagRefs_OUT";
                tagRefsOUT.Parent = service;
                tagRefsOUT.Filename = eciFile.eciFileName;
                tagRefsOUT.ItemType = (int)DorreNix.ItemType.TagRefsOUT;
                tagRefsOUT.Index = 3;
                foreach (RTedgeXmlObj.TagRef val in obj.TagRefs_OUT)
                {
                    TreeItem tagRefOUT = new TreeItem();
                    tagRefOUT.Filename = eciFile.eciFileName;
                    tagRefOUT.Parent = tagRefsOUT;
                    tagRefOUT.Name = val.Name;
                    tagRefOUT.ItemType = (int)DorreNix.ItemType.TagRefOUT;
                    tagRefOUT.Index = tagRefsOUT_index++;
                    tagRefsOUT.Children.Add(tagRefOUT);
                }

                TreeItem tagRefsIN = new TreeItem();
                tagRefsIN.Name = "TagRefs_IN";
                tagRefsIN.Parent = service;
                tagRefsIN.Filename = eciFile.eciFileName;
                tagRefsIN.ItemType = (int)DorreNix.ItemType.TagRefsIN;
                tagRefsIN.Index = 4;
                foreach (RTedgeXmlObj.TagRef val in obj.TagRefs_IN)
                {
                    TreeItem tagRefIN = new TreeItem();
                    tagRefIN.Name = val.Name;
                    tagRefIN.Parent = tagRefsIN;
                    tagRefIN.Filename = eciFile.eciFileName;
                    tagRefIN.ItemType = (int)DorreNix.ItemType.TagRefIN;
                    tagRefIN.Index = tagRefsIN_index++;
                    tagRefsIN.Children.Add(tagRefIN);
                }

                TreeItem collectors = new TreeItem();
                collectors.Name = "Collectors";
                collectors.Parent = service;
                collectors.Filename = eciFile.eciFileName;
                collectors.ItemType = (int)DorreNix.ItemType.Collectors;
                collectors.Index = 5;
                foreach (RTedgeXmlObj.Collector val in obj.Collectors)
                {
                    TreeItem collector = new TreeItem();
                    collector.Name = val.Name;
                    collector.Parent = collectors;
                    collector.Filename = eciFile.eciFileName;
                    collector.ItemType = (int)DorreNix.ItemType.Collector;
                    collector.Index = collectors_index++;
                    collectors.Children.Add(collector);
                }

                TreeItem collectorRefs = new TreeItem();
                collectorRefs.Name = "CollectorRefs";
                collectorRefs.Parent = service;
                collectorRefs.Filename = eciFile.eciFileName;
                collectorRefs.ItemType = (int)DorreNix.ItemType.CollectorRefs;
                collectorRefs.Index = 6;
                foreach (RTedgeXmlObj.CollectorRef val in obj.CollectorRefs)
                {
                    TreeItem collectorRef = new TreeItem();
                    collectorRef.Name = val.Name;
                    collectorRef.Parent = collectorRefs;
                    collectorRef.Filename = eciFile.eciFileName;
                    collectorRef.ItemType = (int)DorreNix.ItemType.CollectorRef;
                    collectorRef.Index = collectorRefs_index++;
                    collectorRefs.Children.Add(collectorRef);
                }

                TreeItem mailboxes = new TreeItem();
                mailboxes.Name = "MailBoxes";
                mailboxes.Parent = service;
                mailboxes.Filename = eciFile.eciFileName;
                mailboxes.ItemType = (int)DorreNix.ItemType.MailBoxes;
                mailboxes.Index = 7;
                foreach (RTedgeXmlObj.MailBox val in obj.MailBoxes)
                {
                    TreeItem mailbox = new TreeItem();
                    mailbox.Name = val.Name;
                    mailbox.Parent = mailboxes;
                    mailbox.Filename = eciFile.eciFileName;
                    mailbox.ItemType = (int)DorreNix.ItemType.MailBox;
                    mailbox.Index = mailboxes_index++;
                    mailboxes.Children.Add(mailbox);
                }
                // Adding the groups only after all are filled keeps their order fixed whatever the
                // source lists hold; an empty source still yields an empty group at its slot.
                service.Children.Add(tags);
                service.Children.Add(datasets);
                service.Children.Add(tagRefs);
                service.Children.Add(tagRefsOUT);
                service.Children.Add(tagRefsIN);
                service.Children.Add(collectors);
                service.Children.Add(collectorRefs);
                service.Children.Add(mailboxes);
                services.Children.Add(service);
            }

            return services;
        }

        /// <summary>
        /// 「Tags」要素を作成する
        /// </summary>
        /// <returns></returns>
        public static TreeItem CreateTags()
        {
            // Returns a bare node: empty Name and Children, ItemType 0, no Parent or Filename.
            return new TreeItem();
        }

        /// <summary>
        /// 「Datasets」要素を作成する
        /// </summary>
        /// <returns></returns>
        public static TreeItem CreateDataset()
        {
            // Same bare node as CreateTags; nothing of a dataset is filled in.
            return new TreeItem();
        }

        /// <summary>
        /// 「Datasets」要素を作成する
        /// </summary>
        /// <param name="dataset"></param>
        /// <returns></returns>
        public static TreeItem CreateDataset(RTedgeXmlObj.Dataset dataset)
        {
            // Builds a detached Dataset with its TagRefs group and entries. Parent, Filename and
            // the dataset's Index are left unset, and AddDataset(RTedgeXmlObj.Dataset) fills them
            // in.
            TreeItem item = new TreeItem();
            int datasetTagRefs_index = 0;

            item.Children = new ObservableCollection<TreeItem>();
            item.Name = dataset.Name;
            item.ItemType = (int)DorreNix.ItemType.Dataset; // Datasetの場合は5

            TreeItem tagRefs = new TreeItem();
            if (0 < dataset.TagRefs.Count)
            {
                tagRefs.Children = new ObservableCollection<TreeItem>();
            }
            tagRefs.Parent = item;
            tagRefs.Name = "TagRefs";
            tagRefs.ItemType = (int)DorreNix.ItemType.DatasetTagRefs;
            foreach (RTedgeXmlObj.TagRef tag in dataset.TagRefs)
            {
                TreeItem tagItem = new TreeItem();
                tagItem.Name = tag.Name;
                tagItem.Parent = tagRefs;
                tagItem.ItemType = (int)DorreNix.ItemType.DatasetTagRef;
                // Entries are numbered 0, 1, 2 in the order of dataset.TagRefs.
                tagItem.Index = datasetTagRefs_index++;
                tagRefs.Children.Add(tagItem);
            }
            item.Children.Add(tagRefs);

            return item;
        }

        /// <summary>
        /// 「Datasets」に「Dataset」を追加する
        /// </summary>
        /// <param name="Dataset"></param>
        public void AddDataset(TreeItem Dataset)
        {
            // SearchTreeItem resolves Datasets through SearchDatasets from this node, so this must
            // be a node from which a Datasets group can be reached. The Dataset is appended as
            // given, with Parent, Filename and Index left as the caller set them.
            SearchTreeItem(DorreNix.ItemType.Datasets).Children.Add(Dataset);
        }

        /// <summary>
        /// 「Datasets」に「Dataset」を追加する
        /// </summary>
        /// <param name="data"></param>
        public void AddDataset(RTedgeXmlObj.Dataset data)
        {
            TreeItem dataset = CreateDataset(data);

            // SearchDatasets creates the Datasets group first when this is an RTedge or Service
            // node without one.
            TreeItem datasets = SearchDatasets();
            dataset.Parent = datasets;
            dataset.Filename = datasets.Filename;
            // Taken before the add: with 3 datasets present the new one gets 3, the position Add
            // gives it.
            dataset.Index = datasets.Children.Count;
            // CreateDataset left Filename unset on the TagRefs group and its entries, so the
            // target group's file is copied down. The Parent values set here already match, so
            // they raise no event.
            foreach(TreeItem tagRefs in dataset.Children)
            {
                foreach (TreeItem tagRef in tagRefs.Children)
                {
                    tagRef.Parent = tagRefs;
                    tagRef.Filename = datasets.Filename;
                }
                tagRefs.Parent = dataset;
                tagRefs.Filename = datasets.Filename;
            }

            datasets.Children.Add(dataset);
        }

        /// <summary>
        /// 「DatasetsRef」に「TagRef」を追加する
        /// </summary>
        /// <param name="tagRefs"></param>
        public void AddDatasetTagRef(int index, List<RTedgeXmlObj.TagRef> tagRefs)
        {
            // this must be a Dataset, its TagRefs group or one of its entries; on a Dataset
            // without a group, SearchDatasetTagRefs creates one. Refs are appended in list order:
            // a group with 2 entries that receives 3 refs numbers them 2, 3 and 4.
            TreeItem group = SearchDatasetTagRefs();

            TreeItem tmpItem;
            foreach (RTedgeXmlObj.TagRef data in tagRefs)
            {
                tmpItem = CreateDatasetTagRef(data);
                tmpItem.Parent = group;
                tmpItem.Filename = group.Filename;
                tmpItem.Index = group.Children.Count();
                group.Children.Add(tmpItem);
            }
        }

        /// <summary>
        /// 「TagRef」を作成する
        /// </summary>
        /// <param name="tagRef"></param>
        public static TreeItem CreateDatasetTagRef(RTedgeXmlObj.TagRef tagRef)
        {
            return new TreeItem
            {
                Name = tagRef.Name,
                ItemType = (int)DorreNix.ItemType.DatasetTagRef
            };
        }

        /// <summary>
        /// 「TagRef」に「Tag」を追加する
        /// </summary>
        /// <param name="tagRefs"></param>
        public void AddTagRef(int index, List<RTedgeXmlObj.TagRef> tagRefs)
        {
            // this must be a Service, its TagRefs group or a TagRef entry. Each ref is appended
            // with Index equal to the count before it.
            TreeItem group = SearchTagRefs();

            TreeItem tmpItem;
            foreach (RTedgeXmlObj.TagRef data in tagRefs)
            {
                tmpItem = CreateTagRef(data);
                tmpItem.Parent = group;
                tmpItem.Filename = group.Filename;
                tmpItem.Index = group.Children.Count();
                group.Children.Add(tmpItem);
            }
        }

        /// <summary>
        /// 「TagRef」を作成する
        /// </summary>
        /// <param name="tagRef"></param>
        public static TreeItem CreateTagRef(RTedgeXmlObj.TagRef tagRef)
        {
            return new TreeItem
            {
                Name = tagRef.Name,
                ItemType = (int)DorreNix.ItemType.TagRef
            };
        }

        /// <summary>
        /// 「TagRef_IN」に「Tag」を追加する
        /// </summary>
        /// <param name="tagRefs"></param>
        public void AddTagRefIN(int index, List<RTedgeXmlObj.TagRef> tagRefs)
        {
            // this must be a Service, its TagRefs_IN group or a TagRefIN entry. Refs are appended
            // and numbered from the current count.
            TreeItem group = SearchTagRefsIN();

            TreeItem tmpItem;
            foreach (RTedgeXmlObj.TagRef data in tagRefs)
            {
                tmpItem = CreateTagRefIN(data);
                tmpItem.Parent = group;
                tmpItem.Filename = group.Filename;
                tmpItem.Index = group.Children.Count();
                group.Children.Add(tmpItem);
            }
        }

        /// <summary>
        /// 「TagRef_IN」を作成する
        /// </summary>
        /// <param name="tagRef"></param>
        public static TreeItem CreateTagRefIN(RTedgeXmlObj.TagRef tagRef)
        {
            return new TreeItem
            {
                Name = tagRef.Name,
                ItemType = (int)DorreNix.ItemType.TagRefIN
            };
        }

        /// <summary>
        /// 「TagRef_OUT」に「Tag」を追加する
        /// </summary>
        /// <param name="tagRefs"></param>
        public void AddTagRefOUT(int index, List<RTedgeXmlObj.TagRef> tagRefs)
        {
            // this must be a Service, its TagRefs_OUT group or a TagRefOUT entry. Refs are
            // appended and numbered from the current count.
            TreeItem group = SearchTagRefsOUT();

            TreeItem tmpItem;
            foreach (RTedgeXmlObj.TagRef data in tagRefs)
            {
                tmpItem = CreateTagRefOUT(data);
                tmpItem.Parent = group;
                tmpItem.Filename = group.Filename;
                tmpItem.Index = group.Children.Count();
                group.Children.Add(tmpItem);
            }
        }

        /// <summary>
        /// 「TagRef_OUT」を作成する
        /// </summary>
        /// <param name="tagRef"></param>
        public static TreeItem CreateTagRefOUT(RTedgeXmlObj.TagRef tagRef)
        {
            return new TreeItem
            {
                Name = tagRef.Name,
                ItemType = (int)DorreNix.ItemType.TagRefOUT
            };
        }

        /// <summary>
        /// 「Collectors」に「Collector」を追加する
        /// </summary>
        /// <param name="collector"></param>
        public void AddCollector(int index, RTedgeXmlObj.Collector collector)
        {
            // Adds a single collector at the end of the group that SearchCollectors reaches from
            // this Service, Collectors or Collector node.
            TreeItem group = SearchCollectors();

            TreeItem tmpItem = CreateCollector(collector);
            tmpItem.Parent = group;
            tmpItem.Filename = group.Filename;
            tmpItem.Index = group.Children.Count();
            group.Children.Add(tmpItem);
        }

        /// <summary>
        /// 「Collector」を作成する
        /// </summary>
        /// <param name="collector"></param>
        public static TreeItem CreateCollector(RTedgeXmlObj.Collector collector)
        {
            return new TreeItem
            {
                Name = collector.Name,
                ItemType = (int)DorreNix.ItemType.Collector
            };
        }

        /// <summary>
        /// 「CollectorRefs」に「CollectorRef」を追加する
        /// </summary>
        /// <param name="collectorRefs"></param>
        public void AddCollectorRef(int index, List<RTedgeXmlObj.CollectorRef> collectorRefs)
        {
            // this must be a Service, its CollectorRefs group or a CollectorRef entry. Refs are
            // appended and numbered from the current count.
            TreeItem group = SearchCollectorRefs();

            foreach (RTedgeXmlObj.CollectorRef data in collectorRefs)
            {
                TreeItem tmpItem = CreateCollectorRef(data);
                tmpItem.Parent = group;
                tmpItem.Filename = group.Filename;
                tmpItem.Index = group.Children.Count();
                group.Children.Add(tmpItem);
            }
        }

        /// <summary>
        /// 「CollectorRef」を作成する
        /// </summary>
        /// <param name="collectorref"></param>
        public static TreeItem CreateCollectorRef(RTedgeXmlObj.CollectorRef collectorref)
        {
            return new TreeItem
            {
                Name = collectorref.Name,
                ItemType = (int)DorreNix.ItemType.CollectorRef
            };
        }

        /// <summary>
        /// 「MailBoxes」に「Mailbox」を追加する
        /// </summary>
        /// <param name="mailbox"></param>
        public void AddMailbox(int index, RTedgeXmlObj.MailBox mailbox)
        {
            // Unlike the other Add methods, this one finds the group by position, so this must be
            // the file node. With index 1 the mailbox is appended to the MailBoxes group of the
            // second service.
            TreeItem group = SearchMailboxes(index);

            TreeItem tmpItem = CreateMailbox(mailbox);
            tmpItem.Parent = group;
            tmpItem.Filename = group.Filename;
            tmpItem.Index = group.Children.Count();
            group.Children.Add(tmpItem);
        }

        /// <summary>
        /// 「Mailbox」を作成する
        /// </summary>
        /// <param name="mailbox"></param>
        public static TreeItem CreateMailbox(RTedgeXmlObj.MailBox mailbox)
        {
            return new TreeItem
            {
                Name = mailbox.Name,
                ItemType = (int)DorreNix.ItemType.MailBox
            };
        }

        /// <summary>
        /// ツリー情報から対象要素を探す
        /// </summary>
        /// <param name="type"></param>
        /// <returns> 対象要素のTreeItemクラスを返す</returns>
        public TreeItem SearchTreeItem(ItemType type)
        {
            // Datasets is resolved through SearchDatasets, which may return null. Any other type
            // gets back the new empty node created here, which has no Parent.
            TreeItem item = new TreeItem();
            if (type == DorreNix.ItemType.Datasets)
            {
                item = SearchDatasets();
            }
            return item;
        }

        /// <summary>
        /// 選択した「Mailbox」の位置に依存するメソッド
        /// </summary>
        private TreeItem SearchMailboxes(int index)
        {
            // This path is purely positional: first child, then its third child, then the child at
            // index, then that child's eighth child, MailBoxes. It depends on the exact child order
            // built by EciFileMgmt2TreeItem and GetListServices. This node must be a file-level
            // node and index a position in the services list. A level with too few children throws
            // ArgumentOutOfRangeException.
            return _children[0]._children[2]._children[index]._children[7];
        }

        /// <summary>
        /// タグの追加を行う
        /// </summary>
        public void AddTag2Tags(RTedgeXmlObj.Tag tag)
        {
            // SearchTags returns null for node types it does not handle, and then nothing is
            // added. On an RTedge or Service without a Tags group it creates one first.
            TreeItem tags = SearchTags();

            if (tags != null)
            {
                tags.AddTag(tag);
            }
        }

        /// <summary>
        /// サービスの追加を行う
        /// </summary>
        public void AddService2Services(RTedgeXmlObj.Service service)
        {
            // The new service node carries no groups. The Search methods add each group to it the
            // first time that group is asked for.
            TreeItem services = SearchServices();

            services.AddService(service);
        }

        /// <summary>
        /// メールボックスの追加を行う
        /// </summary>
        public void AddMailbox2Mailboxes(RTedgeXmlObj.MailBox mailBox)
        {
            // The parameterless SearchMailboxes goes by ItemType, so this works from a Service,
            // its MailBoxes group or a MailBox. It creates the group on a Service that lacks one.
            TreeItem mailboxes = SearchMailboxes();

            mailboxes.AddMailbox(mailBox);
        }

        /// <summary>
        /// 「Tags」要素を検索
        /// </summary>
        /// <returns></returns>
        public TreeItem SearchTags()
        {
            int index;
            TreeItem tags = null;

            // The file level delegates to its first RTedge child. RTedge and Service return their
            // Tags child or create one, a Tags node returns itself, and a Tag asks its parent. Any
            // other type, or a file with no RTedge child, yields null.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.ECI:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //RTedgeを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.RTedge)
                            {
                                tags = this.Children[index].SearchTags();
                                break;
                            }
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.RTedge:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //Tagsを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.Tags)
                            {
                                tags = this.Children[index];
                                break;
                            }
                        }
                        // The loop found nothing, so index now equals Children.Count. Parent must
                        // be set before AddTags runs, because AddTags scans Tags.Parent.Children
                        // to choose the slot; it then renumbers every child.
                        if (tags == null)
                        {
                            //RTedgeに新規作成
                            tags = new TreeItem(Define.TreeView.ITEM_NAME_002, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.Tags, index);
                            this.AddTags(tags);
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //Tagsを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.Tags)
                            {
                                tags = this.Children[index];
                                break;
                            }
                        }
                        // Same creation as for RTedge. A service added by AddService has no
                        // groups, so its first tag request always lands here.
                        if (tags == null)
                        {
                            //Serviceに新規作成
                            tags = new TreeItem(Define.TreeView.ITEM_NAME_002, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.Tags, index);
                            this.AddTags(tags);
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Tags:
                    {
                        tags = this;
                        break;
                    }
                case (int)DorreNix.ItemType.Tag:
                    {
                        // A Tag's parent is its Tags group, so this returns that group whether it
                        // sits under RTedge or under a Service.
                        if (this.Parent != null)
                        {
                            tags = this.Parent.SearchTags();
                        }
                        break;
                    }
            }
            return tags;
        }

        /// <summary>
        /// 「Datasets」要素を探す
        /// </summary>
        /// <returns></returns>
        public TreeItem SearchDatasets()
        {
            int index;
            TreeItem datasets = null;

            // Mirrors SearchTags: the file level goes through RTedge, and RTedge and Service find
            // or create their Datasets child. Any node inside a Datasets subtree climbs to the
            // group. Tags, Tag and every unlisted type give null.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.ECI:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //RTedgeを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.RTedge)
                            {
                                datasets = this.Children[index].SearchDatasets();
                                break;
                            }
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.RTedge:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //Datasetsを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.Datasets)
                            {
                                // The child found is a Datasets node, so the recursive call just
                                // returns it.
                                datasets = this.Children[index].SearchDatasets();
                                break;
                            }
                        }
                        // Created with index equal to Children.Count. AddDatasets then inserts it
                        // before a Services sibling if one exists and renumbers. Under a Service
                        // no child has the Services type, so the group goes to the end.
                        if (datasets == null)
                        {
                            //RTedgeに新規作成
                            datasets = new TreeItem(Define.TreeView.ITEM_NAME_004, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.Datasets, index);
                            AddDatasets(datasets);
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //Datasetsを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.Datasets)
                            {
                                datasets = this.Children[index].SearchDatasets();
                                break;
                            }
                        }
                        if (datasets == null)
                        {
                            //Serviceに新規作成
                            datasets = new TreeItem(Define.TreeView.ITEM_NAME_004, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.Datasets, index);
                            AddDatasets(datasets);
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Dataset:
                case (int)DorreNix.ItemType.DatasetTagRefs:
                case (int)DorreNix.ItemType.DatasetTagRef:
                    // A DatasetTagRef climbs two levels, through its TagRefs group and its
                    // Dataset, to reach the enclosing Datasets group.
                    if (this.Parent != null)
                    {
                        datasets = this.Parent.SearchDatasets();
                    }
                    break;
                case (int)DorreNix.ItemType.Datasets:
                    datasets = this;
                    break;
                case (int)DorreNix.ItemType.Tags:
                    break;
                case (int)DorreNix.ItemType.Tag:
                    break;
            }
            return datasets;
        }

        /// <summary>
        /// ひとつ上のインデックスを探索
        /// </summary>
        /// <returns></returns>
        public TreeItem SearchDataset()
        {
            TreeItem dataset = null;

            // Returns the Dataset that owns this node: the node itself, or the nearest ancestor
            // for its TagRefs group and entries. Every other type gives null.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.Dataset:
                    {
                        dataset = this;
                        break;
                    }
                case (int)DorreNix.ItemType.DatasetTagRefs:
                case (int)DorreNix.ItemType.DatasetTagRef:
                    {
                        // A TagRefs group or entry must be attached to its Dataset before this is
                        // called, since Parent is followed directly.
                        dataset = this.Parent.SearchDataset();
                        break;
                    }
            }
            return dataset;
        }

        /// <summary>
        /// 「DatasetTagRefs」要素を探す
        /// </summary>
        /// <returns></returns>
        private TreeItem SearchDatasetTagRefs()
        {
            int index;
            TreeItem tagrefs = null;

            // A Dataset finds or creates its TagRefs child; the group and its entries resolve to
            // the group. Other types give null.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.Dataset:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //TagRefsを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.DatasetTagRefs)
                            {
                                tagrefs = this.Children[index];
                                break;
                            }
                        }
                        // AddDatasetTagRefs only appends without renumbering. index already equals
                        // Children.Count, the slot the group lands in, so its Index matches its
                        // position.
                        if (tagrefs == null)
                        {
                            //Datasetに新規作成
                            tagrefs = new TreeItem(Define.TreeView.ITEM_NAME_006, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.DatasetTagRefs, index);
                            this.AddDatasetTagRefs(tagrefs);
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.DatasetTagRefs:
                    {
                        tagrefs = this;
                        break;
                    }
                case (int)DorreNix.ItemType.DatasetTagRef:
                    {
                        if (this.Parent != null)
                        {
                            tagrefs = this.Parent.SearchDatasetTagRefs();
                        }
                        break;
                    }
            }
            return tagrefs;
        }

        /// <summary>
        /// 「DatasetTagRefs」要素を探す
        /// </summary>
        /// <returns></returns>
        private TreeItem SearchDatasetTagRef(int index)
        {
            // Positional, like SearchMailboxes(int): from the file node, child 0 is RTedge, its
            // child 1 the Datasets group, then the dataset at index and its first child, the
            // TagRefs group. This holds only while Tags stays at RTedge position 0 and Datasets at
            // 1.
            return _children[0]._children[1]._children[index]._children[0];
        }

        /// <summary>
        /// 「Services」要素を探す
        /// </summary>
        /// <returns></returns>
        public TreeItem SearchServices()
        {
            int index;
            TreeItem services = null;

            // Only the file, RTedge and Services levels resolve. Asking from a Service or anything
            // inside one returns null.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.ECI:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //RTedgeを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.RTedge)
                            {
                                services = this.Children[index].SearchServices();
                                break;
                            }
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.RTedge:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //Servicesを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.Services)
                            {
                                services = this.Children[index];
                                break;
                            }
                        }
                        // AddServices appends without renumbering. With index equal to
                        // Children.Count, the new group's Index equals its position.
                        if (services == null)
                        {
                            //RTedgeに新規作成
                            services = new TreeItem(Define.TreeView.ITEM_NAME_020, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.Services, index);
                            this.AddServices(services);
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Services:
                    {
                        services = this;
                        break;
                    }
            }
            return services;
        }

        /// <summary>
        /// ルートから探す
        /// </summary>
        /// <param name="type">検索要素の種類</param>
        /// <returns></returns>
        public TreeItem SearchForItemFromRoot(ItemType type)
        {
            TreeItem root = null;
            TreeItem item = null;

            // Climbs to the topmost ancestor, then searches depth-first from there. From any node
            // of a built file, asking for Tags finds the RTedge-level group before any service's
            // Tags, because it sits at RTedge position 0.
            root = SearchRoot();

            if (root != null)
            {
                item = root.SearchItemType(type);
            }

            return item;
        }

        /// <summary>
        /// 一番親のtreeitemを探す
        /// </summary>
        /// <returns></returns>
        public TreeItem SearchRoot()
        {
            // Recurses up the Parent chain, one call per level. A node with no Parent is its own
            // root, so the result is never null.
            TreeItem root = this;
            TreeItem parent;
            if ((parent = this.Parent) != null)
            {
                root = parent.SearchRoot();
            }
            return root;
        }

        /// <summary>
        /// 自身と子から対象のタイプを探す
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public TreeItem SearchItemType(ItemType type)
        {
            // Pre-order: this node first, then each child's whole subtree in Children order. The
            // first hit ends the search, and null means no node of that type exists at or below
            // this node.
            TreeItem searched = null;
            if ((int)type == this.ItemType)
            {
                return this;
            }
            foreach (TreeItem child in this.Children)
            {
                searched = child.SearchItemType(type);
                if (searched != null)
                {
                    break;
                }
            }
            return searched;
        }

        /// <summary>
        /// 選択要素の上のサービスを探す
        /// </summary>
        /// <returns></returns>
        public TreeItem SearchService()
        {
            TreeItem serviceinfo = null;

            // Every listed group and entry type climbs through Parent until a Service is met. A
            // group directly under RTedge, such as the file-level Tags, reaches the RTedge node,
            // which matches no case, so null comes back.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.Tags:
                case (int)DorreNix.ItemType.Tag:
                case (int)DorreNix.ItemType.Datasets:
                case (int)DorreNix.ItemType.Dataset:
                case (int)DorreNix.ItemType.DatasetTagRefs:
                case (int)DorreNix.ItemType.DatasetTagRef:
                case (int)DorreNix.ItemType.TagRefs:
                case (int)DorreNix.ItemType.TagRef:
                case (int)DorreNix.ItemType.TagRefsOUT:
                case (int)DorreNix.ItemType.TagRefOUT:
                case (int)DorreNix.ItemType.TagRefsIN:
                case (int)DorreNix.ItemType.TagRefIN:
                case (int)DorreNix.ItemType.Collectors:
                case (int)DorreNix.ItemType.Collector:
                case (int)DorreNix.ItemType.CollectorRefs:
                case (int)DorreNix.ItemType.CollectorRef:
                case (int)DorreNix.ItemType.MailBoxes:
                case (int)DorreNix.ItemType.MailBox:
                    {
                        serviceinfo = this.Parent.SearchService();
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        serviceinfo = this;
                        break;
                    }
            }
            return serviceinfo;
        }
        
        /// <summary>
        /// 「TagRefs」要素を探す
        /// </summary>
        /// <returns></returns>
        private TreeItem SearchTagRefs()
        {
            int index;
            TreeItem tagrefs = null;

            // Handles only the TagRefs group, its entries and a Service; other types give null.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.TagRefs:
                    {
                        tagrefs = this;
                        break;
                    }
                case (int)DorreNix.ItemType.TagRef:
                    {
                        if (this.Parent != null)
                        {
                            tagrefs = this.Parent.SearchTagRefs();
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //TagRefを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.TagRefs)
                            {
                                tagrefs = this.Children[index];
                                break;
                            }
                        }
                        // Created with this Service as Parent before AddTagRefs runs, because that
                        // method reads TagRefs.Parent.Children to choose where to insert.
                        if (tagrefs == null)
                        {
                            //ServiceにtagRefを新規作成
                            tagrefs = new TreeItem(Define.TreeView.ITEM_NAME_008, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.TagRefs, index);
                            AddTagRefs(tagrefs);
                        }
                        break;
                    }
            }
            return tagrefs;
        }

        /// <summary>
        /// 「TagRefIN」要素を探す
        /// </summary>
        /// <returns></returns>
        private TreeItem SearchTagRefsIN()
        {
            int index;
            TreeItem tagrefs = null;

            // Handles only the TagRefs_IN group, its entries and a Service. A missing group on a
            // Service is created and placed by AddTagRefsIN.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.TagRefsIN:
                    {
                        tagrefs = this;
                        break;
                    }
                case (int)DorreNix.ItemType.TagRefIN:
                    {
                        if(this.Parent != null)
                        {
                            tagrefs = this.Parent.SearchTagRefsIN();
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //TagRef_INを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.TagRefsIN)
                            {
                                tagrefs = this.Children[index];
                                break;
                            }
                        }
                        if (tagrefs == null)
                        {
                            //ServiceにtagRefIN新規作成
                            tagrefs = new TreeItem(Define.TreeView.ITEM_NAME_010, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.TagRefsIN, index);
                            AddTagRefsIN(tagrefs);
                        }
                        break;
                    }
            }
            return tagrefs;
        }
        /// <summary>
        /// 「TagRefOUT」要素を探す
        /// </summary>
        /// <returns></returns>
        private TreeItem SearchTagRefsOUT()
        {
            int index;
            TreeItem tagrefs = null;

            // Handles only the TagRefs_OUT group, its entries and a Service. A missing group on a
            // Service is created and placed by AddTagRefsOUT.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.TagRefsOUT:
                    {
                        tagrefs = this;
                        break;
                    }
                case (int)DorreNix.ItemType.TagRefOUT:
                    {
                        if (this.Parent != null)
                        {
                            tagrefs = this.Parent.SearchTagRefsOUT();
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //TagRef_OUTを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.TagRefsOUT)
                            {
                                tagrefs = this.Children[index];
                                break;
                            }
                        }
                        if (tagrefs == null)
                        {
                            //ServiceにtagRefOUT新規作成
                            tagrefs = new TreeItem(Define.TreeView.ITEM_NAME_012, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.TagRefsOUT, index);
                            AddTagRefsOUT(tagrefs);
                        }
                        break;
                    }
            }
            return tagrefs;
        }

        /// <summary>
        /// 「Collector」要素を探す
        /// </summary>
        /// <returns></returns>
        private TreeItem SearchCollectors()
        {
            int index;
            TreeItem collectors = null;

            // Handles only the Collectors group, its entries and a Service. A missing group on a
            // Service is created and placed by AddCollectors.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.Collectors:
                    {
                        collectors = this;
                        break;
                    }
                case (int)DorreNix.ItemType.Collector:
                    {
                        if (this.Parent != null)
                        {
                            collectors = this.Parent.SearchCollectors();
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //Collectorを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.Collectors)
                            {
                                collectors = this.Children[index];
                                break;
                            }
                        }
                        if (collectors == null)
                        {
                            //ServiceにCollector新規作成
                            collectors = new TreeItem(Define.TreeView.ITEM_NAME_014, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.Collectors, index);
                            AddCollectors(collectors);
                        }
                        break;
                    }
            }
            return collectors;
        }

        /// <summary>
        /// 「CollectorRef」要素を探す
        /// </summary>
        /// <returns></returns>
        private TreeItem SearchCollectorRefs()
        {
            int index;
            TreeItem collectorrefs = null;

            // Handles only the CollectorRefs group, its entries and a Service. A missing group on
            // a Service is created and placed by AddCollectorRefs.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.CollectorRefs:
                    {
                        collectorrefs = this;
                        break;
                    }
                case (int)DorreNix.ItemType.CollectorRef:
                    {
                        if (this.Parent != null)
                        {
                            collectorrefs = this.Parent.SearchCollectorRefs();
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //CollectorRefを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.CollectorRefs)
                            {
                                collectorrefs = this.Children[index];
                                break;
                            }
                        }
                        if (collectorrefs == null)
                        {
                            //ServiceにCollectorRef新規作成
                            collectorrefs = new TreeItem(Define.TreeView.ITEM_NAME_016, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.CollectorRefs, index);
                            AddCollectorRefs(collectorrefs);
                        }
                        break;
                    }
            }
            return collectorrefs;
        }

        /// <summary>
        /// 「Mailbox」要素を探す
        /// </summary>
        /// <returns></returns>
        public TreeItem SearchMailboxes()
        {
            int index;
            TreeItem mailboxes = null;

            // Goes by type, not position, unlike SearchMailboxes(int), so it works from a Service,
            // its MailBoxes group or a MailBox.
            switch (this.ItemType)
            {
                case (int)DorreNix.ItemType.Service:
                    {
                        for (index = 0; index < this.Children.Count; index++)
                        {
                            //Mailboxを探す
                            if (this.Children[index].ItemType == (int)DorreNix.ItemType.MailBoxes)
                            {
                                mailboxes = this.Children[index];
                                break;
                            }
                        }
                        if (mailboxes == null)
                        {
                            //ServiceにMailbox新規作成
                            mailboxes = new TreeItem(Define.TreeView.ITEM_NAME_018, this, new ObservableCollection<TreeItem>(), this.Filename, (int)DorreNix.ItemType.MailBoxes, index);
                            // AddMailboxes appends, so the new group ends up last, the slot
                            // GetListServices gives MailBoxes.
                            AddMailboxes(mailboxes);
                        }
                        break;
                    }
                case (int)DorreNix.ItemType.MailBoxes:
                    {
                        mailboxes = this;
                        break;
                    }
                case (int)DorreNix.ItemType.MailBox:
                    {
                        if (this.Parent != null)
                        {
                            mailboxes = this.Parent.SearchMailboxes();
                        }
                        break;
                    }
            }
            return mailboxes;
        }
        /// <summary>
        /// this must be the node the group goes under, and Tags.Parent must already be this. The
        /// slot is chosen from Tags.Parent.Children, but the insert goes into this.Children.
        /// </summary>
        public void AddTags(TreeItem Tags)
        {
            int index = -1;
            int count = 0;
            foreach (TreeItem item in Tags.Parent.Children)
            {
                if (item.ItemType == (int)DorreNix.ItemType.Datasets)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if (index < 0)
            {
                // Children.Count is never negative, so with no Datasets sibling the group always
                // goes to position 0. For example, [TagRefs, MailBoxes] becomes [Tags, TagRefs,
                // MailBoxes].
                if (0 <= this.Children.Count)
                {
                    this.Children.Insert(0, Tags);
                }
                else
                {
                    this.Children.Add(Tags);
                }
            }
            else
            {
                // Inserted just before the first Datasets child: [Datasets, Services] becomes
                // [Tags, Datasets, Services].
                this.Children.Insert(index, Tags);
            }
            // Renumbers all children, which overwrites the provisional Index the caller gave the
            // group.
            this.UpdateIndexOfChildren();

        }

        // 「Datasets」を追加する
        public void AddDatasets(TreeItem Datasets)
        {
            int index = -1;
            int count = 0;
            // The slot is the first Services sibling, so under RTedge the group goes before
            // Services: [Tags, Services] becomes [Tags, Datasets, Services]. With no such sibling
            // it is appended.
            foreach (TreeItem item in Datasets.Parent.Children)
            {
                if (item.ItemType == (int)DorreNix.ItemType.Services)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if (index < 0)
            {
                this.Children.Add(Datasets);
            }
            else
            {
                this.Children.Insert(index, Datasets);
            }
            this.UpdateIndexOfChildren();
        }

        // 「DatasetTagRefs」を追加する
        public void AddDatasetTagRefs(TreeItem DatasetTagRefs)
        {
            // Appends without renumbering. The new node's Index is right only if the caller passed
            // Children.Count, as SearchDatasetTagRefs does.
            this.Children.Add(DatasetTagRefs);
        }
        // 「Services」を追加する
        public void AddServices(TreeItem Services)
        {
            // Appends without renumbering. As with AddDatasetTagRefs, the caller's index must be
            // Children.Count, which SearchServices passes.
            this.Children.Add(Services);
        }

        // 「TagRefs」を追加する
        public void AddTagRefs(TreeItem TagRefs)
        {
            int index = -1;
            int count = 0;
            // The slot is the first TagRefs_IN sibling. For example, [Tags, Datasets, TagRefs_OUT,
            // TagRefs_IN] puts the group at 3, just before TagRefs_IN.
            foreach (TreeItem item in TagRefs.Parent.Children)
            {
                if (item.ItemType == (int)DorreNix.ItemType.TagRefsIN)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if (index < 0)
            {
                // Count is never negative, so with no TagRefs_IN sibling the group always goes to
                // position 0.
                if (0 <= this.Children.Count)
                {
                    this.Children.Insert(0, TagRefs);
                }
                else
                {
                    this.Children.Add(TagRefs);
                }
            }
            else
            {
                this.Children.Insert(index, TagRefs);
            }
            this.UpdateIndexOfChildren();
        }

        /// <summary>
        /// 「TagRefsIN」を追加する
        /// </summary>
        /// <param name="TagRefsIN"></param>
        public void AddTagRefsIN(TreeItem TagRefsIN)
        {
            int index = -1;
            int count = 0;
            // The slot is the first TagRefs_OUT, Collectors, CollectorRefs or MailBoxes sibling,
            // else the end. For example, [Tags, Datasets, TagRefs, TagRefs_OUT, Collectors] puts
            // TagRefs_IN at 3, just before TagRefs_OUT.
            foreach (TreeItem item in TagRefsIN.Parent.Children)
            {
                if (item.ItemType == (int)DorreNix.ItemType.TagRefsOUT || item.ItemType == (int)DorreNix.ItemType.Collectors || item.ItemType == (int)DorreNix.ItemType.CollectorRefs || item.ItemType == (int)DorreNix.ItemType.MailBoxes)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if (index < 0)
            {
                this.Children.Add(TagRefsIN);
            }
            else
            {
                this.Children.Insert(index, TagRefsIN);
            }
            this.UpdateIndexOfChildren();
        }

        /// <summary>
        /// 「TagRefsOUT」を追加する
        /// </summary>
        /// <param name="TagRefsOUT"></param>
        public void AddTagRefsOUT(TreeItem TagRefsOUT)
        {
            int index = -1;
            int count = 0;
            // The slot is the first Collectors, CollectorRefs or MailBoxes sibling, else the end.
            // For example, [Tags, TagRefs_IN, MailBoxes] puts the group at 2.
            foreach (TreeItem item in TagRefsOUT.Parent.Children)
            {
                if (item.ItemType == (int)DorreNix.ItemType.Collectors || item.ItemType == (int)DorreNix.ItemType.CollectorRefs || item.ItemType == (int)DorreNix.ItemType.MailBoxes)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if (index < 0)
            {
                this.Children.Add(TagRefsOUT);
            }
            else
            {
                this.Children.Insert(index, TagRefsOUT);
            }
            this.UpdateIndexOfChildren();
        }
        /// <summary>
        /// 「Collectors」を追加する
        /// </summary>
        /// <param name="Collectors"></param>
        public void AddCollectors(TreeItem Collectors)
        {
            int index = -1;
            int count = 0;
            // The slot is the first CollectorRefs or MailBoxes sibling, else the end, so
            // Collectors lands ahead of both.
            foreach (TreeItem item in Collectors.Parent.Children)
            {
                if (item.ItemType == (int)DorreNix.ItemType.CollectorRefs || item.ItemType == (int)DorreNix.ItemType.MailBoxes)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if (index < 0)
            {
                this.Children.Add(Collectors);
            }
            else
            {
                this.Children.Insert(index, Collectors);
            }
            this.UpdateIndexOfChildren();
        }
        /// <summary>
        /// 「CollectorRefs」を追加する
        /// </summary>
        /// <param name="CollectorRefs"></param>
        public void AddCollectorRefs(TreeItem CollectorRefs)
        {
            int index = -1;
            int count = 0;
            // The slot is the first MailBoxes sibling, else the end, so CollectorRefs lands just
            // ahead of MailBoxes.
            foreach (TreeItem item in CollectorRefs.Parent.Children)
            {
                if (item.ItemType == (int)DorreNix.ItemType.MailBoxes)
                {
                    index = count;
                    break;
                }
                count++;
            }

            if (index < 0)
            {
                this.Children.Add(CollectorRefs);
            }
            else
            {
                this.Children.Insert(index, CollectorRefs);
            }
            this.UpdateIndexOfChildren();
        }

        /// <summary>
        /// 「Mailboxes」を追加する
        /// </summary>
        /// <param name="Mailboxes"></param>
        public void AddMailboxes(TreeItem Mailboxes)
        {
            // Appended last, then all siblings are renumbered.
            this.Children.Add(Mailboxes);
            this.UpdateIndexOfChildren();
        }

        /// <summary>
        /// 「Tags」に「Tag」を追加する
        /// </summary>
        /// <param name="tag"></param>
        public void AddTag(RTedgeXmlObj.Tag tag)
        {
            // this must be a Tags group, as AddTag2Tags ensures. Index is the count before the
            // add, so it matches the slot Add gives, and Filename comes from this group.
            TreeItem tmpItem = Tag2TreeItem(tag);
            tmpItem.Filename = this.Filename;
            tmpItem.Index = this.Children.Count();
            tmpItem.Parent = this;
            this.Children.Add(tmpItem);
        }

        /// <summary>
        /// 「Services」に「Service」を追加する
        /// </summary>
        /// <param name="service"></param>
        public void AddService(RTedgeXmlObj.Service service)
        {
            // this must be a Services group. The new service gets Index equal to the count before
            // the add and has no groups yet.
            TreeItem tmpItem = Service2TreeItem(service);
            tmpItem.Filename = this.Filename;
            tmpItem.Index = this.Children.Count();
            tmpItem.Parent = this;
            this.Children.Add(tmpItem);
        }

        /// <summary>
        /// 「Mailboxes」に「Mailbox」を追加する
        /// </summary>
        /// <param name="mailBox"></param>
        public void AddMailbox(RTedgeXmlObj.MailBox mailBox)
        {
            // this must be a MailBoxes group. The new mailbox is appended, with Index equal to the
            // count before the add.
            TreeItem tmpItem = Mailbox2TreeItem(mailBox);
            tmpItem.Filename = this.Filename;
            tmpItem.Index = this.Children.Count();
            tmpItem.Parent = this;
            this.Children.Add(tmpItem);
        }

        /// <summary>
        /// 「Tag」をTreeItemに変換する
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public TreeItem Tag2TreeItem(RTedgeXmlObj.Tag tag)
        { 
            // Returns a detached node with only Name and type. The Add methods fill in Parent,
            // Filename and Index.
            return new TreeItem
            {
                Name = tag.Name,
                ItemType = (int)DorreNix.ItemType.Tag //Tagの場合は3
            };
        }

        /// <summary>
        /// 「Service」をTreeItemに変換する
        /// </summary>
        /// <param name="service"></param>
        /// <returns></returns>
        public TreeItem Service2TreeItem(RTedgeXmlObj.Service service)
        {
            return new TreeItem
            {
                Name = service.Name,
                ItemType = (int)DorreNix.ItemType.Service //Serviceの場合は21
            };
        }

        /// <summary>
        /// 「Mailbox」をTreeItemに変換する
        /// </summary>
        /// <param name="mailBox"></param>
        /// <returns></returns>
        public TreeItem Mailbox2TreeItem(RTedgeXmlObj.MailBox mailBox)
        {
            return new TreeItem
            {
                Name = mailBox.Name,
                ItemType = (int)DorreNix.ItemType.MailBox //Mailboxの場合は19
            };
        }

        /// <summary>
        /// 「Tag」を削除
        /// </summary>
        /// <param name="tag"></param>
        public void DeleteTag(TreeItem tag)
        {
            TreeItem tags = SearchTags();
        }

        /// <summary>
        /// Detaches this node from its parent's Children and renumbers the remaining siblings.
        /// Returns false when there is no parent or the parent does not hold this exact instance.
        /// Only the tree changes; the data list is left as is.
        /// </summary>
        public bool Remove()
        {
            bool result = false;
            int index = 0;
            TreeItem parent = this.Parent;

            if (parent == null)
            {
                return false;
            }

            // Looks up by reference, so a different node with the same Name is never removed in
            // its place.
            index = parent.IndexOf(this);
            if (index < 0)
            {
                return false;
            }

            parent.Children.RemoveAt(index);
            parent.UpdateIndexOfChildren();
            result = true;

            return result;
        }

        /// <summary>
        /// Compares by reference and returns -1 when the item is not a direct child.
        /// </summary>
        public int IndexOf(TreeItem item)
        {
            int result = -1;
            int index = 0;

            foreach (TreeItem treeItem in this.Children)
            {
                if (treeItem == item)
                {
                    result = index;
                    break;
                }
                index++;
            }

            return result;
        }

        /// <summary>
        /// Renumbers only direct children, from 0 to n-1; grandchildren keep their numbers. After
        /// the second of [A, B, C] is removed, C goes from 2 to 1 and A raises nothing.
        /// </summary>
        public void UpdateIndexOfChildren()
        {
            int index = 0;

            foreach (TreeItem item in this.Children)
            {
                item.Index = index++;
            }
        }

        /// <summary>
        /// Pre-order over the whole subtree, so every descendant ends up with the same Filename,
        /// which UpRow and DownRow compare against MainWindow.treeItems.
        /// </summary>
        public void UpdateFilename(string filename)
        {
            this.Filename = filename;

            foreach (TreeItem item in this.Children)
            {
                item.UpdateFilename(filename);
            }
        }

        /// <summary>
        /// Moves this node one place up among its siblings, and the matching element one place up
        /// in the list MainWindow.projMgmt returns for the parent. The same index is used for both,
        /// so that list must hold its elements in the order of parent.Children.
        /// </summary>
        public bool UpRow()
        {
            bool result = true;
            int index;
            TreeItem parent;
            object Item;
            
            if ((parent = this.Parent) != null)
            {
                index = parent.Children.IndexOf(this);
                // Already first: nothing moves, and the result stays true.
                if (index == 0)
                {
                    return result;
                }
                // The list type decides which case below runs; the element at index is moved
                // within it.
                object data = MainWindow.projMgmt.GetItemData(parent);

                if (data != null)
                {
                    switch (data)
                    {
                        case List<RTedgeXmlObj.Tag> tags:
                            // With index 2 in [A, B, C, D], C is removed and reinserted at 1,
                            // giving [A, C, B, D]; Move(2, 1) below makes the same change in the
                            // tree.
                            Item = tags[index];
                            tags.RemoveAt(index);
                            tags.Insert(index - 1, (RTedgeXmlObj.Tag)Item);
                            break;
                        case List<RTedgeXmlObj.Dataset> datas:
                            Item = datas[index];
                            datas.RemoveAt(index);
                            datas.Insert(index - 1, (RTedgeXmlObj.Dataset)Item);
                            break;
                        case List<RTedgeXmlObj.Service> services:
                            Item = services[index];
                            services.RemoveAt(index);
                            services.Insert(index - 1, (RTedgeXmlObj.Service)Item);
                            break;
                        case List<RTedgeXmlObj.TagRef> tagRefs:
                            Item = tagRefs[index];
                            tagRefs.RemoveAt(index);
                            tagRefs.Insert(index - 1, (RTedgeXmlObj.TagRef)Item);
                            break;
                        case List<RTedgeXmlObj.Collector> collectors:
                            Item = collectors[index];
                            collectors.RemoveAt(index);
                            collectors.Insert(index - 1, (RTedgeXmlObj.Collector)Item);
                            break;
                        case List<RTedgeXmlObj.CollectorRef> collectorRefs:
                            Item = collectorRefs[index];
                            collectorRefs.RemoveAt(index);
                            collectorRefs.Insert(index - 1, (RTedgeXmlObj.CollectorRef)Item);
                            break;
                        case List<RTedgeXmlObj.MailBox> mailboxes:
                            Item = mailboxes[index];
                            mailboxes.RemoveAt(index);
                            mailboxes.Insert(index - 1, (RTedgeXmlObj.MailBox)Item);
                            break;
                        default:
                            result = false;
                            break;
                    }
                    // Move raises one Move change on the collection, so bound views reorder the
                    // row instead of removing and re-adding it.
                    parent.Children.Move(index, index - 1);
                    parent.UpdateIndexOfChildren();
                    // The change flag goes to the project data through SetIsChanged2EciFile with
                    // this node's Filename, and to each MainWindow.treeItems entry with that
                    // Filename.
                    MainWindow.projMgmt.SetIsChanged2EciFile(true, this.Filename);
                    foreach (TreeItem item in MainWindow.treeItems)
                    {
                        if (item.Filename == this.Filename)
                        {
                            item.IsChanged = true;
                        }
                    }
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Mirror of UpRow: it swaps this node with the next sibling, in the data list and in the
        /// tree.
        /// </summary>
        public bool DownRow()
        {
            bool result = true;
            int index;
            TreeItem parent;
            object Item;

            if ((parent = this.Parent) != null)
            {
                index = parent.Children.IndexOf(this);
                // Already last: nothing to swap, and the result stays true.
                if ((parent.Children.Count - 1) <= index)
                {
                    return result;
                }

                object data = MainWindow.projMgmt.GetItemData(parent);

                if (data != null)
                {
                    switch (data)
                    {
                        case List<RTedgeXmlObj.Tag> tags:
                            // Moving the next element up one slot is the same as moving this one
                            // down. B at 1 in [A, B, C] gives [A, C, B], and Move(1, 2) below
                            // matches.
                            Item = tags[index + 1];
                            tags.RemoveAt(index + 1);
                            tags.Insert(index, (RTedgeXmlObj.Tag)Item);
                            break;
                        case List<RTedgeXmlObj.Dataset> datas:
                            Item = datas[index + 1];
                            datas.RemoveAt(index + 1);
                            datas.Insert(index, (RTedgeXmlObj.Dataset)Item);
                            break;
                        case List<RTedgeXmlObj.Service> services:
                            Item = services[index + 1];
                            services.RemoveAt(index + 1);
                            services.Insert(index, (RTedgeXmlObj.Service)Item);
                            break;
                        case List<RTedgeXmlObj.TagRef> tagRefs:
                            Item = tagRefs[index + 1];
                            tagRefs.RemoveAt(index + 1);
                            tagRefs.Insert(index, (RTedgeXmlObj.TagRef)Item);
                            break;
                        case List<RTedgeXmlObj.Collector> collectors:
                            Item = collectors[index + 1];
                            collectors.RemoveAt(index + 1);
                            collectors.Insert(index, (RTedgeXmlObj.Collector)Item);
                            break;
                        case List<RTedgeXmlObj.CollectorRef> collectorRefs:
                            Item = collectorRefs[index + 1];
                            collectorRefs.RemoveAt(index + 1);
                            collectorRefs.Insert(index, (RTedgeXmlObj.CollectorRef)Item);
                            break;
                        case List<RTedgeXmlObj.MailBox> mailboxes:
                            Item = mailboxes[index + 1];
                            mailboxes.RemoveAt(index + 1);
                            mailboxes.Insert(index, (RTedgeXmlObj.MailBox)Item);
                            break;
                        default:
                            result = false;
                            break;
                    }
                    parent.Children.Move(index, index + 1);
                    parent.UpdateIndexOfChildren();
                    MainWindow.projMgmt.SetIsChanged2EciFile(true, this.Filename);
                    foreach (TreeItem item in MainWindow.treeItems)
                    {
                        if (item.Filename == this.Filename)
                        {
                            item.IsChanged = true;
                        }
                    }
                }
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Sorts this node and its siblings by Name, in the parent's data list and in the tree
        /// alike. As in UpRow, the list must hold the elements in the order of parent.Children.
        /// </summary>
        public bool SortRow(bool ascending)
        {
            // False until both lists have been reordered.
            bool result = false;
            TreeItem parent = this.Parent;

            if (parent != null)
            {
                // The as-cast gives null for data that is not a list. That case and a count
                // mismatch both return false with nothing changed.
                System.Collections.IList list = MainWindow.projMgmt.GetItemData(parent) as System.Collections.IList;
                if (list != null && list.Count == parent.Children.Count)
                {
                    // OrderBy and OrderByDescending are stable, so equal names keep their current
                    // relative order. Ordinal comparison goes by character code, so upper case
                    // sorts before lower case: "B" comes before "a" in ascending order.
                    List<TreeItem> sorted = ascending ? parent.Children.OrderBy(item => item.Name, StringComparer.Ordinal).ToList()
                                                      : parent.Children.OrderByDescending(item => item.Name, StringComparer.Ordinal).ToList();
                    // The elements are taken in the new order before either list is changed.
                    List<object> data = sorted.Select(item => list[parent.Children.IndexOf(item)]).ToList();
                    // Each pass fixes one slot. Earlier slots already hold their final nodes, so
                    // the node for this slot sits at index or later. For [C, A, B] ascending:
                    // Move(1, 0) gives [A, C, B], Move(2, 1) gives [A, B, C], and C then stays at
                    // 2.
                    for (int index = 0; index < sorted.Count; index++)
                    {
                        // Filled by plain assignment from the snapshot, so the data list ends in
                        // the same order as the tree.
                        list[index] = data[index];
                        parent.Children.Move(parent.Children.IndexOf(sorted[index]), index);
                    }
                    // Index is renumbered after all moves. This method sets no IsChanged flag.
                    parent.UpdateIndexOfChildren();
                    result = true;
                }
            }

            return result;
        }
    }
}

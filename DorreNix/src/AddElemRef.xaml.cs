/*
 * Lets the user pick tag references or collectors from a list box and attach them to the node
 * selected in the main window's XmlTreeView, as a WPF dialog. The constructor fixes the mode and
 * the list source. The three-argument form starts a new dataset whose TagRefs list begins empty.
 * The two-argument form lists collector names for CollectorRef and tag reference names for every
 * other mode. OK runs one Add method per mode; each updates the project model through
 * MainWindow.projMgmt first, then mirrors that change on the selected TreeItem, and closes the
 * dialog.
 */
using System.Collections.Generic;


using System.Windows;

using RTedgeXmlObj;

namespace DorreNix
{
    /// <summary>
    /// AddElemRef.xaml の相互作用ロジック
    /// </summary>
    public partial class AddElemRef : Window
    {
        /// <summary>
        /// Mode fixed at construction; it picks the list source, the Add method OK runs and what
        /// Cancel does.
        /// </summary>
        private Define.Edit.AddElemType type;
        private MainWindow mainWindow;
        /// <summary>
        /// Assigned only by the three-argument constructor; AddDataset later replaces it with the
        /// instance read back from the project.
        /// </summary>
        private Dataset dataset;
        private string _elemType;
        /// <summary>
        /// String form of type, reachable from XAML because the window is its own DataContext.
        /// </summary>
        public string ElemType
        {
            get { return _elemType; }
            set { _elemType = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type"></param>
        /// <param name="mainWindow"></param>
        /// <param name="dataset"></param>
        public AddElemRef(Define.Edit.AddElemType type, MainWindow mainWindow, Dataset dataset)
        {
            InitializeComponent();
            this.type = type;
            this.mainWindow = mainWindow;
            this.dataset = dataset;
            // Replaces any TagRefs the passed dataset already had, so the list holds only what is
            // picked in this dialog.
            this.dataset.TagRefs = new List<TagRef>();
            this.DataContext = this;
            ElemType = this.type.ToString();

            // The dataset path always lists tag references.
            ElemRefLBX.ItemsSource = MainWindow.tagRefNames;
        }

        /// <summary>
        /// Used for adding references to an existing element; no dataset is touched here.
        /// </summary>
        public AddElemRef(Define.Edit.AddElemType type, MainWindow mainWindow)
        {
            InitializeComponent();
            this.type = type;
            this.mainWindow = mainWindow;
            this.DataContext = this;
            ElemType = this.type.ToString();

            // Only CollectorRef lists collectors. This matters because AddCollectorRef casts each
            // selected item to Collector while the other Add methods cast to TagRef.
            if (this.type == Define.Edit.AddElemType.CollectorRef)
            {
                ElemRefLBX.ItemsSource = MainWindow.collectorNames;
            }
            else
            {
                ElemRefLBX.ItemsSource = MainWindow.tagRefNames;
            }
        }

        private void OkBtn_Click(object sender, RoutedEventArgs e)
        {
            // A mode with no case here leaves the dialog open and changes nothing.
            switch (type)
            {
                case Define.Edit.AddElemType.Dataset:
                    AddDataset_TagRef();
                    break;
                case Define.Edit.AddElemType.DatasetTagRef:
                    AddDatasetTagRef();
                    break;
                case Define.Edit.AddElemType.TagRef:
                    AddTagRef();
                    break;
                case Define.Edit.AddElemType.TagRefIN:
                    AddTagRefIN();
                    break;
                case Define.Edit.AddElemType.TagRefOUT:
                    AddTagRefOUT();
                    break;
                case Define.Edit.AddElemType.CollectorRef:
                    AddCollectorRef();
                    break;                    
            }
        }

        private void CancelBtn_Click(object sender, RoutedEventArgs e)
        {
            // In Dataset mode Cancel still commits the new dataset, just without tag references,
            // and reports true; every other mode reports false.
            switch(type)
            {                
                case Define.Edit.AddElemType.Dataset:
                    AddDataset();
                    DialogResult = true;
                    break;
                default:
                    DialogResult = false;
                    break;
            }

            this.Close();
        }

        /// <summary>
        /// Adds the dataset built by the constructor with no list selections. ret is never changed,
        /// so the result is always false.
        /// </summary>
        private bool AddDataset()
        {
            bool ret = false;

            TreeItem selectedItem = mainWindow.XmlTreeView.SelectedItem as TreeItem;

            if (selectedItem != null)
            {
                // Finds which loaded eci file owns the selected node, so the stored dataset can be
                // read back from that file.
                int fileIndex = MainWindow.projMgmt.SearchEciIndex(selectedItem.Filename);
                MainWindow.projMgmt.AddDatasetElem(selectedItem, dataset);

                int index = 0;
                // SearchService returns null when the node is not under a service; the dataset
                // then sits in the file's top-level list, otherwise in that service's list.
                TreeItem serviceItem = selectedItem.SearchService();

                if (serviceItem == null)
                {
                    // Takes the last entry as the one just added: a list that grew from 2 to 3
                    // datasets gives index 3 - 1 = 2.
                    index = MainWindow.projMgmt.eciList[fileIndex].eciData.Datasets.Count - 1;
                    this.dataset = MainWindow.projMgmt.eciList[fileIndex].eciData.Datasets[index];
                }
                else
                {
                    index = MainWindow.projMgmt.eciList[fileIndex].eciData.Services[serviceItem.Index].Datasets.Count - 1;
                    this.dataset = MainWindow.projMgmt.eciList[fileIndex].eciData.Services[serviceItem.Index].Datasets[index];
                }

                // The tree receives the instance held by the project, so the new node refers to
                // the same object as the model.
                selectedItem.AddDataset(this.dataset);
            }

            return ret;
        }

        /// <summary>
        /// Works like AddDataset, but first fills the dataset's TagRefs from the selection and only
        /// runs when OK is pressed.
        /// </summary>
        private void AddDataset_TagRef()
        {
            TreeItem selectedItem = mainWindow.XmlTreeView.SelectedItem as TreeItem;            

            if (selectedItem != null)
            {
                int fileIndex = MainWindow.projMgmt.SearchEciIndex(selectedItem.Filename);
                Dataset addedDataset;

                // Every selected item is cast to TagRef; with nothing selected the dataset is
                // still added, with an empty list.
                foreach (TagRef item in this.ElemRefLBX.SelectedItems)
                {
                    dataset.TagRefs.Add(item);
                }

                MainWindow.projMgmt.AddDatasetElem(selectedItem, dataset);               

                int index = 0;
                TreeItem serviceItem = selectedItem.SearchService();

                if (serviceItem == null)
                {
                    index = MainWindow.projMgmt.eciList[fileIndex].eciData.Datasets.Count - 1;
                    addedDataset = MainWindow.projMgmt.eciList[fileIndex].eciData.Datasets[index];
                }
                else
                {
                    index = MainWindow.projMgmt.eciList[fileIndex].eciData.Services[serviceItem.Index].Datasets.Count - 1;
                    addedDataset = MainWindow.projMgmt.eciList[fileIndex].eciData.Services[serviceItem.Index].Datasets[index];
                }

                selectedItem.AddDataset(addedDataset);
                // DialogResult is set only when a node is selected; with none, the window just
                // closes and ShowDialog returns false.
                this.DialogResult = true;
            }

            this.Close();
        }

        /// <summary>
        /// Appends the selected tag references to the existing dataset that GetDataset finds for
        /// the selected node.
        /// </summary>
        private void AddDatasetTagRef()
        {
            TreeItem selectedItem = mainWindow.XmlTreeView.SelectedItem as TreeItem;

            if (selectedItem != null)
            {
                // One list feeds both the model update and the tree update, so both receive the
                // same items in the same order.
                List<TagRef> newTagRefsList = new List<TagRef>();
                
                foreach (TagRef item in this.ElemRefLBX.SelectedItems)
                {
                    newTagRefsList.Add(item);                    
                }

                // There is no check for tags already in the dataset, so picking one again adds it
                // a second time.
                MainWindow.projMgmt.GetDataset(selectedItem).TagRefs.AddRange(newTagRefsList);

                // The tree call needs the index of the dataset node itself. When a child node is
                // selected (DatasetTagRefs), the parent holds that index; for a grandchild
                // (DatasetTagRef), the grandparent does.
                int index = selectedItem.Index;
                switch (selectedItem.ItemType)
                {
                    case (int)ItemType.DatasetTagRefs:
                        index = selectedItem.Parent.Index;
                        break;
                    case (int)ItemType.DatasetTagRef:
                        index = selectedItem.Parent.Parent.Index;
                        break;
                }
                // The index chosen above tells the tree which dataset node gets the new children.
                selectedItem.AddDatasetTagRef(index, newTagRefsList);                
                this.DialogResult = true;
            }

            this.Close();
        }

        /// <summary>
        /// Appends the selected tag references to the service that owns the selected node.
        /// </summary>
        private void AddTagRef()
        {
            TreeItem selectedItem = mainWindow.XmlTreeView.SelectedItem as TreeItem;

            if (selectedItem != null)
            {
                List<TagRef> newTagRefsList = new List<TagRef>();
                
                Service service;
                foreach (TagRef item in this.ElemRefLBX.SelectedItems)
                {
                    newTagRefsList.Add(item);
                    
                }

                service = MainWindow.projMgmt.GetService(selectedItem);
                
                // A service with no tag references yet has a null list; it is created on the first
                // addition.
                if (service.TagRefs == null)
                {
                    service.TagRefs = new List<TagRef>();
                }

                service.TagRefs.AddRange(newTagRefsList);

                // Same mapping for service tag references: TagRefs reads the index from the
                // parent and TagRef from the grandparent; any other type uses the selected node's
                // own index.
                int index = selectedItem.Index;
                switch (selectedItem.ItemType)
                {
                    case (int)ItemType.TagRefs:
                        index = selectedItem.Parent.Index;
                        break;
                    case (int)ItemType.TagRef:
                        index = selectedItem.Parent.Parent.Index;
                        break;
                }

                // The tree receives the same list that was just appended to the model.
                selectedItem.AddTagRef(index, newTagRefsList);
                this.DialogResult = true;
            }

            this.Close();
        }

        /// <summary>
        /// Same flow as AddTagRef, but it targets the service's IN tag reference list.
        /// </summary>
        private void AddTagRefIN()
        {
            TreeItem selectedItem = mainWindow.XmlTreeView.SelectedItem as TreeItem;

            if (selectedItem != null)
            {
                List<TagRef> newTagRefsINList = new List<TagRef>();

                Service service;
                foreach (TagRef item in this.ElemRefLBX.SelectedItems)
                {
                    newTagRefsINList.Add(item);
                }

                service = MainWindow.projMgmt.GetService(selectedItem);
                // Created on first use, as in AddTagRef.
                if (service.TagRefs_IN == null)
                {
                    service.TagRefs_IN = new List<TagRef>();
                }

                service.TagRefs_IN.AddRange(newTagRefsINList);

                // TagRefsIN takes the index from the parent and TagRefIN from the grandparent.
                int index = selectedItem.Index;
                switch (selectedItem.ItemType)
                {
                    case (int)ItemType.TagRefsIN:
                        index = selectedItem.Parent.Index;
                        break;
                    case (int)ItemType.TagRefIN:
                        index = selectedItem.Parent.Parent.Index;
                        break;
                }
                // The tree update uses the same list and the index resolved just above.
                selectedItem.AddTagRefIN(index, newTagRefsINList);
                this.DialogResult = true;
            }

            this.Close();
        }

        /// <summary>
        /// Same flow as AddTagRefIN, but for the OUT list.
        /// </summary>
        private void AddTagRefOUT()
        {
            TreeItem selectedItem = mainWindow.XmlTreeView.SelectedItem as TreeItem;

            if (selectedItem != null)
            {
                List<TagRef> newTagRefsOUTList = new List<TagRef>();

                Service service;
                foreach (TagRef item in this.ElemRefLBX.SelectedItems)
                {
                    newTagRefsOUTList.Add(item);
                }

                service = MainWindow.projMgmt.GetService(selectedItem);
                // Created on first use.
                if(service.TagRefs_OUT == null)
                {
                    service.TagRefs_OUT = new List<TagRef>();
                }

                service.TagRefs_OUT.AddRange(newTagRefsOUTList);

                // TagRefsOUT takes the index from the parent and TagRefOUT from the grandparent.
                int index = selectedItem.Index;
                switch (selectedItem.ItemType)
                {
                    case (int)ItemType.TagRefsOUT:
                        index = selectedItem.Parent.Index;
                        break;
                    case (int)ItemType.TagRefOUT:
                        index = selectedItem.Parent.Parent.Index;
                        break;
                }

                // The tree update uses the same list and the index resolved just above.
                selectedItem.AddTagRefOUT(index, newTagRefsOUTList);
                this.DialogResult = true;
            }
           
            this.Close();
        }

        /// <summary>
        /// Adds collector references to the service of the selected node. This only works in
        /// CollectorRef mode, where the list box shows collectors.
        /// </summary>
        private void AddCollectorRef()
        {
            TreeItem selectedItem = mainWindow.XmlTreeView.SelectedItem as TreeItem;

            if (selectedItem != null)
            {
                List<CollectorRef> newCollectorRefList = new List<CollectorRef>();

                Service service;
                // Collectors are stored by name only, so each selected Collector becomes a new
                // CollectorRef that carries its Name.
                foreach (Collector item in this.ElemRefLBX.SelectedItems)
                {
                    newCollectorRefList.Add(new CollectorRef(item.Name));
                }

                service = MainWindow.projMgmt.GetService(selectedItem);
                // Created on first use, as in the tag reference methods.
                if(service.CollectorRefs == null)
                {
                    service.CollectorRefs = new List<CollectorRef>();
                }

                // Duplicate names are not checked, so a collector picked twice gets two
                // CollectorRef entries.
                service.CollectorRefs.AddRange(newCollectorRefList);

                // CollectorRefs takes the index from the parent and CollectorRef from the grandparent.
                int index = selectedItem.Index;
                switch (selectedItem.ItemType)
                {
                    case (int)ItemType.CollectorRefs:
                        index = selectedItem.Parent.Index;
                        break;
                    case (int)ItemType.CollectorRef:
                        index = selectedItem.Parent.Parent.Index;
                        break;
                }
                // The tree receives the same CollectorRef objects stored in the service.
                selectedItem.AddCollectorRef(index, newCollectorRefList);
                this.DialogResult = true;
            }            

            // Reached whether or not a node was selected, so the dialog never stays open after OK
            // in this mode.
            this.Close();
        }
    }
}

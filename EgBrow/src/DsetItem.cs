/*
 * Wraps a DsetInfo for WPF binding and, at construction, builds a TagItem for each of the record's
 * tags; Refresh announces only Name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using RTedge;

namespace EgBrow
{
    public class DsetItem:INotifyPropertyChanged
    {
        public DsetInfo rec;
        public int No;
        public edge_API.EGOBJINDEX index;

        public String Name
        {
            get
            {
                return rec.Name; 
            }
        }

        public UInt32 Count
        {
            get
            {
                return rec.Count;
            }
        }

        public List<TagItem> TagItems
        {
            get; set;
        } = new List<TagItem>();

        public DsetItem(int iNo, edge_API.EGOBJINDEX idx, DsetInfo item)
        {
            No = iNo;
            index = idx;
            rec = item;
            // Reads exactly Count entries from tagInfo. A Count larger than the collection throws
            // ArgumentOutOfRangeException, and a smaller one leaves later tags out. The list is
            // built once, so tags added afterwards do not appear.
            for (int i = 0; i < item.Count; i++)
            {
                TagItems.Add(new TagItem(item.tagInfo[i]));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Refresh()
        {
            Notify("Name");
        }
    }
}

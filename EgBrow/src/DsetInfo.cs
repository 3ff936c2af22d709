/*
 * Plain record for one dataset: its name, its tag count and its tag records, all starting empty.
 */
using System;

using System.Collections.ObjectModel;

namespace EgBrow
{
    public class DsetInfo
    {
        public String Name;
        public UInt32 Count;
        public ObservableCollection<TagInfo> tagInfo;

        public DsetInfo()
        {
            Name = String.Empty;
            Count = 0;
            tagInfo = new ObservableCollection<TagInfo>();
        }
    }
}

/*
 * Holds the TagItem rows for a WPF view with cross-thread binding registered. It exposes NumItems,
 * with its change announced only by Refresh, and builds a five-column string table for CSV export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Windows.Data;

namespace EgBrow
{
    public class TagList : ObservableCollection<TagItem>, INotifyPropertyChanged
    {
        public TagList()
        {
            BindingOperations.EnableCollectionSynchronization(this, new object());
        }

        public int NumItems
        {
            get { return Count; }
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
            Notify("NumItems");
        }

        /// <summary>
        /// Uses the formatted CurrentValue and TypeString, so the file holds the same text as the
        /// view, including "NaN" for unreadable values and the size for unknown types. The header
        /// comes first; an empty list yields only the header.
        /// </summary>
        public List<List<string>> GetCsvOutData() 
        {
            List<List<string>> data = new List<List<string>>();

            List<string> head = new List<string>();
            head.Add("Name");
            head.Add("Current Value");
            head.Add("Type");
            head.Add("Source");
            head.Add("Comment");
            data.Add(head);

            foreach (TagItem item in this)
            {
                List<string> list = new List<string>();
                list.Add(item.Name);
                list.Add(item.CurrentValue);
                list.Add(item.TypeString);
                list.Add(item.Source);
                list.Add(item.Comment);
                data.Add(list);
            }
            return data;
        }
    }
}

/*
 * Holds the DsetItem rows for a WPF view with cross-thread binding registered, and flattens
 * datasets and their tags into a string table for CSV export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Windows.Data;

namespace EgBrow
{
    public class DsetList : ObservableCollection<DsetItem>, INotifyPropertyChanged
    {
        public DsetList()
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
        /// Writes one row per tag rather than per dataset, repeating the dataset name in each; a
        /// dataset with no tags adds no row. Example: dataset A with two tags and dataset B with
        /// none give the header plus two rows.
        /// </summary>
        public List<List<string>> GetCsvOutData()
        {
            List<List<string>> data = new List<List<string>>();

            List<string> head = new List<string>();
            head.Add("Dataset");
            head.Add("TagRef Name");
            head.Add("Current Value");
            data.Add(head);

            foreach (DsetItem dset in this)
            {
                foreach (var item in dset.TagItems)
                {
                    List<string> list = new List<string>();
                    list.Add(dset.Name);
                    list.Add(item.Name);
                    list.Add(item.CurrentValue);
                    data.Add(list);
                }
            }

            return data;
        }
    }
}

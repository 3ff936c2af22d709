/*
 * Holds the MboxItem rows for a WPF view with cross-thread binding registered through a fresh lock
 * object. It exposes the row count as NumItems, whose change is announced by Refresh, and builds a
 * string table for CSV export.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using System.Windows.Data;

namespace EgBrow
{
    public class MboxList : ObservableCollection<MboxItem>, INotifyPropertyChanged
    {
        public MboxList()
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
        /// The header comes first, then one five-column row per mailbox in collection order; the
        /// Queue column holds RcvDataNum. An empty list gives only the header.
        /// </summary>
        public List<List<string>> GetCsvOutData()
        {
            List<List<string>> data = new List<List<string>>();

            List<string> head = new List<string>();
            head.Add("Name");
            head.Add("ColSize");
            head.Add("RowSize");
            head.Add("WritePos");
            head.Add("Queue");
            data.Add(head);

            foreach (MboxItem sitem in this)
            {
                List<string> list = new List<string>();
                list.Add(sitem.Name);
                list.Add(sitem.ColSize.ToString());
                list.Add(sitem.RowSize.ToString());
                list.Add(sitem.WritePos.ToString());
                list.Add(sitem.RcvDataNum.ToString());

                data.Add(list);
            }
            return data;
        }
    }
}

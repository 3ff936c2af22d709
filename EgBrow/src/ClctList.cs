/*
 * Holds the ClctItem rows shown in a WPF view and registers the collection for cross-thread
 * binding. It also turns the rows into a table of strings for CSV export. NumItems has its change
 * announced only when Refresh is called.
 */
using System;

using System.Windows.Data;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EgBrow
{
    public class ClctList : ObservableCollection<ClctItem>, INotifyPropertyChanged
    {
        public ClctList()
        {
            // Registers a new lock object with WPF's collection synchronization so bindings accept
            // changes raised on a non-UI thread; the object is not stored, so nothing here takes
            // that lock.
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
        /// Row 0 is the header, and each later row has the same ten columns in the same order, one
        /// row per item; the Queue column carries RcvDataNum. An empty list yields only the header.
        /// </summary>
        public List<List<string>> GetCsvOutData()
        {
            List<List<string>> data = new List<List<string>>();

            List<string> head = new List<string>();
            head.Add("Name");
            head.Add("Type");
            head.Add("OwnerName");
            head.Add("Interval[ms]");
            head.Add("Priority");
            head.Add("ColSize");
            head.Add("RowSize");
            head.Add("DatasetName");
            head.Add("WritePos");
            head.Add("Queue");
            data.Add(head);

            foreach (ClctItem item in this)
            {
                List<string> list = new List<string>();
                list.Add(item.Name);
                list.Add(item.Type);
                list.Add(item.OwnerName);
                list.Add(item.Interval.ToString());
                list.Add(item.Priority);
                list.Add(item.ColSize.ToString());
                list.Add(item.RowSize.ToString());
                list.Add(item.DsetName);
                list.Add(item.WritePos.ToString());
                list.Add(item.RcvDataNum.ToString());

                data.Add(list);
            }
            return data;
        }
    }
}

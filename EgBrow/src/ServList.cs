/*
 * Holds the ServItem rows for a WPF view with cross-thread binding registered. It exposes NumItems
 * for binding, with its change announced only from Refresh, and turns the rows into a nine-column
 * string table for CSV export.
 */
using System;

using System.Windows.Data;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EgBrow
{
    public class ServList : ObservableCollection<ServItem>, INotifyPropertyChanged
    {
        public ServList()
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
        /// Status, Error, Run and Live come from ServItem's display properties, so a value that
        /// could not be read appears as "NaN" in the file instead of failing the export. The header
        /// row comes first; an empty list gives only that row.
        /// </summary>
        public List<List<string>> GetCsvOutData()
        {
            List<List<string>> data = new List<List<string>>();

            List<string> head = new List<string>();
            head.Add("Name");
            head.Add("Status");
            head.Add("Error");
            head.Add("Run");
            head.Add("Live");
            head.Add("Path");
            head.Add("Arg");
            head.Add("NodeName");
            head.Add("MboxName");
            data.Add(head);

            foreach (ServItem item in this)
            {
                List<string> list = new List<string>();
                list.Add(item.Name);
                list.Add(item.Status);
                list.Add(item.Error);
                list.Add(item.Run);
                list.Add(item.Live);
                list.Add(item.Path);
                list.Add(item.Arg);
                list.Add(item.NodeName);
                list.Add(item.MboxName);
                data.Add(list);
            }
            return data;
        }
    }
}

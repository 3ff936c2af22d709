/*
 * Bindable collection of ServItem rows that can also export itself as a table of strings: one
 * header row, then one row per item in collection order. Refresh announces a change to the item
 * count; adding items does not raise that notification by itself.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace EgBrow {
	//----------------------------------------------------------------------
	public class ServList : ObservableCollection<ServItem>, INotifyPropertyChanged {
		public ServList() : base() {
			// Registers a lock object with WPF so bindings can observe the collection while it is
			// changed from another thread.
			BindingOperations.EnableCollectionSynchronization(this, new object());
		}

		//--------
		public int NumItems {
			get {
				return this.Count;
			}
		}
		//-- PropertyChanged --
		public event PropertyChangedEventHandler PropertyChanged;
		private void Notify(string propertyName) {
			if (null != this.PropertyChanged) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		public void Refresh() {
			this.Notify("NumItems");
		}
		//--------
		public List<List<string>> GetCsvOutData() {
			List<List<string>> csvLines = new List<List<string>>();

			List<string> csvLine = new List<string>();
			csvLine.Add("Name");   // 1
			csvLine.Add("Status");  // 2
			csvLine.Add("Error");  // 3
			csvLine.Add("Run");  // 4
			csvLine.Add("Live");  // 5
			csvLine.Add("Path");  // 6
			csvLine.Add("Arg");  // 7
			csvLine.Add("NodeName");  // 8
			csvLine.Add("MboxName");  // 9
			csvLines.Add(csvLine);

			foreach (ServItem item in this) {
				csvLine = new List<string>();
				csvLine.Add(item.Name);// 1
				csvLine.Add(item.Status); // 2
				csvLine.Add(item.Error); // 3
				csvLine.Add(item.Run); // 4
				csvLine.Add(item.Live); // 5
				csvLine.Add(item.Path); // 6
				csvLine.Add(item.Arg);// 7
				csvLine.Add(item.NodeName); // 8
				csvLine.Add(item.MboxName); // 9
				csvLines.Add(csvLine);
			}

			return csvLines;
		}
	}
}

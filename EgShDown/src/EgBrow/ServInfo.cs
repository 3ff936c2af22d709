using System;
using INI_STRING = System.String;
using System.ComponentModel;
using RTedge;
using edge_API = RTedge.edge_API;

namespace EgBrow {
	//----------------------------------------------------------------------
	// Information on each EG component
	// Not to be implemented with INotifyPropertyChanged to improve performance
	public class ServInfo {
		public INI_STRING Name;
		public INI_STRING Path;
		public INI_STRING Arg;
		public INI_STRING NodeName;
		public object Var_Status;
		public object Var_Error;
		public object Var_Run;
		public object Var_Live;
		public INI_STRING MboxName;
	};
	//----------------------------------------------------------------------
	public class ServItem : INotifyPropertyChanged {
		public ServInfo rec;
		public int No;
		public RTedge.edge_API.EGOBJINDEX index;

		public INI_STRING Name { get { return rec.Name; } }
		public INI_STRING Path { get { return rec.Path; } }
		public INI_STRING Arg { get { return rec.Arg; } }
		public INI_STRING NodeName { get { return rec.NodeName; } }
		public INI_STRING MboxName { get { return rec.MboxName; } }

		/// <summary>
		/// Gives "Working" only when the status is a boxed Byte equal to 1. A value boxed as any
		/// other numeric type, or null, fails the cast and gives "NaN". HasActiveContainer treats
		/// everything except "-" as running.
		/// </summary>
		public INI_STRING Status {
			get {
				try {
					return ((Byte)(this.rec.Var_Status) == 1) ? "Working" : "-";
				} catch (System.Exception) {
					return "NaN";
				}
			}
		}
		public INI_STRING Error {
			get {
				try {
					// ToString works on any boxed type. Only null gives "NaN".
					return this.rec.Var_Error.ToString();
				} catch (System.Exception) {
					return "NaN";
				}
			}
		}
		public INI_STRING Run {
			get {
				try {
					return this.rec.Var_Run.ToString();
				} catch (System.Exception) {
					return "NaN";
				}
			}
		}
		public INI_STRING Live {
			get {
				try {
					// As with Status, the cast needs a boxed UInt32 exactly. Any other type gives
					// "NaN".
					UInt32 live = (UInt32)(this.rec.Var_Live);
					return live.ToString();
				} catch (System.Exception) {
					return "NaN";
				}
			}
		}

		public ServItem(int iNo, RTedge.edge_API.EGOBJINDEX idx, ServInfo item) {
			this.No = iNo;
			this.index = idx;
			this.rec = item;
		}

		//--------------------------------------------------------
		//-- PropertyChanged --
		public event PropertyChangedEventHandler PropertyChanged;
		private void Notifiy(string propertyName) {
			if (null != this.PropertyChanged) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		/// <summary>
		/// Only the tag-backed properties are announced.
		/// </summary>
		public void Refresh() {
			this.Notifiy("Status");
			this.Notifiy("Error");
			this.Notifiy("Run");
			this.Notifiy("Live");
		}
	}
}

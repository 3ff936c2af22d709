/*
 * Holds one snapshot of a service's properties and raw tag values (ServInfo) and wraps it for data
 * binding (ServItem), whose getters turn the tag objects into display strings. The owner writes
 * new values into the wrapped record and then calls Refresh so bound views re-read the four
 * tag-backed fields. A tag value that is null or of an unexpected type shows as "NaN" instead of
 * throwing.
 */
using System;
using System.ComponentModel;
using RTedge;

namespace EgBrow {
	//----------------------------------------------------------------------
	// Information on each EG component
	// Not to be implemented with INotifyPropertyChanged to improve performance
	public class ServInfo {
		public String Name;
		public String Path;
		public String Arg;
		public String NodeName;
		/// <summary>
		/// Raw tag values exactly as read; their boxed types decide how the ServItem getters format
		/// them.
		/// </summary>
		public object Var_Status;
		public object Var_Error;
		public object Var_Run;
		public object Var_Live;
		public String MboxName;
	};
	//----------------------------------------------------------------------
	public class ServItem : INotifyPropertyChanged {
		public ServInfo rec;
		public int No;
		public RTedge.edge_API.EGOBJINDEX index;

		public String Name { get { return rec.Name; } }
		public String Path { get { return rec.Path; } }
		public String Arg { get { return rec.Arg; } }
		public String NodeName { get { return rec.NodeName; } }
		public String MboxName { get { return rec.MboxName; } }

		public String Status {
			get {
				try {
					// The unboxing cast succeeds only for a boxed Byte; any other type or null
					// gives "NaN", and every non-running state shows "-".
					return ((Byte)(this.rec.Var_Status) == (Byte)EGDEFINE.SERVICE_STATE.SERVICE_STATE_RUNNING) ? "Working" : "-";
				} catch (System.Exception) {
					return "NaN";
				}
			}
		}
		public String Error {
			get {
				try {
					return this.rec.Var_Error.ToString();
				} catch (System.Exception) {
					return "NaN";
				}
			}
		}
		public String Run {
			get {
				try {
					return this.rec.Var_Run.ToString();
				} catch (System.Exception) {
					return "NaN";
				}
			}
		}
		public String Live {
			get {
				try {
					// Unboxing needs exactly a boxed UInt32, so a boxed Int32 of 5 shows "NaN",
					// not "5".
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
		private void Notify(string propertyName) {
			if (null != this.PropertyChanged) {
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		/// <summary>
		/// Only the tag-backed properties are announced, because the other properties read fixed
		/// record fields.
		/// </summary>
		public void Refresh() {
			this.Notify("Status");
			this.Notify("Error");
			this.Notify("Run");
			this.Notify("Live");
		}
	}
}

/*
 * Stops every registered service in reverse enumeration order by mailing each one the stop
 * message. Main reads an optional Timeout=N argument and loads the service list through Container.
 * Before stopping EgLog or EgBoot, it polls until the other services stop reporting a running
 * status or the timeout runs out. Container wraps one API object to enumerate services, read their
 * properties and status tags, and poll for services still running. Its methods log failures to the
 * console and return empty, null or false results instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RTedge;

namespace EgShDown {
	//----------------------------------------------------------------------
	class Program {
		/// <summary>
		/// Sends the stop message (101), with an empty sender name and no data, to the named
		/// service's mailbox. Any exception, including one from creating the API object, becomes
		/// a false result.
		/// </summary>
		static private bool EgServiceShutdown(string targetservicename) {
			try {
				RTedge.edge_API egapi = new RTedge.edge_API();

				egapi.EgMailboxSendSC(
					targetservicename,
					"",
					(int)EGDEFINE.emMessageDefine.MESS_SERVICE_STOP,
					null);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		static void Main(string[] args) {
			try {
				Container Cont = new Container();
				EgBrow.ServList ServList = new EgBrow.ServList();
				HashSet<string> excludedCont = new HashSet<string>();
				HashSet<string> excludedContForEgLogAndEgBoot = new HashSet<string>();
				// Seconds for each wait; an argument such as "Timeout=abc" makes TryParse set this
				// to 0, which skips the waits entirely.
				int timeOutSec = 1;//Default
				if (1 <= args.Count()) {
					for (int i = 0; i < args.Count(); i++) {
						string[] keyValue = args[i].Split('=');
						if (1 < keyValue.Count()) {
							if (keyValue[0].Trim() == "Timeout") {
								int.TryParse(keyValue[1].Trim(), out timeOutSec);
							}
						}
					}
				}

				excludedContForEgLogAndEgBoot.Add("EgLog");
				excludedContForEgLogAndEgBoot.Add("EgBoot");
				excludedCont.Add("EgBoot");

				Cont.GetServList(ref ServList);

				// Walks from the last enumerated service to the first. Each wait runs just before
				// that service's own stop message: EgLog waits on every service except EgLog and
				// EgBoot, and EgBoot waits on every service except itself. The send result is
				// ignored.
				for (var i = ServList.Count; 0 < i; i--) {
					if (ServList[i - 1].Name == "EgLog") {
						Cont.WaitFinishContainer(excludedContForEgLogAndEgBoot, timeOutSec);
					}
					if (ServList[i - 1].Name == "EgBoot") {
						Cont.WaitFinishContainer(excludedCont, timeOutSec);
                    }
					EgServiceShutdown(ServList[i - 1].Name);
				}
			} catch (Exception) {
				// ignored
            }
		}
    }

	public class Container {
		public RTedge.edge_API EGAPI;

		public Container() {
			this.EGAPI = new RTedge.edge_API();
		}

		//---------------------------------------------------------------------
		public void LOG(string message) {
			try {
				Console.WriteLine("EgShDown : " + message);
            } catch {/* ignored */}
		}

		public UInt32 GetServListCount() {
			UInt32 iCount = 0;
			// A failed count query also gives 0, so callers can't tell an error from an empty
			// list.
			if (this.EGAPI.EgServiceGetCount(ref iCount) != 0) {
				return 0;
			} else {
				return iCount;
			}
		}

		public void GetServList(ref EgBrow.ServList _list) {
			try {
				UInt32 iCount = 0;
				if (this.EGAPI.EgServiceGetCount(ref iCount) != 0) {
					return;
				}

				RTedge.edge_API.EGOBJINDEX[] list = new RTedge.edge_API.EGOBJINDEX[iCount];
				// iCount is passed by reference, so the loop below uses whatever count the
				// enumeration leaves in it.
				if (this.EGAPI.EgServiceGetEnum(ref list, ref iCount) != 0) {
					return;
				}

				for (int i = 0; i < iCount; i++) {
					EgBrow.ServInfo item = this.GetServProperty(list[i]);
					if (null != item) {
						// The item keeps its enumeration position i, so once an entry has been
						// skipped, No no longer matches the index in the list.
						_list.Add(new EgBrow.ServItem(i, list[i], item));
					}
				}

				_list.Refresh();
			} catch (Exception Excep) {
				LOG(System.Reflection.MethodInfo.GetCurrentMethod().Name + " : " + Excep.Message);
			}
		}

		public EgBrow.ServInfo GetServProperty(RTedge.edge_API.EGOBJINDEX idx) {
			try {
				int ret = 0;
				EgBrow.ServInfo item = new EgBrow.ServInfo();

				object objName = new object();
				object objPath = new object();
				object objArg = new object();
				object objNode = new object();
				object objMboxName = new object();
				object varStatus = new object();
				object varError = new object();
				object varRun = new object();
				object varLive = new object();

				// The return codes are ORed together, so any failed read makes ret nonzero and
				// drops the item; the logged number is the combined bits, not the code from a
				// single call.
				ret |= this.EGAPI.EgServiceGetPropertyByIndex(idx, "Name", ref objName);
				ret |= this.EGAPI.EgServiceGetPropertyByIndex(idx, "Path", ref objPath);
				ret |= this.EGAPI.EgServiceGetPropertyByIndex(idx, "Arg", ref objArg);
				ret |= this.EGAPI.EgServiceGetPropertyByIndex(idx, "NodeName", ref objNode);
				ret |= this.EGAPI.EgServiceGetPropertyByIndex(idx, "MailboxName", ref objMboxName);
				// The tag names are built from the Name read above, so a service named EgLog is
				// read from SERVICE.EgLog.Status.
				ret |= this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Status", objName.ToString()), ref varStatus, false);
				ret |= this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Error", objName.ToString()), ref varError, false);
				ret |= this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Run", objName.ToString()), ref varRun, false);
				ret |= this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Live", objName.ToString()), ref varLive, false);

				if (0 == ret) {
					item.Name = objName.ToString();
					item.Path = objPath.ToString();
					item.Arg = objArg.ToString();
					item.NodeName = objNode.ToString();
					item.Var_Status = varStatus;
					item.Var_Error = varError;
					item.Var_Run = varRun;
					item.Var_Live = varLive;
					item.MboxName = objMboxName.ToString();

					return item;
				} else {
					LOG("GetServProperty Error: " + ret.ToString());
					return null;
				}
			} catch (Exception Excep) {
				LOG(System.Reflection.MethodInfo.GetCurrentMethod().Name + " : " + Excep.Message);
				return null;
			}
		}

		/// <summary>
		/// Unlike GetServProperty, a failed read here doesn't drop the item: the field keeps its
		/// own last value.
		/// </summary>
		public void UpdateContainersVal(ref EgBrow.ServList _list) {
			try {
				object varStatus = new object();
				object varError = new object();
				object varRun = new object();
				object varLive = new object();

				foreach (EgBrow.ServItem item in _list) {
					if (this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Status", item.Name), ref varStatus, false) == 0) item.rec.Var_Status = varStatus;
					if (this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Error", item.Name), ref varError, false) == 0) item.rec.Var_Error = varError;
					if (this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Run", item.Name), ref varRun, false) == 0) item.rec.Var_Run = varRun;
					if (this.EGAPI.EgTagRead(string.Format("SERVICE.{0}.Live", item.Name), ref varLive, false) == 0) item.rec.Var_Live = varLive;

					item.Refresh();
				}
			} catch (Exception Excep) {
				LOG(System.Reflection.MethodInfo.GetCurrentMethod().Name + " : " + Excep.Message);
			}
		}

		/// <summary>
		/// Builds a fresh list on every call, and a service counts as active when its Status is
		/// anything but "-", including "NaN". An exception returns false, which ends a wait early.
		/// </summary>
		public Boolean HasActiveContainer(HashSet<string> excludedCont) {
			try {
				EgBrow.ServList ServList = new EgBrow.ServList();
				GetServList(ref ServList);

				for (var i = ServList.Count; 0 < i; i--) {
					if (!excludedCont.Contains(ServList[i - 1].Name)) {
						if (ServList[i - 1].Status != "-") {
							return true;
						}
					}
				}
				return false;
			} catch (Exception Excep) {
				LOG(System.Reflection.MethodInfo.GetCurrentMethod().Name + " : " + Excep.Message);
				return false;
			}
		}

		public void WaitFinishContainer(HashSet<string> excludedCont, int timeOutSec) {
			try {
				// Ten polls per second of timeout, 100 ms apart, so Timeout=1 gives at most 10
				// checks plus query time. The check comes before the sleep, so the loop ends at
				// once when nothing is active, and a timeout of 0 or less makes no check.
				int cnt = timeOutSec * 10;
				for (int poll = 0; poll < cnt; poll++) {
					System.Console.Write(".");
					if (!HasActiveContainer(excludedCont)) break;
					System.Threading.Thread.Sleep(100);
				}
			} catch (Exception Excep) {
				LOG(System.Reflection.MethodInfo.GetCurrentMethod().Name + " : " + Excep.Message);
			}
		}
	}
}

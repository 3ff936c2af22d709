/*
 * Lets managed code run as a service on top of the native eghgapiWin.dll library. It picks the
 * DLL's folder, registers managed callbacks with the library, copies configuration records out of
 * native memory into managed lists, passes messages on, and writes logs. The constructor sets the
 * DLL folder and then registers InitMember as the init-end callback and DebugFunc as the debug
 * callback. When the library calls init-end, InitMember fills every list and sets
 * bIsEndCoreReadXmlF, and Initialize may be polling for that flag. Message 2000 reloads only the
 * trigger list, and every other message goes to mInstMessFunc. All logging goes through one static
 * lock.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;

namespace RTedge
{
	/// <summary>
	/// Overrides fnReleaseManagedObject from egBaseClass. All native access goes through the
	/// private P/Invoke declarations below.
	/// </summary>
	public class edge_FW : egBaseClass
	{
		/// <summary>
		/// These strings are passed unchanged as the Mode argument of the native print functions,
		/// and the library picks the log from them.
		/// </summary>
		public readonly static string EG_LOG_MSG	= "MSG";		// messageログに出力
		public readonly static string EG_LOG_OPE		= "OPE";		// operateログに出力
		public readonly static string EG_LOG_WRN		= "WRN";		// warningログに出力
		public readonly static string EG_LOG_ERR		= "ERR";		// errorログに出力
		public readonly static string EG_LOG_DBG		= "DBG";	// debugログに出力
		public readonly static string EG_LOG_FER		= "FER";		// errorログに出力

		/// <summary>
		/// The lock is static, so it serializes log calls from every instance and from the static
		/// callback wrappers alike.
		/// </summary>
		private static Object logLock = new Object();

		/// <summary>
		/// The two Cdecl delegates are the shapes handed to native code as function pointers. The
		/// Instance* delegates hold the managed user methods that the static wrappers call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void CallbackDebugFuncDelegate();
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void CallbackInitEndFuncDelegate();
		public delegate void InstanceDebugFunc();
		public delegate void InstanceInitEndFunc();
		public delegate int InstanceMessageHandler(string senderName, int messNo, byte[] paramArray);

		/// <summary>
		/// Set by the caller. While it is null, UserMessageWrap returns -1 for every message except
		/// 2000.
		/// </summary>
		public edge_API.InstanceMessageHandler mInstMessFunc;
		public edge_API.CallbackDelegateEx mCallbackMessFuncEx;
		/// <summary>
		/// Static because the static wrappers read it. A second instance that registers a callback
		/// replaces the first instance's callback.
		/// </summary>
		public static InstanceInitEndFunc mInstInitEndFunc;
		/// <summary>
		/// Keeps a reference to the delegate that native code holds as a function pointer, so the
		/// garbage collector cannot reclaim it while the library may still call it.
		/// </summary>
		public CallbackInitEndFuncDelegate mCallbackInitEndFunc;
		public static InstanceDebugFunc mInstDebugFunc;
		public CallbackDebugFuncDelegate mCallbackDebugFunc;

		/// <summary>
		/// These three names are filled by Initialize and again by InitMember. A name is an empty
		/// string when its native getter reports failure.
		/// </summary>
		public string ServiceName;									// サービス名
		public string ServiceMboxName;								// メールボックス名
		public string ServiceRealName;								// 実際存在するリアル名称

		// --- edge情報
		public List<EgHgTagRef> tagRef_OUT_List;						// egTagRef_OUTのTagRefリスト
		/// <summary>
		/// Each list is cleared and refilled only when the native count is at least 1. When the
		/// count is 0, the entries from an earlier load stay.
		/// </summary>
		public List<EgHgTagRef> tagRef_IN_List;						// egTagRef_INのTagRefリスト
		public List<EgHgTagRef> tagRefList;							// egTagRef のTagRefリスト
		public List<EgHgEdgeIOPort> tagRef_OUT_IOPortList;			// egTagRef_OUTのIOPortリスト
		public List<EgHgEdgeIOPort> tagRef_IN_IOPortList;				// egTagRef_INのIOPortリスト
		public List<EgHgEdgeIOPort> tagRef_IOPortList;				// egTagRef のIOPortリスト
		public List<EgHgCollectorRef> clctRefList;					// CollectorRef情報
		public List<EgHgMailBox> mailBoxList;							// Mailbox情報
		public List<EgHgTagTrigger> tagTriggerList;					// Tagトリガー情報
		public List<EgHgMessageObj> messageObjList;					// Object情報

		/// <summary>
		/// Written by InitMember on the callback thread and polled by the wait loop in Initialize.
		/// </summary>
		private bool bIsEndCoreReadXmlF;	// コアのXMLリード終了フラグ

		/// <summary>
		/// Adds one folder to the DLL search path for later library loads. This matters because
		/// P/Invoke loads eghgapiWin.dll lazily, on the first call that uses it.
		/// </summary>
		[DllImport("Kernel32.dll", EntryPoint = "SetDllDirectory", CallingConvention = CallingConvention.Winapi)]
		static extern private bool SetDllDirectory(string lpPathName);

		/// <summary>
		/// Picks the folder that eghgapiWin.dll is loaded from. It must run before the first call
		/// into that library, because the library is resolved on that first call. Returns false
		/// when no candidate folder holds the library.
		/// </summary>
		static private bool setDllLocation()
		{
			// Each candidate is accepted only when both the folder and the DLL file inside it
			// exist. The search stops at the first match.
			string dllDir;
			string dllAbsolutePath;

			// DLLの格納場所を読込みの第一優先とする
			dllDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			// The first candidate is the folder of the running assembly. For example, C:\app\bin
			// gives C:\app\bin\eghgapiWin.dll.
			dllAbsolutePath = dllDir + "\\eghgapiWin.dll";
			if (Directory.Exists(dllDir) && File.Exists(dllAbsolutePath))
			{
				SetDllDirectory(dllDir);
				return true;
			}

			// RTedgeの格納場所を読込みの第二優先とする
			dllDir = Environment.GetEnvironmentVariable("RTEDGE");
			// The RTEDGE value is joined without a separator, so this candidate matches only when
			// the variable ends in a backslash, for example C:\RTedge\ giving
			// C:\RTedge\eghgapiWin.dll. When the variable is unset, dllDir is null and
			// Directory.Exists returns false.
			dllAbsolutePath = dllDir + "eghgapiWin.dll";
			if (Directory.Exists(dllDir) && File.Exists(dllAbsolutePath))
			{
				SetDllDirectory(dllDir);
				return true;
			}

			// RTedgeのbinフォルダの格納場所を読込みの第三優先とする
			dllDir = Environment.GetEnvironmentVariable("RTEDGE");
			// The third candidate is the bin subfolder. For example, C:\RTedge\ gives
			// C:\RTedge\bin\eghgapiWin.dll, and C:\RTedge\bin is the folder added to the search
			// path.
			dllAbsolutePath = dllDir + "bin\\eghgapiWin.dll";
			if (Directory.Exists(dllDir) && File.Exists(dllAbsolutePath))
			{
				SetDllDirectory(dllDir + "bin");
				return true;
			}

			// The constructor ignores this result, so after a miss the library is found only if
			// the default search order finds it.
			return false;
		}

		// ユーザー定義メソッドをDLLの引数に設定する。
		[DllImport("eghgapiWin.dll", EntryPoint = "EgFW_AddInitEndFunc", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _C_EgFW_AddInitEndFunc([MarshalAs(UnmanagedType.FunctionPtr)] CallbackInitEndFuncDelegate callback);

		/// <summary>
		/// Registers the function pointer that the library calls to request a debug dump. The int
		/// result is not checked by AddDebugFunc.
		/// </summary>
		[DllImport("eghgapiWin.dll", EntryPoint = "EgFW_AddDebugFunc", CallingConvention = CallingConvention.Cdecl)]
		public static extern int _C_EgFW_AddDebugFunc([MarshalAs(UnmanagedType.FunctionPtr)] CallbackDebugFuncDelegate callback);

		/// <summary>
		/// The format argument receives text that is already formatted. _C_EgFW_PrintLog runs
		/// String.Format and egCommonFunc.ToShiftJis on the managed side first.
		/// </summary>
		[DllImport("eghgapiWin.dll", EntryPoint = "EgFW_PrintLog", CallingConvention = CallingConvention.Cdecl)]
		static extern private int __C_EgFW_PrintLog(String ServiceName, String Mode, String format);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_PrintSysLog", CallingConvention = CallingConvention.Cdecl)]
		static extern private int __C__EgFW_PrintSysLog(String ServiceName, String Mode, String format);

		// プロパティ設定
		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetServiceName", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetServiceName(System.Text.StringBuilder ServiceName);

		/// <summary>
		/// Each name getter writes into the StringBuilder buffer and returns 0 on success. The
		/// callers treat any other value as failure.
		/// </summary>
		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetServiceRealName", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetServiceRealName(System.Text.StringBuilder ServiceName);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetServiceMboxName", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetServiceMboxName(System.Text.StringBuilder ServiceMailboxName);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetServiceStateName", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetServiceStateName(System.Text.StringBuilder StateName);

		/// <summary>
		/// Each *_Count function pairs with an indexed getter below. The getter writes one struct
		/// into a buffer the caller allocates and returns 0 on success.
		/// </summary>
		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_OUT_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetEgTagRef_OUT_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_IN_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetEgTagRef_IN_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetEgTagRef_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetCollectorRef_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetCollectorRef_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetMailbox_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetMailbox_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef_OUT", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagRef_OUT(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef_IN", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagRef_IN(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagRef(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_OUT_PortInfo_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetEgTagRef_OUT_PortInfo_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_IN_PortInfo_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetEgTagRef_IN_PortInfo_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetEgTagRef_PortInfo_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetEgTagRef_PortInfo_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef_OUT_PortInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagRef_OUT_PortInfo(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef_IN_PortInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagRef_IN_PortInfo(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagRef_PortInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagRef_PortInfo(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetCollector", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetCollector(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetCollectorRef", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetCollectorRef(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetMailBox", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetMailBox(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagTrigger_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagTrigger_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetTagTrigger", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetTagTrigger(IntPtr pPtr, int index);

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetMessageObj_Count", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetMessageObj_Count();

		[DllImport("eghgapiWin.dll", EntryPoint = "_EgFW_GetMessageObj", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgFW_GetMessageObj(IntPtr pPtr, int index);

		/// <summary>
		/// pData may be IntPtr.Zero with uiSize 0 when there is no payload.
		/// </summary>
		[DllImport("eghgapiWin.dll", EntryPoint = "EgFW_SendMessageAsync", CallingConvention = CallingConvention.Cdecl)]
		static extern private int __C_EgFW_SendMessageAsync(String ServiceName, int messageNo, IntPtr pData, uint uiSize);

		// コンストラクタ
		public edge_FW()
		{
			// This must run before the registrations below, because they are the first calls into
			// eghgapiWin.dll and the library is loaded then.
			setDllLocation();

			// Resetting the static user callbacks here also clears any callbacks registered by
			// another instance.
			mInstMessFunc = null;
			mCallbackMessFuncEx = null;
			mInstInitEndFunc = null;
			mCallbackInitEndFunc = null;
			mInstDebugFunc = null;
			mCallbackDebugFunc = null;

			tagRef_OUT_List	= new List<EgHgTagRef>();
			tagRef_IN_List		= new List<EgHgTagRef>();
			tagRefList			= new List<EgHgTagRef>();
			tagRef_OUT_IOPortList	= new List<EgHgEdgeIOPort>();
			tagRef_IN_IOPortList	= new List<EgHgEdgeIOPort>();
			tagRef_IOPortList		= new List<EgHgEdgeIOPort>();
			clctRefList	= new List<EgHgCollectorRef>();
			mailBoxList	= new List<EgHgMailBox>();
			tagTriggerList	= new List<EgHgTagTrigger>();
			messageObjList	= new List<EgHgMessageObj>();

			// The flag stays false until the library calls the init-end callback and InitMember
			// finishes.
			bIsEndCoreReadXmlF = false;

			// ユーザーInitメソッドをハンドラーに登録
			AddUserInitEndFunc(InitMember);

			// ユーザーDebugメソッドをハンドラーに登録
			AddDebugFunc(DebugFunc);
		}

		// 初期化処理(ユーザーファンクションのエントリーポイントを登録)
		public int Initialize(edge_API.EDGECONFIG _config)
		{
			// Stays -1 only when an exception escapes, and the getters below catch their own
			// exceptions.
			int nRet = -1;

			try
			{
				// 初期化処理
				int counter = 0;
				// Waits only when the config says an XML file is read and InitMember has not
				// finished yet. It polls every 500 ms, and after ten sleeps it gives up and goes
				// on without the loaded lists.
				while(true)
				{
					// xmlファイルがある場合は、
					// コアの準備できましたのメッセージが来るまで待つ。
					if( _config.bReadXmlF != 0 && this.bIsEndCoreReadXmlF == false )
					{
						// max5秒
						if( counter == 10)
						{
							break;
						}
						counter ++;
						Thread.Sleep(500);
					}
					else
					{
						// xmlファイルがない場合は、特に待たない
						break;
					}
				}

				// サービス名
				this.ServiceName = GetServiceName();
				// メールボックス名
				this.ServiceMboxName = GetServiceMboxName();
				// サービスのリアル名
				this.ServiceRealName = GetServiceRealName();

				// Success is reported even when the wait timed out or the names came back empty.
				nRet = 0;
			}
			catch (Exception ex)
			{
				// This log call uses ServiceRealName, which may still be null at this point.
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}
			return nRet;
		}

		// リソース開放処理
		protected override void fnReleaseManagedObject()
		{
			PrintSysLog(EG_LOG_DBG, "Start Win ReleaseManagedObject");

			// Waits 500 ms before the base class releases its resources, with logging before and
			// after.
			Thread.Sleep(500);

			base.fnReleaseManagedObject();

			PrintSysLog(EG_LOG_DBG, "End Win ReleaseManagedObject");
		}

		// ユーザメッセージ処理ラッパー関数
		public int UserMessageWrap(string senderName, int inMessageNo, IntPtr Data, int inSize)
		{
			try
			{
				// コアメッセージの場合、メンバー更新
				if (inMessageNo == 2000)
				{
					// Message 2000 only reloads tagTriggerList and is never passed to the user
					// handler.
					UpdateMemger_TagTrigger();
					return 0;
				}

				if (mInstMessFunc != null)
				{
					// Copies inSize bytes out of the native buffer, so the handler gets a managed
					// array that stays valid after this call returns. A negative inSize throws,
					// and the call then returns -1 from the catch.
					byte[] args = new byte[inSize];
					Marshal.Copy(Data, args, 0, inSize);

					return mInstMessFunc(senderName, inMessageNo, args);
				}
				// -1 tells the caller that no handler is registered.
				return -1;
			}
			catch (Exception ex)
			{
				// The static logger is used with an empty service name here.
				_PrintSysLog("", EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
				return -1;
			}
		}

		// ユーザーInitメソッドラッパー関数コールバック用
		public static void UserInitEndMessageWrap()
		{
			// Static so that it can be the target of the native function pointer. The catch stops
			// a user exception from unwinding into native code.
			try
			{
				if (mInstInitEndFunc != null)
				{
					mInstInitEndFunc();
				}
			}
			catch (Exception ex)
			{
				_PrintSysLog("", EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}
		}

		// ユーザー定義Initメソッドを登録する
		public void AddUserInitEndFunc(InstanceInitEndFunc callback)
		{
			try
			{
				// The user method goes into the static field that UserInitEndMessageWrap reads.
				// The wrapper delegate is kept in an instance field before it is passed to native
				// code. The native return value is ignored.
				mInstInitEndFunc = new InstanceInitEndFunc(callback);
				mCallbackInitEndFunc = new CallbackInitEndFuncDelegate(UserInitEndMessageWrap);

				_C_EgFW_AddInitEndFunc(mCallbackInitEndFunc);
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}
		}

		// ユーザーDebugメソッドラッパー関数コールバック用
		public static void DebugFuncMessageWrap()
		{
			try
			{
				if (mInstDebugFunc != null)
				{
					mInstDebugFunc();
				}
			}
			catch (Exception ex)
			{
				_PrintSysLog("", EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}
		}

		// ユーザー定義Debugメソッドを登録する
		public void AddDebugFunc(InstanceDebugFunc callback)
		{
			try
			{
				// Follows the same steps as AddUserInitEndFunc, with DebugFuncMessageWrap as the
				// native entry point.
				mInstDebugFunc = new InstanceDebugFunc(callback);
				mCallbackDebugFunc = new CallbackDebugFuncDelegate(DebugFuncMessageWrap);

				_C_EgFW_AddDebugFunc(mCallbackDebugFunc);
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}
		}

		/// <summary>サービス名を返します</summary>
		/// <return>サービス名</return>
		public string GetServiceName()
		{
			try
			{
				// The buffer is created with capacity 25, and the native side fills it. Any
				// nonzero return code gives an empty string.
				System.Text.StringBuilder ServName = new System.Text.StringBuilder(25);
				if (_C__EgFW_GetServiceName(ServName) != 0) return "";
				return ServName.ToString();
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}",MethodBase. GetCurrentMethod().Name + " : " + ex.Message);
				return "";
			}
		}

		/// <summary>サービスのリアル名を返します</summary>
		/// <return>サービスのリアル名</return>
		public string GetServiceRealName()
		{
			try
			{
				
				// Same pattern as GetServiceName, but for the real name. Logging through PrintLog
				// and PrintSysLog uses this name.
				System.Text.StringBuilder ServName = new System.Text.StringBuilder(25);
				if (_C__EgFW_GetServiceRealName(ServName) != 0) return "";
				return ServName.ToString();
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
				return "";
			}
		}

		/// <summary>メールボックス名を返します</summary>
		/// <return>メールボックス名</return>
		public string GetServiceMboxName()
		{
			try
			{
				// Same pattern as GetServiceName, but for the mailbox name.
				System.Text.StringBuilder MailboxName = new System.Text.StringBuilder(25);
				if (_C__EgFW_GetServiceMboxName(MailboxName) != 0) return "";
				return MailboxName.ToString();
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
				return "";
			}
		}

		// メンバー変数初期化
		protected void InitMember()
		{
			try
			{
				// Runs as the init-end callback registered in the constructor. It reloads the
				// names and then every list in a fixed order.
				PrintSysLog(EG_LOG_DBG, "InitMember Start");

				// サービス名
				this.ServiceName = GetServiceName();
				// メールボックス名
				this.ServiceMboxName = GetServiceMboxName();
				// サービスのリアル名
				this.ServiceRealName = GetServiceRealName();

				// TagRef_OUT情報設定
				_GetTagRefs_OUT();
				// TagRef_IN情報設定
				_GetTagRefs_IN();
				// TagRef情報設定
				_GetTagRefs();
				// TagRef_OUT_PortInfo情報設定
				_GetTagRefs_OUT_PortInfo();
				// TagRef_IN_PortInfo情報設定
				_GetTagRefs_IN_PortInfo();
				// TagRef_PortInfo情報設定
				_GetTagRefs_PortInfo();
				// Collector情報設定
				_GetClctRefs();
				// Mailbox情報設定
				_GetMailbox();
				// TagTrigger情報設定
				_GetTagTrigger();
				// MessageObj情報設定
				_GetMessageObj();

				// Set last, so Initialize sees true only after every list load has been tried.
				// Each loader catches its own exceptions, so a failed load still reaches this
				// line.
				this.bIsEndCoreReadXmlF = true;

				PrintSysLog(EG_LOG_DBG, "InitMember End");
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}

		}

		// トリガーメンバー変数初期化
		protected void UpdateMemger_TagTrigger()
		{
			// TagTrigger情報設定
			_GetTagTrigger();
		}

		// TagRef_OUT情報設定
		private void _GetTagRefs_OUT()
		{
			try
			{
				// Shared loader pattern: read the count, return without clearing when it is below
				// 1, otherwise clear and fetch indices 0 to count-1. A count of 3 fetches 0, 1 and
				// 2. An exception leaves the list partly filled.
				int TagRefCnt = _C__EgFW_GetEgTagRef_OUT_Count();
				if (TagRefCnt < 1) return;
				this.tagRef_OUT_List.Clear();
				// TagRef_OUT情報設定
				for (int index = 0; index < TagRefCnt; index++)
				{
					this._GetTagRefs_OUT(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetTagRefs_OUT(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				// Doing the allocation inside a finally block of a constrained region means it
				// cannot be cut off between allocating and assigning pPtr, so the outer finally
				// can always free the buffer.
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGTAGREF)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetTagRef_OUT(pPtr, index) == 0)
				{
					// Copies the struct from the native buffer into a managed value before the
					// buffer is freed.
					EGTAGREF eg = (EGTAGREF)Marshal.PtrToStructure(pPtr, typeof(EGTAGREF));
					// Records with an empty name are skipped without a log. A null name throws,
					// and the catch below ends the fetch for that index.
					if (eg.Name.Length > 0)
					{
						this.tagRef_OUT_List.Add(new EgHgTagRef(eg.Name, eg.Type, eg.Size, eg.Address, eg.Entry, eg.byOldVal));
					}
				}
				else
				{
					// A nonzero return is logged and recorded as an "__ERROR__" entry, so the
					// failure shows up in the list count and in DebugFunc output.
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.", new string[0]);
					this.tagRef_OUT_List.Add(new EgHgTagRef("__ERROR__", 0, 0, "", IntPtr.Zero, null));
					nRet = -1;
				}
				// The loader ignores this value.
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				// Runs on every path, including success, failure and exception, so the CoTaskMem
				// buffer never outlives the call.
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		// TagRef_IN情報設定
		private void _GetTagRefs_IN()
		{
			try
			{
				// Same loader pattern as _GetTagRefs_OUT, filling tagRef_IN_List.
				int TagRefCnt = _C__EgFW_GetEgTagRef_IN_Count();
				if (TagRefCnt < 1) return;
				this.tagRef_IN_List.Clear();
				// TagRef_IN情報設定
				for (int index = 0; index < TagRefCnt; index++)
				{
					this._GetTagRefs_IN(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetTagRefs_IN(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				// Same constrained allocation, filtering and error entry as the OUT variant, but
				// reading through the IN getter.
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGTAGREF)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetTagRef_IN(pPtr, index) == 0)
				{
					EGTAGREF eg = (EGTAGREF)Marshal.PtrToStructure(pPtr, typeof(EGTAGREF));
					if (eg.Name.Length > 0)
					{
						this.tagRef_IN_List.Add(new EgHgTagRef(eg.Name, eg.Type, eg.Size, eg.Address, eg.Entry, eg.byOldVal));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.", new string[0]);
					this.tagRef_IN_List.Add(new EgHgTagRef("__ERROR__", 0, 0, "", IntPtr.Zero, null));
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		// TagRef情報設定
		private void _GetTagRefs()
		{
			try
			{
				// Same loader pattern, filling tagRefList, which is the list DebugFunc prints
				// first.
				int TagRefCnt = _C__EgFW_GetEgTagRef_Count();
				if (TagRefCnt < 1) return;
				this.tagRefList.Clear();

				for (int index = 0; index < TagRefCnt; ++index)
				{
					this._GetTagRefs(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetTagRefs(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				// Same steps as the OUT variant, reading through _EgFW_GetTagRef.
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGTAGREF)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetTagRef(pPtr, index) == 0)
				{
					EGTAGREF eg = (EGTAGREF)Marshal.PtrToStructure(pPtr, typeof(EGTAGREF));
					if (eg.Name.Length > 0)
					{
						this.tagRefList.Add(new EgHgTagRef(eg.Name, eg.Type, eg.Size, eg.Address, eg.Entry, eg.byOldVal));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.", new string[0]);
					this.tagRefList.Add(new EgHgTagRef("__ERROR__", 0, 0, "", IntPtr.Zero, null));
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		private void _GetTagRefs_OUT_PortInfo()
		{
			try
			{
				// Same loader pattern, with port records going into tagRef_OUT_IOPortList.
				int PortInfoCnt = _C__EgFW_GetEgTagRef_OUT_PortInfo_Count();
				if (PortInfoCnt < 1) return;
				this.tagRef_OUT_IOPortList.Clear();
				for (int index = 0; index < PortInfoCnt; index++)
				{
					this._GetTagRefs_OUT_PortInfo(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetTagRefs_OUT_PortInfo(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					// The buffer is sized for EGIOPORT rather than EGTAGREF.
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGIOPORT)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetTagRef_OUT_PortInfo(pPtr, index) == 0)
				{
					EGIOPORT egIOPort = (EGIOPORT)Marshal.PtrToStructure(pPtr, typeof(EGIOPORT));
					// Port records are kept only when Entry is non-zero. There is no name check
					// here.
					if (egIOPort.Entry != IntPtr.Zero)
					{
						this.tagRef_OUT_IOPortList.Add(new EgHgEdgeIOPort(egIOPort.Entry, egIOPort.SrcAddr, egIOPort.AddrName
							, egIOPort.Index, egIOPort.Offset, egIOPort.BitUse, egIOPort.BitPos, egIOPort.MaxBit, egIOPort.IsValied));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.", new string[0]);
					// On failure a default EgHgEdgeIOPort is added where the other loaders add an
					// "__ERROR__" entry.
					this.tagRef_OUT_IOPortList.Add(new EgHgEdgeIOPort());
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		private void _GetTagRefs_IN_PortInfo()
		{
			try
			{
				// Same loader pattern, filling tagRef_IN_IOPortList.
				int PortInfoCnt = _C__EgFW_GetEgTagRef_IN_PortInfo_Count();
				if (PortInfoCnt < 1) return;
				this.tagRef_IN_IOPortList.Clear();
				for (int index = 0; index < PortInfoCnt; index++)
				{
					this._GetTagRefs_IN_PortInfo(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetTagRefs_IN_PortInfo(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGIOPORT)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetTagRef_IN_PortInfo(pPtr, index) == 0)
				{
					EGIOPORT egIOPort = (EGIOPORT)Marshal.PtrToStructure(pPtr, typeof(EGIOPORT));
					if (egIOPort.Entry != IntPtr.Zero)
					{
						this.tagRef_IN_IOPortList.Add(new EgHgEdgeIOPort(egIOPort.Entry, egIOPort.SrcAddr, egIOPort.AddrName
							, egIOPort.Index, egIOPort.Offset, egIOPort.BitUse, egIOPort.BitPos, egIOPort.MaxBit, egIOPort.IsValied));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.", new string[0]);
					this.tagRef_IN_IOPortList.Add(new EgHgEdgeIOPort());
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		private void _GetTagRefs_PortInfo()
		{
			try
			{
				// Same loader pattern, filling tagRef_IOPortList.
				int PortInfoCnt = _C__EgFW_GetEgTagRef_PortInfo_Count();
				if (PortInfoCnt < 1) return;
				this.tagRef_IOPortList.Clear();

				for (int index = 0; index < PortInfoCnt; ++index)
				{
					this._GetTagRefs_PortInfo(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetTagRefs_PortInfo(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGIOPORT)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetTagRef_PortInfo(pPtr, index) == 0)
				{
					EGIOPORT egIOPort = (EGIOPORT)Marshal.PtrToStructure(pPtr, typeof(EGIOPORT));
					if (egIOPort.Entry != IntPtr.Zero)
					{
						this.tagRef_IOPortList.Add(new EgHgEdgeIOPort(egIOPort.Entry, egIOPort.SrcAddr, egIOPort.AddrName
							, egIOPort.Index, egIOPort.Offset, egIOPort.BitUse, egIOPort.BitPos, egIOPort.MaxBit, egIOPort.IsValied));

					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added TagRef because the number of TagRef exceeded.", new string[0]);
					this.tagRef_IOPortList.Add(new EgHgEdgeIOPort());
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		// 収集情報設定
		private void _GetClctRefs()
		{
			try
			{
				// Same loader pattern, filling clctRefList from the collector getter.
				int ClctRefCnt = _C__EgFW_GetCollectorRef_Count();
				if (ClctRefCnt < 1) return;
				this.clctRefList.Clear();
				// 収集情報設定
				for (int index = 0; index < ClctRefCnt; index++)
				{
					this._GetClctRefs(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetClctRefs(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGCOLLECTORREF)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetCollectorRef(pPtr, index) == 0)
				{
					EGCOLLECTORREF eg = (EGCOLLECTORREF)Marshal.PtrToStructure(pPtr, typeof(EGCOLLECTORREF));
					// Kept only when CollectorName is non-empty. DatasetName is copied as it comes
					// and may be empty, which DebugFunc reports as "No Item".
					if (eg.CollectorName.Length > 0)
					{
						this.clctRefList.Add(new EgHgCollectorRef(eg.CollectorName, eg.dwColSize, eg.dwRowSize, eg.DatasetName));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added CollectorRef because the number of CollectorRef exceeded.", new string[0]);
					// The error entry has zero sizes and an empty dataset name.
					this.clctRefList.Add(new EgHgCollectorRef("__ERROR__", 0, 0, ""));
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		// メールボックス情報設定
		private void _GetMailbox()
		{
			try
			{
				// Same loader pattern, filling mailBoxList.
				int MailBoxCnt = _C__EgFW_GetMailbox_Count();
				if (MailBoxCnt < 1) return;
				this.mailBoxList.Clear();
				// メールボックス情報設定
				for (int index = 0; index < MailBoxCnt; index++)
				{
					this._GetMailbox(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetMailbox(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGMAILBOX)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetMailBox(pPtr, index) == 0)
				{
					EGMAILBOX eg = (EGMAILBOX)Marshal.PtrToStructure(pPtr, typeof(EGMAILBOX));
					// Kept only when MailBoxName is non-empty, and the MemInfo struct from the
					// native record is carried along.
					if (eg.MailBoxName.Length > 0)
					{
						this.mailBoxList.Add(new EgHgMailBox(eg.MailBoxName, eg.dwColSize, eg.dwRowSize, eg.MemInfo));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added Mailbox because the number of Mailbox exceeded.", new string[0]);
					// The error entry gets a default RTCDMEMINFO.
					this.mailBoxList.Add(new EgHgMailBox("__ERROR__", 0, 0, new edge_API.RTCDMEMINFO()));
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		// トリガー情報設定
		private void _GetTagTrigger()
		{
			try
			{
				// Also reached through UpdateMemger_TagTrigger on message 2000. Because the list
				// is cleared only when the count is at least 1, a later count of 0 leaves the old
				// triggers in place.
				int TriggerCnt = _C__EgFW_GetTagTrigger_Count();
				if (TriggerCnt < 1) return;
				this.tagTriggerList.Clear();
				// トリガー情報設定
				for (int index = 0; index < TriggerCnt; index++)
				{
					this._GetTagTrigger(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetTagTrigger(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGTAGTRIGGER)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetTagTrigger(pPtr, index) == 0)
				{
					EGTAGTRIGGER eg = (EGTAGTRIGGER)Marshal.PtrToStructure(pPtr, typeof(EGTAGTRIGGER));
					if (eg.Name.Length > 0)
					{
						// Count is copied from the native record, where the tag-ref loaders copy
						// byOldVal instead.
						this.tagTriggerList.Add(new EgHgTagTrigger(eg.Name, eg.Type, eg.Size, eg.Address, eg.Entry, eg.Count));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added TagTrigger because the number of TagTrigger exceeded.", new string[0]);
					this.tagTriggerList.Add(new EgHgTagTrigger("__ERROR__", 0, 0, "", IntPtr.Zero, 0));
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		// メッセージ情報設定
		private void _GetMessageObj()
		{
			try
			{
				// Same loader pattern, filling messageObjList.
				int ObjCnt = _C__EgFW_GetMessageObj_Count();
				if (ObjCnt < 1) return;
				this.messageObjList.Clear();
				// メッセージ情報設定
				for (int index = 0; index < ObjCnt; index++)
				{
					this._GetMessageObj(index);
				}
				return;
			}
			catch (Exception)
			{
			}
		}

		private int _GetMessageObj(int index)
		{
			int nRet = -1;
			IntPtr pPtr = IntPtr.Zero;
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					pPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(EGMESSAGEOBJ)));
				}
				// C++のDLL内の共通メモリから値を取ってくる。
				if (_C__EgFW_GetMessageObj(pPtr, index) == 0)
				{
					EGMESSAGEOBJ eg = (EGMESSAGEOBJ)Marshal.PtrToStructure(pPtr, typeof(EGMESSAGEOBJ));
					if (eg.Name.Length > 0)
					{
						// Args and Size are passed to EgHgMessageObj as read from the native
						// record.
						this.messageObjList.Add(new EgHgMessageObj(eg.Name, eg.No, eg.DestName, eg.ExecTiming, eg.Timer, eg.ArgType, eg.Size, eg.Args));
					}
				}
				else
				{
					this.PrintSysLog(edge_FW.EG_LOG_ERR, "Could not be added MessageObj because the number of MessageObj exceeded.", new string[0]);
					// The error entry has a null argument block and zero for every number.
					this.messageObjList.Add(new EgHgMessageObj("__ERROR__", 0, "", 0, 0, 0, 0, null));
					nRet = -1;
				}
				return nRet;
			}
			catch (Exception)
			{
				return nRet;
			}
			finally
			{
				if (pPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(pPtr);
				}
			}
		}

		// 非同期メッセージ送信
		public int EgFW_SendMessageAsync(string ServiceName, int MessageNo, byte[] args)
		{
			int nRet = -1;
			int sizebyte = 0;
			IntPtr argsPtr = IntPtr.Zero;

			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				try
				{
				}
				finally
				{
					// A null args gives no buffer and a size of 0, so the native call receives
					// IntPtr.Zero.
					if (args != null)
					{
						sizebyte = args.Length;
						argsPtr = Marshal.AllocCoTaskMem(sizebyte);
					}
				}

				if (argsPtr != IntPtr.Zero)
				{
					// Copies the managed bytes into the unmanaged buffer that native code reads.
					Marshal.Copy(args, 0, argsPtr, sizebyte);
				}

				// The finally block frees the buffer as soon as this call returns.
				nRet = __C_EgFW_SendMessageAsync(ServiceName, MessageNo, argsPtr, (uint)sizebyte);

				return nRet;
			}
			catch (Exception)
			{
				// An exception before or during the call gives -1.
				return nRet;
			}
			finally
			{
				if (argsPtr != IntPtr.Zero)
				{
					Marshal.FreeCoTaskMem(argsPtr);
				}
			}
		}

		// ログ出力
		public void _PrintLog(String ServiceName, String Mode, String format, params String[] param)
		{
			try
			{
				// Takes the shared lock, then formats and writes through the public static
				// interface. Errors go to the system log.
				lock (logLock)
				{
					_C_EgFW_PrintLog(ServiceName, Mode, format, param);
				}
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}
		}

		// 文字列出力インターフェース
		static public int _C_EgFW_PrintLog(String ServiceName, String Mode, String format, params String[] param)
		{
			// Formats on the managed side before the call. For example, "Name[{0}]" with {"A"}
			// gives "Name[A]". A placeholder with no matching argument throws FormatException,
			// which reaches the caller.
			return __C_EgFW_PrintLog(ServiceName, Mode, egCommonFunc.ToShiftJis(String.Format(format, param)));
		}

		static private int _C__EgFW_PrintSysLog(String ServiceName, String Mode, String format, params String[] param)
		{
			// Same formatting as _C_EgFW_PrintLog, but the text goes to the native system-log
			// entry point.
			return __C__EgFW_PrintSysLog(ServiceName, Mode, egCommonFunc.ToShiftJis(String.Format(format, param)));
		}

		// Debug用の情報を出力する
		public void DebugFunc()
		{
			try
			{

				// Registered in the constructor as the debug callback. It writes the names, every
				// list count and the key fields of each entry to the DBG system log.
				PrintSysLog(EG_LOG_DBG, "#============================================================");
				PrintSysLog(EG_LOG_DBG, "#          DEBUG WRITE C# WRAPPER SERVICE OBJECT            =");
				PrintSysLog(EG_LOG_DBG, "#============================================================");
				PrintSysLog(EG_LOG_DBG, "# ServiceRealName       : {0}", ServiceRealName);
				PrintSysLog(EG_LOG_DBG, "# ServiceMboxName       : {0}", ServiceMboxName);
				PrintSysLog(EG_LOG_DBG, "# ServiceName           : {0}", ServiceName);
				// The counts include any "__ERROR__" or default placeholder entries added by
				// failed fetches.
				PrintSysLog(EG_LOG_DBG, "# egTagRef       Count  : {0}", tagRefList.Count.ToString());
				PrintSysLog(EG_LOG_DBG, "# egTagRef OUT   Count  : {0}", tagRef_OUT_List.Count.ToString());
				PrintSysLog(EG_LOG_DBG, "# egTagRef IN    Count  : {0}", tagRef_IN_List.Count.ToString());
				PrintSysLog(EG_LOG_DBG, "# egCollectorRef Count  : {0}", clctRefList.Count.ToString());
				PrintSysLog(EG_LOG_DBG, "# egMailBox      Count  : {0}", mailBoxList.Count.ToString());
				PrintSysLog(EG_LOG_DBG, "# egTagTrigger   Count  : {0}", tagTriggerList.Count.ToString());
				PrintSysLog(EG_LOG_DBG, "# egMessageObj   Count  : {0}", messageObjList.Count.ToString());

				if (this.tagRefList.Count == 0)
				{
					PrintSysLog(EG_LOG_DBG, "# egTagRef No Data"); 
				}
				else
				{
					PrintSysLog(EG_LOG_DBG, "# egTagRef Data"); 
					foreach (EgHgTagRef tagRef in this.tagRefList)
					{
						PrintSysLog(EG_LOG_DBG, "#    Name[{0}], Size[{1}], Type[{2}]", tagRef.Name, tagRef.Size.ToString(), tagRef.Type.ToString()); 
					}
				}

				if (this.tagRef_OUT_List.Count == 0)
				{
					PrintSysLog(EG_LOG_DBG, "# egTagRef_OUT No Data"); 
				}
				else
				{
					PrintSysLog(EG_LOG_DBG, "# egTagRef_OUT Data"); 
					foreach (EgHgTagRef tagRef in this.tagRef_OUT_List)
					{
						PrintSysLog(EG_LOG_DBG, "#    Name[{0}], Size[{1}], Type[{2}]", tagRef.Name, tagRef.Size.ToString(), tagRef.Type.ToString()); 
					}
				}

				if (this.tagRef_IN_List.Count == 0)
				{
					PrintSysLog(EG_LOG_DBG, "# egTagRef_IN No Data"); 
				}
				else
				{
					PrintSysLog(EG_LOG_DBG, "# egTagRef_IN Data"); 
					foreach (EgHgTagRef tagRef in this.tagRef_IN_List)
					{
						PrintSysLog(EG_LOG_DBG, "#    Name[{0}], Size[{1}], Type[{2}]", tagRef.Name, tagRef.Size.ToString(), tagRef.Type.ToString()); 
					}
				}

				if (this.clctRefList.Count == 0)
				{
					PrintSysLog(EG_LOG_DBG, "# egCollectorRefs No Data"); 
				}
				else
				{
					PrintSysLog(EG_LOG_DBG, "# egCollectorRefs Data"); 
					foreach (EgHgCollectorRef collectorRef in this.clctRefList)
					{
						PrintSysLog(EG_LOG_DBG, "#    Name[{0}], ColSize[{1}], RowSize[{2}]",collectorRef.Name, collectorRef.ColSize.ToString(), collectorRef.RowSize.ToString()); 
						
						// A null DatasetName throws here, and the rest of the dump is skipped
						// through the outer catch.
						if (collectorRef.DatasetName.Length == 0)
						{
							PrintSysLog(EG_LOG_DBG, "#    -- egCollectorRef No Item -- ");
						}
						else
						{
							PrintSysLog(EG_LOG_DBG, "#    -- egCollectorRef Item Name [{0}] -- ", collectorRef.DatasetName);
						}
					}
				}

				if (this.mailBoxList.Count == 0)
				{
					PrintSysLog(EG_LOG_DBG, "# egMailBox No Data"); 
				}
				else
				{
					PrintSysLog(EG_LOG_DBG, "# egMailBox Data"); 
					foreach (EgHgMailBox mailBox in this.mailBoxList)
					{
						PrintSysLog(EG_LOG_DBG, "#    Name[{0}], ColSize[{1}], RowSize[{2}]", mailBox.Name, mailBox.ColSize.ToString(), mailBox.RowSize.ToString()); 
					}
				}

				if (this.tagTriggerList.Count == 0)
				{
					PrintSysLog(EG_LOG_DBG, "# egTagTrigger No Data"); 
				}
				else
				{
					PrintSysLog(EG_LOG_DBG, "# egTagTrigger Data"); 
					foreach (EgHgTagTrigger tagTrigger in this.tagTriggerList)
					{
						PrintSysLog(EG_LOG_DBG, "#    Name[{0}], Size[{1}], Type[{2}]", tagTrigger.Name, tagTrigger.Size.ToString(), tagTrigger.Type.ToString()); 
					}
				}

				if (this.messageObjList.Count == 0)
				{
					PrintSysLog(EG_LOG_DBG, "# MessageObj No Data"); 
				}
				else
				{
					PrintSysLog(EG_LOG_DBG, "# MessageObj Data"); 
					foreach (EgHgMessageObj mesobj in this.messageObjList)
					{
						PrintSysLog(EG_LOG_DBG, "#    Name[{0}], No[{1}], DestName[{2}], ExecTiming[{3}], Timer[{4}]", mesobj.Name, mesobj.No.ToString(), mesobj.DestName, mesobj.ExecTiming.ToString(), mesobj.Timer.ToString()); 
					}
				}

				PrintSysLog(EG_LOG_DBG, "#============================================================");
				PrintSysLog(EG_LOG_DBG, "#          END DEBUG WRITE C# WRAPPER SERVICE OBJECT         =");
				PrintSysLog(EG_LOG_DBG, "#============================================================");
			}
			catch (Exception ex)
			{
				PrintSysLog(EG_LOG_FER, "FATAL ERROR : {0}", MethodBase.GetCurrentMethod().Name + " : " + ex.Message);
			}

		}

		/// <summary>
		/// Public user log under ServiceRealName, which is null until Initialize or InitMember has
		/// run. Exceptions, including format errors, are dropped without a trace.
		/// </summary>
		public void PrintLog(String stMode, String stFormatMess, params String[] args)
		{
			try
			{
				lock (logLock)
				{
					_C_EgFW_PrintLog(ServiceRealName, stMode, stFormatMess, args);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Instance system log under ServiceRealName. Failures are swallowed so that logging never
		/// throws back into the code that reports an error.
		/// </summary>
		private void PrintSysLog(String stMode, String stFormatMess, params String[] args)
		{
			try
			{
				lock (logLock)
				{
					_C__EgFW_PrintSysLog(ServiceRealName, stMode, stFormatMess, args);
				}
			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Static variant for the static callback wrappers, which have no instance and so pass the
		/// service name explicitly.
		/// </summary>
		static public void _PrintSysLog(String stServiceName, String stMode, String stFormatMess, params String[] args)
		{
			try
			{
				lock (logLock)
				{
					_C__EgFW_PrintSysLog(stServiceName, stMode, stFormatMess, args);
				}
			}
			catch (Exception)
			{
			}

		}
	}
}

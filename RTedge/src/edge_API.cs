/*
 * Wraps eghgapiWin.dll's C entry points as instance methods, each returning the DLL's int status,
 * with 0 for success. Tags, datasets, collectors, services and mailboxes are reached either by
 * name or by an EGOBJINDEX slot from a Get*Enum call. A name lookup passes index 0 and a slot
 * lookup passes a null name. Property getters fetch the whole packed info struct and pick one
 * field by its string name, answering EG_ERR_PARAM for any other name. Tag reads and writes
 * convert between raw bytes and boxed values through egCommonFunc, using the stored type that
 * _EgTagGetInfo reports.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace RTedge
{
	/// <summary>
	/// The engine API of a program: tags, datasets, collectors, services and mailboxes in
	/// eghgapiWin. Every call works without EgInit; EgInit makes the program a service whose
	/// mailbox messages reach the handler of its EDGECONFIG through EGFW.
	/// </summary>
	public class edge_API
	{
		//--------------------------------
		// 型定義
		//--------------------------------
		public enum EG_STATUS : int
		{
			EG_NO_ERROR = 0,
			/// <summary>
			/// Every error code has the top bit set, so it is negative as an int.
			/// </summary>
			EG_ERR_PARAM = unchecked((int)0x80000001),
			EG_ERR_FULL = unchecked((int)0x80000002),
			EG_ERR_TIMEOUT = unchecked((int)0x80000003),
			EG_ERR_SHM = unchecked((int)0x80000004),
			EG_ERR_EXIST = unchecked((int)0x80000005),
			EG_ERR_NOT_EXIST = unchecked((int)0x80000006),
			EG_ERR_MBOX_FULL = unchecked((int)0x80000007),
			EG_ERR_SIZE = unchecked((int)0x80000008),
			ERR_TAG_EXIST = unchecked((int)0x80000502),
			ERR_TAG_NOT_EXIST = unchecked((int)0x80000503),
		}

		/// <summary>
		/// Bits that may be OR-ed; EgTagCreate passes the attribute on unchanged.
		/// </summary>
		[Flags]
		public enum EG_ATTRIBUTE : ushort
		{
			EG_ATT_RDWR = 0x0002,
			EG_ATT_WRONCE = 0x0004,
		}

		/// <summary>Stored type codes, as EGDEFINE.egTagDataType.</summary>
		public enum EG_DATATYPE : ushort
		{
			/// <summary>
			/// Same value as EGDEFINE.egTagDataType.egUINT32.
			/// </summary>
			EG_UINT32 = 7,
		}

		/// <summary>
		/// Type codes of EgBoot's configured values: the stored codes, and TYPE_CHAR and TYPE_DATE,
		/// which have none.
		/// </summary>
		public enum EgTagDataType : ushort
		{
			TYPE_BOOL = 1,
			TYPE_INT8 = 2,
			TYPE_UINT8 = 3,
			TYPE_INT16 = 4,
			TYPE_UINT16 = 5,
			TYPE_INT32 = 6,
			TYPE_UINT32 = 7,
			TYPE_INT64 = 8,
			TYPE_UINT64 = 9,
			TYPE_FLOAT = 10,
			TYPE_DOUBLE = 11,
			TYPE_STRING = 12,
			/// <summary>
			/// Starting at 101 keeps these apart from the stored codes 1..20 in EGDEFINE.
			/// </summary>
			TYPE_CHAR = 101,
			TYPE_DATE = 102,
		}

		/// <summary>
		/// The handler a program supplies in EDGECONFIG; EgInit copies it to EGFW.mInstMessFunc.
		/// </summary>
		public delegate int InstanceMessageHandler(string senderName, int messNo, byte[] paramArray);

		/// <summary>The engine's message callback; edge_FW.UserMessageWrap takes it.</summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int CallbackDelegateEx(string senderName, int messageNo, IntPtr data, int size);

		/// <summary>
		/// EgInit's configuration. bReadXmlF non-zero makes EgInit wait (up to 5 s) for the
		/// configuration that EgBoot sends the service.
		/// </summary>
		public struct EDGECONFIG
		{
			public InstanceMessageHandler mInstMessFunc;
			/// <summary>
			/// An int rather than a bool; EDGE_CONFIG_DEFAULT sets it to 1.
			/// </summary>
			public int bReadXmlF;
		}

		public struct EDGESERVICECONFIG
		{
			/// <summary>
			/// A null NodeName reaches the DLL as "" through EgServiceCreateEx.
			/// </summary>
			public string NodeName;
			public ushort Class;
		}

		/// <summary>EgSysDef.xml's limits; 0 keeps the engine's own.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct EDGESYSTEMCONFIG
		{
			/// <summary>
			/// Sequential layout with only UInt32 fields gives 15 × 4 = 60 bytes; the field order
			/// must stay as the DLL reads it.
			/// </summary>
			public UInt32 MaxDsetEntry;
			public UInt32 MaxDsetLink;
			public UInt32 MaxClctEntry;
			public UInt32 MaxServiceEntry;
			public UInt32 MaxMailboxEntry;
			public UInt32 MaxC2CMailboxCol;
			public UInt32 MaxC2CMailboxRow;
			public UInt32 MaxFwClctEntry;
			public UInt32 MaxFwMailboxEntry;
			public UInt32 MaxFwTagRefEntry;
			public UInt32 MaxTagPtrNum;
			public UInt32 MaxTagPtrSize;
			public UInt32 MaxTagPtrRetry;
			public UInt32 MaxTagTriggerNum;
			public UInt32 MaxFwMessageEntry;
		}

		/// <summary>An object of an enumeration, handed back to the *ByIndex calls.</summary>
		public struct EGOBJINDEX
		{
			/// <summary>
			/// A slot number reported by _EgGetEnum, handed back unchanged to the *ByIndex calls.
			/// </summary>
			public UInt32 dwIndex;
		}

		/// <summary>Position in a dataset walk: the member's tag name and its offset in a record.</summary>
		public class TDSLINK
		{
			/// <summary>
			/// Starts as "" rather than null, so it can be read before the walk finds a member.
			/// </summary>
			public string pTagName = "";
			public UInt32 offset;
			/// <summary>
			/// Internal, so only EgDatasetGetFirst and EgDatasetGetNext set and advance the walk.
			/// </summary>
			internal string dsetName;
			internal UInt32 item;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RTCDHEADER
		{
			/// <summary>
			/// Copied out of MBOXINFO.Header by _EgMailboxGetInfo.
			/// </summary>
			public UInt32 write_pos;
			public UInt32 read_pos;
			public UInt32 record_num;
		}

		/// <summary>A mailbox created by EgMailboxCreate; dwMboxNo 0 names none.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RTCDMEMINFO
		{
			/// <summary>
			/// Filled by EgMailboxCreate and handed back to EgMailboxDelete.
			/// </summary>
			public UInt32 dwMboxNo;
			public UInt32 dwSize;
		}

		public struct HASHCODE
		{
			/// <summary>
			/// Wraps TAGINFO.Hash for the "Hash" property.
			/// </summary>
			public UInt64 code;
		}

		// 内部構造体 (eghgapiWin と同じ並び)
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct TAGINFO
		{
			/// <summary>
			/// With Pack = 1 the struct is 64 + 4 × 2 + 64 + 128 + 8 = 272 bytes.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string Name;
			/// <summary>
			/// RecordCount and Remain are read by the "RecordCount" property and by TagRemain.
			/// </summary>
			public UInt16 Type, Size, RecordCount, Remain;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string Source;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Comment;
			public UInt64 Hash;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct SERVINFO
		{
			/// <summary>
			/// 32 + 256 + 512 + 32 + 32 = 864 bytes of fixed ANSI text, so a longer path or
			/// argument is cut at its field's size minus one.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Name;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string Path;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 512)] public string Arg;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string NodeName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string MailboxName;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct MBOXINFO
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Name;
			public UInt32 ColSize, RowSize;
			/// <summary>
			/// The RTCDHEADER adds 12 bytes, so MBOXINFO is 32 + 8 + 12 = 52 bytes.
			/// </summary>
			public RTCDHEADER Header;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct DSETINFO
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Name;
			public UInt32 ItemNum;
		}

		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		private struct CLCTINFO
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Name;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string OwnerName;
			public UInt32 Interval;
			/// <summary>
			/// Pack = 1 leaves the one-byte Priority unaligned, so ColSize starts at offset 69 and
			/// the struct is 109 bytes.
			/// </summary>
			public Byte Priority;
			public UInt32 ColSize, RowSize;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DatasetName;
		}

		/// <summary>
		/// Picks which object table _EgGetCount and _EgGetEnum work on; the values must match the
		/// DLL's.
		/// </summary>
		private const int KIND_TAG = 0, KIND_SERVICE = 1, KIND_MAILBOX = 2, KIND_DATASET = 3, KIND_COLLECTOR = 4;
		/// <summary>
		/// EgMailboxReceive allocates this many bytes per call and gives the length as the
		/// capacity.
		/// </summary>
		private const int MAX_RECORD = 65536;

		//--------------------------------
		// eghgapiWin
		//--------------------------------
		private const string DLL = "eghgapiWin.dll";
		/// <summary>
		/// DllImport's default CharSet is Ansi, so every string argument reaches the DLL as a
		/// narrow string.
		/// </summary>
		[DllImport(DLL, EntryPoint = "EgInit", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgInit(string name, CallbackDelegateEx callback);
		[DllImport(DLL, EntryPoint = "EgFinalize", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgFinalize();
		[DllImport(DLL, EntryPoint = "EgSetRTCD", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgSetRTCD(string name);
		[DllImport(DLL, EntryPoint = "EgTagInit", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgTagInit(UInt32 tagMaxNum);
		[DllImport(DLL, EntryPoint = "EgTagInitSegment", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgTagInitSegment();
		[DllImport(DLL, EntryPoint = "_EgSysDefSetting", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgSysDefSetting(ref EDGESYSTEMCONFIG config);
		/// <summary>
		/// Public, unlike the other imports, so it can be called directly.
		/// </summary>
		[DllImport(DLL, EntryPoint = "_EgSysTagCreate", CallingConvention = CallingConvention.Cdecl)]
		static extern public int _C__EgSysTagCreate();
		[DllImport(DLL, EntryPoint = "_EgTagCreate", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgTagCreate(string name, UInt16 type, UInt16 size, UInt16 recordCount, UInt16 attribute, string address, string comment);
		/// <summary>
		/// The marshaler turns the DLL's fixed text fields into managed strings on return.
		/// </summary>
		[DllImport(DLL, EntryPoint = "_EgTagGetInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgTagGetInfo(string name, UInt32 index, out TAGINFO info);
		[DllImport(DLL, EntryPoint = "_EgTagRead", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgTagRead(string name, UInt32 index, byte[] buf, UInt32 size);
		[DllImport(DLL, EntryPoint = "_EgTagWrite", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgTagWrite(string name, byte[] buf, UInt32 size);
		[DllImport(DLL, EntryPoint = "_EgGetCount", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgGetCount(int kind, ref UInt32 count);
		/// <summary>
		/// [Out] copies what the DLL writes back into the managed array.
		/// </summary>
		[DllImport(DLL, EntryPoint = "_EgGetEnum", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgGetEnum(int kind, [Out] UInt32[] index, ref UInt32 count);
		/// <summary>
		/// pid is passed by reference so the DLL can write a value back.
		/// </summary>
		[DllImport(DLL, EntryPoint = "_EgServiceCreate", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgServiceCreate(string name, string path, string arg, string nodeName, ref long pid);
		[DllImport(DLL, EntryPoint = "_EgServiceGetInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgServiceGetInfo(UInt32 index, out SERVINFO info);
		[DllImport(DLL, EntryPoint = "_EgMailboxCreate", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgMailboxCreate(string name, UInt32 colSize, UInt32 rowSize, ref RTCDMEMINFO info);
		[DllImport(DLL, EntryPoint = "EgMailboxDelete", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgMailboxDelete(UInt32 mboxNo);
		[DllImport(DLL, EntryPoint = "EgMailboxSendSC", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgMailboxSendSC(string dest, string sender, int messageNo, byte[] data, UInt32 size);
		[DllImport(DLL, EntryPoint = "EgMailboxReceive", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C_EgMailboxReceive(string name, StringBuilder sender, ref int messageNo, [Out] byte[] buf, UInt32 capacity, ref UInt32 size, UInt32 timeout);
		[DllImport(DLL, EntryPoint = "_EgMailboxGetInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgMailboxGetInfo(string name, UInt32 index, out MBOXINFO info);
		[DllImport(DLL, EntryPoint = "_EgDatasetCreate", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgDatasetCreate(string name);
		[DllImport(DLL, EntryPoint = "_EgDatasetAddTag", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgDatasetAddTag(string dsetName, string tagName);
		[DllImport(DLL, EntryPoint = "_EgDatasetGetInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgDatasetGetInfo(string name, UInt32 index, out DSETINFO info);
		[DllImport(DLL, EntryPoint = "_EgDatasetGetItem", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgDatasetGetItem(string dsetName, UInt32 item, StringBuilder tagName, ref UInt32 offset);
		[DllImport(DLL, EntryPoint = "_EgCollectorCreate", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgCollectorCreate(string name, string owner, UInt32 interval, Byte priority, UInt32 colSize, UInt32 rowSize, string dsetName);
		[DllImport(DLL, EntryPoint = "_EgCollectorGetInfo", CallingConvention = CallingConvention.Cdecl)]
		static extern private int _C__EgCollectorGetInfo(UInt32 index, out CLCTINFO info);

		/// <summary>Created by EgInit: edge_FW's callback slots are static, one per process.</summary>
		public edge_FW EGFW;

		public EDGECONFIG EDGE_CONFIG_DEFAULT
		{
			// No handler, and the service waits for its configuration from EgBoot.
			get { return new EDGECONFIG { mInstMessFunc = null, bReadXmlF = 1 }; }
		}

		public EDGESYSTEMCONFIG EDGE_SYSTEMCONFIG_DEFAULT
		{
			// A new struct has every limit at 0.
			get { return new EDGESYSTEMCONFIG(); }
		}

		//--------------------------------
		// 初期化・終了
		//--------------------------------
		/// <summary>
		/// Makes this program the service named by its -name argument (else its file name) and
		/// hands the config to EGFW.Initialize.
		/// </summary>
		public int EgInit(EDGECONFIG config)
		{
			// A new edge_FW on each call, so a second EgInit replaces EGFW.
			EGFW = new edge_FW();
			EGFW.mInstMessFunc = config.mInstMessFunc;
			// Kept in an EGFW field so the delegate stays reachable while native code holds its
			// pointer; a delegate only passed as an argument could be collected.
			EGFW.mCallbackMessFuncEx = new CallbackDelegateEx(EGFW.UserMessageWrap);

			int ret = _C_EgInit(OwnServiceName(), EGFW.mCallbackMessFuncEx);
			// On failure EGFW is already set but Initialize never runs.
			if (ret != 0) return ret;
			return EGFW.Initialize(config);
		}

		private static string OwnServiceName()
		{
			string[] args = Environment.GetCommandLineArgs();
			// Stops at Length - 1 so args[i + 1] exists; "-name" as the last argument is ignored.
			// For "svc.exe -name Foo" the name is "Foo", for plain "svc.exe" it is "svc".
			for (int i = 1; i < args.Length - 1; i++)
			{
				if (args[i] == "-name") return args[i + 1];
			}
			return Path.GetFileNameWithoutExtension(args[0]);
		}

		public int EgFinalize()
		{
			// The DLL is finalized before EGFW is disposed, and the status returned is the DLL's.
			int ret = _C_EgFinalize();
			if (EGFW != null) EGFW.Dispose();
			return ret;
		}

		public int EgSetRTCD(string rtcdName) { return _C_EgSetRTCD(rtcdName); }

		public int EgTagInit(UInt32 tagMaxNum) { return _C_EgTagInit(tagMaxNum); }

		public int EgTagInitSegment() { return _C_EgTagInitSegment(); }

		public int _EgSysDefSetting(EDGESYSTEMCONFIG config) { return _C__EgSysDefSetting(ref config); }

		//--------------------------------
		// タグ
		//--------------------------------
		public int EgTagCreate(string name, UInt16 type, UInt16 attribute, string address, string comment)
		{
			// Size and record count 0 suit only fixed-size types; the attribute goes through as
			// given.
			return _C__EgTagCreate(name, type, 0, 0, attribute, address, comment);
		}

		/// <summary>
		/// Creates a tag of a fixed-size type. The stand-in engine makes no link tags: outName and
		/// linkFlag stay as given, and an existing name gives ERR_TAG_EXIST.
		/// </summary>
		public int EgTagCreateSp(string name, UInt16 type, string address, string comment, ref object outName, ref UInt16 linkFlag)
		{
			return _C__EgTagCreate(name, type, 0, 0, 0, address, comment);
		}

		/// <summary>A string type gives a STRING tag of size bytes, any other a SEGMENT.</summary>
		public int EgTagCreateSegment(string name, UInt16 type, UInt16 size, string address, string comment, ref object outName, ref UInt16 linkFlag)
		{
			bool isString = type == (UInt16)EGDEFINE.egTagDataType.egSTRING || type == (UInt16)EGDEFINE.egTagDataType.eg_TYPE_STRING
				|| type == (UInt16)EGDEFINE.egTagDataType.eg_TYPE_WSTRING;
			// Each of the three string codes is stored as egSTRING with size bytes; for example
			// type 16 with size 256 creates a 256-byte egSTRING tag.
			UInt16 stored = (UInt16)(isString ? EGDEFINE.egTagDataType.egSTRING : EGDEFINE.egTagDataType.egSEGMENT);
			return _C__EgTagCreate(name, stored, size, 0, 0, address, comment);
		}

		/// <summary>recordCount records of size bytes; a full FIFO takes a new record only when bOverwrite.</summary>
		public int EgTagCreateFIFO(string name, UInt16 size, UInt16 recordCount, bool bOverwrite, string comment, ref object outName, ref UInt16 linkFlag)
		{
			// The overwrite choice travels in the attribute slot as 1 or 0, and the address is
			// always "".
			return _C__EgTagCreate(name, (UInt16)EGDEFINE.egTagDataType.egFIFO, size, recordCount, (UInt16)(bOverwrite ? 1 : 0), "", comment);
		}

		/// <summary>The value boxed by the stored type; a FIFO gives its oldest record.</summary>
		public int EgTagRead(string name, ref object value, bool bOption)
		{
			return TagRead(name, 0, ref value);
		}

		public int EgTagReadByIndex(EGOBJINDEX index, ref object value, bool bOption)
		{
			// A null name makes the DLL find the tag by slot instead.
			return TagRead(null, index.dwIndex, ref value);
		}

		private int TagRead(string name, UInt32 index, ref object value)
		{
			TAGINFO info;
			int ret = _C__EgTagGetInfo(name, index, out info);
			if (ret != 0) return ret;
			// The buffer is exactly the stored size, so the read and the conversion see the same
			// length.
			byte[] buf = new byte[info.Size];
			ret = _C__EgTagRead(name, index, buf, info.Size);
			// value is left unchanged when the read fails.
			if (ret == 0) value = egCommonFunc.GetTagAnyData(buf, (EGDEFINE.egTagDataType)info.Type);
			return ret;
		}

		/// <summary>Converts value to the stored type (a bool into a UINT8 tag stores 1 or 0).</summary>
		public int EgTagWrite(string name, object value)
		{
			TAGINFO info;
			int ret = _C__EgTagGetInfo(name, 0, out info);
			if (ret != 0) return ret;
			byte[] buf;
			try
			{
				// Any exception from the conversion becomes EG_ERR_PARAM, so callers see only
				// status codes.
				buf = egCommonFunc.ToBytes(value, (EGDEFINE.egTagDataType)info.Type);
			}
			catch (Exception)
			{
				return (int)EG_STATUS.EG_ERR_PARAM;
			}
			// The converted buffer's length sets how many bytes are written.
			return _C__EgTagWrite(name, buf, (UInt32)buf.Length);
		}

		public int EgTagWriteString(string name, string value)
		{
			// Goes through EgTagWrite, so the text is converted to the tag's stored type.
			return EgTagWrite(name, value);
		}

		public int EgTagGetProperty(string tagName, string propName, ref object value)
		{
			return TagProperty(tagName, 0, propName, ref value);
		}

		public int EgTagGetPropertyByIndex(EGOBJINDEX index, string propName, ref object value)
		{
			return TagProperty(null, index.dwIndex, propName, ref value);
		}

		private int TagProperty(string name, UInt32 index, string propName, ref object value)
		{
			TAGINFO info;
			int ret = _C__EgTagGetInfo(name, index, out info);
			if (ret != 0) return ret;
			// Names are case-sensitive: "name" gives EG_ERR_PARAM. Type, Size and RecordCount come
			// back boxed as UInt16.
			switch (propName)
			{
				case "Name": value = info.Name; break;
				case "Type": value = info.Type; break;
				case "Size": value = info.Size; break;
				case "Source": value = info.Source; break;
				case "Comment": value = info.Comment; break;
				case "RecordCount": value = info.RecordCount; break;
				// Boxed as HASHCODE, so unbox to HASHCODE, not UInt64.
				case "Hash": value = new HASHCODE { code = info.Hash }; break;
				default: return (int)EG_STATUS.EG_ERR_PARAM;
			}
			return 0;
		}

		public int EgTagGetRemainFIFO(string name, ref UInt16 remain)
		{
			return TagRemain(name, 0, ref remain);
		}

		public int EgTagGetRemainFIFOByIndex(EGOBJINDEX index, ref UInt16 remain)
		{
			return TagRemain(null, index.dwIndex, ref remain);
		}

		private int TagRemain(string name, UInt32 index, ref UInt16 remain)
		{
			TAGINFO info;
			int ret = _C__EgTagGetInfo(name, index, out info);
			// remain is untouched on failure.
			if (ret == 0) remain = info.Remain;
			return ret;
		}

		public int EgTagGetCount(ref UInt32 count) { return _C__EgGetCount(KIND_TAG, ref count); }

		public int EgTagGetEnum(ref EGOBJINDEX[] indexes, ref UInt32 count) { return GetEnum(KIND_TAG, indexes, ref count); }

		private int GetEnum(int kind, EGOBJINDEX[] indexes, ref UInt32 count)
		{
			// Checked before the DLL is called.
			if (indexes == null) return (int)EG_STATUS.EG_ERR_PARAM;
			// Asks for no more than both limits allow: count 100 with a 10-element array asks for
			// 10. If the DLL then reports 3, count becomes 3 and indexes[3..9] keep their old
			// values.
			UInt32 n = Math.Min(count, (UInt32)indexes.Length);
			UInt32[] slots = new UInt32[n];
			int ret = _C__EgGetEnum(kind, slots, ref n);
			if (ret != 0) return ret;
			// Array elements are variables, so this sets each EGOBJINDEX in place.
			for (int i = 0; i < n; i++) indexes[i].dwIndex = slots[i];
			count = n;
			return 0;
		}

		//--------------------------------
		// データセット
		//--------------------------------
		public int EgDatasetCreate(string name) { return _C__EgDatasetCreate(name); }

		public int EgDatasetAddTag(string dsetName, string tagName) { return _C__EgDatasetAddTag(dsetName, tagName); }

		public int EgDatasetGetCount(ref UInt32 count) { return _C__EgGetCount(KIND_DATASET, ref count); }

		public int EgDatasetGetEnum(ref EGOBJINDEX[] indexes, ref UInt32 count) { return GetEnum(KIND_DATASET, indexes, ref count); }

		public int EgDatasetGetPropertyByIndex(EGOBJINDEX index, string propName, ref object value)
		{
			DSETINFO info;
			// Datasets are looked up here by slot only, with a null name.
			int ret = _C__EgDatasetGetInfo(null, index.dwIndex, out info);
			if (ret != 0) return ret;
			switch (propName)
			{
				case "Name": value = info.Name; break;
				case "ItemNum": value = info.ItemNum; break;
				default: return (int)EG_STATUS.EG_ERR_PARAM;
			}
			return 0;
		}

		/// <summary>The first member; past the last member the walk gives ERR_TAG_NOT_EXIST.</summary>
		public int EgDatasetGetFirst(string dsetName, ref TDSLINK link)
		{
			// link must not be null; setting its fields on null throws NullReferenceException.
			link.dsetName = dsetName;
			link.item = 0;
			return DatasetItem(link);
		}

		public int EgDatasetGetNext(string dsetName, ref TDSLINK link)
		{
			// A walk started on a different dataset gives EG_ERR_PARAM and does not move.
			if (link.dsetName != dsetName) return (int)EG_STATUS.EG_ERR_PARAM;
			return EgDatasetGetNext(ref link);
		}

		public int EgDatasetGetNext(ref TDSLINK link)
		{
			// Advanced before the lookup: in a three-member dataset First reads item 0, Next reads
			// 1 and 2, and the third Next reads item 3 and fails.
			link.item++;
			return DatasetItem(link);
		}

		private int DatasetItem(TDSLINK link)
		{
			// Capacity 65 is 64 characters plus the terminator, matching 64-byte tag names.
			StringBuilder tagName = new StringBuilder(65);
			UInt32 offset = 0;
			int ret = _C__EgDatasetGetItem(link.dsetName, link.item, tagName, ref offset);
			if (ret == 0)
			{
				link.pTagName = tagName.ToString();
				// On failure the link keeps the last member's name and offset.
				link.offset = offset;
			}
			return ret;
		}

		//--------------------------------
		// コレクタ
		//--------------------------------
		/// <summary>Every interval ms the engine sends a record of the dataset to the mailbox named name.</summary>
		public int EgCollectorCreate(string name, string ownerService, UInt32 interval, Byte priority, UInt32 colSize, UInt32 rowSize, string dsetName)
		{
			// priority is a single byte, 0..255, the range of the EG_PRIORITY_CLASS values.
			return _C__EgCollectorCreate(name, ownerService, interval, priority, colSize, rowSize, dsetName);
		}

		public int EgCollectorGetCount(ref UInt32 count) { return _C__EgGetCount(KIND_COLLECTOR, ref count); }

		public int EgCollectorGetEnum(ref EGOBJINDEX[] indexes, ref UInt32 count) { return GetEnum(KIND_COLLECTOR, indexes, ref count); }

		public int EgCollectorGetPropertyByIndex(EGOBJINDEX index, string propName, ref object value)
		{
			CLCTINFO info;
			int ret = _C__EgCollectorGetInfo(index.dwIndex, out info);
			if (ret != 0) return ret;
			switch (propName)
			{
				case "Name": value = info.Name; break;
				case "OwnerName": value = info.OwnerName; break;
				case "Interval": value = info.Interval; break;
				// Priority comes back boxed as Byte; Interval, ColSize and RowSize as UInt32.
				case "Priority": value = info.Priority; break;
				case "ColSize": value = info.ColSize; break;
				case "RowSize": value = info.RowSize; break;
				case "DatasetName": value = info.DatasetName; break;
				default: return (int)EG_STATUS.EG_ERR_PARAM;
			}
			return 0;
		}

		//--------------------------------
		// サービス
		//--------------------------------
		/// <summary>Registers the service, its mailbox and SERVICE.&lt;name&gt;.* tags, and starts path with arguments.</summary>
		public int EgServiceCreateEx(string name, string path, string arguments, ref long pid, EDGESERVICECONFIG config)
		{
			// Only NodeName from config reaches the DLL, and a null one becomes "".
			return _C__EgServiceCreate(name, path, arguments, config.NodeName ?? "", ref pid);
		}

		public int EgServiceGetCount(ref UInt32 count) { return _C__EgGetCount(KIND_SERVICE, ref count); }

		public int EgServiceGetEnum(ref EGOBJINDEX[] indexes, ref UInt32 count) { return GetEnum(KIND_SERVICE, indexes, ref count); }

		public int EgServiceGetPropertyByIndex(EGOBJINDEX index, string propName, ref object value)
		{
			SERVINFO info;
			// Services are looked up by slot only.
			int ret = _C__EgServiceGetInfo(index.dwIndex, out info);
			if (ret != 0) return ret;
			switch (propName)
			{
				case "Name": value = info.Name; break;
				case "Path": value = info.Path; break;
				case "Arg": value = info.Arg; break;
				case "NodeName": value = info.NodeName; break;
				case "MailboxName": value = info.MailboxName; break;
				default: return (int)EG_STATUS.EG_ERR_PARAM;
			}
			return 0;
		}

		//--------------------------------
		// メールボックス
		//--------------------------------
		/// <summary>A mailbox of EgSysDef's C2C size; info then names it for EgMailboxDelete.</summary>
		public int EgMailboxCreate(string name, ref RTCDMEMINFO info)
		{
			// The DLL fills info; keep it to delete the mailbox later.
			return _C__EgMailboxCreate(name, 0, 0, ref info);
		}

		public int EgMailboxDelete(RTCDMEMINFO info) { return _C_EgMailboxDelete(info.dwMboxNo); }

		public int EgMailboxSendSC(string destService, string senderName, int messageNo, byte[] data)
		{
			// Null data is sent with size 0.
			return _C_EgMailboxSendSC(destService, senderName, messageNo, data, data == null ? 0u : (UInt32)data.Length);
		}

		/// <summary>Takes the oldest record, waiting up to timeout ms; data becomes its bytes.</summary>
		public int EgMailboxReceive(string mailbox, ref string senderName, ref int messageNo, ref byte[] data, UInt32 timeout)
		{
			StringBuilder sender = new StringBuilder(33);
			// A fresh 64 KiB buffer on each call, trimmed below to the record's size.
			byte[] buf = new byte[MAX_RECORD];
			UInt32 size = 0;
			// sender holds 32 characters plus the terminator, matching 32-byte service names.
			int ret = _C_EgMailboxReceive(mailbox, sender, ref messageNo, buf, (UInt32)buf.Length, ref size, timeout);
			// On failure senderName and data keep their old values.
			if (ret != 0) return ret;
			senderName = sender.ToString();
			data = new byte[size];
			// data gets exactly the record's bytes: a 12-byte record gives a 12-element array.
			Array.Copy(buf, data, size);
			return 0;
		}

		public int EgMailboxGetCount(ref UInt32 count) { return _C__EgGetCount(KIND_MAILBOX, ref count); }

		public int EgMailboxGetEnum(ref EGOBJINDEX[] indexes, ref UInt32 count) { return GetEnum(KIND_MAILBOX, indexes, ref count); }

		public int EgMailboxGetPropertyByIndex(EGOBJINDEX index, string propName, ref object value)
		{
			MBOXINFO info;
			int ret = _C__EgMailboxGetInfo(null, index.dwIndex, out info);
			if (ret != 0) return ret;
			switch (propName)
			{
				case "Name": value = info.Name; break;
				case "ColSize": value = info.ColSize; break;
				case "RowSize": value = info.RowSize; break;
				default: return (int)EG_STATUS.EG_ERR_PARAM;
			}
			return 0;
		}

		public int _EgMailboxGetInfo(string mbName, ref RTCDHEADER header)
		{
			MBOXINFO info;
			int ret = _C__EgMailboxGetInfo(mbName, 0, out info);
			// header is copied only when the lookup succeeds.
			if (ret == 0) header = info.Header;
			return ret;
		}

		//--------------------------------
		// レコードのデコード
		//--------------------------------
		/// <summary>An address in a record: offset in the upper bits, size in the lower 16.</summary>
		public Int64 EgMakeAddress(int offset, Int16 size)
		{
			// Example: offset 8, size 4 gives (8 << 16) | 4 = 524292. A negative size wraps
			// through UInt16, so -1 is read back as 65535.
			return ((Int64)offset << 16) | (UInt16)size;
		}

		/// <summary>Copies the bytes that address names out of src into dest.</summary>
		public int EgDecode(ref byte[] dest, byte[] src, Int64 address, ref UInt32 readSize)
		{
			// Decodes 524292 back to offset 8 and size 4; the mask keeps size in 0..65535.
			int offset = (int)(address >> 16);
			int size = (int)(address & 0xFFFF);
			// src must hold offset + size bytes and dest at least size bytes; otherwise nothing is
			// copied and readSize is unchanged.
			if (src == null || dest == null || offset < 0 || offset + size > src.Length || size > dest.Length)
			{
				return (int)EG_STATUS.EG_ERR_SIZE;
			}
			// The bytes land at the start of dest; any further bytes of dest keep their old
			// values.
			Array.Copy(src, offset, dest, 0, size);
			readSize = (UInt32)size;
			return 0;
		}
	}
}

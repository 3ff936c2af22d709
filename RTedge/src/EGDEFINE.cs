using System.Runtime.InteropServices;

namespace RTedge
{
	/// <summary>
	/// Numbers and layouts shared by EgBoot, its services and the engine.
	/// </summary>
	public static class EGDEFINE
	{
		/// <summary>Name of the log mailbox that EgBoot creates.</summary>
		public const string EG_MBOX_NAME_LOG = "EGLOGMBOX";

		/// <summary>EGMESSAGEOBJ.Args holds EG_MESSAGE_ARG_SIZE + 1 bytes.</summary>
		public const int EG_MESSAGE_ARG_SIZE = 260;

		/// <summary>A tag create found the tag table full.</summary>
		public const int EDGE_TTABLE_NOEMPTY = unchecked((int)0x80000501);

		/// <summary>Messages that EgBoot takes and answers.</summary>
		public enum emMessageDefine
		{
			MESS_SERVICE_STOP = 101,
			MESS_CONVERTXML_2OBJ = 301,
			MESS_CONVERTXML_END = 302,
			MESS_EGBOOT_RELOAD_DVAL = 303,
			MESS_EGBOOT_RELOAD_DVAL_END = 304,
		}

		/// <summary>
		/// Stored tag type codes 1..14, and EgBoot's configuration types, which choose the create
		/// call and have values of their own (ANY below the string-or-later ones).
		/// </summary>
		public enum egTagDataType : ushort
		{
			eg_TYPE_ANY = 0,
			egBOOL = 1,
			egINT8 = 2,
			egUINT8 = 3,
			egINT16 = 4,
			egUINT16 = 5,
			egINT32 = 6,
			egUINT32 = 7,
			egINT64 = 8,
			egUINT64 = 9,
			egFLOAT32 = 10,
			egFLOAT64 = 11,
			egSTRING = 12,
			egSEGMENT = 13,
			egFIFO = 14,
			eg_TYPE_STRING = 15,
			eg_TYPE_WSTRING = 16,
			eg_TYPE_FIFO8 = 17,
			eg_TYPE_FIFO16 = 18,
			eg_TYPE_FIFO32 = 19,
			eg_TYPE_FIFOD = 20,
		}

		/// <summary>Configuration signals from EgBoot to a service's framework (edge_FW).</summary>
		public enum EGFW_SIGNAL : ushort
		{
			SIG_EGFW_ADD_REFTAG = 1001,
			SIG_EGFW_ADD_REFTAG_OUT = 1002,
			SIG_EGFW_ADD_REFTAG_IN = 1003,
			SIG_EGFW_ADD_COLLECTOR = 1004,
			SIG_EGFW_ADD_REFCOLLECTOR = 1005,
			SIG_EGFW_ADD_MAILBOX = 1006,
			SIG_EGFW_ADD_MESSAGE = 1007,
			SIG_EGFW_ADD_TAGTRIGGER = 1008,
			SIG_EGFW_GET_TAGTRIGGER_INFO_BEGIN = 1009,
			SIG_EGFW_PROTECTOWN_REQ = 1010,
			SIG_EGFW_INITEND_REQ = 1011,
		}

		/// <summary>Values of SERVICE.&lt;name&gt;.Status.</summary>
		public enum SERVICE_STATE : byte
		{
			SERVICE_STATE_RUNNING = 1,
			SERVICE_STATE_BOOTING = 2,
		}

		/// <summary>Each class is the lowest priority of its range.</summary>
		public enum EG_PRIORITY_CLASS
		{
			EG_PRIORITY_CLASS_EG_H = 240,
			EG_PRIORITY_CLASS_EG_G = 232,
			EG_PRIORITY_CLASS_EG_F = 224,
			EG_PRIORITY_CLASS_EG_E = 216,
			EG_PRIORITY_CLASS_EG_D = 208,
			EG_PRIORITY_CLASS_EG_C = 200,
			EG_PRIORITY_CLASS_EG_B = 192,
			EG_PRIORITY_CLASS_EG_A = 184,
			EG_PRIORITY_CLASS_EG_9 = 176,
			EG_PRIORITY_CLASS_EG_8 = 168,
			EG_PRIORITY_CLASS_EG_7 = 160,
			EG_PRIORITY_CLASS_EG_6 = 152,
			EG_PRIORITY_CLASS_EG_5 = 144,
			EG_PRIORITY_CLASS_EG_4 = 136,
			EG_PRIORITY_CLASS_EG_3 = 128,
			EG_PRIORITY_CLASS_2 = 80,
			EG_PRIORITY_CLASS_LOW_1 = 72,
			EG_PRIORITY_CLASS_LOW_0 = 64,
			EG_PRIORITY_CLASS_BACK_3 = 56,
			EG_PRIORITY_CLASS_BACK_2 = 48,
			EG_PRIORITY_CLASS_BACK_1 = 8,
			EG_PRIORITY_CLASS_BACK_0 = 0,
		}

		/// <summary>Payload of SIG_EGFW_ADD_MAILBOX.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct EGWMAILBOXINFO
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string MailBoxName;
			public uint dwColSize;
			public uint dwRowSize;
		}

		/// <summary>Payload of MESS_CONVERTXML_2OBJ: the path of the service's XML.</summary>
		[StructLayout(LayoutKind.Sequential, Pack = 1)]
		public struct RGMSPRAMTSTRING1
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
			public string stParam;
		}
	}

	/// <summary>Payload of MESS_EGBOOT_RELOAD_DVAL: byTarget non-zero reloads only InitGroup woGroup.</summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct SETDEFAULTVALUEDESC
	{
		public byte byTarget;
		public ushort woGroup;
	}
}

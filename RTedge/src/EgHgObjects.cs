/*
 * Holds what a service's framework keeps about its configuration: referenced tags, I/O ports,
 * collector references, mailboxes, tag triggers and messages. The EG* structs are packed with no
 * padding and use fixed-size ANSI text fields, so their layout matches raw bytes read from
 * eghgapiWin. Most EG* structs have an EgHg* class with the same fields as plain members, set by
 * its constructor; EgHgMessageObj has no struct here.
 */
using System;
using System.Runtime.InteropServices;

namespace RTedge
{
	//--------------------------------
	// eghgapiWin から読む構造体 (Pack = 1, EGMESSAGEOBJ と同じ流儀)
	//--------------------------------
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EGTAGREF
	{
		/// <summary>
		/// SizeConst counts the terminator, so at most 63 characters survive marshaling.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Name;
		/// <summary>
		/// A stored type code, as in EGDEFINE.egTagDataType.
		/// </summary>
		public ushort Type;
		public ushort Size;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Address;
		/// <summary>Where the tag's value lives in the engine.</summary>
		public IntPtr Entry;
		/// <summary>The value when the reference was added.</summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public byte[] byOldVal;
	}

	/// <summary>
	/// With Pack = 1 a 64-bit build puts Entry at 0, SrcAddr at 8, AddrName at 72, Index at 136 and
	/// Offset at 140, for 148 bytes; a 32-bit build gives 144.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EGIOPORT
	{
		public IntPtr Entry;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string SrcAddr;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string AddrName;
		public uint Index;
		public uint Offset;
		public byte BitUse;
		public byte BitPos;
		public byte MaxBit;
		public byte IsValied;
	}

	/// <summary>
	/// Holds no pointer, so it is 32 + 4 + 4 + 32 = 72 bytes on any platform.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EGCOLLECTORREF
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string CollectorName;
		public uint dwColSize;
		public uint dwRowSize;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string DatasetName;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EGMAILBOX
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
		public string MailBoxName;
		public uint dwColSize;
		public uint dwRowSize;
		/// <summary>
		/// Embedded inline; RTCDMEMINFO is also packed, so the struct is 32 + 8 + 8 = 48 bytes.
		/// </summary>
		public edge_API.RTCDMEMINFO MemInfo;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct EGTAGTRIGGER
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Name;
		public ushort Type;
		public ushort Size;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
		public string Address;
		public IntPtr Entry;
		/// <summary>
		/// A single byte, so it holds 0..255.
		/// </summary>
		public byte Count;
	}

	//--------------------------------
	// edge_FW が保持する情報
	//--------------------------------
	public class EgHgTagRef
	{
		public string Name;
		public ushort Type;
		public ushort Size;
		public string Address;
		public IntPtr Entry;
		public byte[] OldVal;

		public EgHgTagRef(string name, ushort type, ushort size, string address, IntPtr entry, byte[] oldVal)
		{
			// OldVal keeps the caller's array, not a copy; changing that array later changes this
			// record.
			Name = name; Type = type; Size = size; Address = address; Entry = entry; OldVal = oldVal;
		}
	}

	public class EgHgEdgeIOPort
	{
		public IntPtr Entry;
		public string SrcAddr;
		public string AddrName;
		public uint Index;
		public uint Offset;
		public byte BitUse;
		public byte BitPos;
		public byte MaxBit;
		public byte IsValied;

		/// <summary>
		/// Leaves every field at its default: Entry is IntPtr.Zero, the strings null and the
		/// numbers 0.
		/// </summary>
		public EgHgEdgeIOPort()
		{
		}

		public EgHgEdgeIOPort(IntPtr entry, string srcAddr, string addrName, uint index, uint offset, byte bitUse, byte bitPos, byte maxBit, byte isValid)
		{
			Entry = entry; SrcAddr = srcAddr; AddrName = addrName; Index = index; Offset = offset;
			// The isValid argument is stored in IsValied.
			BitUse = bitUse; BitPos = bitPos; MaxBit = maxBit; IsValied = isValid;
		}
	}

	public class EgHgCollectorRef
	{
		public string Name;
		public uint ColSize;
		public uint RowSize;
		public string DatasetName;

		public EgHgCollectorRef(string collectorName, uint colSize, uint rowSize, string datasetName)
		{
			Name = collectorName; ColSize = colSize; RowSize = rowSize; DatasetName = datasetName;
		}
	}

	public class EgHgMailBox
	{
		public string Name;
		public uint ColSize;
		public uint RowSize;
		public edge_API.RTCDMEMINFO MemInfo;

		public EgHgMailBox(string mailBoxName, uint colSize, uint rowSize, edge_API.RTCDMEMINFO memInfo)
		{
			// RTCDMEMINFO is a struct, so MemInfo gets its own copy.
			Name = mailBoxName; ColSize = colSize; RowSize = rowSize; MemInfo = memInfo;
		}
	}

	public class EgHgTagTrigger
	{
		public string Name;
		public ushort Type;
		public ushort Size;
		public string Address;
		public IntPtr Entry;
		public byte Count;

		public EgHgTagTrigger(string name, ushort type, ushort size, string address, IntPtr entry, byte count)
		{
			Name = name; Type = type; Size = size; Address = address; Entry = entry; Count = count;
		}
	}

	public class EgHgMessageObj
	{
		public string Name;
		public uint No;
		public string DestName;
		public byte ExecTiming;
		public byte Timer;
		public byte ArgType;
		public uint Size;
		public byte[] Args;

		public EgHgMessageObj(string name, uint no, string destName, byte execTiming, byte timer, byte argType, uint size, byte[] args)
		{
			// Args keeps the caller's array; Size is stored as given and is not compared with
			// Args.Length.
			Name = name; No = no; DestName = destName; ExecTiming = execTiming; Timer = timer; ArgType = argType; Size = size; Args = args;
		}
	}
}

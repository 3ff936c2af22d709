using System;
using System.Runtime.InteropServices;

namespace RTedge
{
    /// <summary>
    /// This class defines message passed between programs
    /// </summary> 
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EGMESSAGEOBJ
    {
        /// <summary>
        ///  Contains the name of Program Object or Orders.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 49)]
        public string Name;
        /// <summary>
        /// Contains conditions, and a setting value of Execution of Orders of Message receipt.
        /// </summary>
        public uint No;
        /// <summary>
        /// Contains the name of Program Object or Orders that is sent. 
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 25)]
        public string DestName;
        /// <summary>
        /// The reception method of the message is specified. 
        /// </summary>
        public byte ExecTiming;
        /// <summary>
        /// Extended message.
        /// </summary>
        public byte Timer;
        /// <summary>
        /// Kind of message: ArgType.
        /// </summary>
        public byte ArgType;
        /// <summary>
        /// Size of union dummy: Union area size. 
        /// </summary>
        public uint Size;
        /// <summary>
        /// Union area of the message arguments.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 261)]
        public byte[] Args;
    }



    /// <summary>
    /// Pack = 1 leaves no padding, so each entry is 10 bytes, with arrNo at offset 0 and var at
    /// offset 2. The unmanaged side must use the same packing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EGTAGTRIGINFO
    {
        public ushort arrNo;
        public UInt64 var;
    }


    /// <summary>
    /// Internal use
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EGTAGTRIGINFOS
    {
        public ushort TblCount;
        /// <summary>
        /// With Pack = 1 the pointer sits unaligned at offset 2, right after TblCount. Its size
        /// follows process bitness, so the struct is 6 bytes in a 32-bit process and 10 in a 64-bit
        /// one.
        /// </summary>
        public IntPtr pTblTagTriggers;
    }
}

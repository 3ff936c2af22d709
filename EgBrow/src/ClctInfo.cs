/*
 * Holds one collector's properties plus its mailbox write position and pending-record count, which
 * edgeCode fills and refreshes.
 */
namespace EgBrow
{
	#region DataObject
    public class ClctInfo
	{
		public string Name;
		public string OwnerName;
		public uint Interval;
		public byte Priority;
		public uint ColSize;
		public uint RowSize;
		public string DsetName;
        public bool Type; // true : rta // false : exe
        public uint WritePos;
        public uint RcvDataNum;
    }
	#endregion
}

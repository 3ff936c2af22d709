/*
 * Plain record of a mailbox's name, column and row sizes, write position and received-data count.
 */
using System;

namespace EgBrow
{
    public class MboxInfo
    {
        public String Name;
        public UInt32 ColSize;
        public UInt32 RowSize;
        public UInt32 WritePos;
        public UInt32 RcvDataNum;

        public MboxInfo()
        {
        }
    }
}

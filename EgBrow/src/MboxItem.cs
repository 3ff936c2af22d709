/*
 * Presents an MboxInfo record to WPF bindings, reading its fields at the time of each get. Update
 * reports whether WritePos or RcvDataNum has changed since the last read. Refresh announces Name,
 * WritePos, RcvDataNum and Update so that bound views re-read them.
 */
using System;
using System.ComponentModel;

using RTedge;

namespace EgBrow
{
    public class MboxItem : INotifyPropertyChanged
    {
        public MboxInfo rec;
        public int No;
        public edge_API.EGOBJINDEX index;
        private UInt32 lastWritePosvalue;
        private UInt32 lastRcvDataNum;


        /// <summary>
        /// Reading Update moves the baseline to the current values, so it returns true once per
        /// change. Example: if WritePos goes from 3 to 4, the next read is true and the read after
        /// that is false. The baseline starts at 0.
        /// </summary>
        public bool Update
        {
            get
            {
                bool is_update = false;
                // compare last and current value
                if (!rec.WritePos.Equals(lastWritePosvalue) || !rec.RcvDataNum.Equals(lastRcvDataNum))
                {
                    // Changed
                    is_update = true;
                }
                lastWritePosvalue = rec.WritePos;
                lastRcvDataNum = rec.RcvDataNum;

                return is_update;
            }
        }

        public String Name
        {
            get
            {
                return rec.Name;
            }
        }

        public UInt32 ColSize
        {
            get
            {
                return rec.ColSize;
            }
        }

        public UInt32 RowSize
        {
            get
            {
                return rec.RowSize;
            }
        }

        public UInt32 WritePos
        {
            get
            {
                return rec.WritePos;
            }
        }

        public UInt32 RcvDataNum
        {
            get
            {
                return rec.RcvDataNum;
            }
        }

        public MboxItem(int iNo, edge_API.EGOBJINDEX idx, MboxInfo item)
        {
            No = iNo;
            index = idx;
            rec = item;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// ColSize and RowSize are not announced, so bound views do not re-read them through this
        /// call.
        /// </summary>
        public void Refresh()
        {
            Notify("Name");
            Notify("WritePos");
            Notify("RcvDataNum");
            Notify("Update");
        }
    }
}

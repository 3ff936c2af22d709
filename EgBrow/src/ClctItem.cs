/*
 * Presents a ClctInfo record to WPF bindings: each property reads the record's field at the time
 * of the get, and Priority and Type turn the record's Type flag into display text. Update reports
 * whether WritePos or RcvDataNum has moved since its previous read. Refresh raises PropertyChanged
 * so that bound views re-read Name, WritePos, RcvDataNum and Update. The other properties are not
 * announced by it.
 */
using System;
using System.ComponentModel;

using RTedge;

namespace EgBrow
{
    public class ClctItem : INotifyPropertyChanged
    {
        public ClctInfo rec;
        public int No;
        public edge_API.EGOBJINDEX index;
        private UInt32 lastWritePosvalue;
        private UInt32 lastRcvDataNum;

        /// <summary>
        /// The getter has a side effect: it stores the current values as the new baseline, so only
        /// the first read after a change returns true. The baseline starts at 0, so the first read
        /// is true unless both fields are 0. Example: if WritePos goes from 5 to 7, the next read
        /// is true and the read after that is false.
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

        public String OwnerName
        {
            get
            {
                return rec.OwnerName;
            }
        }

        public UInt32 Interval
        {
            get
            {
                return rec.Interval;
            }
        }

        /// <summary>
        /// Priority is shown only for items whose Type flag is set; otherwise it shows "-".
        /// </summary>
        public String Priority
        {
            get
            {
                if (rec.Type)
                {
                    return rec.Priority.ToString();
                }
                else
                {
                    return "-";
                }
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

        public String DsetName
        {
            get
            {
                return rec.DsetName;
            }
        }

        public String Type
        {
            get
            {
                if (rec.Type)
                {
                    return "Real Time";
                }
                else 
                { 
                    return "-"; 
                }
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

        public ClctItem(int iNo, edge_API.EGOBJINDEX idx, ClctInfo item)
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
        /// Interval, Priority, ColSize, RowSize, DsetName, OwnerName and Type are not announced
        /// here, so a bound view does not re-read them through this call.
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

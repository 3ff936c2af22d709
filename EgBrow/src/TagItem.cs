/*
 * Presents a TagInfo record to WPF bindings. CurrentValue formats the boxed value according to the
 * tag's type code, and TypeString names that code through an enum-name table that is built once
 * and shared by all instances. Update reports whether the value has changed since its previous
 * read. WriteValue holds the text a user edits for a write and announces its own changes, while
 * Refresh announces CurrentValue and Update.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using RTedge;

namespace EgBrow
{
    public class TagItem:INotifyPropertyChanged
    {
        public TagInfo rec;
        public int No;
        public edge_API.EGOBJINDEX index;
        private Object lastvalue;
        protected static Dictionary<ushort, String> dic_type_name;

        /// <summary>
        /// Each read stores the current value as the new baseline, so a change is reported once.
        /// The comparison uses Equals on the boxed values, so a segment replaced by a new Byte[]
        /// holding the same bytes still counts as changed, and a null Var throws here. The baseline
        /// starts as null, so the first read is true.
        /// </summary>
        public bool Update
        {
            get
            {
                bool is_update = false;
                // compare last and current value
                if (!rec.Var.Equals(lastvalue))
                {
                    // Changed
                    is_update = true;
                }
                lastvalue = rec.Var;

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

        public UInt16 Type
        {
            get
            {
                return rec.Type;
            }
        }

        public String Size
        {
            get
            {
                return rec.Size.ToString();
            }
        }

        public String Source
        {
            get
            {
                return rec.Source;
            }
        }
        public String Comment
        {
            get
            {
                return rec.Comment;
            }
        }
        public String TypeString
        {
            get
            {
                // The table is static and is filled on first use by any TagItem, mapping each
                // egTagDataType value to its name.
                if (dic_type_name == null)
                {
                    dic_type_name = new Dictionary<ushort, string>();

                    foreach (String name in Enum.GetNames(typeof(EGDEFINE.egTagDataType)))
                    {
                        dic_type_name.Add((ushort)(EGDEFINE.egTagDataType)Enum.Parse(typeof(EGDEFINE.egTagDataType), name), name);
                    }
                }

                // An unknown type code shows the size instead of a name: Type 99 with Size 4
                // displays "4".
                if (!dic_type_name.ContainsKey(rec.Type))
                {
                    return rec.Size.ToString();
                }
                else
                {
                    return dic_type_name[rec.Type];
                }
            }
        }

        public String CurrentValue
        {
            get
            {
                try
                {

                    // Each cast is an unbox, so Var's boxed type must match the type code exactly;
                    // a mismatch or a null Var lands in the catch and shows "NaN". Integers show
                    // lowercase hex padded to the type's width, followed by the decimal value: an
                    // egINT16 of -2 gives "fffe (-2)", and a true egBOOL gives "True (1)".
                    switch (rec.Type)
                    {
                        case (UInt16)EGDEFINE.egTagDataType.egBOOL:
                            return rec.Var.ToString() + " (" + (Convert.ToBoolean(rec.Var) ? "1" : "0") + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egINT8:
                            SByte i8 = (SByte)rec.Var;
                            return i8.ToString("x2") + " (" + i8.ToString() + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egUINT8:
                            Byte u8 = (Byte)rec.Var;
                            return u8.ToString("x2") + " (" + u8.ToString() + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egINT16:
                            Int16 i16 = (Int16)rec.Var;
                            return i16.ToString("x4") + " (" + i16.ToString() + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egUINT16:
                            UInt16 u16 = (UInt16)rec.Var;
                            return u16.ToString("x4") + " (" + u16.ToString() + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egINT32:
                            Int32 i32 = (Int32)rec.Var;
                            return i32.ToString("x8") + " (" + i32.ToString() + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egUINT32:
                            UInt32 u32 = (UInt32)rec.Var;
                            return u32.ToString("x8") + " (" + u32.ToString() + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egINT64:
                            Int64 i64 = (Int64)rec.Var;
                            return i64.ToString("x16") + " (" + i64.ToString() + ")";
                        case (UInt16)EGDEFINE.egTagDataType.egUINT64:
                            UInt64 u64 = (UInt64)rec.Var;
                            return u64.ToString("x16") + " (" + u64.ToString() + ")";
                        // Floats use fixed decimals: 1.5 as egFLOAT32 gives "1.5000000", and
                        // egFLOAT64 uses 15 places.
                        case (UInt16)EGDEFINE.egTagDataType.egFLOAT32:
                            Single s32 = (Single)rec.Var;
                            return s32.ToString("F7");
                        case (UInt16)EGDEFINE.egTagDataType.egFLOAT64:
                            Double d64 = (Double)rec.Var;
                            return d64.ToString("F15");
                        case (UInt16)EGDEFINE.egTagDataType.egSTRING:
                            return (String)rec.Var;
                        case (UInt16)EGDEFINE.egTagDataType.egSEGMENT:
                            return fnCreateSegmentValue(rec.Var);
                        // Shows the bytes only while records remain, followed by the remaining and
                        // total counts. Example: Remain 2, RecordCount 5 and bytes 0A FF give
                        // "0A|FF [2 / 5]", while Remain 0 with RecordCount 5 gives "- [0 / 5]".
                        case (UInt16)EGDEFINE.egTagDataType.egFIFO:
                            return string.Format("{0} [{1} / {2}]",
                                (rec.FIFO_Remain != 0
                                ? fnCreateSegmentValue(rec.Var)
                                : "-"),
                                rec.FIFO_Remain,
                                rec.FIFO_RecordCount
                                );
                        default:
                            return rec.Var.ToString();
                    }
                }
                catch (Exception)
                {
                    return "NaN";
                }
            }
        }

        public String WriteValue
        {
            get
            {
                return rec.WriteVar;
            }
            // Stores the text in rec.WriteVar and notifies only when it differs, so setting the
            // same text raises nothing.
            set
            {
                if (rec.WriteVar != value)
                {
                    rec.WriteVar = value;
                    Notify("WriteValue");
                }
            }
        }

        public TagItem(int iNo, edge_API.EGOBJINDEX idx, TagInfo item)
        {
            No = iNo;
            index = idx;
            rec = item;
        }

        /// <summary>
        /// DsetItem builds its tags with this form; No is 0 and index is the default value.
        /// </summary>
        public TagItem(TagInfo item) 
        {
            rec = item;
            No = 0;
            index = default(edge_API.EGOBJINDEX);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void Refresh()
        {
            Notify("CurrentValue");
            Notify("Update");
        }

        /// <summary>
        /// Builds uppercase two-digit hex for each byte, joined by "|": {0x0A, 0xFF, 0x01} gives
        /// "0A|FF|01". Anything other than a Byte[], including null, gives an empty string, and so
        /// does an empty array.
        /// </summary>
        public String fnCreateSegmentValue(Object Var)
        {
            String CurrentVal = string.Empty;
            if (Var is Byte[])
            {
                Byte[] SegmentVar = (Byte[])Var;
                for (int i = 0; i < SegmentVar.Length; i++)
                {
                    CurrentVal += SegmentVar[i].ToString("X2");
                    if((i +1) < SegmentVar.Length)
                    {
                        CurrentVal += "|";
                    }
                }
            }
                
            return CurrentVal;
        }
    }
}

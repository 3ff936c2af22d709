/*
 * Presents a ServInfo record to WPF bindings. It turns the record's untyped status, error, run and
 * live values into display strings, which fall back to "NaN" when a value is null or of an
 * unexpected type. Refresh announces only these four properties, so Name, Path, Arg, NodeName and
 * MboxName are not re-read through it.
 */
using System;
using System.ComponentModel;

using RTedge;

namespace EgBrow
{
    public class ServItem:INotifyPropertyChanged
    {
        public ServInfo rec;
        public int No;
        public edge_API.EGOBJINDEX index;

        public String Name
        {
            get
            {
                return rec.Name;
            }
        }

        public String Path
        {
            get
            {
                return rec.Path;
            }
        }

        public String Arg
        {
            get
            {
                return rec.Arg;
            }
        }

        public String NodeName
        {
            get
            {
                return rec.NodeName;
            }
        }
        public String MboxName
        {
            get
            {
                return rec.MboxName;
            }
        }
        public String Status
        {
            get
            {
                try
                {
                    // The (byte) cast is an unbox, so Var_Status must hold a boxed Byte exactly; a
                    // boxed int or enum throws, and the catch returns "NaN". Any state other than
                    // the RUNNING value displays as "-".
                    if ((byte)rec.Var_Status == (byte)EGDEFINE.SERVICE_STATE.SERVICE_STATE_RUNNING)
                    {
                        return "Working";
                    }
                    else
                    {
                        return "-";
                    }
                }
                catch (Exception)
                {
                    return "NaN";
                }
            }
        }
        public String Error
        {
            get
            {
                try
                {
                    // A null Var_Error throws on ToString and shows as "NaN".
                    return rec.Var_Error.ToString();
                }
                catch (Exception)
                {
                    return "NaN";
                }
            }
        }
        public String Run
        {
            get
            {
                try
                {
                    return rec.Var_Run.ToString();
                }
                catch (Exception)
                {
                    return "NaN";
                }
            }
        }

        public String Live
        {
            get
            {
                try
                {
                    // Unboxing needs a boxed UInt32: a boxed Int32 such as 5 throws and shows
                    // "NaN", not "5".
                    UInt32 val = (UInt32)rec.Var_Live;
                    return val.ToString();
                }
                catch (Exception)
                {
                    return "NaN";
                }
            }
        }

        /// <summary>
        /// No and index are stored as given and are not used by the display properties.
        /// </summary>
        public ServItem(int iNo, edge_API.EGOBJINDEX idx, ServInfo item)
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

        public void Refresh()
        {
            Notify("Status");
            Notify("Error");
            Notify("Run");
            Notify("Live");
        }
    }
}

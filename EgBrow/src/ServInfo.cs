/*
 * Plain record for one service; the four Var_ fields are untyped values that ServItem unboxes or
 * formats for display.
 */
using System;

namespace EgBrow
{
    public class ServInfo
    {
        public String Name;
        public String Path;
        public String Arg;
        public String NodeName;
        public Object Var_Status;
        public Object Var_Error;
        public Object Var_Run;
        public Object Var_Live;
        public String MboxName;

        public ServInfo()
        {
        }
    }
}

/*
 * Names this program's own service and its tags in the form SERVICE.<name>.<field>, the pattern
 * Container reads for every service. It also names the mode, cycle and input and output priority
 * properties, each with a default value.
 */
using System;

namespace EgShDown {
    //------------------------------------------------------------------
    //Constants for communication with the core service
    public static class EDGECONST {
        public const string SERVICENAME = "EgShDown";
        public const string IND_MYSERV_STATUS = "SERVICE.EgShDown.Status";
        /// <summary>
        /// The boolean values that stand for the service being up or down.
        /// </summary>
        public const Boolean SERVICE_UP = true;
        public const Boolean SERVICE_DOWN = false;
        public const string IND_MYSERV_ERROR = "SERVICE.EgShDown.Error";
        public const string IND_MYSERV_RUN = "SERVICE.EgShDown.Run";
        public const string IND_MYSERV_LIVE = "SERVICE.EgShDown.Live";

        public const string PROP_MYSERV_MODE = "SERVICE.EgShDown.Mode";
        public const int MODE_AUTO = 1;
        public const int MODE_SEMIAUTO = 2;    //default
        public const int MODE_MANUAL = 3;
        /// <summary>
        /// Resolves to 2, the semi-automatic mode.
        /// </summary>
        public const int DEFAULT_MODE = MODE_SEMIAUTO;

        public const string PROP_MYSERV_CYCLE = "SERVICE.EgShDown.Cycle";
        public const int DEFAULT_CYCLE = 1;

        public const string PROP_MYSERV_INPRIO = "SERVICE.EgShDown.InPriority";
        public const int DEFAULT_INPRIO = 148;

        public const string PROP_MYSERV_OUTPRIO = "SERVICE.EgShDown.OutPriority";
        public const int DEFAULT_OUTPRIO = 149;
    }
}

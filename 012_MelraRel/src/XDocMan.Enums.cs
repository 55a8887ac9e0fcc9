/*
 * Declares five enums nested in the XDocMan partial class; none set explicit values, so each
 * member's integer is its position from zero, and reordering members changes those integers.
 */
#nullable enable
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;
using System.Xml.XPath;
using DataClass;
using DataClass.vxd;
using Log;

namespace MelraRel {
    public partial class XDocMan : DispatcherObject, INotifyPropertyChanged {
        /// <summary>
        /// None is declared last, so it equals 7; amp120W is 3 because it follows amp500W.
        /// </summary>
        public enum AmpType {
            amp150W,
            amp300W,
            amp500W,
            amp120W,
            amp240W,
            amp360W,
            amp300LO,
            None,
        }
        public enum RmModeSetting {
            business,
            emergency,
            both,
        }
        /// <summary>
        /// None equals 4 here.
        /// </summary>
        public enum RmType {
            RM300X,
            RM200SF,
            VX3000IM,
            RM500,
            None,
        }
        /// <summary>
        /// None equals 3 here.
        /// </summary>
        public enum UnitType {
            eVX3004F,
            eVX3008F,
            eVX3016F,
            None,
        }
        /// <summary>
        /// Disable is 0, the default, so an unassigned ZoneTypeKind reads as Disable.
        /// </summary>
        public enum ZoneTypeKind {
            Disable,
            Normal,
            LO,
            LO_Others,
        }
    }
}

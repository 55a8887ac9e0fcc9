/*
 * Collects the element and attribute names of the settings XML as string constants in three static
 * classes: XDef for element names plus the attributes of pattern, input source and event elements,
 * XAttr grouped by the element that carries the attributes, and Cst for names that several
 * elements share. Several texts repeat under different constants (ID, No, Channel, ControlOutput,
 * MulticastIP, Model), so the constant a caller picks shows which element it targets, not a
 * different spelling.
 */
namespace MelraRel
{
    /// <summary>
    /// Element and attribute names of the settings document (values as DefaultElement and the
    /// binary writers spell them).
    /// </summary>
    public static class XDef
    {
        public const string VX3000System = "VX3000System";
        public const string SystemPreset = "SystemPreset";
        public const string SoundSetting = "SoundSetting";
        public const string InputSetting = "InputSetting";
        public const string VOX = "VOX";
        /// <summary>
        /// Holds the same text as VXEvent_ControlOutput; the VOX_ prefix only ties this constant to
        /// the VOX element.
        /// </summary>
        public const string VOX_ControlOutput = "ControlOutput";

        public const string Pattern = "Pattern";
        /// <summary>
        /// Pattern_ID, ExtNW_ID, XAttr.VX3000Unit.ID and Cst.ID hold the same text as separate
        /// constants, so changing one leaves the others as they are.
        /// </summary>
        public const string Pattern_ID = "ID";
        public const string ControlOutputPattern = "ControlOutputPattern";
        public const string VX = "VX";
        public const string ControlOutput_No = "No";
        public const string ControlOutput_PMNo = "PMNo";
        public const string ControlOutput_RMNo = "RMNo";
        public const string InterlockingEmergencyModePattern = "InterlockingEmergencyModePattern";
        public const string InterlockingEmergencyModePattern_FunctionEnable = "FunctionEnable";
        public const string InterlockingEmergencyModePattern_COutPattern = "COutPattern";
        public const string BasePattern = "BasePattern";
        public const string GeneralBroadcastPattern = "GeneralBroadcastPattern";
        public const string GeneralBroadcastPattern_Enable = "Enable";
        public const string InputSource = "InputSource";
        public const string InputSource_Kind = "Kind";
        /// <summary>
        /// The value is upper case while the constant's name is not, so lookups have to use the
        /// constant, not a string built from its name.
        /// </summary>
        public const string Ev = "EV";
        public const string Ev_No = "No";
        public const string Analog = "Analog";
        public const string Analog_UnitID = "UnitID";
        public const string Analog_Channel = "Channel";
        public const string RM = "RM";
        /// <summary>
        /// These two hyphenated values differ from Analog_UnitID, so the three unit ID names cannot
        /// stand in for one another.
        /// </summary>
        public const string RM_VX_UnitID = "VX-UnitID";
        public const string RM_RM_UnitID = "RM-UnitID";
        public const string ExtNW = "ExtNW";
        public const string ExtNW_ID = "ID";
        public const string ExtNW_Channel = "Channel";
        public const string ExtNWUnit = "ExtNWUnit";
        public const string Chime = "Chime";

        /// <summary>
        /// Element names for each kind of event come first, followed by the names prefixed VXEvent_
        /// that belong to VXEvent.
        /// </summary>
        public const string Event = "Event";
        public const string VXEvent = "VXEvent";
        public const string ControlInputEvent = "ControlInputEvent";
        public const string RMEvent = "RMEvent";
        public const string PMEvent = "PMEvent";
        public const string CTEvent = "CTEvent";
        public const string KeyEvent = "KeyEvent";
        public const string VXEvent_Content = "Content";
        public const string VXEvent_Function = "Function";
        public const string VXEvent_Mode = "Mode";
        public const string VXEvent_ControlOutput = "ControlOutput";
        /// <summary>
        /// Data1 to Data4 are four separate constants with nothing to index them by, so code that
        /// picks one by number has to map the number itself.
        /// </summary>
        public const string VXEvent_Data1 = "Data1";
        public const string VXEvent_Data2 = "Data2";
        public const string VXEvent_Data3 = "Data3";
        public const string VXEvent_Data4 = "Data4";
    }

    /// <summary>
    /// Attribute names per element of the settings document.
    /// </summary>
    public static class XAttr
    {
        /// <summary>
        /// Each nested class is named after the element that carries the attributes, so
        /// XAttr.SystemPreset.Name reads as the Name attribute of SystemPreset.
        /// </summary>
        public static class SystemPreset
        {
            public const string Name = "Name";
            public const string AudioStreamPort = "AudioStreamPort";
            public const string UnitControlPort = "UnitControlPort";
            public const string PcToolPort = "PcToolPort";
            public const string MulticastIP = "MulticastIP";
            public const string PcRemoteControlPort = "PcRemoteControlPort";
            public const string AudioPacketSize = "AudioPacketSize";
            public const string ModbusPort = "ModbusPort";
            public const string AudioPacketDelayTime = "AudioPacketDelayTime";
            public const string UnicastAudiotStreamPort = "UnicastAudiotStreamPort";
            public const string DNSServerIPAddress = "DNSServerIPAddress";
            public const string NTPServerAddress = "NTPServerAddress";
        }

        public static class VX3000Unit
        {
            public const string ID = "ID";
            public const string ControlIp = "ControlIp";
            /// <summary>
            /// Same text as XAttr.SystemPreset.MulticastIP; the enclosing class tells which element
            /// is meant.
            /// </summary>
            public const string MulticastIP = "MulticastIP";
            public const string Subnet = "Subnet";
            public const string DefaultGateWay = "DefaultGateWay";
            public const string NetworkAreaID = "NetworkAreaID";
        }

        public static class NetworkUnit
        {
            /// <summary>
            /// Same text as Cst.Model.
            /// </summary>
            public const string Model = "Model";
        }

        public static class NetworkUnitEvent
        {
            public const string VxZone = "VxZone";
        }
    }

    /// <summary>
    /// Names shared by several elements of the settings document.
    /// </summary>
    public static class Cst
    {
        public const string ID = "ID";
        public const string Model = "Model";
        public const string AnalogInput = "AnalogInput";
    }
}

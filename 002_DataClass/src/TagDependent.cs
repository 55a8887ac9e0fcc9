/*
 * Maps tag enum values from the three file kinds to small numbers. Each number is the position of
 * a matching member in a private enum's declaration order. Tags without a mapping give 0xFFFFFFFF.
 * Because the results come from the enums' default numbering, inserting, removing or moving a
 * member changes the number returned for every member after it.
 */
namespace DataClass
{
    internal static class TagDependent
    {
        /// <summary>
        /// Returned for any tag with no case. It is above every position the private enums can
        /// produce.
        /// </summary>
        const uint unknown = 0xffffffff;
        /// <summary>
        /// Declaration order sets each result: t004A is 0, t0035 is 23 and t0004 is 40. No case in
        /// Vxd returns t000A, t000B, t0014, t0015 or t0082. They still take positions 32 to 36, so
        /// t0009 comes out as 37.
        /// </summary>
        enum VxdDependent
        {
            t004A,
            t004B,
            t0049,
            t0048,
            t0047,
            t004F,
            t0050,
            t0051,
            t0052,
            t0053,
            t0054,
            t006C,
            t006D,
            t006E,
            t0074,
            t0084,
            t0075,
            t004D,
            t0039,
            t0038,
            t0046,
            t0045,
            t0036,
            t0035,
            t0087,
            t0088,
            t008B,
            t008A,
            t008C,
            t008D,
            t0086,
            t0089,
            t000A,
            t000B,
            t0014,
            t0015,
            t0082,
            t0009,
            t0097,
            t0005,
            t0004,
        }
        /// <summary>
        /// Declaration order gives t0004 position 0 through t0001 position 4.
        /// </summary>
        enum VxpDependent
        {
            t0004,
            t0006,
            t0008,
            t0002,
            t0001,
        }
        /// <summary>
        /// Declaration order gives t0005 position 0 through t0001 position 4.
        /// </summary>
        enum VxtDependent
        {
            t0005,
            t0004,
            t0003,
            t0002,
            t0001,
        }
        /// <summary>
        /// Each listed VxdTag maps to the private member with the same hex code. For example,
        /// t0009_VX3000Unit returns 37 and t004A_ZonePattern returns 0.
        /// </summary>
        public static uint Vxd(VxdTag tag)
        {
            switch (tag)
            {
                case VxdTag.t004A_ZonePattern: return (uint)VxdDependent.t004A;
                case VxdTag.t004B_Zone: return (uint)VxdDependent.t004B;
                case VxdTag.t0049_SoundOutput: return (uint)VxdDependent.t0049;
                case VxdTag.t0048_Phase: return (uint)VxdDependent.t0048;
                case VxdTag.t0047_EmergencyBroadcastPattern: return (uint)VxdDependent.t0047;
                case VxdTag.t004F_SystemFailure: return (uint)VxdDependent.t004F;
                case VxdTag.t0050_VXUnitFailure: return (uint)VxdDependent.t0050;
                case VxdTag.t0051_RMUnitFailure: return (uint)VxdDependent.t0051;
                case VxdTag.t0052_AmpFailure: return (uint)VxdDependent.t0052;
                case VxdTag.t0053_ZoneFailure: return (uint)VxdDependent.t0053;
                case VxdTag.t0054_ExtFauilure: return (uint)VxdDependent.t0054;
                case VxdTag.t006C_ExtFauilure2: return (uint)VxdDependent.t006C;
                case VxdTag.t006D_ExtFauilure3: return (uint)VxdDependent.t006D;
                case VxdTag.t006E_ExtFauilure4: return (uint)VxdDependent.t006E;
                case VxdTag.t0074_ControlInputFailure: return (uint)VxdDependent.t0074;
                case VxdTag.t0084_IsolateFailure: return (uint)VxdDependent.t0084;
                case VxdTag.t0075_FailureMailNotice: return (uint)VxdDependent.t0075;
                case VxdTag.t004D_FailurePattern: return (uint)VxdDependent.t004D;
                case VxdTag.t0039_VX: return (uint)VxdDependent.t0039;
                case VxdTag.t0038_ControlOutputPattern: return (uint)VxdDependent.t0038;
                case VxdTag.t0046_Phase: return (uint)VxdDependent.t0046;
                case VxdTag.t0045_EmergencySequence: return (uint)VxdDependent.t0045;
                case VxdTag.t0036_VX: return (uint)VxdDependent.t0036;
                case VxdTag.t0035_ZonePattern: return (uint)VxdDependent.t0035;
                case VxdTag.t0087_Volume: return (uint)VxdDependent.t0087;
                case VxdTag.t0088_Key: return (uint)VxdDependent.t0088;
                case VxdTag.t008B_AnalogInput: return (uint)VxdDependent.t008B;
                case VxdTag.t008A_AudioInputForPM: return (uint)VxdDependent.t008A;
                case VxdTag.t008C_ControlInput: return (uint)VxdDependent.t008C;
                case VxdTag.t008D_ControlOutput: return (uint)VxdDependent.t008D;
                case VxdTag.t0086_VX3000CT: return (uint)VxdDependent.t0086;
                case VxdTag.t0089_VX3000PM: return (uint)VxdDependent.t0089;
                case VxdTag.t0009_VX3000Unit: return (uint)VxdDependent.t0009;
                case VxdTag.t0097_NetworkArea: return (uint)VxdDependent.t0097;
                case VxdTag.t0005_Failure: return (uint)VxdDependent.t0005;
                case VxdTag.t0004_SystemPreset: return (uint)VxdDependent.t0004;
            }
            return unknown;
        }

        /// <summary>
        /// Same mapping for VxpTag values. For example, t0002_System returns 3.
        /// </summary>
        public static uint Vxp(VxpTag tag)
        {
            switch (tag)
            {
                case VxpTag.t0004_RelatedSystem: return (uint)VxpDependent.t0004;
                case VxpTag.t0006_RelatedSystem: return (uint)VxpDependent.t0006;
                case VxpTag.t0008_RelatedSystem: return (uint)VxpDependent.t0008;
                case VxpTag.t0002_System: return (uint)VxpDependent.t0002;
                case VxpTag.t0001_SystemPreset: return (uint)VxpDependent.t0001;
            }
            return unknown;
        }
        /// <summary>
        /// Same mapping for VxtTag values. For example, t0001_Vx3000SystemConfig returns 4.
        /// </summary>
        public static uint Vxt(VxtTag tag)
        {
            switch (tag)
            {
                case VxtTag.t0005_HolidayProgramList: return (uint)VxtDependent.t0005;
                case VxtTag.t0004_WeekProgramList: return (uint)VxtDependent.t0004;
                case VxtTag.t0003_DayProgramContent: return (uint)VxtDependent.t0003;
                case VxtTag.t0002_DayProgramList: return (uint)VxtDependent.t0002;
                case VxtTag.t0001_Vx3000SystemConfig: return (uint)VxtDependent.t0001;
            }
            return unknown;
        }
    }
}

/*
 * Links one system to another under a pattern drawn from the Cout range. It has the same shape as
 * the other related-system frames: the base linking runs first, then the frame stores itself in
 * the system frame's aRsCout table for PatternID at index RlSystemID. Validation checks PatternID
 * and RlPatternID against MaxCoutPattern rather than the zone limit. An out-of-range RlPatternID
 * is set back to its default during enumeration.
 */
using System.Collections.Generic;

namespace DataClass.vxp
{
    /// <summary>
    /// 相連区間(縦列)
    /// </summary>
    public class df0006_RelatedSystem : df_RelatedSystem
    {
        protected df0006_RelatedSystem(SettingsBase owner)
            : base(owner)
        { }

        public df0006_RelatedSystem(SettingsBase owner, ushort systemId, ushort patternId, ushort rlsystemId, bool init = false)
            : base(owner, systemId, patternId, rlsystemId, init)
        { }

        public override VxpTag Tag
        {
            get { return VxpTag.t0006_RelatedSystem; }
        }

        public static df0006_RelatedSystem Create(SettingsBase owner, Tag tag, AdditionalInfo p)
        {
            var o = new df0006_RelatedSystem(owner);
            if (!o.Deserialize(tag, p))
            {
                return null;
            }
            return o;
        }

        public override bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (!base.FrameCooperation(frames))
            {
                return false;
            }
            // Key 2 of the frame map holds the system frames. A missing system or a null table
            // from aRsCout skips registration without failing the cooperation step.
            var sys = frames[2]?[df0002_System.GetKey(SystemID)] as df0002_System;
            var rs = sys?.aRsCout(PatternID);
            if (rs != null)
            {
                rs[RlSystemID] = this;
            }
            return true;
        }

        public override IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            // Reports the ID if it is past MaxSystem. It also reports the ID if a frame set is
            // given and has no system frame under that key.
            if (SystemID >= DataConst.MaxSystem || (frames != null && frames[2]?[df0002_System.GetKey(SystemID)] == null))
            {
                yield return string.Format("SystemID:[{0}]", SystemID);
            }
            if (PatternID >= DataConst.MaxCoutPattern)
            {
                yield return string.Format("PatternID:[{0}]", PatternID);
            }
            if (RlSystemID >= DataConst.MaxSystem || (frames != null && frames[2]?[df0002_System.GetKey(RlSystemID)] == null))
            {
                yield return string.Format("RlSystemID:[{0}]", RlSystemID);
            }
        }

        public override IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if (RlPatternID >= DataConst.MaxCoutPattern)
            {
                // The message is built from the old value, and then DefRlPatternID is stored,
                // because the assignment is the later argument. Nothing is changed unless the
                // sequence is enumerated to this point.
                yield return string.Format("RlPatternID:[{0}]->[{1}]", RlPatternID, RlPatternID = DefRlPatternID);
            }
        }
    }
}

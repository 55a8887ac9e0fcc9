/*
 * Turns raw per-terminal ushort values for control inputs and outputs into TerminalType flags,
 * keyed by terminal index, for the unit given as SettingUnit. Each Set call clears its dictionary
 * and rebuilds entries 0 to count-1. A null list, or one shorter than count, counts as off for the
 * missing indexes. A count of zero or less leaves the dictionary empty.
 */
using System.Collections.Generic;
using static MelraRel.UnitStateConst;

namespace MelraRel
{
    /// <summary>
    /// 集合状態等のデータ群
    /// </summary>
    /// <remarks>制御入出力データ</remarks>
    public class TerminalStateData
    {
        public SettingUnit SettingUnit { get; private set; }

        public Dictionary<int, TerminalType> ControlInputTypeList  { get; private set; } = new Dictionary<int, TerminalType>();
        public Dictionary<int, TerminalType> ControlOutputTypeList { get; private set; } = new Dictionary<int, TerminalType>();

        public TerminalStateData(SettingUnit setting)
        {
            this.SettingUnit = setting;
        }
        public void SetCinData(IList<ushort> phyList, IList<ushort> logicList, int count)
        {
            ControlInputTypeList.Clear();
            for (int i = 0; i < count; i++)
            {
                bool phy = false, log = false;
                // Any nonzero value counts as on. For example, a physical list {0, 5} with count 3
                // gives off, on, off.
                if (phyList != null && phyList.Count > i) { phy = phyList[i] != 0; }
                if (logicList != null && logicList.Count > i) { log = logicList[i] != 0; }
                ControlInputTypeList.Add(i, GetState(phy, log));
            }
        }
        public void SetCoutData(IList<ushort> phyList, IList<ushort> logicList, int count)
        {
            ControlOutputTypeList.Clear();
            for (int i = 0; i < count; i++)
            {
                bool phy = false, log = false;
                if (phyList != null && phyList.Count > i) { phy = phyList[i] != 0; }
                if (logicList != null && logicList.Count > i) { log = logicList[i] != 0; }
                ControlOutputTypeList.Add(i, GetState(phy, log));
            }
        }

        /// <summary>
        /// The two flags are combined with OR onto initState. For example, physical on and logical
        /// off gives initState | physicalMake, and both off gives initState alone.
        /// </summary>
        private TerminalType GetState(bool phy, bool logic)
        {
            TerminalType result = TerminalType.initState;
            if (phy) { result |= TerminalType.physicalMake; }
            if (logic) { result |= TerminalType.logicalEnable; }
            return result;
        }
    }

    /// <summary>
    /// 集合状態等のデータ群
    /// </summary>
    /// <remarks>Fault設定データ</remarks>
    public class UnitStateFaultDataBuilder
    {
    }
}

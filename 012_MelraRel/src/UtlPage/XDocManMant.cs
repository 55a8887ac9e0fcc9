/*
 * Keeps a second settings document, the one read back from a unit, apart from the document being
 * edited, as a singleton created on first use. From that document it builds the ordered list of
 * remote connection targets, and it maps amplifier items to setting and status indexes for the
 * maintenance pages.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;
using MelraRel.Remote.Unit;

namespace MelraRel.UtlPage
{
    /// <summary>
    /// メンテナンス用の設定ドキュメント（機器から取得した設定ファイル）
    /// 編集中の設定（XDocMan.Instance）とは別に保持する
    /// </summary>
    public class XDocManMant : XDocMan
    {
        private static XDocManMant inst = null;

        public static new XDocManMant Instance
        {
            // Created on first read and reused afterwards; new hides the base Instance, so
            // XDocMan.Instance still returns the editing document.
            get { if (inst == null) { inst = new XDocManMant(); } return inst; }
        }

        /// <summary>
        /// 取得した設定ファイルを読み込む（編集中の画面・動作モードには反映しない）
        /// </summary>
        public uint Load(string path)
        {
            return Load(path, false, false);
        }

        /// <summary>
        /// 設定ファイルの全VX-3000UnitからID順に接続先を作成
        /// </summary>
        public List<RemoteUnitSetting> CreateRemoteUnitList()
        {
            // 設定ファイル未取得なら空
            return (Xdoc?.XPathSelectElements("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit") ?? XEmpty)
                .OrderBy(e => StringToInt(e.Attribute("ID")?.Value))
                .Select(e => RemoteUnitSetting.createRemoteUnit(e))
                .ToList();
        }

        /// <summary>
        /// 機材状態のアンプ項目（0:amp1～3:amp4）から監視設定のAMP ID（1から）を返す。機種にないアンプは-1
        /// </summary>
        public static int getAmpSettingIndex(int itemType, UnitStateFaultData faultData)
        {
            int ampCount = 0;
            switch (faultData?.SettingUnit?.UnitType)
            {
                case UnitStateConst.eUnitType.eVx3004F: ampCount = 4; break;
                case UnitStateConst.eUnitType.eVx3008F: ampCount = 3; break;
                case UnitStateConst.eUnitType.eVx3016F: ampCount = 2; break;
            }
            // Only the three listed unit types have amplifiers here; any other or a null type
            // leaves ampCount at 0, so every item gives -1. For example, item 2 gives 3 on the
            // four-amplifier type but -1 on the two-amplifier type.
            return (0 <= itemType && itemType < ampCount) ? itemType + 1 : -1;
        }

        /// <summary>
        /// 機材状態のアンプ項目から故障状態一覧（アンプ順）の位置を返す
        /// </summary>
        public static int getAmpStatusIndex(int itemType)
        {
            // Item positions already match the order of the fault list, so the item number is
            // returned unchanged.
            return itemType;
        }
    }
}

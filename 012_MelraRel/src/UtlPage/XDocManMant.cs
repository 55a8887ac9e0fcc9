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
    }
}

/// <summary>
/// 外部不具合オブジェクト
/// </summary>
using System;
using System.Xml.Linq;

namespace DataClass.vxd
{
	/// <summary>
	/// 外部不具合オブジェクトクラス
	/// </summary>
	public class df006C_ExtFauilure2 : df_ExtFauilure
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		protected df006C_ExtFauilure2(SettingsBase owner)
			: base(owner)
		{
			// 処理無し
		}
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="patternId">不具合パターンID</param>
		/// <param name="init">初期化フラグ</param>
		public df006C_ExtFauilure2(SettingsBase owner, UInt16 patternId, Boolean init = false)
			: base(owner, patternId, init)
		{
			// 処理無し
		}
		/// <summary>タグ</summary>
		public override VxdTag Tag { get { return VxdTag.t006C_ExtFauilure2; } }

		/// <summary>
		/// タグ名
		/// </summary>
		protected override XName TagName { get { return "ExtFauilure2"; } }

		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="tag">送信タグデータ</param>
		/// <param name="p">子供作成時の付加情報</param>
		/// <returns>作成したインスタンス</returns>
		public static df006C_ExtFauilure2 Create(SettingsBase owner, Tag tag, AdditionalInfo p)
		{
			// A null result means the tag carried a unit type other than VX or PM.
			df006C_ExtFauilure2 frame = new df006C_ExtFauilure2(owner);
			if (!frame.Deserialize(tag, p))
				return null;
			return frame;
		}
		/// <summary>
		/// インスタンス作成
		/// </summary>
		/// <param name="owner">データ群オーナー</param>
		/// <param name="element">ＸＭＬ要素</param>
		/// <returns>作成したインスタンス</returns>
		public static df006C_ExtFauilure2 Create(SettingsBase owner, XElement element)
		{
			// The element must be named ExtFauilure2 and sit under FailureInput.
			df006C_ExtFauilure2 frame = new df006C_ExtFauilure2(owner);
			if (!frame.FromXml(true, element))
				return null;
			return frame;
		}
		/// <summary>
		/// 他フレーム協調処理
		/// </summary>
		/// <param name="frames">受信データ</param>
		/// <returns>true:成功、false:失敗</returns>
		/// <remarks>正常な受信データが来たときのみ呼ばれます。</remarks>
		public override Boolean FrameCooperation(Map<UInt16, Map<UInt32, DataFrame>> frames)
		{
			if (!base.FrameCooperation(frames)) return false;
			// The frame is stored in the pattern's ExtFauilure2 slot; each subclass fills its own
			// slot.
			df004D_FailurePattern fp = frames[(UInt16)VxdTag.t004D_FailurePattern]?[df004D_FailurePattern.GetKey(PatternID)] as df004D_FailurePattern;
			// If the pattern is absent nothing is linked, and ValidateNG flags the PatternID.
			if (fp != null) fp.ExtFauilure2 = this;
			return true;
		}
	}
}

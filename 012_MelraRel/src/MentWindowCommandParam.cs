namespace MelraRel
{
	/// <summary>
	/// メンテナンスウィンドウに渡される呼び出し情報を定義する列挙型
	/// </summary>
	public enum MentWindowCommandParam
	{
		/// <summary>
		/// Values are implicit from 0, so inserting a member shifts all later values.
		/// </summary>
		Basic,				//基本情報
		HistoryListFile,	//履歴情報
		SendMailLog,		//メール送信ログ
		OnLineHistory,		//オンライン履歴
		ConfigStatus,		//コンフィグ状態
		StreamStatus,		//ストリーム状態
		ContactStatus,		//接点状態
		ImpInit,			//IMP設定
		ImpEdit,			//IMP編集
		AncSetting,			//ANC設定
		AncReference		//ANC参照
	}
}

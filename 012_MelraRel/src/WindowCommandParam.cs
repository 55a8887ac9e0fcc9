namespace MelraRel
{
	/// <summary>
	/// セッティングウィンドウに渡される呼び出し情報を定義する列挙型
	/// </summary>
	public enum WindowCommandParam
	{
		basicSetting,		//基本情報
		systemCombination,	//システム組合せ
		configSetting,		//個別設定CONFIG
		ampSetting,			//個別設定アンプ VMX
		stbAmpSetting,		//STBアンプ設定
		systemSetting,		//シスコンメモリ設定
		svSetting,			//SV設定
		evRegist,			//緊急放送登録
		prioritySetting,	//プライオリティ
		patternSetting,		//自動放送パターン
		eventSetting,		//イベント管理
		soundAdjSetting,	//音質調整設定
        svMailSetting,      //多言語ルーティング設定
        timerSetting,       //一斉送出時刻合わせ
        /// <summary>
        /// mismatchWindow takes implicit value 14, after timerSetting at 13.
        /// </summary>
        mismatchWindow
	}

    public enum eSelectedLanguage
    {
        Other,
        English,
        Deutsch,
        Francais,
        /// <summary>
        /// Japan is pinned to 4, which the implicit sequence already gives; inserting a member
        /// before it would duplicate 4.
        /// </summary>
        Japan = 4,
    }

    public enum eVxUnitModel
    {
        eVx3004F,
        eVx3008F,
        eVx3016F,
        /// <summary>
        /// eUnknown takes implicit value 3, after the three known models.
        /// </summary>
        eUnknown
    }
}

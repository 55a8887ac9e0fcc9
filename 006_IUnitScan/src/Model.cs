namespace IUnitScan
{
    #region enum
    /// <summary>
    /// ユニットスキャン処理結果
    /// </summary>
    public enum UnitScanResult
    {
        OK,                 // 成功
        WriteDisable,       // 書き込み不許可
        InvalidIPAddr,      // IPアドレス異常
        InvalidGatewayAddr, // ゲートウェイアドレス異常
        /// <summary>
        /// Despite its name, this value reports a primary or secondary DNS server error, not a
        /// gateway error.
        /// </summary>
        InvalidGateway,     // プライマリ・セカンダリDNSサーバー異常
        CtrlForbidden,      // 制御不許可
        /// <summary>
        /// Catch-all for any failure not covered above.
        /// </summary>
        Unknown,            // その他エラー
        Success,            // 成功
        DHCPAddress,        // DHCPアドレス
        Duplication,        // アドレス重複
        InvalidArgument,    // 引数異常
        NoAnswer,           // 応答なし
        Error,              // エラー
        AnmatchPassword,    // パスワード不一致
        UnmatchAdmininstrator, // 管理者不一致
        UnmatchGeneral,     // 一般ユーザー不一致
        UnmatchPassword,    // パスワード不一致（リセット）
    }

    /// <summary>
    /// ユニットスキャンコマンド
    /// </summary>
    public enum CtrlCommand
    {
        Reset,
        TestStart,
        TestStop,
        OperationChange,
        Blink,
    }
    #endregion
}

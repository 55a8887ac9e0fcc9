namespace MelraRel.Remote.Control
{
	/// <summary>
	/// 音質調整配信の結果コードを表す列挙型
	/// </summary>
	public enum RemoteControlSoundQualityResult
	{
		/// <summary>
		/// 成功
		/// </summary>
		Succeeded = 0,

		/// <summary>
		/// 失敗
		/// </summary>
		Failed,

		/// <summary>
		/// 取消
		/// </summary>
		Canceled
	}
}

namespace MelraRel
{
	/// <summary>
	/// Sv, Sp 等の呼び出し部分からSiteRcaチェックの処理を切り離したために処理の同期が失われ、
	/// メッセージボックスが重複して表示されるようになったので、同期する
	/// </summary>
	public enum SyncSignature
	{
		// Sv, Sp
		SvSpeaker = 0
	}

	public interface SyncManager
	{
		/// <summary>
		/// sig tells callers apart; SvSpeaker (0) is the only signature defined.
		/// </summary>
		void Sync(SyncSignature sig, object param);
		event System.Action<SyncSignature, object> SyncHandler_;
	}
}

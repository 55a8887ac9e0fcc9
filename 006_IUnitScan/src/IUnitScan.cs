using System;
using System.Net;


namespace IUnitScan
{
    /// <summary>
    /// ユニットスキャンインタフェース
    /// </summary>
    public interface IUnitScan
    {
        /// <summary>
        /// コールバックを登録する
        /// </summary>
        /// <param name="imple">IUnitScanCallbackの実装クラスのインスタンス</param>
        void RegisterCallback(Object imple);

        /// <summary>
        /// ユニットの検索を行う
        /// </summary>
        void Search();

        /// <summary>
        /// ユニットにパラメータを書き込む
        /// </summary>
        /// <param name="unitInfo">書き込むユニットの情報</param>
        void Write(IScannedUnitInfo unitInfo);

        /// <summary>
        /// ユニットにコマンドを送る
        /// </summary>
        /// <param name="unitInfo">対象ユニットの情報</param>
        /// <param name="command">送るコマンド</param>
        void CtrlReq(IScannedUnitInfo unitInfo, CtrlCommand command);
    }

    /// <summary>
    /// ユニットスキャンのコールバックインタフェース
    /// </summary>
    public interface IUnitScanCallback
    {
        /// <summary>
        /// スキャン結果が呼ばれると呼ばれる
        /// </summary>
        /// <param name="unitInfo">スキャン結果の接続情報</param>
        /// <param name="sender">送り主</param>
        void NotifyReport(IScannedUnitInfo unitInfo, Object sender);

        /// <summary>
        /// ユニットスキャン書き込みレスポンスが呼ばれると呼ばれる
        /// </summary>
        /// <param name="unitInfo">対象ユニットの接続情報</param>
        /// <param name="result">監視収録ユニットでの処理結果</param>
        /// <param name="sender">送り主</param>
        void NotifyWriteAck(IScannedUnitInfo unitInfo, UnitScanResult result, Object sender);

        /// <summary>
        /// ユニットスキャン操作レスポンス受信時に呼ばれる
        /// </summary>
        /// <param name="unitInfo">対象ユニットの接続情報</param>
        /// <param name="command">対象ユニットが行った操作</param>
        /// <param name="result">監視収録ユニットでの処理結果</param>
        /// <param name="sender">送り主</param>
        void NotifyCtrlAck(IScannedUnitInfo unitInfo, CtrlCommand command, UnitScanResult result, Object sender);
    }

    /// <summary>
    /// ユニットスキャンプロトコルインタフェース
    /// ActiveUPD側のプロトコルを扱う
    /// </summary>
    public interface IUnitScanProtocol
    {
        /// <summary>
        /// コールバックを登録する
        /// </summary>
        /// <param name="imple">IUnitScanCallbackの実装クラスのインスタンス</param>
        void RegisterCallback(Object imple);

        /// <summary>
        /// ユニットスキャンリクエストのフォーマット
        /// ユニットスキャン結果（コールバック）で通知されるIPアドレスごと取得している
        /// システムサービス側でブロードキャスト送信
        /// IPアドレスから[NICのIPv4アドレス]を取得し、プロトコル内でIPv4アドレスに変換して利用する
        /// </summary>
        /// <param name="ipNICLocal">[NICのIPv4アドレス]</param>
        /// <returns>SendDataを返す</returns>
        SendData Search(byte[] ipNICLocal);

        /// <summary>
        /// ユニットスキャン結果のフォーマット
        /// ユニットスキャンの対象ユニットで、後述の従属アプリを利用している場合は、
        /// アプリが対象ユニットの接続情報（IPアドレスなど）が欲しいときに、アプリから使う
        /// 従属アプリが対象ユニットに送る前に、一度自身の上位デバイスに送信する
        /// InfoDriverからブロードキャストで送信される
        /// （必要に応じてそれ以外のタイミングでも送信する）
        /// </summary>
        /// <param name="ipNICLocal">[NICのIPv4アドレス]</param>
        /// <param name="unitInfo">送信先の[ユニットスキャン結果]</param>
        /// <returns></returns>
        SendData PostReport(byte[] ipNICLocal, IScannedUnitInfo unitInfo);

        /// <summary>
        /// ユニットスキャン書き込みリクエストのフォーマット
        /// プロトコル内でIPv4アドレスに変換して利用する
        /// </summary>
        /// <param name="ipNICLocal">[NICのIPv4アドレス]</param>
        /// <param name="unitInfo">送信先の[ユニットスキャン結果]</param>
        SendData Write(byte[] ipNICLocal, IScannedUnitInfo unitInfo);

        /// <summary>
        /// ユニットスキャン操作リクエストのフォーマット
        /// プロトコル内でIPv4アドレスに変換して利用する
        /// </summary>
        /// <param name="ipNICLocal">[NICのIPv4アドレス]</param>
        /// <param name="unitInfo">送信先の[ユニットスキャン結果]</param>
        /// <param name="command">[ユニットスキャンコマンド]</param>
        SendData CtrlReq(byte[] ipNICLocal, IScannedUnitInfo unitInfo, CtrlCommand command);

        /// <summary>
        /// ユニットスキャンプロトコルに対応するレスポンスを受信した時にアプリ側から呼ばされ
        /// コールバックに登録されたメンバー関数に状況通知をする
        /// システムサービス側で、UDPデータを受け取る
        /// </summary>
        /// <param name="receiveData">受信したデータ</param>
        void AnalyzeMessage(Byte[] receiveData);
    }

    /// <summary>
    /// ユニットスキャンサービスのインタフェース
    /// </summary>
    public interface IUnitScanService
    {
        /// <summary>
        /// IPアドレス
        /// ファクトリの生成オブジェクト
        /// </summary>
        IPAddress _ipAddress { get; }

        /// <summary>
        /// コールバックを登録する
        /// </summary>
        /// <param name="imple">IUnitScanCallbackの実装クラスのインスタンス</param>
        void RegisterCallback(Object imple);

        /// <summary>
        /// コールバックの登録を解除する
        /// </summary>
        /// <param name="imple">IUnitScanCallbackの実装クラスのインスタンス</param>
        void ReleaseCallback(Object imple);

        /// <summary>
        /// スキャンリクエストを送信して検索
        /// </summary>
        void Search();

        /// <summary>
        /// 指定した回数だけ指定した間隔でスキャンリクエストを送信する
        /// </summary>
        /// <param name="count">回数</param>
        ///  <param name="interval">インターバル[秒]</param>
        void Search(UInt32 count, double interval);

        /// <summary>
        /// 指定したユニット情報で書き込みを行う
        /// </summary>
        /// <param name="unitInfo">書き込むユニット情報</param>
        void Write(IScannedUnitInfo unitInfo);

        /// <summary>
        /// 指定したコマンドで操作を行う要求をユニットに送る
        /// </summary>
        /// <param name="unitInfo">コマンドを送るユニット情報</param>
        /// <param name="command">ユニットへのコマンド</param>
        void CtrlReq(IScannedUnitInfo unitInfo, CtrlCommand command);
    }
}

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// ゾーンユニットインタフェース
    /// </summary>
    public interface IZoneUnit
    {
        /// <summary>
        /// ユニット機種名
        /// </summary>
        string Model { get; }

        /// <summary>
        /// 個別アッテネータ状態
        /// </summary>
        bool ABasIndividual { get; }
    }
}

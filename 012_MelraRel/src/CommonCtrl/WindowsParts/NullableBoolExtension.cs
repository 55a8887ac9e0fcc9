namespace MelraRel.CommonCtrl.WindowsParts
{
    /// <summary>
    /// bool? の判定
    /// </summary>
    public static class NullableBoolExtension
    {
        /// <summary>
        /// trueでない(false または null)
        /// </summary>
        public static bool IsNotTrue(this bool? value)
        {
            return value != true;
        }
    }
}

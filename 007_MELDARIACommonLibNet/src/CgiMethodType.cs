namespace MELDARIA.CommonLib.Net
{
    /// <summary>
    /// CGIメソッドの種類
    /// </summary>
    public enum CgiMethodType
    {
        /// <summary>
        /// Selects the HTTP request method.
        /// </summary>
        GET,
        POST
    }
}

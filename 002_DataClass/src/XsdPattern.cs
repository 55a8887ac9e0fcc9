namespace DataClass
{
    /// <summary>
    /// Limits of the value patterns the settings document allows (unsigned short: 0 to 65535).
    /// </summary>
    public static class XsdPattern
    {
        public const ushort MaxUnsigendShortValue = ushort.MaxValue;
    }
}

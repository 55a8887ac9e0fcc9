// What the history record builders (UtlPage/data/HistoryDataBuilder*.cs) need, for running them on Linux. Test-only.
// The AppConst limits they read: 012's AppConst also holds WPF brushes (which do not load here) and needs
// XDocMan. Values as in 012's AppConst.
namespace MelraRel
{
    public static class AppConst
    {
        public static readonly int VXUnitMax = 40;
        public static readonly int RmMax = 7 - 0 + 1;
        public static readonly int CtMax = DataClass.DataConst.MaxCt;
        public static readonly int ImCount = 7 - 6 + 1;
        public static readonly int ZoneMax = 15 - 0 + 1;
        public static readonly int FailurePatternMax = 1024;
        public static readonly int MailRecipientIDRangeStart = 0;
        public static readonly int MailRecipientIDRangeEnd = 40 - 1;
    }
}

// HistoryDataBuilder.OperationRmRemoteProtocol.cs has 'using System.Windows.Controls;' (WPF, not referenced here).
namespace System.Windows.Controls
{
}

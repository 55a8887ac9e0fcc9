// What the wizard's unit/RM data need, for running it on Linux. Test-only.
// 012's AppConst also holds WPF brushes (which do not load here) and needs XDocMan; DefaultElement needs
// AppConst. Only the name builders the data classes call, giving plain names.
namespace MelraRel
{
    public static class AppConst
    {
        public static string FormattedTitle(string title, object id)
        {
            return $"{title}({id})";
        }

        public static string ToKeyNoName(string key, bool title, DataClass.Language lng = DataClass.Language.Default)
        {
            return key;
        }
    }

    public static class DefaultElement
    {
        public enum eNames
        {
            eRmName,
            eAudioInput,
            eAudioOutput,
            eAudioOutputAB,
            eControlInput,
            eControlOutput,
        }

        public static string GetNameV(eNames e, int id, object unitId = null)
        {
            return $"{e} {unitId}-{id}";
        }
    }
}

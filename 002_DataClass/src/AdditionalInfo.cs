/*
 * Carries a settings file's path, its detected file version and an optional key/value map from one
 * load or save step to the next. ToString turns all three into a one-line log entry.
 */
using System.Linq;

namespace DataClass
{
    public class AdditionalInfo
    {
        public Map<string, object> Tag;

        public VXVersion Version = (VXVersion)0u;
        public string Path = string.Empty;
        public AdditionalInfo(string path)
        {
            Path = path;
        }
        public override string ToString()
        {
            string str = $"Version={Utility.ToBytesSplit((uint)Version)}, Path={Path}";
            if (Tag?.Count > 0)
            {
                str += $", {Tag.Select(x => x.Key + ":" + x.Value).Aggregate("Tag=", (x, y) => x + y + ",")}";
            }
            return str;
        }
    }
}

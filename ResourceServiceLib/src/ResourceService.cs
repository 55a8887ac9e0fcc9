/*
 * Exposes the generated string resources through one shared instance that bindings can read, and
 * switches the display culture on demand. ChangeCulture sets the resources' Culture and then
 * raises PropertyChanged for Resources, which makes bindings through that path read every string
 * again. GetString reads a single string in the current culture.
 */
using System.ComponentModel;
using System.Globalization;

namespace ResourceServiceLib
{
    /// <summary>
    /// 多言語対応のリソース提供サービス
    /// 言語切替時に PropertyChanged("Resources") を通知し、バインディング先の文字列を更新させる
    /// </summary>
    public class ResourceService : INotifyPropertyChanged
    {
        /// <summary>
        /// Created once when the class is first used; Current always returns this instance.
        /// </summary>
        private static readonly ResourceService current_ = new ResourceService();
        private readonly Properties.Resources resources_ = new Properties.Resources();

        /// <summary>唯一のインスタンス</summary>
        public static ResourceService Current
        {
            get { return current_; }
        }

        /// <summary>バインディング用のリソース ("Resources.名前" で参照)</summary>
        public Properties.Resources Resources
        {
            get { return resources_; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 現在のカルチャでの名前の文字列を返す
        /// </summary>
        public static string GetString(string name)
        {
            // When Culture is null, ResourceManager falls back to the thread's current UI culture.
            return Properties.Resources.ResourceManager.GetString(name, Properties.Resources.Culture);
        }

        /// <summary>
        /// 言語を切り替えて変更を通知する
        /// </summary>
        public void ChangeCulture(string name)
        {
            // GetCultureInfo throws CultureNotFoundException for an unknown name, which leaves
            // Culture unchanged and raises no notification.
            Properties.Resources.Culture = CultureInfo.GetCultureInfo(name);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Resources"));
        }
    }
}

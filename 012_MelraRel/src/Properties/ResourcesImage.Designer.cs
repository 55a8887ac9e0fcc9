namespace MelraRel.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder というクラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ResourcesImage {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ResourcesImage() {
        }
        
        /// <summary>
        ///   このクラスで使用されるキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MelraRel.Properties.ResourcesImage", typeof(ResourcesImage).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての検索リソースの
        ///   現在のスレッドの CurrentUICulture プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   System.Drawing.Icon .
        /// </summary>
        public static System.Drawing.Icon logo {
            get {
                object obj = ResourceManager.GetObject("logo", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap RM_500B {
            get {
                object obj = ResourceManager.GetObject("RM_500B", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap RM_500W {
            get {
                object obj = ResourceManager.GetObject("RM_500W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3000CT {
            get {
                object obj = ResourceManager.GetObject("VX_3000CT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3000IM {
            get {
                object obj = ResourceManager.GetObject("VX_3000IM", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3000list {
            get {
                object obj = ResourceManager.GetObject("VX_3000list", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3000list_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_3000list_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3000list_leaf {
            get {
                object obj = ResourceManager.GetObject("VX_3000list_leaf", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3000list_root {
            get {
                object obj = ResourceManager.GetObject("VX_3000list_root", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3000PM {
            get {
                object obj = ResourceManager.GetObject("VX_3000PM", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3004 {
            get {
                object obj = ResourceManager.GetObject("VX_3004", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3008 {
            get {
                object obj = ResourceManager.GetObject("VX_3008", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_300IS {
            get {
                object obj = ResourceManager.GetObject("VX_300IS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_300LO {
            get {
                object obj = ResourceManager.GetObject("VX_300LO", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_3016 {
            get {
                object obj = ResourceManager.GetObject("VX_3016", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP120W {
            get {
                object obj = ResourceManager.GetObject("VX_AMP120W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP120W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_AMP120W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP150W {
            get {
                object obj = ResourceManager.GetObject("VX_AMP150W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP150W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_AMP150W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP240W {
            get {
                object obj = ResourceManager.GetObject("VX_AMP240W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP240W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_AMP240W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP300W {
            get {
                object obj = ResourceManager.GetObject("VX_AMP300W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP300W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_AMP300W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP360W {
            get {
                object obj = ResourceManager.GetObject("VX_AMP360W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP360W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_AMP360W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP500W {
            get {
                object obj = ResourceManager.GetObject("VX_AMP500W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_AMP500W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_AMP500W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_CD {
            get {
                object obj = ResourceManager.GetObject("VX_CD", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_EOL_300SV {
            get {
                object obj = ResourceManager.GetObject("VX_EOL_300SV", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_EOL_SX200EL {
            get {
                object obj = ResourceManager.GetObject("VX_EOL_SX200EL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_MIC {
            get {
                object obj = ResourceManager.GetObject("VX_MIC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_NX_100 {
            get {
                object obj = ResourceManager.GetObject("VX_NX_100", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_RM_200SF {
            get {
                object obj = ResourceManager.GetObject("VX_RM_200SF", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_RM_300X {
            get {
                object obj = ResourceManager.GetObject("VX_RM_300X", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP120W {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP120W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP120W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP120W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP150W {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP150W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP150W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP150W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP240W {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP240W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP240W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP240W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP300W {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP300W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP300W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP300W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP360W {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP360W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP360W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP360W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP500W {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP500W", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SBYAMP500W_disabled {
            get {
                object obj = ResourceManager.GetObject("VX_SBYAMP500W_disabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SENSOR_MIC {
            get {
                object obj = ResourceManager.GetObject("VX_SENSOR_MIC", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap VX_SPEAKER {
            get {
                object obj = ResourceManager.GetObject("VX_SPEAKER", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap Warning_yellow_7231_16x16 {
            get {
                object obj = ResourceManager.GetObject("Warning_yellow_7231_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   System.Drawing.Bitmap に型指定されたローカライズされたリソースを検索します。
        /// </summary>
        public static System.Drawing.Bitmap warning_yellow_7231_32x32 {
            get {
                object obj = ResourceManager.GetObject("warning_yellow_7231_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

namespace DorreNix.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DorreNix.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_000_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_000_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   config.ecixml が見つかりません。処理を終了します。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_000_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_000_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_001_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_001_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   config.ecixml の読み取り時にエラーが発生しました。処理を終了します。エラー：{0} という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_001_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_001_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_002_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_002_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エンバーコードの値の読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_002_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_002_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_003_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_003_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   UNIT の読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_003_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_003_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_004_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_004_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DAEMONの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_004_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_004_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_005_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_005_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RTEdgeの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_005_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_005_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_006_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_006_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TagListの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_006_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_006_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_007_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_007_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TagLimitTableの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_007_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_007_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_008_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_008_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TagLimitPairの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_008_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_008_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_009_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_009_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DatasetListの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_009_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_009_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_010_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_010_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   バージョンのチェックでConfig情報の取得ができませんでした。ファイルの形式を確認して下さい。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_010_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_010_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_011_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_011_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TagRefsの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_011_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_011_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_012_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_012_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TagRefsINの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_012_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_012_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_013_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_013_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   TagRefsOUTの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_013_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_013_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_014_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_014_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DatasetTagRefsの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_014_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_014_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_015_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_015_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   EgBoxの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_015_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_015_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_016_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_016_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CollectorListの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_016_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_016_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_017_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_017_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Collectorsの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_017_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_017_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_018_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_018_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CollectorRefsの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_018_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_018_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_019_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_019_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   MailBoxesの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_019_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_019_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_020_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_020_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ServiceListの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_020_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_020_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   error という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_021_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_021_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Servicesの読み取りに失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_021_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_021_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   未保存ファイルがファイル保存エラーによりファイルが消失しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_ERROR_022_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_ERROR_022_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   info という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_INFO_000_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_INFO_000_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Add Service。に失敗しました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_INFO_000_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_INFO_000_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   info という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_INFO_001_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_INFO_001_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   情報ファイルが見つかりません。処理を終了します。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_INFO_001_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_INFO_001_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   info という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_INFO_002_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_INFO_002_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   情報ファイル登録辞書：{0} という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_INFO_002_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_INFO_002_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_000_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_000_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   保存しますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_000_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_000_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_002_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_002_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   保存後にこの操作を行いますが，よろしいですか ( {0} ) ? という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_002_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_002_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_003_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_003_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   約10秒かかる処理かもしれません。続けますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_003_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_003_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_004_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_004_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定フォルダに存在しないファイルは作成されません。
        ///
        ///作成しますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_004_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_004_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_005_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_005_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   置き換えますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_005_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_005_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_006_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_006_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   削除しますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_006_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_006_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_007_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_007_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   値が変更されました。
        ///保存しますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_007_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_007_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_008_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_008_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   保存しますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_008_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_008_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   warn という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_009_CAPTION {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_009_CAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ConfigとEdgeの整合性に関わる警告です。
        ///続けますか？ という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_009_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_009_MSGTEXT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   超過データが発見されました。
        ///超過したデータは表示されず，保存時に削除されます。
        ///相対パスではないデータが発見されました。 という型のローカライズされた文字列を検索します。
        /// </summary>
        internal static string MSGBOX_WARN_010_MSGTEXT {
            get {
                return ResourceManager.GetString("MSGBOX_WARN_010_MSGTEXT", resourceCulture);
            }
        }
    }
}

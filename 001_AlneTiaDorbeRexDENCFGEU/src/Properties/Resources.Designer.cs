namespace AlneTia.DorbeRex.DENCFGEU.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションを指定して
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直します。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlneTia.DorbeRex.DENCFGEU.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   厳密に型指定されたこのリソース クラスを使用して、すべての資源検索に関して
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
        ///   DenSoundEditor に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ApplicationConstName {
            get {
                return ResourceManager.GetString("ApplicationConstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   aplist.xml に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ConfigFileName {
            get {
                return ResourceManager.GetString("ConfigFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   KDS_icon20px に類似した System.Drawing.Bitmap 型のローカライズされたリソースを検索します。
        /// </summary>
        internal static System.Drawing.Bitmap DenNoSin_Icon {
            get {
                object obj = ResourceManager.GetObject("DenNoSin_Icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   中断 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strAbort {
            get {
                return ResourceManager.GetString("strAbort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DENCFGEU に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strAppTitle {
            get {
                return ResourceManager.GetString("strAppTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定を登録しますか? に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strCall {
            get {
                return ResourceManager.GetString("strCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   登録確認 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strCallHelp {
            get {
                return ResourceManager.GetString("strCallHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   入力値の登録 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strCallTitle {
            get {
                return ResourceManager.GetString("strCallTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   はい に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strCaption {
            get {
                return ResourceManager.GetString("strCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   指定されたファイルが存在しません
        ///ファイル名: {0} に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrCFGSPNoFile {
            get {
                return ResourceManager.GetString("strErrCFGSPNoFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定サービスが起動されていません。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrCFGSPNotStart {
            get {
                return ResourceManager.GetString("strErrCFGSPNotStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   エラー に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrHelp {
            get {
                return ResourceManager.GetString("strErrHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定項目が存在しません。
        ///DENCFGEUを終了します。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrNoSettings {
            get {
                return ResourceManager.GetString("strErrNoSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アプリケーションの起動に失敗しました。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrNotStart {
            get {
                return ResourceManager.GetString("strErrNotStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定項目の読込に失敗したため、画面表示を中止しました。
        ///DENCFGEUを終了します。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrReadSetting {
            get {
                return ResourceManager.GetString("strErrReadSetting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   音声システムが起動されていません。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrSysAPNotStart {
            get {
                return ResourceManager.GetString("strErrSysAPNotStart", resourceCulture);
            }
        }
        
        internal static string strErrTitle {
            get {
                return ResourceManager.GetString("strErrTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定を終了しますか? に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strExitConfirm {
            get {
                return ResourceManager.GetString("strExitConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   終了確認 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strExitConfirmHelp {
            get {
                return ResourceManager.GetString("strExitConfirmHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   アプリケーションの終了 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strExitConfirmTitle {
            get {
                return ResourceManager.GetString("strExitConfirmTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定を保存しました。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoCall {
            get {
                return ResourceManager.GetString("strInfoCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ｌｒｄｉ にお知らせ ｺｳｼﾝ ｶﾞ開始されました に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strReadSampleText {
            get {
                return ResourceManager.GetString("strReadSampleText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   再起動時に変更内容が有効となります。
        ///設定を行っているサーバは後に再起動してください。 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strRebootErr {
            get {
                return ResourceManager.GetString("strRebootErr", resourceCulture);
            }
        }
    }
}

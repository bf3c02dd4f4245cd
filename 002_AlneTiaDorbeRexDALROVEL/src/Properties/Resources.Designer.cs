namespace AlneTia.DorbeRex.DALROVEL.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラスです。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder により StronglyTypedResourceBuilder
    // クラスを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AlneTia.DorbeRex.DALROVEL.Properties.Resources", typeof(Resources).Assembly);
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
        ///   定数 で、RCの二重起動防止で使用する該当STLが起動されているかをチェックする際に使用 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string ApplicationConstName {
            get {
                return ResourceManager.GetString("ApplicationConstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   中止 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strAbort {
            get {
                return ResourceManager.GetString("strAbort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リモコン に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strAppTitle {
            get {
                return ResourceManager.GetString("strAppTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   呼出 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strCall {
            get {
                return ResourceManager.GetString("strCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   呼出モデムを起動に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strCallHelp {
            get {
                return ResourceManager.GetString("strCallHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DENプログラムでエラーが発生しました。
        ///続行できません。に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrFatalDescription {
            get {
                return ResourceManager.GetString("strErrFatalDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   DBV_ERRに類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrHelp {
            get {
                return ResourceManager.GetString("strErrHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   設定ファイルの読込みに失敗しました。
        ///処理を中止します に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrNoSettings {
            get {
                return ResourceManager.GetString("strErrNoSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   RemSetが起動されていません。
        ///RemSetを起動してください に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrNotStart {
            get {
                return ResourceManager.GetString("strErrNotStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   システム関係のエンジニアリング操作を起動させません に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strErrSysAPNotStart {
            get {
                return ResourceManager.GetString("strErrSysAPNotStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リモコンを終了して、ユーザー管理を開始します に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strExitConfirm {
            get {
                return ResourceManager.GetString("strExitConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   ユーザー管理はデンソル学生給与が自動で起動します に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strExitConfirmHelp {
            get {
                return ResourceManager.GetString("strExitConfirmHelp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   呼出 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoCall {
            get {
                return ResourceManager.GetString("strInfoCall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   閉じる に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoFormClose {
            get {
                return ResourceManager.GetString("strInfoFormClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   開く に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoFormLoad {
            get {
                return ResourceManager.GetString("strInfoFormLoad", resourceCulture);
            }
        }
        
        /// <summary>
        ///   リモコン操作 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoGetCommand {
            get {
                return ResourceManager.GetString("strInfoGetCommand", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メニュー名称を更新可能 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoMenuNameUpdate {
            get {
                return ResourceManager.GetString("strInfoMenuNameUpdate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メニュー名称の重複チェック に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoMMDuplication {
            get {
                return ResourceManager.GetString("strInfoMMDuplication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   起動できるMMの上限数チェック
        ///pm_I2PolicyInf.MENU_NO() に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoMMOver {
            get {
                return ResourceManager.GetString("strInfoMMOver", resourceCulture);
            }
        }
        
        /// <summary>
        ///   メニュー情報登録 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoMMRegist {
            get {
                return ResourceManager.GetString("strInfoMMRegist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Shell実行 に類似したローカライズされた文字列を検索します。
        /// </summary>
        internal static string strInfoUpdateSystemSetting {
            get {
                return ResourceManager.GetString("strInfoUpdateSystemSetting", resourceCulture);
            }
        }
    }
}

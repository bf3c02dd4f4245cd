namespace AlneTia.DorbeRex.DENCFGEU.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DENNOSIN.XML")]
        public string SettingFile {
            get {
                return ((string)(this["SettingFile"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DENCFGEU.XML")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string LocalSettingFile {
            get {
                return ((string)(this["LocalSettingFile"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DENCFGSP.EXE")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DENCFGSP {
            get {
                return ((string)(this["DENCFGSP"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DenSoundCtl.ini")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string SoundSettingFile {
            get {
                return ((string)(this["SoundSettingFile"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DENEND.BAT")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string DENEND {
            get {
                return ((string)(this["DENEND"]));
            }
        }
    }
}

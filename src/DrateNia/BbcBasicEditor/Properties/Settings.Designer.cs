namespace DrateNia.BbcBasicEditor.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "9.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Courier New")]
        public string FontFamily {
            get {
                return ((string)(this["FontFamily"]));
            }
            set {
                this["FontFamily"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("8")]
        public float FontSize {
            get {
                return ((float)(this["FontSize"]));
            }
            set {
                this["FontSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Regular")]
        public global::System.Drawing.FontStyle FontStyle {
            get {
                return ((global::System.Drawing.FontStyle)(this["FontStyle"]));
            }
            set {
                this["FontStyle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool WordWrap {
            get {
                return ((bool)(this["WordWrap"]));
            }
            set {
                this["WordWrap"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("600, 400")]
        public global::System.Drawing.Size LayoutSize {
            get {
                return ((global::System.Drawing.Size)(this["LayoutSize"]));
            }
            set {
                this["LayoutSize"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("-1000, -1000")]
        public global::System.Drawing.Point LayoutPosition {
            get {
                return ((global::System.Drawing.Point)(this["LayoutPosition"]));
            }
            set {
                this["LayoutPosition"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("All Supported Files|*.8xp;*.8xv;*.bbc;*.txt|TI-83+ BBC BASIC Programs (*.8xp)|" +
            "*.8xp|TI-83+ BBC BASIC AppVars (*.8xv)|*.8xv|BBC BASIC Files (*.bbc)|*.bbc|Text" +
            " Files (*.txt)|*.txt|All Files|*.*")]
        public string DialogOpenFilter {
            get {
                return ((string)(this["DialogOpenFilter"]));
            }
            set {
                this["DialogOpenFilter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("div.code { font-size: 8.25pt; font-family: consolas, \"courier new\", monospace" +
            "; white-space: nowrap; } span.line-number { color: blue; } span.keyword { color:" +
            " darkorange ; } span.keyword.special { color: red; } span.string { color: magent" +
            "a; } span.star-command { color: purple; } span.comment { color: darkgreen; } div" +
            ".line:hover { background-color: #EEE; }")]
        public string ExportHtmlStyle {
            get {
                return ((string)(this["ExportHtmlStyle"]));
            }
            set {
                this["ExportHtmlStyle"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TI-83+ BBC BASIC Program (*.8xp)|*.8xp|TI-83+ BBC BASIC AppVar (*.8xv)|*.8xv|BBC " +
            "BASIC Program (*.bbc)|*.bbc|Text File (*.txt)|*.txt")]
        public string DialogSaveFilter {
            get {
                return ((string)(this["DialogSaveFilter"]));
            }
            set {
                this["DialogSaveFilter"] = value;
            }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("../BBC BASIC.chm")]
        public string HelpFile {
            get {
                return ((string)(this["HelpFile"]));
            }
            set {
                this["HelpFile"] = value;
            }
        }
    }
}

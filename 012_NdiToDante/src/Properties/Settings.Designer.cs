namespace NdiToDante.Properties {
    
    
    /// <summary>
    ///   Strongly-typed application settings class.Provides members that enable using application settings
    /// in a strongly-typed fashion within the code.
    /// To enable an IntelliSense experience for your own settings, modify the .settings file and check the
    /// option "Generate a strongly typed class for your application settings."
    /// This allows you to access your applications settings with intellisense support, and no dependency
    /// on specific applications settings providers or their classes, such as System.Configuration.LocalFileSettingsProvider.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.6.0.0")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Security", "CA2153:AvoidHandlingCorruptedStateExceptions")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}

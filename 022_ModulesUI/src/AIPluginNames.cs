// The AI plugin types go by two names in this module: each name below is the same type as the one it names.
global using VizAIPlugin = Modules.UI.GalvavikAIPlugin;
global using GalvavikAIPluginChecker = Modules.UI.VizAIPluginChecker;
global using GalvavikAIPluginName = Modules.UI.VizAIPluginName;
global using GalvavikAIFeatureAffected = Modules.UI.VizAIFeatureAffected;

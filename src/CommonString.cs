/*
 * Resolves and caches the folder paths and names the import code needs: the application name, a
 * temporary import folder, config, image and template folders, and a localized property caption.
 * Most paths come from JsonConfig.jsonbase helpers. JsonDirectory, JsonConfigDirectory and
 * ImagesDirectory pass AppName, so reading them also resolves AppName. Cached values live in
 * static fields that are filled on the first get, and some of those fills are guarded by locks.
 */
using System.IO;

namespace SYDATO.Import.Common
{
    public static class CommonString
    {
        /// <summary>
        /// Shared by ImagesDirectory and JsonTemplateDirectory, so their first fills are serialized
        /// against each other.
        /// </summary>
        private static object pathLock = new object();
        private static object reflectPathLock = new object();
        private static object tempImportDirLock = new object();
        private static string jsondirectory = "";
        public static string AppName
        {
            get
            {
                // Falls back to "SydatoVault" unless appname.json exists under the addon config
                // folder, in which case its trimmed text becomes the name. The file is read once,
                // and an explicit set replaces the cached value.
                if (string.IsNullOrEmpty(appName))
                {
                    // The default is set before the file check, so a missing appname.json still
                    // yields a name. If the file holds only whitespace, the trimmed text is empty
                    // and the next get reads the file again.
                    appName = "SydatoVault";
                    string appNameFile = System.IO.Path.Combine(JsonConfig.jsonbase.GetEAPAppConfigPath("Extract/Config", "addon"), "appname.json");
                    if (System.IO.File.Exists(appNameFile))
                    {
                        appName = System.IO.File.ReadAllText(appNameFile).Trim();
                    }
                }
                return appName;
            }
            // Setting null or an empty string makes the next get resolve the name again from the
            // default and the file.
            set { appName = value; }
        }
        private static string jsontemplatedirectory = "";
        private static string reflectpathdirectory = "";
        /// <summary>
        /// 解开zip/文件夹等 TempImportDir
        /// </summary>
        private static string tempimportdir = string.Empty;

        private static string imagesdir = string.Empty;

        private static string appName = string.Empty;

        private static string behaviorName = string.Empty;
        public static string BehaviorName
        {
            get { return behaviorName; }
            set { behaviorName = value; }
        }
        /// <summary>
        /// 临时文件
        /// </summary>
        public static string TempImportDir
        {
            get
            {
                // The existence check below runs on every get, so a folder deleted after the path
                // was cached is created again on the next read.
                if (string.IsNullOrWhiteSpace(tempimportdir))
                {
                    lock (tempImportDirLock)
                    {
                        tempimportdir = System.IO.Path.Combine(JsonConfig.jsonbase.GetEAPAppGlobalConfigPath(""), "TempImportDir");
                    }
                }
                System.IO.DirectoryInfo d = new System.IO.DirectoryInfo(tempimportdir);
                if (!d.Exists)
                {
                    d.Create();
                }
                return tempimportdir;
            }
        }
        /// <summary>
        /// 插件路径
        /// </summary>
        public static string ReflectPathDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(reflectpathdirectory))
                {
                    lock (reflectPathLock)
                    {
                        // Checked a second time inside the lock, so threads that waited on the
                        // lock do not repeat the registry lookup once the field is set.
                        if (string.IsNullOrEmpty(reflectpathdirectory))
                        {
                            try
                            {
                                Microsoft.Win32.RegistryKey MyReg;
                                // On a 64-bit system the 64-bit registry view is tried first, and
                                // the 32-bit view is tried only when the key is missing there.
                                if (System.Environment.Is64BitOperatingSystem)
                                    MyReg = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry64);
                                else
                                    MyReg = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                                Microsoft.Win32.RegistryKey key = MyReg.OpenSubKey("SOFTWARE\\SYDATO\\SYDATO PLM\\2021\\SYDATOExtractor");
                                if (System.Environment.Is64BitOperatingSystem && key == null)
                                {
                                    MyReg = Microsoft.Win32.RegistryKey.OpenBaseKey(Microsoft.Win32.RegistryHive.LocalMachine, Microsoft.Win32.RegistryView.Registry32);
                                    key = MyReg.OpenSubKey("SOFTWARE\\SYDATO\\SYDATO PLM\\2021\\SYDATOExtractor");
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    return reflectpathdirectory;
                }
                else
                {
                    return reflectpathdirectory;
                }
            }
        }

        public static string JsonDirectory
        {
            get
            {
                // Not cached: the path is computed again on every read with the current AppName,
                // so it follows later changes to AppName.
                return JsonConfig.jsonbase.GetEAPAppConfigPath("Extract/Config", AppName);
            }
        }

        public static string JsonConfigDirectory(string configFileName)
        {
            // Returns the same Extract/Config folder for AppName that JsonDirectory gives.
            return JsonConfig.jsonbase.GetEAPAppConfigPath("Extract/Config", AppName);
        }

        public static string ImagesDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(imagesdir))
                {
                    lock (pathLock)
                    {
                        // Path.Combine with an empty second part returns the first path unchanged.
                        imagesdir = System.IO.Path.Combine(JsonConfig.jsonbase.GetEAPAppConfigPath("Extract/Images", AppName),"");
                    }
                }
                return imagesdir;
            }
        }

        public static string JsonTemplateDirectory
        {
            get
            {
                if (string.IsNullOrEmpty(jsontemplatedirectory))
                {
                    lock (pathLock)
                    {                                              
                        // Unlike the other folders, the template path does not depend on AppName.
                        jsontemplatedirectory = System.IO.Path.Combine(JsonConfig.jsonbase.GetEAPAppConfigPath("ComponentCfg/LotInput/RETRIEVETEMPLATE", ""), "");
                    }
                }
                return jsontemplatedirectory;
            }
        }
        public static string Assemblytype = "Assembly_type";
        public static string AssemblyTypePropertyName
        {
            // The caption is looked up on every read, so reassigning Assemblytype changes the
            // result.
            get { return JsonConfig.Language.Instance.get_Caption(Assemblytype); }
        }
    }
}

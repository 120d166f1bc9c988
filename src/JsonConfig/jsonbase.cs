using System;
using System.IO;
using Newtonsoft.Json.Linq;
using SYDATO.Import.Common;

namespace JsonConfig
{
    /// <summary>
    /// Config paths: one root, the folder Config beside the running program.
    /// </summary>
    public static class jsonbase
    {
        public static string ConfigRoot
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config"); }
        }

        /// <summary>
        /// root/app/sub
        /// </summary>
        public static string GetEAPAppConfigPath(string sub, string app)
        {
            return Path.Combine(ConfigRoot, app, sub);
        }

        /// <summary>
        /// root/app/sub/file, or the folder alone when file is empty.
        /// </summary>
        public static string GetEapCommAppCfgDIR(string sub, string file, string app)
        {
            return Path.Combine(GetEAPAppConfigPath(sub, app), file);
        }

        /// <summary>
        /// root/sub
        /// </summary>
        public static string GetEAPAppGlobalConfigPath(string sub)
        {
            return Path.Combine(ConfigRoot, sub);
        }

        /// <summary>
        /// Pairs of title-block property (TitlePName) and the line property (LinesPName) it fills
        /// in child nodes; null without the file.
        /// </summary>
        public static JArray PropertyPTitleToLines
        {
            get
            {
                return JsonHelper.ReadFromFile<JArray>(GetEapCommAppCfgDIR("Extract/Config", "PropertyPTitleToLines.json", CommonString.AppName), "PropertyPTitleToLines");
            }
        }
    }
}

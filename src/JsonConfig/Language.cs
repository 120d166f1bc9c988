/*
 * Looks up captions by key. The dictionary is loaded from Captions.json under the config root on
 * the first lookup. The indexer and both getter methods all go through Caption.
 */
using System.Collections.Generic;
using SYDATO.Import.Common;

namespace JsonConfig
{
    /// <summary>
    /// Captions by key, read from Captions.json under the config root; a key without a caption
    /// gives the key itself.
    /// </summary>
    public class Language
    {
        private static readonly Language instance = new Language();
        private Dictionary<string, string> captions;

        public static Language Instance
        {
            get { return instance; }
        }

        public string this[string key]
        {
            get { return Caption(key); }
        }

        public string Caption(string key)
        {
            if (captions == null)
            {
                // The file is read only once. If it is missing, ReadFromFile gives null and the
                // empty dictionary makes every key its own caption.
                captions = JsonHelper.ReadFromFile<Dictionary<string, string>>(jsonbase.GetEAPAppGlobalConfigPath("Captions.json")) ?? new Dictionary<string, string>();
            }
            string caption;
            // The lookup is case-sensitive, and a null key throws.
            return captions.TryGetValue(key, out caption) ? caption : key;
        }

        public string get_Caption(string key)
        {
            return Caption(key);
        }

        public string GetCaption(string key)
        {
            return Caption(key);
        }
    }
}

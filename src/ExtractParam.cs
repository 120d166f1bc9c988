/*
 * Carries one extraction request: file names, a numeric file type, template names and string
 * options, each kept in a plain backing field without checks or defaults, so unset members read as
 * null or zero.
 */
using System.Collections.Generic;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 抽取参数实体类
    /// </summary>
    public class ExtractParam
    {
        private string[] filenames;

        public string[] FileNames
        {
            get { return filenames; }
            set { filenames = value; }
        }

        private int filetype;

        public int FileType
        {
            get { return filetype; }
            set { filetype = value; }
        }

        private string[] templatenames;

        public string[] TemplateNames
        {
            get { return templatenames; }
            set { templatenames = value; }
        }

        private Dictionary<string, string> extractoptions;

        public Dictionary<string, string> ExtractOptions
        {
            get { return extractoptions; }
            set { extractoptions = value; }
        }
    }
}

/*
 * Holds one extracted file's data and its child files as a tree, and turns that tree into XML.
 * ToElement builds a Node element carrying the scalar values as attributes, a Properties element
 * with one name and value pair per entry, and, when there are children, a Relations element filled
 * by calling ToElement on each child in turn. An exception is logged through CLog and makes that
 * call return null. Because a parent skips null child elements, a failing subtree is left out
 * while its siblings are still written.
 */
using SYDATO.Import.Log;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;

namespace SYDATO.Import.Common
{
    public class ExtractResult
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="filename">文件绝对路径</param>
        /// <param name="configuration">配置</param>
        /// <param name="filetype">文件类型</param>
        public ExtractResult(string filename, string configuration, string filetype, string isPartOrAssembly, string documentType, string doubleReference = "false")
        {
            this.FileName = filename;
            this.Configuration = configuration;
            this.FileType = filetype;
            this.IsPartOrAssembly = isPartOrAssembly;
            this.DocumentType = documentType;
            this.DoubleReference = doubleReference;
        }
        /// <summary>
        /// 获取设置文件名
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 获取设置文件配置状态
        /// </summary>
        public string Configuration { get; set; }
        /// <summary>
        /// 获取设置文件类型
        /// </summary>
        public string FileType { get; set; }
        /// <summary>
        /// 获取设置零件或装配体
        /// </summary>
        public string IsPartOrAssembly { get; set; }
        /// <summary>
        /// 获取设置文件类型（外部类型）
        /// </summary>
        public string DocumentType { get; set; }

        public string DoubleReference { get; set; }

        public string DependenceFile { get; set; }
        /// <summary>
        /// 文件属性集合
        /// </summary>
        public IDictionary<string, string> Properties { get; set; }
        /// <summary>
        /// 下级产品对象
        /// </summary>
        public List<ExtractResult> Children { get; set; }
        /// <summary>
        /// 将对象转为Node元素
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public XmlElement ToElement(XmlDocument document)
        {
            try
            {
                XmlElement element = document.CreateElement("Node");
                element.SetAttribute("FileName", this.FileName);
                element.SetAttribute("Configuration", this.Configuration);
                element.SetAttribute("FileType", this.FileType);
                element.SetAttribute("IsPartOrAssembly", this.IsPartOrAssembly);
                element.SetAttribute("DocumentType", this.DocumentType);
                element.SetAttribute("DoubleReference", this.DoubleReference);
                element.SetAttribute("DependenceFile", this.DependenceFile);
                // The Properties element is added even when there are no properties, so every Node
                // has one. Relations is added only when at least one child exists.
                XmlElement xmlpropertylist = document.CreateElement("Properties");
                element.AppendChild(xmlpropertylist);
                if (Properties != null)
                {
                    foreach (KeyValuePair<string, string> kvp in Properties)
                    {
                        XmlElement property = document.CreateElement("Property");
                        property.SetAttribute("name", kvp.Key);
                        // A null property value is written as an empty one.
                        property.SetAttribute("value", kvp.Value);
                        xmlpropertylist.AppendChild(property);
                    }
                }
                if (this.Children != null && this.Children.Count > 0)
                {
                    XmlElement xmlchildren = document.CreateElement("Relations");
                    element.AppendChild(xmlchildren);
                    foreach (ExtractResult result in this.Children)
                    {
                        if (result != null)
                        {
                            // The element is built by recursion, so nesting depth equals the depth
                            // of the child tree, and Children must not lead back to an ancestor.
                            XmlElement xmlitem = result.ToElement(document);
                            if (xmlitem != null)
                            {
                                xmlchildren.AppendChild(xmlitem);
                            }
                        }
                    }
                }
                return element;
            }
            catch (System.Exception ex)
            {
                // Builds a trace of the current frame with file information for the log entry.
                StackTrace st = new StackTrace(new StackFrame(true));
                CLog.WriteLog(st, ex.Message);
                // Callers get null instead of an exception, including the recursive calls above.
                return null;
            }
        }
    }
}

/*
 * Drives a file import in stages: Import or Import2 stores the context, Extract builds a
 * serialized parameter and runs a configured extractor that returns node XML, Synthesize turns
 * that XML plus the checked options into JSON, and Validate and Save pass that JSON on to further
 * configured components. Each stage reads a ReflectItem from the method's config file and
 * dispatches on its Type: 1 invokes a method of a loaded type through an argument array, 2 calls
 * an external function, and any other value leaves the stage's result empty. Before synthesis,
 * Import2 fetches the files through a document helper and sets aside ".xml" structure files. It
 * then merges their nodes, with child files resolved recursively, into the extractor's output.
 * State lives in a singleton whose _context must be set by an import call before Options or
 * Extract are used, plus lazily cached static lists of file types and options. LinkResult unpacks
 * a flat property dictionary into link fields and flattens them back.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SYDATO.Import.Interface;
using SYDATO.Import.Log;
using JsonConfig;
using System.Xml;
using Newtonsoft.Json;
using System.Windows.Forms;
using System.Xml.XPath;

namespace SYDATO.Import.Common
{
    public class ImportHelper
    {
        /// <summary>
        /// Returns the one shared instance; it is built on the first read and never replaced.
        /// </summary>
        public static ImportHelper Instance
        {
            get { return Nested.instance; }
        }

        private static ExtractItem[] extractItems;
        /// <summary>
        /// Read from the extractor file-type config under the "FileTypes" key on first use and kept
        /// for every later read. If that read yields null, the next access tries again.
        /// </summary>
        public static ExtractItem[] ExtractItems
        {
            get
            {
                if (extractItems == null)
                {
                    extractItems = JsonHelper.ReadFromFile<ExtractItem[]>(
                        JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config","ExtractorFileDLLCfg.json", CommonString.AppName),
                        "FileTypes");
                }
                return extractItems;
            }
        }

        public static FileTypeChooseWindow _FileTypeChooseWindow;
        /// <summary>
        /// One chooser window is created on first use and reused by every later call, so its
        /// DisableOthers flag and its last SelectedFileType carry over from one file to the next.
        /// </summary>
        public static FileTypeChooseWindow m_FileTypeChooseWindow
        {
            get
            {
                if (_FileTypeChooseWindow == null)
                {
                    _FileTypeChooseWindow = new FileTypeChooseWindow();
                }
                return _FileTypeChooseWindow;
            }
        }

        /// <summary>
        /// Classifies a file name as Document, Drawing, 3DDocument or CappDocument. The extension
        /// tests are substring searches in comma-joined lists, taken in order. For "shaft.ipt", the
        /// extension "ipt" is not in the drawing list and is not "prt", but it is in the 3D list,
        /// so the result is 3DDocument. An extension that matches none of the lists keeps the
        /// Document default.
        /// </summary>
        public static string GetMetaname(string FileName)
        {
            string ret = "Document";
            System.IO.FileInfo fi = new System.IO.FileInfo(FileName);
            // The extension is lowercased and stripped of its dot, so "A.SLDDRW" gives "slddrw".
            string extension = fi.Extension.ToLower().Replace(".", "");
            string sDrawingExtensions = "slddrw,exb,dwg,drw,catdrawing";
            string s3DDocmentExtensions = "sldasm,asm,iam,catproduct,ics,sldprt,prt,ipt,catpart,ics,ipt,iam,";
            string sCaPPDocmentExtensions = " cxp";
            // This check runs before the extension tests. A versioned name such as "a.prt.3" has
            // extension "3", so it is caught by ".prt." instead.
            if (FileName.ToLower().Contains(".prt."))
            {
                ret = "3DDocument";
            }
            else if (extension == "")
            {
                // An empty extension is part of every list below, so a name without one stays a
                // Document.
                ret = "Document";
            }
            else if ((sDrawingExtensions.Contains(extension)))
            {
                ret = "Drawing";
            }
            else if (extension == "prt")
            {
                // A .prt file counts as a drawing only when its full name, path included, contains
                // "_dwg". "a_dwg.prt" gives Drawing and "a.prt" gives 3DDocument.
                if (FileName.ToLower().Contains("_dwg"))
                {
                    ret = "Drawing";
                }
                else
                {
                    ret = "3DDocument";
                }
            }
            else if ((s3DDocmentExtensions.Contains(extension)))
            {
                ret = "3DDocument";
            }
            else if ((sCaPPDocmentExtensions.Contains(extension)))
            {
                ret = "CappDocument";
            }
            return ret;
        }

        /// <summary>
        /// Returns, as text, the file type of the enabled extractor entries whose Extensions hold
        /// the file's lowercased extension. FileInfo.Extension keeps the leading dot, so ".dwg" is
        /// what is looked up. An empty string means no entry matched.
        /// </summary>
        public static string MatchFileTypeByFileName(string filename)
        {
            FileInfo fi = new FileInfo(filename);
            string extension = fi.Extension;
            // The query is deferred, so each Count and ElementAt below runs the filter over
            // ExtractItems again.
            IEnumerable<ExtractItem> items = ExtractItems.Where(item =>
            {
                return
                    item.Enable.ToLower() == "true" &&
                    item.Extensions.Contains(extension.ToLower());
            });
            // When nothing matches, the localized caption is logged with the current stack frame.
            if (items.Count() == 0)
            {
                string info = "File_type_not_found";
                CLog.WriteLog(new StackTrace(new StackFrame(true)), JsonConfig.Language.Instance.get_Caption(info));
                return string.Empty;
            }
            else if (items.Count() > 0 && (items.First().FileType == 6 || items.First().FileType == 20))
            {
                // Types are listed in match order, duplicates included.
                List<string> fileTypeArray = new List<string>();
                for (int j = 0; j < items.Count(); j++)
                {
                    fileTypeArray.Add(items.ElementAt(j).FileType.ToString());
                }
                // With DisableOthers set, no dialog is shown and the window's earlier
                // SelectedFileType is returned, so one choice is reused for later files.
                if (!m_FileTypeChooseWindow.DisableOthers)
                {
                    m_FileTypeChooseWindow.setfileTypeArray(fileTypeArray.ToArray());
                    m_FileTypeChooseWindow.ShowDialog();
                }
                string result = m_FileTypeChooseWindow.SelectedFileType;
                return result;

            }
            return items.First().FileType.ToString();

        }
        /// <summary>
        /// Returns the context stored by the latest Import or Import2 call, or null before the
        /// first one.
        /// </summary>
        public IImportContext getContext()
        {
            return _context;
        }

        private static OptionObject[] options;
        /// <summary>
        /// Loaded on first read and then cached, so later changes to the context's parameter have
        /// no effect. Reading it before an import call has set _context throws, because getContext
        /// then returns null.
        /// </summary>
        private static OptionObject[] Options
        {
            get
            {
                if (options == null)
                {
                    string OptionExtractString = string.Empty;
                    if (Instance.getContext().HaveParameter("ExtractorOptions"))
                    {
                        OptionExtractString = Instance.getContext().GetParameter("ExtractorOptions") as string;
                    }
                    // When the context holds no non-empty "ExtractorOptions" string, the
                    // behaviour's options file is used as it is.
                    if (string.IsNullOrEmpty(OptionExtractString))
                    {
                        options = JsonHelper.ReadFromFile<OptionObject[]>(
                        JsonConfig.jsonbase.GetEapCommAppCfgDIR(("Extract/Config/" + CommonString.BehaviorName),  "ExtractorOptions.json", CommonString.AppName),
                        "RetieveOption");
                    }
                    else
                    {
                        options = JsonHelper.ReadFromJsonByJObject<OptionObject[]>(
                         OptionExtractString,
                         "RetieveOption");


                        string strExtractOptionsfile = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + CommonString.BehaviorName, "ExtractorOptions.json", CommonString.AppName);
                        OptionObject[] optionsFromfile = null;
                        optionsFromfile = JsonHelper.ReadFromFile<OptionObject[]>(
                            strExtractOptionsfile, "RetieveOption");
                        foreach (OptionObject optionitem in options)
                        {
                            string type = optionitem.Type;
                            // For option types in the fixed dotted list, the checked state from
                            // the options file overrides the one from the context string; other
                            // types keep the context's value. Wrapping the type in dots keeps "2"
                            // from matching "20". An empty type forms "..", which is found at
                            // index 0 and so fails the > 0 test.
                            if ("...20.15.13.19.".IndexOf("." + type + ".") > 0)
                            {
                                // When the file has several entries of the same type, the last one
                                // sets the value.
                                foreach (OptionObject fileoptionitem in optionsFromfile)
                                {
                                    if (optionitem.Type == fileoptionitem.Type)
                                        optionitem.Itemchecked = fileoptionitem.Itemchecked;
                                }
                            }
                        }
                    }
                }
                return options;
            }
        }

        /// <summary>
        /// Maps each option name to the Type of the first option whose Value equals it. Names with
        /// no match are skipped. For names ["A","X"] where only "A" is known, one type comes back,
        /// and positions no longer line up with the input.
        /// </summary>
        public List<string> GetOptionNO(string[] optionItems)
        {
            List<string> rets = new List<string>();
            for (int i = 0; i < optionItems.Count(); i++)
            {
                string optionName = optionItems[i];
                foreach (OptionObject optionObj in Options)
                {
                    if (optionObj.Value == optionName)
                    {
                        rets.Add(optionObj.Type);
                        break;
                    }
                }
            }
            return rets;
        }

        /// <summary>
        /// The synthesizer comes from the "Synthesize" entry of the config file named after
        /// DisplayHelper's current method, not after the arguments. appName and methodName only
        /// choose which "entity" and "link" lists are read from that file.
        /// </summary>
        public SynthesizeParam ReadSynthesizer(string appName, string methodName)
        {
            string idDir = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + DisplayHelper.Instance.context.GetMethodName(), DisplayHelper.Instance.context.GetMethodName() + "Config.json", DisplayHelper.Instance.context.GetAppName());
            SynthesizeItem sItem = JsonHelper.ReadSynthesizerItem(idDir, "Synthesize");
            ICxSynthesize synthesizer = ReflectHelper.CreateInstance<ICxSynthesize>(sItem.ClassName, sItem.FilePath);
            SynthesizeParam param = new SynthesizeParam();
            param.Synthesizer = synthesizer;
            param.Entity = JsonHelper.ReadFromFile<string[]>(idDir, appName, methodName, "entity");
            param.Link = JsonHelper.ReadFromFile<string[]>(idDir, appName, methodName, "link");
            return param;
        }

        /// <summary>
        /// Separator between several structure file paths held in one string; it is used when
        /// splitting xmlnames entries and ChildFile values.
        /// </summary>
        private string SplitChar = "||";

        //------------------------------------------------------------------------
        /// <summary>
        /// 新的导入处理入口
        /// </summary>
        /// <param name="context"></param>
        /// <param name="filetypes"></param>
        /// <param name="filenames"></param>
        /// <param name="options"></param>
        /// <param name="backInformation"></param>
        /// <returns></returns>
        //------------------------------------------------------------------------
        public string Import(IImportContext context,
                             string[] filetypes,
                             string[] filenames,
                             string[] templatenames,
                             string[] options,
                             out object backInformation)
        {
            Feedback.CleanContent();

            // backInformation is always null from this method.
            backInformation = null;
            string strjosnstructinfo = string.Empty;
            // _context must be stored before Extract runs, because Extract reads its extractor
            // options from it, and before Options is first read.
            _context = context;
            try
            {
                // A null or empty extractor result ends the import with an empty string and skips
                // synthesis. Extract gives null after a failure and an empty string when there are
                // no file names.
                string extractXmlResult = Extract(context, filetypes, filenames, templatenames, options);
                if (string.IsNullOrEmpty(extractXmlResult))
                {
                    return string.Empty;
                }

                strjosnstructinfo = Synthesize(context, extractXmlResult, options);
            }
            catch (Exception ex)
            {
                // Any failure in extraction or synthesis is shown to the user and reported as an
                // empty result, the same value an empty extraction gives.
                string info = "Object_transformation_type";
                System.Windows.Forms.MessageBox.Show(JsonConfig.Language.Instance.get_Caption(info) + ex.Message);
                return "";
            }

            return strjosnstructinfo;
        }

        //------------------------------------------------------------------------
        /// <summary>
        /// 新的导入处理入口
        /// </summary>
        /// <param name="context"></param>
        /// <param name="filetypes"></param>
        /// <param name="filenames"></param>
        /// <param name="options"></param>
        /// <param name="backInformation"></param>
        /// <returns></returns>
        //------------------------------------------------------------------------
        public string Import2(IImportContext context,
                             List<string> filetypes,
                             List<string> filenames,
                             List<string> templatenames,
                             List<object> fileobjs,
                        string[] options,
                        out object backInformation)
        {
            Feedback.CleanContent();

            _context = context;
            backInformation = null;
            string xmlResult = "";
            // The caller's own lists, not the copies, are handed to the helper and then filtered
            // below.
            IEAPDocmentHelper edh = ImportInterface.Instance.get_EAPDocmentHelper("");
            List<string> lstfiletypes = new List<string>();
            List<string> lstnames = new List<string>();
            List<object> lstfileobjs = new List<object>();
            List<string> lsttemplatenames = new List<string>();
            lstfiletypes.AddRange(filetypes);
            lstnames.AddRange(filenames);
            lsttemplatenames.AddRange(templatenames);
            lstfileobjs.AddRange(fileobjs);
            // In structure-only mode, a helper result of 1 raises a message but the import goes
            // on. In normal mode, a negative result ends the import with an empty string.
            if (context.GetIfOnlyStructFile())
            {
                int GetStructFile = edh.GetStructuralFilesFromValut(context, filetypes, filenames, templatenames, fileobjs, out xmlResult);

                if (GetStructFile == 1)
                {
                    string info = "struct_file_and";
                    System.Windows.Forms.MessageBox.Show(JsonConfig.Language.Instance.get_Caption(info));
                }
            }
            else
            {
                //获取原生文件及其版本
                if (edh.GetFilesFromValutWithContext(context, filetypes, filenames, templatenames, fileobjs, out xmlResult) < 0)
                {
                    return string.Empty;
                }
            }
            //重新按照新结构，提取文件类型

            List<string> xmlnames = new List<string>();
            List<string> arrayDels = new List<string>();
            // An entry may join several paths with ';'. Each part ending in .xml, in any case, is
            // set aside as a structure file to merge later instead of being passed to the
            // extractor.
            for (int i = 0; i < filenames.Count; i++)
            {
                string[] itemseq = filenames[i].Split(new char[] { ';' });
                foreach (string item in itemseq)
                {
                    string ext = Path.GetExtension(item).ToLower();
                    if (ext == ".xml")
                    {
                        xmlnames.Add(item);
                        arrayDels.Add(item);
                    }
                }
            }
            foreach (string itemDel in arrayDels)
            {
                // Type entries that equal an xml path are dropped first. This shortens filetypes,
                // and the length test below accounts for that.
                if (filetypes.Contains(itemDel))
                {
                    filetypes.Remove(itemDel);
                }
            }

            // Remove takes out the first entry equal to the single xml path. A ';'-joined entry
            // that only contains that path is left in place. The template and the type at its
            // place go with it, unless that list is no longer than the names (a type that was the
            // path itself went above).
            foreach (string itemDel in xmlnames)
            {
                int index = filenames.IndexOf(itemDel);
                filenames.Remove(itemDel);
                if (index >= 0 && templatenames.Count > filenames.Count)
                {
                    templatenames.RemoveAt(index);
                }
                if (index >= 0 && filetypes.Count > filenames.Count)
                {
                    filetypes.RemoveAt(index);
                }
            }

            string extractXmlResultList = string.Empty;
            // In structure-only mode nothing is extracted, and only the set-aside xml files supply
            // nodes. An empty file list makes Extract return an empty string, so the import
            // continues with those files alone.
            if (!context.GetIfOnlyStructFile())
            {
                extractXmlResultList = Extract(context, filetypes.ToArray(), filenames.ToArray(), templatenames.ToArray(), options);
                // Extract returns null on failure, which ends the import as it does in Import.
                if (extractXmlResultList == null)
                {
                    return string.Empty;
                }
            }
            #region 读取包含的结构XML文件
            IStructuralFileHelper sh = ImportInterface.Instance.get_StructuralFileHelper("");
            List<string> listHaveStrFileName = new List<string>();
            bool bFoundAll = true;
            for (int i = 0; i < xmlnames.Count; i++)
            {
                // The check is called before the &&, so every xml file is checked and adds its
                // entries to listHaveStrFileName, even after an earlier file has failed.
                bFoundAll = sh.CheckChildStructuralFileExist(xmlnames[i], xmlnames[i], ref listHaveStrFileName) && bFoundAll;
            }
            // Any missing child structure file stops the import. The warning lists the names
            // gathered by the checks.
            if (!bFoundAll)
            {
                System.Text.StringBuilder strb = new System.Text.StringBuilder();
                string info = "NotReteive";
                strb.Append(JsonConfig.Language.Instance.get_Caption(info));
                foreach (string strname in listHaveStrFileName)
                {
                    strb.Append(strname + "\n");
                }
                string infotip = "Tips";
                System.Windows.Forms.MessageBox.Show(strb.ToString(), JsonConfig.Language.Instance.get_Caption(infotip), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return string.Empty;
            }
            #endregion
            // The merged XML holds the set-aside structure files' nodes first, then the
            // extractor's nodes.
            string xmlResultList = CombineXmlNode(context, xmlnames, extractXmlResultList);
            if (string.IsNullOrEmpty(xmlResultList))
            {
                return string.Empty;
            }

            return Synthesize(context, xmlResultList, options);
        }

        /// <summary>
        /// Runs the configured extractor over the files and returns its node XML. It returns an
        /// empty string when there are no file names and null when any step throws. After a run,
        /// the "||"-joined structure file names reported by the extractor become the context's
        /// structural file list.
        /// </summary>
        public string Extract(IImportContext context,
            string[] filetypes,
            string[] filenames,
            string[] templatenames,
            string[] options)
        {
            string strXmlResult = string.Empty;
            string xmlFileName = string.Empty;
            try
            {
                if (filenames == null || filenames.Count() == 0)
                {
                    return strXmlResult;
                }
                // Precondition: _context is an ImportContextClass. Otherwise the cast gives null,
                // reading extractOPs throws, and the catch below turns the failure into null.
                Dictionary<string, string> optionsExtractor = (_context as ImportContextClass).extractOPs;

                // The extractor entry sits in a file named after the context's method: method "X"
                // reads "XConfig.json" under "Extract/Config/X".
                string idDir = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + context.GetMethodName(), context.GetMethodName() + "Config.json", context.GetAppName());
                ReflectItem rItem = JsonHelper.ReadFromFile<ReflectItem>(idDir, "Extract");
                ExtractPatameter extractPatameter = GetExtractPatameter(context, filetypes, filenames, templatenames, optionsExtractor);
                // The option dictionary is stored on the context under "ExtractorOptions". Options
                // and Synthesize read this key as a string and fall back to the options file when
                // it is not one.
                context.SetParameter("ExtractorOptions", optionsExtractor);
                if (extractPatameter == null)
                {
                    string info = "GetReteive";
                    CLog.WriteLog(new StackTrace(new StackFrame(true)), JsonConfig.Language.Instance.get_Caption(info));
                }
                // The whole parameter, context included, reaches the extractor as one serialized
                // string.
                string parameter = JsonHelper.WriteObject<ExtractPatameter>(extractPatameter);

                switch (rItem.Type)
                {
                    case 1:
                        strXmlResult = DoExtract1(rItem, parameter, ref xmlFileName);
                        break;
                    case 2:
                        strXmlResult = DoExtract2(rItem, parameter, ref xmlFileName);
                        break;
                }


            }
            catch (Exception ex)
            {
                // A failure whose message contains the localized caption is also shown to the
                // user; every failure is logged.
                if (ex.Message.Contains(JsonConfig.Language.Instance.get_Caption("ThrowGetExtractorFailed")))
                {
                    System.Windows.Forms.MessageBox.Show(JsonConfig.Language.Instance.get_Caption("ThrowGetExtractorFailed"));
                }
                CLog.WriteLog(new StackTrace(new StackFrame(true)), ex.Message);
                return null;
            }
            // "a.xml||b.xml||" becomes ["a.xml","b.xml"]. With type 2, xmlFileName stays empty, so
            // the list is empty.
            string[] list = xmlFileName.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            context.SetStructuralFileList(list);
            return strXmlResult;
        }

        /// <summary>
        /// The argument slots are parameter, result and file names. After the call, slot 1 gives
        /// the XML, and slot 2, when not null, replaces xmlFileName. Both values come from what the
        /// invoked method leaves in those slots.
        /// </summary>
        private string DoExtract1(ReflectItem item, string parameter, ref string xmlFileName)
        {
            string xmlResult = string.Empty;
            Type type = ReflectHelper.CreateType(item.ClassName, item.FilePath);
            object[] result = { parameter, xmlResult, xmlFileName };
            ReflectHelper.InvokeMethod(type, item.MethodName, result);
            if (result[2] != null)
            {
                xmlFileName = result[2].ToString();
            }
            return result[1].ToString();
        }

        /// <summary>
        /// Only the XML comes back from the external call; xmlFileName is left as it was passed.
        /// </summary>
        private string DoExtract2(ReflectItem item, string parameter, ref string xmlFileName)
        {
            return ReflectHelper.ExternalFunctionCall(item.FilePath,item.MethodName, parameter);
        }

        /// <summary>
        /// Pairs each file name with the template and type at the same index, so templatenames and
        /// filetypes must be at least as long as filenames. An empty type becomes -1 and "12"
        /// becomes 12. A non-numeric type throws, which Extract turns into null.
        /// </summary>
        private ExtractPatameter GetExtractPatameter(IImportContext context, string[] filetypes, string[] filenames, string[] templatenames, Dictionary<string, string> options)
        {
            ExtractPatameter ep = new ExtractPatameter();
            ep.Context = context as ImportContextClass;
            ep.ExtractOptions = options;
            List<ExtractFileInfo> efis = new List<ExtractFileInfo>();
            for (int i = 0; i < filenames.Length; i++)
            {
                ExtractFileInfo efi = new ExtractFileInfo();
                efi.FileName = filenames[i];
                efi.TemplateName = templatenames[i];
                // 对工艺文件进行特殊处理，需要添加file type
                if (filetypes[i].Length == 0)
                {
                    efi.FileType = -1;
                }
                else
                {
                    efi.FileType = Convert.ToInt32(filetypes[i]);
                }

                efis.Add(efi);
            }
            ep.Files = efis.ToArray();
            return ep;
        }

        /// <summary>
        /// Turns node XML into JSON through the configured synthesizer and passes along which
        /// options are checked.
        /// </summary>
        public string Synthesize(IImportContext context, string xmlNodes, string[] options)
        {
            string json = string.Empty;
            string idDir = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + context.GetMethodName(), context.GetMethodName() + "Config.json", context.GetAppName());
            ReflectItem rItem = JsonHelper.ReadFromFile<ReflectItem>(idDir, "Synthesize");


            OptionHelper optionsHelper = new OptionHelper();
            // The document type options derived from the option names are stored on the context
            // before the synthesizer runs.
            string[] docTypeOptions = optionsHelper.AnalyzeSynthesizeOptions(options);
            context.SetDocTypeOptions(docTypeOptions);

            // It holds an OptionObject array; the foreach below casts each element back to
            // OptionObject.
            object[] OptionsChecked = null;
            string OptionExtractString = string.Empty;
            if (Instance.getContext().HaveParameter("ExtractorOptions"))
            {
                OptionExtractString = Instance.getContext().GetParameter("ExtractorOptions") as string;
            }
            if (string.IsNullOrEmpty(OptionExtractString))
            {
                OptionsChecked = JsonHelper.ReadFromFile<OptionObject[]>(
                JsonConfig.jsonbase.GetEapCommAppCfgDIR(("Extract/Config/" + CommonString.BehaviorName), "ExtractorOptions.json", context.GetAppName()),
                "RetieveOption");
            }
            else
            {
                OptionsChecked = JsonHelper.ReadFromJsonByJObject<OptionObject[]>(
                OptionExtractString,
                "RetieveOption");

            }
                        // Whatever state the options were loaded with, each one ends up checked
                        // exactly when its Value equals one of the passed names. For passed ["A"]
                        // and options "A" and "B", A becomes "true" and B becomes "false".
                        foreach (OptionObject option in OptionsChecked)
                        {
                            option.Itemchecked = "false";
                            for (int i = 0; i < options.Count(); i++)
                                if (options[i].ToString().Equals(option.Value.ToString()))
                                {
                                    option.Itemchecked = "true";
                                }
                        }
            // The parameter carries the context, the XML and the checked options in one serialized
            // string.
            string parameter = JsonHelper.WriteObject<SynthesizeParameter>(GetSynthesizeParameter(context, xmlNodes, OptionsChecked));
            switch (rItem.Type)
            {
                case 1:
                    json = DoSynthesize1(rItem, parameter, xmlNodes);
                    break;
                case 2:
                    json = DoSynthesize2(rItem, parameter, xmlNodes);
                    break;
            }
            return json;
        }

        /// <summary>
        /// Slot 1 of the argument array holds the JSON after the call; the XML reaches the
        /// synthesizer inside parameter.
        /// </summary>
        private string DoSynthesize1(ReflectItem item, string parameter, string xmlResult)
        {
            string json = string.Empty;
            Type type = ReflectHelper.CreateType(item.ClassName, item.FilePath);
            object[] result = { parameter, json };
            ReflectHelper.InvokeMethod(type, item.MethodName, result);
            return result[1].ToString();
        }

        private string DoSynthesize2(ReflectItem item, string parameter, string xmlResult)
        {
            return ReflectHelper.ExternalFunctionCall(item.FilePath,item.MethodName, parameter);
        }

        private SynthesizeParameter GetSynthesizeParameter(IImportContext context, string xmlResult, object[] OptionsChecked)
        {
            SynthesizeParameter sp = new SynthesizeParameter();
            sp.Context = context as ImportContextClass;
            sp.XmlResult = xmlResult;
            sp.OptionsChecked = OptionsChecked;
            return sp;
        }

        /// <summary>
        /// Runs the configured validator on the JSON and returns its output. The result is empty
        /// when no options could be loaded or when the validator type is neither 1 nor 2.
        /// </summary>
        public string Validate(IImportContext context, string jsonResult, ref string matchOpRule, ref string error)
        {
            string validatedJson = string.Empty;
            // Options is read here only as a gate. Reading it needs _context set by an earlier
            // import call.
            if (Options == null)
            {
                string info = "NotGetSureSelected";
                CXMessageBox.Error(JsonConfig.Language.Instance.get_Caption(info));
                return validatedJson;
            }

            OptionHelper optionsHelper = new OptionHelper();
            // Each check option is written into matchOpRule. Because matchOpRule is passed by ref,
            // the caller gets the rule with those values applied.
            Dictionary<string, string> dicCheckOption = optionsHelper.AnalyzeValidateOptions(context.GetCheckOptions());
            if (dicCheckOption != null)
            {
                foreach (KeyValuePair<string, string> option in dicCheckOption)
                {
                    matchOpRule = JsonHelper.SetValue(matchOpRule, option.Key, option.Value);
                }
            }

            // The rule and the input JSON are written to fixed file names in the config directory
            // before validation, and the output is written after it.
            JsonHelper.WriteJsonSrt(matchOpRule, Path.Combine(JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "", context.GetAppName()), "_structureJson_Validate_strategy.json"));
            JsonHelper.WriteJsonSrt(jsonResult, Path.Combine(JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "", context.GetAppName()), "_structureJson_Validate_data.json"));
            string idDir = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + context.GetMethodName(), context.GetMethodName() + "Config.json", context.GetAppName());
            ReflectItem rItem = JsonHelper.ReadFromFile<ReflectItem>(idDir, "Validate");
            JsonHelper.WriteJsonSrt(jsonResult, Path.Combine(JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "", context.GetAppName()), "_structureJson_Validate.json"));
            switch (rItem.Type)
            {
                case 1:
                    validatedJson = DoValidate1(rItem, matchOpRule, jsonResult, ref error);
                    break;
                case 2:
                    validatedJson = DoValidate2(rItem, matchOpRule, jsonResult, ref error);
                    break;
            }
            JsonHelper.WriteJsonSrt(validatedJson, Path.Combine(JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config", "", context.GetAppName()), "_structureJson_Validated.json"));
            return validatedJson;
        }

        /// <summary>
        /// The argument slots are rule, JSON, result and error. Slot 2 gives the result, and slot 3
        /// updates error only when it is not null, so a null there keeps the caller's error text.
        /// </summary>
        private string DoValidate1(ReflectItem item, string matchOpRule, string jsonResult, ref string error)
        {
            string result = string.Empty;
            Type type = ReflectHelper.CreateType(item.ClassName, item.FilePath);
            object[] param = { matchOpRule, jsonResult, result, error };
            ReflectHelper.InvokeMethod(type, item.MethodName, param);
            if (param[3] != null)
            {
                error = param[3].ToString();
            }
            return param[2].ToString();
        }

        /// <summary>
        /// The external call gets only the rule and the JSON; error is left unchanged.
        /// </summary>
        private string DoValidate2(ReflectItem item, string matchOpRule, string jsonResult, ref string error)
        {
            return ReflectHelper.ExternalFunctionCallP2(item.FilePath, item.MethodName, matchOpRule, jsonResult);
        }

        /// <summary>
        /// Runs the configured saver. The inputs are written under the method's own config folder
        /// and the result under the shared config folder; a type other than 1 or 2 saves an empty
        /// result.
        /// </summary>
        public string Save(IImportContext context, string jsonResult, string matchOpRule, ref string error)
        {
            string result = string.Empty;
            JsonHelper.WriteJsonSrt(matchOpRule, Path.Combine(JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + context.GetMethodName(), "", context.GetAppName()), "_structureJson_Save_strategy.json"));
            JsonHelper.WriteJsonSrt(jsonResult, Path.Combine(JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + context.GetMethodName(), "", context.GetAppName()), "_structureJson_Save_data.json"));
            string idDir = JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + context.GetMethodName(), context.GetMethodName() + "Config.json", context.GetAppName());
            ReflectItem rItem = JsonHelper.ReadFromFile<ReflectItem>(idDir, "Save");
            switch (rItem.Type)
            {
                case 1:
                    result = DoSave1(rItem, matchOpRule, jsonResult, ref error);
                    break;
                case 2:
                    result = DoSave2(rItem, matchOpRule, jsonResult, ref error);
                    break;
            }
            JsonHelper.WriteJsonSrt(result, Path.Combine(JsonConfig.jsonbase.GetEapCommAppCfgDIR("Extract/Config/" + "", "", context.GetAppName()), "_structureJson_save_Result.json"));
            return result;
        }

        /// <summary>
        /// Uses the same slot layout as DoValidate1: slot 2 is the result, and a non-null slot 3
        /// replaces error.
        /// </summary>
        private string DoSave1(ReflectItem item, string matchOpRule, string jsonResult, ref string error)
        {
            string result = string.Empty;
            Type type = ReflectHelper.CreateType(item.ClassName, item.FilePath);
            object[] param = { matchOpRule, jsonResult, result, error };
            ReflectHelper.InvokeMethod(type, item.MethodName, param);
            if (param[3] != null)
            {
                error = param[3].ToString();
            }
            return param[2].ToString();
        }

        private string DoSave2(ReflectItem item, string matchOpRule, string jsonResult, ref string error)
        {
            return ReflectHelper.ExternalFunctionCallP2(item.FilePath, item.MethodName, matchOpRule, jsonResult);
        }


        /// <summary>
        /// Builds one XML text with a Nodes root. Each structure file's Node elements come first,
        /// each followed depth-first by the nodes of its child files, and then the extractor's Node
        /// elements. Only Node elements directly under a Nodes root are taken from each document.
        /// </summary>
        private string CombineXmlNode(IImportContext context, List<string> xmlnames, string extractXmlResultList)
        {
            StringBuilder strresult = new StringBuilder();
            strresult.AppendLine("<?xml version=\"1.0\" encoding=\"gb2312\"?>");
            strresult.AppendLine("<Nodes>");

            //明确xmlnames中的文件的子文件，并去除重复文件
            List<string> ListStructFileName = new List<string>();
            foreach (string item in xmlnames)
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.XmlResolver = null;
                //重复文件去除—— xmlnames中存在添加的结构
                string[] fileNames = item.Split(new string[] { SplitChar }, StringSplitOptions.RemoveEmptyEntries);
                // An entry can join several paths with "||", and paths that do not exist are
                // skipped silently. Top-level paths are recorded in ListStructFileName but not
                // looked up there, so only child files are skipped when seen before.
                foreach (string fileName in fileNames)
                {
                    if (File.Exists(fileName))
                    {
                        string strParentPath = Path.GetDirectoryName(fileName);
                        xmldoc.Load(fileName);
                        ListStructFileName.Add(fileName.ToLower());
                        XmlNodeList xmlNodeList = xmldoc.SelectNodes("Nodes/Node");
                        foreach (XmlNode x in xmlNodeList)
                        {
                            strresult.AppendLine(x.OuterXml);
                            // A node's children follow it directly in the output and are resolved
                            // against this top-level file's folder.
                            LoadChidNode(context, ref strresult, x, strParentPath, ref ListStructFileName);
                        }
                    }
                }
            }
            if (!string.IsNullOrEmpty(extractXmlResultList))
            {
                XmlDocument exResultxmldoc = new XmlDocument();
                exResultxmldoc.XmlResolver = null;
                exResultxmldoc.LoadXml(extractXmlResultList);
                XmlNodeList xmlNodeList = exResultxmldoc.SelectNodes("Nodes/Node");
                foreach (XmlNode x in xmlNodeList)
                {
                    strresult.AppendLine(x.OuterXml);
                }
            }

            strresult.AppendLine("</Nodes>");
            return strresult.ToString();
        }

        /// <summary>
        /// Appends the nodes of each file named in the node's ChildFile attribute, recurses into
        /// their children, and registers each loaded path in ListStructFileName. Every Node must
        /// carry ChildFile; an empty value ends the recursion at that node. The returned string is
        /// always empty, because the output goes through strresult.
        /// </summary>
        private string LoadChidNode(IImportContext context, ref StringBuilder strresult,
            XmlNode node, string strParentPath, ref List<string> ListStructFileName)
        {
            string fileName = node.Attributes["ChildFile"].Value.ToString();

            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            string[] listfilename = fileName.Split(new string[] { SplitChar }, StringSplitOptions.RemoveEmptyEntries);
            XmlDocument chidxmldoc = new XmlDocument();
            chidxmldoc.XmlResolver = null;
            foreach (string itemname in listfilename)
            {
                if (!string.IsNullOrEmpty(itemname))
                {
                    // In structure-only mode only the file name is kept and joined to the
                    // top-level folder: ChildFile "D:\a\b.xml" under folder "E:\s" is read from
                    // "E:\s\b.xml".
                    if (context.GetIfOnlyStructFile())
                    {
                        string path = Path.GetFileName(itemname);
                        string strCurPath = Path.Combine(strParentPath, path);
                        if (ListStructFileName.IndexOf(strCurPath.ToLower()) >= 0)
                        {
                            continue;
                        }
                        if (File.Exists(strCurPath))
                        {
                            chidxmldoc.Load(strCurPath);
                            ListStructFileName.Add(strCurPath.ToLower());
                        }
                    }
                    else
                    {
                        // Every loaded child path is registered, so a child reached again
                        // through another parent or a cycle is skipped.
                        if (ListStructFileName.IndexOf(itemname.ToLower()) >= 0)
                        {
                            continue;
                        }
                        chidxmldoc.Load(itemname);
                        ListStructFileName.Add(itemname.ToLower());
                    }
                    XmlNodeList xmlNodeList = chidxmldoc.SelectNodes("Nodes/Node");
                    foreach (XmlNode x in xmlNodeList)
                    {
                        strresult.AppendLine(x.OuterXml);
                        // strParentPath is passed on unchanged, so every level resolves against
                        // the same top-level folder.
                        LoadChidNode(context, ref strresult, x, strParentPath, ref ListStructFileName);
                    }

                }
            }


            return "";
        }


        static class Nested
        {
            /// <summary>
            /// The explicit static constructor keeps Nested from being marked beforefieldinit, so
            /// instance is built when Nested is first accessed, and only once.
            /// </summary>
            static Nested() { }
            internal static readonly ImportHelper instance = new ImportHelper();
        }
        /// <summary>
        /// Set at the start of Import and Import2 and read by getContext, Options and Extract. It
        /// keeps the last import's context afterwards.
        /// </summary>
        public IImportContext _context;

    }

    /// <summary>
    /// 链接实体类
    /// </summary>

    public class LinkResult :
        ILinkResult
    {
        /// <summary>
        /// Starts with isdiff false and empty sequence strings; the other fields keep their
        /// defaults.
        /// </summary>
        public LinkResult()
        {
            isdiff = false;
            SumSeqLeveL = "";
            SeqLeveL = "";
        }
        /// <summary>
        /// Moves the reserved keys of proList into typed fields and removes them from it.
        /// PropertiesDic ends up as that same dictionary object, holding only ordinary properties,
        /// so the caller's dictionary is changed.
        /// </summary>
        public LinkResult(Dictionary<string, string> proList)
            : this()
        {
            if (proList.ContainsKey("__RawID__"))
            {
                this.RawID = proList["__RawID__"].ToString();
                proList.Remove("__RawID__");
            }
            if (proList.ContainsKey("ClassID"))
            {
                // A ClassID that is not a valid unsigned number throws out of the constructor.
                // RoleAClassID and RoleBClassID behave the same way.
                this.ClassID = Convert.ToUInt32(proList["ClassID"].ToString());
                proList.Remove("ClassID");
            }
            if (proList.ContainsKey("ObjectID"))
            {
                // On a parse failure ObjectID becomes -1, and because Remove sits inside the try,
                // "ObjectID" stays among the properties. For RoleAID and RoleBID the key is
                // removed either way.
                try
                {
                    this.ObjectID = Convert.ToInt32(proList["ObjectID"].ToString());
                    proList.Remove("ObjectID");
                }
                catch (Exception)
                {
                    ObjectID = -1;
                }

            }
            if (proList.ContainsKey("__PropertyPrifix__"))
            {
                this.PropertyPrifix = proList["__PropertyPrifix__"].ToString();
                proList.Remove("__PropertyPrifix__");
            }

            if (proList.ContainsKey("__RoleARawID__"))
            {
                this.RoleARawID = proList["__RoleARawID__"].ToString();
                proList.Remove("__RoleARawID__");
            }
            if (proList.ContainsKey("RoleAClassID"))
            {
                this.RoleAClassID = Convert.ToUInt32(proList["RoleAClassID"].ToString());
                proList.Remove("RoleAClassID");
            }
            if (proList.ContainsKey("RoleAID"))
            {
                try
                {
                    this.RoleAID = Convert.ToInt32(proList["RoleAID"].ToString());
                }
                catch (Exception)
                {
                    RoleAID = -1;
                }
                proList.Remove("RoleAID");
            }

            if (proList.ContainsKey("__RoleBRawID__"))
            {
                this.RoleBRawID = proList["__RoleBRawID__"].ToString();
                proList.Remove("__RoleBRawID__");
            }
            if (proList.ContainsKey("RoleBClassID"))
            {
                this.RoleBClassID = Convert.ToUInt32(proList["RoleBClassID"].ToString());
                proList.Remove("RoleBClassID");
            }
            if (proList.ContainsKey("RoleBID"))
            {
                try
                {
                    this.RoleBID = Convert.ToInt32(proList["RoleBID"].ToString());
                }
                catch (Exception)
                {
                    RoleBID = -1;
                }
                proList.Remove("RoleBID");
            }

            // An empty "__Keys__" gives an empty array, and "a,b" gives ["a","b"]. Without the
            // key, KeyWord stays null.
            if (proList.ContainsKey("__Keys__"))
            {
                if (string.IsNullOrEmpty(proList["__Keys__"]))
                {
                    this.KeyWord = new string[0];
                }
                else
                {
                    this.KeyWord = proList["__Keys__"].Split(new char[] { ',' });
                }
                proList.Remove("__Keys__");
            }
            // "__IsGlobal__" is dropped without being copied into IsGlobal.
            if (proList.ContainsKey("__IsGlobal__"))
            {
                proList.Remove("__IsGlobal__");
            }
            this.PropertiesDic = proList;
        }
        public IEntityResult RoleA { get; set; }

        public IEntityResult RoleB { get; set; }

        public int ObjectID { get; set; }

        public uint ClassID { get; set; }

        public string RawID { get; set; }

        /// <summary>
        /// RoleA 的整数ID
        /// </summary>
        public int RoleAID { get; set; }
        /// <summary>
        /// RoleA 的ClassID
        /// </summary>
        public uint RoleAClassID { get; set; }
        /// <summary>
        /// RoleA 的RawID
        /// </summary>
        public string RoleARawID { get; set; }

        /// <summary>
        /// RoleB 的整数ID
        /// </summary>
        public int RoleBID { get; set; }
        /// <summary>
        /// RoleB 的ClassID
        /// </summary>
        public uint RoleBClassID { get; set; }
        /// <summary>
        /// RoleB 的RawID
        /// </summary>
        public string RoleBRawID { get; set; }

        public string PropertyPrifix
        {
            get;
            set;
        }

        public string IsGlobal { get; set; }

        public string[] KeyWord { get; set; }

        public string SeqLeveL { get; set; }

        public string Key { get; set; }

        public bool isdiff { get; set; }

        public string SumSeqLeveL { get; set; }

        private int m_parentisexistdb;
        public int parentisexistdb
        {
            get { return m_parentisexistdb; }
            set { m_parentisexistdb = value; }
        }

        public Dictionary<string, string> PropertiesDic { get; set; }

        /// <summary>
        /// Flattens the link back into the reserved keys plus its properties. "__Keys__" is added
        /// only when there is at least one key word, and PropertyPrifix and the sequence fields are
        /// left out. The link helper converts the properties according to ClassID before they are
        /// added.
        /// </summary>
        public Dictionary<string, object> ToDictionary()
        {
            Dictionary<string, object> dic = new Dictionary<string, object>();

            dic.Add("__RawID__", this.RawID);
            dic.Add("ClassID", this.ClassID);

            dic.Add("ObjectID", this.ObjectID);


            dic.Add("__RoleARawID__", this.RoleARawID);
            dic.Add("RoleAClassID", this.RoleAClassID);
            dic.Add("RoleAID", this.RoleAID);

            dic.Add("__RoleBRawID__", this.RoleBRawID);
            dic.Add("RoleBClassID", this.RoleBClassID);
            dic.Add("RoleBID", this.RoleBID);

            if (KeyWord != null && KeyWord.Count() > 0)
            {
                dic.Add("__Keys__", this.KeyWord);
            }
            // A property named like a fixed key such as "ClassID" makes Add throw on the
            // duplicate.
            Dictionary<string, object> proDic = ImportInterface.Instance.get_LinkResultHelper("").GetProperties(ClassID, this.PropertiesDic);
            foreach (KeyValuePair<string, object> pair in proDic)
            {
                dic.Add(pair.Key, pair.Value);
            }
            return dic;
        }
    }

    public class Node2Entity
    {
        public string NodeGuid { get; set; }
        public string EntityGuid { get; set; }

        public string Configname;
    }

    public class Node2Node : NodeResult
    {
        /// <summary>
        /// 左边的Parent/Node  
        /// </summary>
        public string GUIDA { get; set; }
        /// <summary>
        /// 右边的Parent/Node  如果是组件为组件的GUID
        /// </summary>
        public string GUIDB { get; set; }

        public string BOMGUID { get; set; }

    }
}

/*
 * Serves as a lazily created singleton that turns JSON configuration under the app's
 * Extract/Config folder into data for the import screens. TabPagesDic reads the current method's
 * display file into tab page objects holding button flags and class ID lists for the product and
 * document trees, and caches them until the context's method name changes. GetNodeIcon finds the
 * display rules for an entity's class and matches the entity's and link's property values against
 * them to set font colour, background, icons and illustration. GetEntityOpRuleValue and
 * GetLinkOpRuleValue return the first operation rule whose property values match, and GetOPlist
 * uses that rule's description to pick an operation dictionary. The context property must be set
 * before any config is read, because every file path is built from its app and method names.
 */
using SYDATO.Import.Interface;
using SYDATO.Import.Log;
using JsonConfig;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

namespace SYDATO.Import.Common
{
    public class DisplayHelper
    {
        /// <summary>
        /// Root IDs of the page being parsed in TabPagesDic. The list is cleared and refilled for
        /// each page, so after a rebuild it holds the roots of the last page read from the Display
        /// section.
        /// </summary>
        public static List<UInt32> Rarry = new List<uint>();
        private static DisplayHelper _instance = null;
        /// <summary>
        /// Display rules keyed by ClassID as decimal text. Each entry lists property names and the
        /// appearances to apply when those properties' values match.
        /// </summary>
        private Dictionary<string, TreeNodeDisplayCfg[]> treenodedisplaycfgs;
        /// <summary>
        /// Operation rules keyed by entity ClassID text or "Default", filled from the Entity
        /// section of OpRuleNameConfig.json.
        /// </summary>
        private Dictionary<string, OpRuleCfg[]> _entityMatchOpRuleName;
        /// <summary>
        /// Same layout as the entity rules, filled from the Link section and keyed by link ClassID
        /// text or "Default".
        /// </summary>
        private Dictionary<string, OpRuleCfg[]> _linkMatchOpRuleName;
        /// <summary>
        /// 图标字典
        /// </summary>
        private Dictionary<string, Image> imgDics = new Dictionary<string, Image>();
        /// <summary>
        /// TabPag对象集合
        /// </summary>
        private Dictionary<string, TabPageObject> tabPagesDic;

        /// <summary>
        /// 方法名称
        /// </summary>
        private string _methodName = string.Empty;
        private DisplayHelper() { }

        /// <summary>
        /// Creates the instance on first access and returns that same object afterwards. The
        /// private constructor leaves this as the only way to get one.
        /// </summary>
        public static DisplayHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new DisplayHelper();
                }
                return _instance;
            }
        }

        private Dictionary<string, TreeNodeDisplayCfg[]> TreeNodeDisplayCfgs
        {
            get
            {
                // Loaded on first use from TreeNodeDisplay.json in the app's Extract/Config
                // folder. A null result leaves the field null, so the file is read again on the
                // next access.
                if (this.treenodedisplaycfgs == null)
                {
                    var file = jsonbase.GetEapCommAppCfgDIR(@"Extract/Config", "TreeNodeDisplay.json", context.GetAppName());
                    this.treenodedisplaycfgs = JsonHelper.ReadFromFile<
                        Dictionary<string, TreeNodeDisplayCfg[]>>
                        (file, "TreeNodeDisplayCfg");
                }
                return this.treenodedisplaycfgs;
            }
        }

        /// <summary>
        /// 实体匹配操作规则
        /// </summary>
        public Dictionary<string, OpRuleCfg[]> EntityMatchOpRuleName
        {
            get
            {
                // Read once from the Entity section. A null result leaves the field null, so
                // GetEntityOpRuleValue shows its error and the file is tried again on the next
                // call.
                if (_entityMatchOpRuleName == null)
                {
                    _entityMatchOpRuleName = JsonHelper.ReadFromFile<Dictionary<string, OpRuleCfg[]>>(jsonbase.GetEapCommAppCfgDIR("Extract/Config", "OpRuleNameConfig.json", context.GetAppName()), "Entity");
                }
                return _entityMatchOpRuleName;
            }
        }

        /// <summary>
        /// 关系匹配操作规则
        /// </summary>
        public Dictionary<string, OpRuleCfg[]> LinkMatchOpRuleName
        {
            get
            {
                // Read lazily from the Link section of the same file, with the same retry on a
                // null result.
                if (_linkMatchOpRuleName == null)
                {
                    _linkMatchOpRuleName = JsonHelper.ReadFromFile<Dictionary<string, OpRuleCfg[]>>(jsonbase.GetEapCommAppCfgDIR("Extract/Config", "OpRuleNameConfig.json", context.GetAppName()), "Link");
                }
                return _linkMatchOpRuleName;
            }
        }

        /// <summary>
        /// Supplies the app name and the current method name used in every config path. It has to
        /// be assigned before any of the lazy properties, GetNodeIcon or the rule lookups run.
        /// </summary>
        public IImportContext context { get; set; }

        /// <summary>
        /// 界面显示配置文件
        /// </summary>
        private string DisplaySettingJson
        {
            get
            {
                // For a method named Foo this points to FooConfig.json in Extract/Config/Foo. The
                // path is rebuilt on each read, so it follows the context's current method.
                return jsonbase.GetEapCommAppCfgDIR(string.Format(@"Extract/Config/{0}", context.GetMethodName()), context.GetMethodName() + "Config.json", context.GetAppName());
            }
        }

        /// <summary>
        /// TabPag对象集合
        /// </summary>
        public Dictionary<string, TabPageObject> TabPagesDic
        {
            get
            {
                // The cache belongs to one method name. When the context reports another method,
                // the pages are discarded and rebuilt from that method's config.
                if (_methodName != context.GetMethodName())
                {
                    tabPagesDic = null;
                }
                if (tabPagesDic == null)
                {
                    // Stored before parsing so that later reads with the same method reuse this
                    // dictionary.
                    _methodName = context.GetMethodName();
                    tabPagesDic = new Dictionary<string, TabPageObject>();
                    // Display is an object whose properties are pages. Each property name becomes
                    // the dictionary key, and its value holds that page's settings.
                    var Display = JsonHelper.ReadFromFile<Object>(this.DisplaySettingJson, "Display");
                    //Data为空时候不给予返回
                    if (Display != null)
                    {
                        foreach (var item in Display as IEnumerable)
                        {
                            TabPageObject tabpageobj = new TabPageObject();
                            var pagename = (item as JProperty).Name;
                            var jsonobj = (item as JProperty).Value;
                            // PageName, ClassName and FilePath are read directly, so a missing key
                            // throws during the rebuild.
                            tabpageobj.PageName = jsonobj["PageName"].ToString();
                            tabpageobj.RefClassName = jsonobj["ClassName"].ToString();
                            tabpageobj.RefDllFilepath = jsonobj["FilePath"].ToString();
                            // FileFilter is optional. Only the text True, in any letter case,
                            // turns filtering on; any other text or a missing key leaves it off.
                            if (jsonobj["FileFilter"] != null && jsonobj["FileFilter"].ToString().Equals("True", StringComparison.OrdinalIgnoreCase))
                            {
                                tabpageobj.IfFileFilter = true;
                            }
                            else
                            {
                                tabpageobj.IfFileFilter = false;
                            }

                            // Rarry is shared by all pages and is emptied here before this page's
                            // Root entries are added.
                            DisplayHelper.Rarry.Clear();
                            if (jsonobj["Root"].Count() >= 0)
                            {
                                for (int i = 0; i < jsonobj["Root"].Count(); i++)
                                {
                                    // Each Root entry is parsed as an unsigned 32-bit number. Text
                                    // or a negative value such as "-1" fails the conversion, and
                                    // the exception ends the rebuild.
                                    DisplayHelper.Rarry.Add(Convert.ToUInt32(jsonobj["Root"][i].ToString()));
                                }
                                tabpageobj.WindowsName = jsonobj["Windowname"].ToString();

                                //界面菜单按钮配置集合为空时,默认按钮可用
                                if (string.IsNullOrEmpty(jsonobj["btnAddFildsEnable"].ToString()))
                                {
                                    // All seven buttons are enabled only when both of the first
                                    // two flags are empty. With the first empty and the second
                                    // filled, no button flag is assigned here.
                                    if (string.IsNullOrEmpty(jsonobj["btnAddFildsInfolderEnable"].ToString()))
                                    {
                                        tabpageobj.btnAddFildsEnable = true;
                                        tabpageobj.btnAddFildsInfolderEnable = true;
                                        tabpageobj.btnRetieveEnable = true;
                                        tabpageobj.btnResetEnable = true;
                                        tabpageobj.btnValidateEnable = true;
                                        tabpageobj.btnInputEnable = true;
                                        tabpageobj.btnCancelEnable = true;
                                    }
                                }
                                else
                                {
                                    // Once the first flag has text, every flag is parsed with
                                    // Convert.ToBoolean. Each must then read true or false in any
                                    // case; any other text, including empty, throws
                                    // FormatException.
                                    tabpageobj.btnAddFildsEnable = Convert.ToBoolean(jsonobj["btnAddFildsEnable"].ToString());
                                    tabpageobj.btnAddFildsInfolderEnable = Convert.ToBoolean(jsonobj["btnAddFildsInfolderEnable"].ToString());
                                    tabpageobj.btnRetieveEnable = Convert.ToBoolean(jsonobj["btnRetieveEnable"].ToString());
                                    tabpageobj.btnResetEnable = Convert.ToBoolean(jsonobj["btnResetEnable"].ToString());
                                    tabpageobj.btnValidateEnable = Convert.ToBoolean(jsonobj["btnValidateEnable"].ToString());
                                    tabpageobj.btnInputEnable = Convert.ToBoolean(jsonobj["btnInputEnable"].ToString());
                                    tabpageobj.btnCancelEnable = Convert.ToBoolean(jsonobj["btnCancelEnable"].ToString());
                                }
                                List<uint> EntityClassIDList;
                                List<uint> LinkClassIDList;
                                // PrdTree is optional. When it is present, its Entity and Link
                                // class names become ID lists stored under the tree's name.
                                var prdTree = JsonHelper.ReadFromJsonByJObject<Object>(jsonobj.ToString(), "PrdTree");
                                if (prdTree != null)
                                {
                                    Dictionary<string, List<uint>> dicList = new Dictionary<string, List<uint>>();
                                    this.GetTreeSetting(jsonobj.ToString(), "PrdTree", out EntityClassIDList, out LinkClassIDList);
                                    dicList.Add("Entity", EntityClassIDList);
                                    dicList.Add("Link", LinkClassIDList);
                                    tabpageobj.Trees.Add("PrdTree", dicList);
                                }


                                var docTree = JsonHelper.ReadFromJsonByJObject<Object>(jsonobj.ToString(), "DocTree");
                                if (docTree != null)
                                {
                                    Dictionary<string, List<uint>> dicList = new Dictionary<string, List<uint>>();
                                    this.GetTreeSetting(jsonobj.ToString(), "DocTree", out EntityClassIDList, out LinkClassIDList);
                                    dicList.Add("Entity", EntityClassIDList);
                                    dicList.Add("Link", LinkClassIDList);
                                    tabpageobj.Trees.Add("DocTree", dicList);

                                    // Pages are added only inside the DocTree branch, so a page
                                    // without DocTree is parsed and then dropped. The ContainsKey
                                    // check keeps an existing entry instead of throwing on a
                                    // repeated name.
                                    if (!tabPagesDic.ContainsKey(pagename))
                                    {
                                        tabPagesDic.Add(pagename, tabpageobj);
                                    }
                                }

                            }
                        }
                    }
                }
                // An empty dictionary comes back when the Display section is missing.
                return tabPagesDic;
            }
        }


        /// <summary>
        /// 获取对应树节点ClassID集合
        /// </summary>
        private void GetTreeSetting(string json, string TreeName, out List<UInt32> EntityClassIDList, out List<UInt32> LinkClassIDList)
        {
            // Both lists are assigned before any read that could fail, which satisfies the out
            // parameters.
            EntityClassIDList = new List<UInt32>();
            LinkClassIDList = new List<UInt32>();

            // Reads the string arrays at TreeName.Entity and TreeName.Link, for example
            // PrdTree.Entity.
            var EntityClassname = JsonHelper.ReadFromJsonByJObject<String[]>(json, TreeName, "Entity");
            var Linkclassname = JsonHelper.ReadFromJsonByJObject<String[]>(json, TreeName, "Link");
            // Class names are turned into ClassIDs and kept in first-seen order without repeats.
            // Duplicates are dropped by ID, so names ["A","B","A"] give two entries, and two names
            // that map to one ID give one.
            foreach (var className in EntityClassname)
            {
                var classID = ImportInterface.Instance.GetEAPDocmentHelper("").GetClassIDByClassName(className);
                if (!EntityClassIDList.Contains(classID))
                {
                    EntityClassIDList.Add(classID);
                }
            }
            foreach (var className in Linkclassname)
            {
                var classID = ImportInterface.Instance.GetEAPDocmentHelper("").GetClassIDByClassName(className);
                if (!LinkClassIDList.Contains(classID))
                {
                    LinkClassIDList.Add(classID);
                }
            }
        }



        /// <summary>
        /// 获取节点图标
        /// </summary>
        public void GetNodeIcon(IEntityResult entity, ILinkResult link, ref NodeAppenrence appenrence)
        {
            // A class with no display entry has no appearances, so the node keeps its look.
            TreeNodeDisplayCfg[] classCfg = new TreeNodeDisplayCfg[0];
            // Display entries are keyed by the entity's ClassID written as decimal text.
            if (this.TreeNodeDisplayCfgs.ContainsKey(entity.ClassID.ToString()))
            {
                classCfg = this.TreeNodeDisplayCfgs[entity.ClassID.ToString()];
            }
            this.GetNodeAppearenceByEntityPeoperties(entity, link, classCfg, ref appenrence);
        }

        /// <summary>
        /// Applies, in config order, every appearance whose expected values all match the object's
        /// values for its config's property names. Later matches overwrite colours and append
        /// further icons. A Default entry is used afterwards when at most one icon resulted.
        /// </summary>
        private void GetNodeAppearenceByEntityPeoperties(IEntityResult obj, ILinkResult lobj, TreeNodeDisplayCfg[] classCfg, ref NodeAppenrence appenrence)
        {
            foreach (var cfg in classCfg)
            {
                var cfgPropName = cfg.propertyname;
                // One value per property name, in the same order as the propvalue entries of each
                // appearance, which are read by the same index.
                var objValues = this.GetObjPropValues(obj, lobj, cfgPropName);
                var proplength = objValues.Count();
                foreach (var itm in cfg.appearances)
                {
                    int sum = 0;
                    for (int i = 0; i < proplength; i++)
                    {
                        var objvalue = objValues[i];
                        var cfgvalue = itm.propvalue[i];
                        // A property with no value stops the comparison, so sum stays below the
                        // count and the appearance is not applied.
                        if (objvalue == null)
                        {
                            break;
                        }
                        // Maps stored flags to config wording, e.g. "1" against "true" or "!true"
                        // counts as "True".
                        if (objvalue == "0" && cfgvalue.ToLower().TrimStart('!') == "false")
                        {
                            objvalue = "False";
                        }
                        if (objvalue == "1" && cfgvalue.ToLower().TrimStart('!') == "true")
                        {
                            objvalue = "True";
                        }
                        // A ! inverts the test, and every ! is stripped before comparing. The
                        // position counts when the values differ ignoring case: config !Open with
                        // value Closed counts, and with value Open it does not.
                        if (cfgvalue.StartsWith("!"))
                        {
                            cfgvalue = cfgvalue.Replace("!", "");
                            if (cfgvalue.ToLower() != objvalue.ToLower())
                            {
                                sum = sum + 1;
                            }
                            continue;
                        }
                        // Plain entries count on a case-insensitive match, for example config
                        // Released against value released.
                        if (cfgvalue.ToLower() == objvalue.ToLower())
                        {
                            sum = sum + 1;
                        }
                    }
                    // The appearance is applied only when every position counted. With proplength
                    // 3 and two matches, nothing changes.
                    if (sum == proplength)
                    {
                        this.SetNodeApperance(itm, ref appenrence);
                    }
                }
            }

            // Fallback when no icon or only one was added: each config whose property names
            // include Default applies its first appearance.
            if (appenrence.NodeIcon == null || appenrence.NodeIcon.Count <= 1)
            {
                foreach (var cfg in classCfg)
                {
                    if (cfg.propertyname.ToList().Contains("Default") == true && cfg.appearances.Length != 0)
                    {
                        this.SetNodeApperance(cfg.appearances[0], ref appenrence);
                    }
                }
            }
        }

        /// <summary>
        /// Copies one appearance onto the node. Colours are set only when configured, the icon only
        /// when its file exists, and the illustration always.
        /// </summary>
        private void SetNodeApperance(NodeAppenrenceCfg appenrenceCfg, ref NodeAppenrence appenrence)
        {
            if (!string.IsNullOrWhiteSpace(appenrenceCfg.fontcolor))
            {
                var fontColor = Color.Black;
                // A colour that fails to parse comes back Transparent and leaves the default.
                var cfgFontColor = this.GetColor(appenrenceCfg.fontcolor);
                if (cfgFontColor != Color.Transparent)
                {
                    fontColor = cfgFontColor;
                }
                appenrence.FontColor = fontColor;
            }

            if (!string.IsNullOrWhiteSpace(appenrenceCfg.bgcolor))
            {
                // Background falls back to the system window colour in the same way that the font
                // falls back to black.
                var backColor = SystemColors.Window;
                var cfgBackColor = this.GetColor(appenrenceCfg.bgcolor);
                if (cfgBackColor != Color.Transparent)
                {
                    backColor = cfgBackColor;
                }
                appenrence.BgColor = backColor;
            }

            // nodeicon is a file name under the shared images directory. A missing file adds no
            // icon.
            var iconPath = Path.Combine(Common.CommonString.ImagesDirectory, appenrenceCfg.nodeicon);
            if (File.Exists(iconPath))
            {
                // Images are cached by nodeicon name for the life of the singleton, so every node
                // using the same icon gets the same Image object.
                if (imgDics.ContainsKey(appenrenceCfg.nodeicon))
                {
                    // NodeIcon starts as an empty list, so Add can be called on it.
                    appenrence.NodeIcon.Add(imgDics[appenrenceCfg.nodeicon]);
                }
                else
                {
                    // First use loads the file from disk and stores the image for reuse.
                    var nodeIcon = Image.FromFile(iconPath);
                    appenrence.NodeIcon.Add(nodeIcon);
                    imgDics.Add(appenrenceCfg.nodeicon, nodeIcon);
                }
            }
            // Overwritten even when the appearance has no illustration.
            appenrence.Illustration = appenrenceCfg.illustration;
        }

        /// <summary>
        /// Text with commas is read as red, green and blue, so "255,128,0" gives an orange, and
        /// parts after the third are ignored. Any other text goes to Color.FromName. A parse error,
        /// a missing part or a component outside 0 to 255 throws; it is caught, and Transparent
        /// comes back.
        /// </summary>
        private Color GetColor(string colorkey)
        {
            var color = Color.Transparent;
            try
            {
                if (colorkey.Contains(","))
                {
                    var rgb = colorkey.Split(',');
                    color = Color.FromArgb(Int32.Parse(rgb[0]), Int32.Parse(rgb[1]), Int32.Parse(rgb[2]));
                }
                else
                {
                    color = Color.FromName(colorkey);
                }
            }
            catch
            {
            }
            return color;
        }

        /// <summary>
        /// Builds one value per property name. Names starting with L_ are read from the link after
        /// the prefix is dropped, and others from the entity. A missing State or Reference
        /// property, in any case, reads as "0"; any other missing property is null. For example,
        /// L_State with no link gives "0", and L_Owner gives null.
        /// </summary>
        private string[] GetObjPropValues(IEntityResult obj, ILinkResult lobj, string[] propNames)
        {
            var propCount = propNames.Count();
            var objValues = new string[propCount];
            for (int i = 0; i < propCount; i++)
            {
                var pname = propNames[i];
                if (pname.StartsWith("L_"))
                {
                    var plgname = pname.Remove(0, 2);
                    // A missing link, or one without properties, is treated as having none, so
                    // only the State and Reference defaults apply.
                    if (lobj == null || lobj.PropertiesDic.Count < 1)
                    {
                        if (plgname.ToLower() == "state")
                        {
                            objValues[i] = "0";
                        }
                        else if (plgname.ToLower() == "reference")
                        {
                            objValues[i] = "0";
                        }
                        else
                        {
                            objValues[i] = null;
                        }
                    }
                    else if (lobj.PropertiesDic.ContainsKey(plgname))
                    {
                        objValues[i] = lobj.PropertiesDic[plgname];
                    }
                    else if (plgname.ToLower() == "state")
                    {
                        objValues[i] = "0";
                    }
                    else if (plgname.ToLower() == "reference")
                    {
                        objValues[i] = "0";
                    }
                    else
                    {
                        objValues[i] = null;
                    }
                }
                else
                {
                    if (obj.PropertiesDic.ContainsKey(pname))
                    {
                        objValues[i] = obj.PropertiesDic[pname];
                    }
                    else if (pname.ToLower() == "state")
                    {
                        objValues[i] = "0";
                    }
                    else if (pname.ToLower() == "reference")
                    {
                        objValues[i] = "0";
                    }
                    else
                    {
                        objValues[i] = null;
                    }
                }
            }

            return objValues;
        }

        /// <summary>
        /// 获取实体是否启用规则
        /// </summary>
        public OpRuleCfg GetEntityOpRuleValue(IEntityResult entity, ILinkResult link, bool ignoreFlag = false)
        {
            if (entity == null)
            {
                return null;
            }
            // Rules are tried in file order and the first match wins. A class with its own list
            // never falls back to Default: if none of its rules match, null comes back.
            if (EntityMatchOpRuleName != null)
            {
                //如果能帅选出来某类型的ClassID 就以该类型为准,否则默认为Defaul
                if (EntityMatchOpRuleName.ContainsKey(entity.ClassID.ToString()))
                {
                    foreach (var rule in EntityMatchOpRuleName[entity.ClassID.ToString()])
                    {
                        if (this.CalculateOpRuleValue(rule, entity, link))
                        {
                            return rule;
                        }
                    }
                }
                else if (EntityMatchOpRuleName.ContainsKey("Default"))
                {
                    foreach (var rule in EntityMatchOpRuleName["Default"])
                    {
                        if (this.CalculateOpRuleValue(rule, entity, link))
                        {
                            return rule;
                        }
                    }
                }
                return null;
            }
            else
            { 
                string operationRuleNameConfig = "operation_relatedconfiguration";
                // A missing Entity section shows the localized operation_relatedconfiguration
                // message and returns null. This repeats on each call while the section cannot be
                // read.
                CXMessageBox.Error(Language.Instance.GetCaption(operationRuleNameConfig));
                return null;
            }
        }

        /// <summary>
        /// 计算是否为此匹配项
        /// </summary>
        public bool CalculateOpRuleValue(OpRuleCfg opRule, IEntityResult entity, ILinkResult link)
        {
            // Collects the value of each listed property, L_ names from the link and others from
            // the entity. It fails as soon as a property is absent or its owner is null.
            var RuleValue = new List<string>();
            bool isCorrect = true;
            foreach (var propertname in opRule.PropertyName)
            {
                if (propertname.StartsWith("L_"))
                {
                    var plgname = propertname.Remove(0, 2);
                    if (link != null && link.PropertiesDic.ContainsKey(plgname))
                    {
                        RuleValue.Add(link.PropertiesDic[plgname]);
                    }
                    else
                    {
                        isCorrect = false;
                    }
                }
                else
                {
                    if (entity != null && entity.PropertiesDic.ContainsKey(propertname))
                    {
                        RuleValue.Add(entity.PropertiesDic[propertname]);
                    }
                    else
                    {
                        isCorrect = false;
                    }
                }

                if (!isCorrect)
                {
                    return isCorrect;
                }
            }

            // Value holds expected values separated by |, compared by position and ignoring case.
            // For example, PropertyName [State, L_Kind] with Value "1|Doc" matches when the
            // entity's State is 1 and the link's Kind is doc. Empty parts are dropped, so "1||Doc"
            // gives two values, and properties beyond the number of values are not compared.
            var oprulevalue = opRule.Value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < oprulevalue.Length; i++)
            {
                if (!RuleValue[i].Equals(oprulevalue[i], StringComparison.OrdinalIgnoreCase))
                {
                    isCorrect = false;
                    break;
                }
            }

            return isCorrect;
        }

        /// <summary>
        /// 获取关系是否启用规则
        /// </summary>
        public OpRuleCfg GetLinkOpRuleValue(IEntityResult entity, ILinkResult link, bool ignoreFlag = false)
        {
            // Same lookup as for entities, but keyed by the link's ClassID and reading the Link
            // section. A null link gives null before any config is read.
            if (link == null)
            {
                return null;
            }

            if (LinkMatchOpRuleName != null)
            {
                //如果能帅选出来某类型的ClassID 就以该类型为准,否则默认为Defaul
                if (LinkMatchOpRuleName.ContainsKey(link.ClassID.ToString()))
                {
                    foreach (var rule in LinkMatchOpRuleName[link.ClassID.ToString()])
                    {
                        if (this.CalculateOpRuleValue(rule, entity, link))
                        {
                            return rule;
                        }
                    }
                }
                else if (LinkMatchOpRuleName.ContainsKey("Default"))
                {
                    foreach (var rule in LinkMatchOpRuleName["Default"])
                    {
                        if (this.CalculateOpRuleValue(rule, entity, link))
                        {
                            return rule;
                        }
                    }
                }
                return null;
            }
            else
            {
                string str = "operation_relatedconfiguration";
                CXMessageBox.Error(Language.Instance.GetCaption(str));
                return null;
            }
        }

        /// <summary>
        /// 获取操作界面配置文件
        /// </summary>
        public void GetOPlist(object obj, OpRuleItem OpRule, ref Dictionary<string, string> value)
        {
            // Any failure, such as a missing config key, sets value to null. With no matching
            // rule the ClassID and "Default" entries are looked up.
            try
            {
                // obj is expected to be a list holding the entity, the link and the import mode as
                // a number, in that order. A null obj leaves value as it was.
                if (obj == null) { return; }
                List<object> paras = obj as List<object>;
                IEntityResult folder = paras[0] as IEntityResult;
                ILinkResult entity = paras[1] as ILinkResult;
                int importMode = Convert.ToInt32(paras[2]);
                string key = string.Empty;
                // For entity import, the keys tried are the matched rule's description, then the
                // ClassID text, then Default. An ObjectID below zero leaves value unchanged.
                if (importMode == (int)EnumImportMode.EntityImport)
                {
                    if (folder.ObjectID > -1)
                    {
                        uint classid = folder.ClassID;
                        // A missing rule or description becomes an empty-string lookup before the
                        // class key is tried.
                        string oprulename = DisplayHelper.Instance.GetEntityOpRuleValue(folder, entity, true)?.Description ?? string.Empty;
                        if (OpRule.Entity.ContainsKey(oprulename))
                        {
                            value = OpRule.Entity[oprulename];
                        }
                        else
                        {
                            key = string.Format("{0}", classid);
                            if (OpRule.Entity.ContainsKey(key))
                            {
                                value = OpRule.Entity[key];
                            }
                            else
                            {
                                value = OpRule.Entity["Default"];
                            }
                        }
                    }
                }
                else if (importMode == (int)EnumImportMode.LinkImport)
                {
                    // Link import tries the link's rule description, then its ClassID, then
                    // Default. Any other import mode leaves value unchanged.
                    if (entity.ObjectID > -1)
                    {
                        string oprulename = DisplayHelper.Instance.GetLinkOpRuleValue(folder, entity)?.Description ?? string.Empty;
                        if (OpRule.Link.ContainsKey(oprulename))
                        {
                            value = OpRule.Link[oprulename];
                        }
                        else
                        {
                            key = entity.ClassID.ToString();
                            if (OpRule.Link.ContainsKey(key))
                            {
                                value = OpRule.Link[key];
                            }
                            else
                            {
                                value = OpRule.Link["Default"];
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                value = null;
            }
        }
    }
}

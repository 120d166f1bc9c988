/*
 * Turns the option labels a user has checked into extraction and validation settings. Label
 * lookups go through the static Options table. It is loaded once per process from the
 * ExtractorOptions context parameter or else from ExtractorOptions.json, and it pairs each label
 * (Value) with a code string (Type). IsContainsOptions reports whether any input label carries one
 * of the given codes, and the Analyze methods combine those answers into settings maps or a name
 * list. The SetDefaultOptions methods reset the checked state of codes 3, 4 and 6 in a given
 * option array from the context's file extensions, one also mirroring it into a CheckedListBox.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 处理选项的帮助类
    /// </summary>
    public class OptionHelper
    {
        /// <summary>
        /// Process-wide cache shared by every OptionHelper instance; once filled it is never
        /// reloaded, so a later change to the context parameter or the file is not picked up.
        /// </summary>
        private static OptionObject[] options;

        private static OptionObject[] Options
        {
            get
            {
                if (options == null)
                {
                    var value = string.Empty;
                    // A non-empty ExtractorOptions context parameter takes precedence. A missing
                    // parameter, a non-string value (the as cast gives null) or an empty string
                    // falls back to the JSON file.
                    if (ImportHelper.Instance.getContext().HaveParameter("ExtractorOptions"))
                    {
                        value = ImportHelper.Instance.getContext().GetParameter("ExtractorOptions") as string;
                    }

                    if (string.IsNullOrEmpty(value))
                    {
                        //调用公用方法从json加载类型名称
                        options = JsonHelper.ReadFromFile<OptionObject[]>(System.IO.Path.Combine(CommonString.JsonDirectory, CommonString.BehaviorName, "ExtractorOptions.json"), "RetieveOption");
                    }
                    else
                    {
                        options = JsonHelper.ReadFromJsonByJObject<OptionObject[]>(value, "RetieveOption");
                        //反算时以前所拥有的属性不可消失的属性
                        string jsonpath = System.IO.Path.Combine(CommonString.JsonDirectory, CommonString.BehaviorName, "ExtractorOptions.json");
                        OptionObject[] oldoptions = null;
                        // When options come from the parameter, the file is still read so that
                        // some codes keep the checked state stored in the file.
                        oldoptions = JsonHelper.ReadFromFile<OptionObject[]>(jsonpath, "RetieveOption");

                        foreach (OptionObject op in options)
                        {
                            var item = op.Type;

                            // Codes 20, 15, 13 and 19 are the ones restored: "." + code + "." must
                            // occur after index 0 in "...20.15.13.19.". Code "15" finds ".15." at
                            // index 5 and takes the file's Itemchecked, while code "3" is not
                            // found (-1) and keeps the parameter's state. A code listed twice in
                            // the file ends with the last match.
                            if (("...20.15.13.19.".IndexOf("." + item + ".")) > 0)
                            {
                                foreach (OptionObject oldop in oldoptions)
                                {
                                    if (op.Type == oldop.Type)
                                    {
                                        op.Itemchecked = oldop.Itemchecked;
                                    }
                                }
                            }
                        }
                    }
                }
                return options;
            }
        }

        /// <summary>
        /// 获取选项序号集合
        /// </summary>
        /// <param name="optionItems">选项值</param>
        /// <returns></returns>
        public List<string> GetOptionNO(string[] optionItems)
        {
            // Returns codes in input order: each label takes the Type of the first option whose
            // Value equals it exactly. Unknown labels are skipped and a label given twice yields
            // its code twice; labels [A, X] with option A of code 3 and no option X give ["3"].
            List<string> selectOptions = new List<string>();
            for (int i = 0; i < optionItems.Count(); i++)
            {
                string selectValue = optionItems[i];
                foreach (OptionObject o in Options)
                {
                    if (o.Value == selectValue)
                    {
                        selectOptions.Add(o.Type);
                        break;
                    }
                }
            }
            return selectOptions;
        }
        /// <summary>
        /// 分析抽取所有选项
        /// </summary>
        /// <param name="optionItems">被选中显示值</param>
        /// <returns></returns>
        public Dictionary<string, string> AnalyzeExtractOptions(string[] optionItems)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ExtractOptions eo = new ExtractOptions();
            // Any of codes 3, 4 or 5 switches both drawing and 3D document extraction on and
            // drawing-structure extraction off; fields not set here keep whatever ExtractOptions
            // starts with.
            if (IsContainsOptions(optionItems, "3", "4", "5"))
            {
                eo.ExtractDrawingValue = "1";
                eo.Extract3DDocumentValue = "1";
                eo.ExtractDrawingStructValue = "0";
            }

            // Codes 6 and 7 are tested after that block so they override it: with 3 and 6 both
            // checked, drawing extraction is set to "1" and then back to "0".
            if (IsContainsOptions(optionItems, "6"))
            {
                eo.ExtractDrawingValue = "0";
            }

            if (IsContainsOptions(optionItems, "7"))
            {
                eo.Extract3DDocumentValue = "0";
            }

            if (IsContainsOptions(optionItems, "13"))
            {
                eo.ExtractSpeedpakValue = "1";
            }

            if (IsContainsOptions(optionItems, "15"))
            {
                eo.ExtractExcludeFromBOMValue = "1";
            }

            if (IsContainsOptions(optionItems, "18"))
            {
                eo.ExtractWeldingBOMValue = "1";
            }

            if (IsContainsOptions(optionItems, "19"))
            {
                eo.ExtractOnlySelectedValue = "1";
            }

            // Code 6 also sets ExtractGet2dSamename3dValue and code 7 (next) sets
            // ExtractGet3dSamename2dValue, in addition to switching their extraction off above.
            if (IsContainsOptions(optionItems, "6"))
            {
                eo.ExtractGet2dSamename3dValue = "1";
            }

            if (IsContainsOptions(optionItems, "7"))
            {
                eo.ExtractGet3dSamename2dValue = "1";
            }

            if (IsContainsOptions(optionItems, "20"))
            {
                eo.ExtractClearCacheValue = "1";
            }

            // The condition holds whenever 21 is checked, so 21 selects rule "1" even with 22 also
            // checked. 22 alone selects "2", and neither leaves StructureOpRuleValue at its
            // initial value.
            if (IsContainsOptions(optionItems, "21") && IsContainsOptions(optionItems, "22") || IsContainsOptions(optionItems, "21"))
            {
                eo.StructureOpRuleValue = "1";   //	第一个规则生效
            }
            else if (IsContainsOptions(optionItems, "22"))
            {
                eo.StructureOpRuleValue = "2";   //	第二个规则生效
            }

            // MatchedOpRuleTypeValue always gets a value: "1" with code 23, otherwise "2".
            if (IsContainsOptions(optionItems, "23"))
            {
                eo.MatchedOpRuleTypeValue = "1";	//按对象形态规则
            }
            else
            {
                //有可能属性中只有产品形态，必须给对象形态给一个默认值
                eo.MatchedOpRuleTypeValue = "2";	//按对象规则
            }

            if (IsContainsOptions(optionItems, "24"))
            {
                eo.ExtractExistsItemFileDeleteValue = "1";	//清空已抽取的操作文件
            }

            if (IsContainsOptions(optionItems, "25"))
            {
                eo.ExtractOneLevelValue = "1";	//仅抽取一层
            }
            // Every setting is written out, including ones no option touched, so consumers always
            // find all fourteen keys in a map that ignores key case.
            result.Add(eo.ExtractDrawingKey, eo.ExtractDrawingValue);
            result.Add(eo.Extract3DDocumentKey, eo.Extract3DDocumentValue);
            result.Add(eo.ExtractDrawingStructKey, eo.ExtractDrawingStructValue);
            result.Add(eo.ExtractSpeedpakKey, eo.ExtractSpeedpakValue);
            result.Add(eo.ExtractExcludeFromBOMKey, eo.ExtractExcludeFromBOMValue);
            result.Add(eo.ExtractWeldingBOMKey, eo.ExtractWeldingBOMValue);
            result.Add(eo.ExtractOnlySelectedKey, eo.ExtractOnlySelectedValue);
            result.Add(eo.ExtractGet2dSamename3dKey, eo.ExtractGet2dSamename3dValue);
            result.Add(eo.ExtractClearCacheKey, eo.ExtractClearCacheValue);
            result.Add(eo.MatchedOpRuleTypeKey, eo.MatchedOpRuleTypeValue);
            result.Add(eo.StructureOpRuleKey, eo.StructureOpRuleValue);
            result.Add(eo.ExtractGet3dSamename2dKey, eo.ExtractGet3dSamename2dValue);
            result.Add(eo.ExtractExistsItemFileDeleteKey, eo.ExtractExistsItemFileDeleteValue);
            result.Add(eo.ExtractOneLevelKey, eo.ExtractOneLevelValue);

            return result;
        }
        /// <summary>
        /// 分析合成选项
        /// </summary>
        /// <param name="optionItems">被选中显示值</param>
        /// <returns></returns>
        public string[] AnalyzeSynthesizeOptions(string[] optionItems)
        {
            // Drawing is listed when code 3 or 6 is checked and 3DDocument when 4 or 7 is. Drawing
            // always comes first, and an empty array results when none match.
            List<string> result = new List<string>();
            if (IsContainsOptions(optionItems, "3", "6"))
            {
                result.Add("Drawing");
            }
            if (IsContainsOptions(optionItems, "4", "7"))
            {
                result.Add("3DDocument");
            }
            return result.ToArray();
        }
        /// <summary>
        /// 分析反算选项
        /// </summary>
        /// <param name="optionItems">被选中显示值</param>
        /// <returns></returns>
        public Dictionary<string, string> AnalyzeValidateOptions(string[] optionItems)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ExtractOptions eo = new ExtractOptions();

            // Applies only the two rule settings from AnalyzeExtractOptions, with the same
            // precedence, and returns just those two entries.
            if (IsContainsOptions(optionItems, "21") && IsContainsOptions(optionItems, "22") || IsContainsOptions(optionItems, "21"))
            {
                eo.StructureOpRuleValue = "1";   //	第一个规则生效
            }
            else if (IsContainsOptions(optionItems, "22"))
            {
                eo.StructureOpRuleValue = "2";   //	第二个规则生效
            }

            if (IsContainsOptions(optionItems, "23"))
            {
                eo.MatchedOpRuleTypeValue = "1";	//按对象形态规则
            }
            else
            {
                //有可能属性中只有产品形态，必须给对象形态给一个默认值
                eo.MatchedOpRuleTypeValue = "2";	//按对象规则
            }
            result.Add(eo.MatchedOpRuleTypeKey, eo.MatchedOpRuleTypeValue);
            result.Add(eo.StructureOpRuleKey, eo.StructureOpRuleValue);
            return result;
        }

        /// <summary>
        /// True when at least one label in ops matches the Value of an option carrying any of the
        /// listed codes; with option code "3" labelled "A", ops ["A"] and codes "3","4","5" return
        /// true. Matching is exact and case-sensitive, an empty ops or no listed codes gives false,
        /// and a null ops throws.
        /// </summary>
        public bool IsContainsOptions(string[] ops, params string[] pams)
        {
            int count = 0;
            foreach (var pamitem in pams)
            {
                var matches = Options.Where(o => o.Type == pamitem).Join(ops, o => o.Value, l => l, (o, l) => o);
                if (matches.Count() > 0)
                {
                    count += matches.Count();
                }
            }

            if (count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same defaulting as SetDefaultOptions without the CheckedListBox; it edits the passed
        /// OptionObject instances in place and does nothing when the context has no file names.
        /// </summary>
        public static void SetDefaultOptions1(Import.Common.OptionObject[] _options)
        {
            string[] filenames = ImportHelper.Instance.getContext().GetFileNames();
            bool isAllCatiaResult = true;

            if (filenames != null)
            {
                foreach (string filename in filenames)
                {
                    if (!FileClassHelper.Draw2Extension().Contains(System.IO.Path.GetExtension(filename).ToLower()))
                    {
                        isAllCatiaResult = false;
                    }
                }

                bool isDraw = false, isWelding = false;
                foreach (Import.Common.OptionObject op in _options)
                {
                    var ischeck = op.Itemchecked;
                    var item = op.Type;

                    if (item == "3")
                    {
                        if (ischeck.ToLower() == "true")
                        {
                            isDraw = true;
                        }
                    }
                    else if (item == "6" && ischeck.ToLower() == "true")
                    {
                        isWelding = true;
                    }
                }

                foreach (Import.Common.OptionObject op in _options)
                {
                    var item = op.Type;
                    if (item == "3")
                    {
                        if (!isAllCatiaResult)
                        {
                            if (!(isDraw || isWelding))
                            {
                                op.Itemchecked = "true";
                            }
                        }
                        else
                        {
                            op.Itemchecked = "false";
                        }
                    }
                    else if (item == "4")
                    {
                        if (isAllCatiaResult)
                        {
                            op.Itemchecked = "true";
                        }
                        else
                        {
                            op.Itemchecked = "false";
                        }
                    }
                    else if (item == "6")
                    {
                        if (isAllCatiaResult)
                        {
                            op.Itemchecked = "false";
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Resets the checked state of codes 3, 4 and 6 from the file types in the context, then
        /// copies those three states to the matching rows of the given CheckedListBox. Nothing
        /// changes when the context returns no file names.
        /// </summary>
        public static void SetDefaultOptions(Import.Common.OptionObject[] _options, CheckedListBox _clbRetieveOptions)
        {
            string[] filenames = ImportHelper.Instance.getContext().GetFileNames();
            // Stays true only if every file's lowercased extension is in
            // FileClassHelper.Draw2Extension(); an empty file list also leaves it true.
            bool isAllCatiaResult = true;

            if (filenames != null)
            {
                foreach (string filename in filenames)
                {
                    if (!FileClassHelper.Draw2Extension().Contains(System.IO.Path.GetExtension(filename).ToLower()))
                    {
                        isAllCatiaResult = false;
                    }
                }

                // Reads the incoming checked state of codes 3 and 6 before any are changed;
                // Itemchecked must be non-null for those codes because of ToLower.
                bool isDraw = false, isWelding = false;

                foreach (Import.Common.OptionObject op in _options)
                {
                    var ischeck = op.Itemchecked;
                    var item = op.Type;

                    if (item == "3")
                    {
                        if (ischeck.ToLower() == "true")
                        {
                            isDraw = true;
                        }
                    }
                    else if (item == "6" && ischeck.ToLower() == "true")
                    {
                        isWelding = true;
                    }
                }

                foreach (Import.Common.OptionObject op in _options)
                {
                    var item = op.Type;
                    // With other file types present, code 3 is checked only when neither 3 nor 6
                    // already was, so an existing choice of 6 is kept. When every file matches, 3
                    // is cleared, 4 is checked and 6 is cleared.
                    if (item == "3")
                    {
                        if (!isAllCatiaResult)
                        {
                            if (!(isDraw || isWelding))
                            {
                                op.Itemchecked = "true";
                            }
                        }
                        else
                        {
                            op.Itemchecked = "false";
                        }
                    }
                    else if (item == "4")
                    {
                        // Code 4 follows the file check exactly: checked only when every file
                        // matches, cleared otherwise.
                        if (isAllCatiaResult)
                        {
                            op.Itemchecked = "true";
                        }
                        else
                        {
                            op.Itemchecked = "false";
                        }
                    }
                    else if (item == "6")
                    {
                        if (isAllCatiaResult)
                        {
                            op.Itemchecked = "false";
                        }
                    }
                }

                // Rows are matched to options by exact label text, and only codes 3, 4 and 6 are
                // written back, so other rows keep their check marks. Each matching option sets
                // the row, so with duplicate labels the last one decides.
                for (int j = 0; j < _clbRetieveOptions.Items.Count; j++)
                {
                    object item = _clbRetieveOptions.Items[j];
                    for (int k = 0; k < _options.Count(); k++)
                    {
                        if (_options[k].Value == item.ToString())
                        {
                            string op = _options[k].Type;
                            if (op == "3" || op == "4" || op == "6")
                            {
                                if (_options[k].Itemchecked.ToLower() == "true")
                                {
                                    _clbRetieveOptions.SetItemChecked(j, true);
                                }
                                else
                                {
                                    _clbRetieveOptions.SetItemChecked(j, false);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

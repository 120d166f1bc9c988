/*
 * Describes a part source type as a name, a Default string and a set of rule conditions, and lets
 * each condition test one extracted property. Condition.Match accepts each operator in English,
 * Simplified and Traditional Chinese wording; Logic and the bracket fields are stored for callers
 * and not read by Match.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 零件来源类库配置
    /// </summary>
    public class PartSourceType
    {
        /// <summary>
        /// 零件来源类名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 零件来源类型条件
        /// </summary>
        public Condition[] Rule { get; set; }
        /// <summary>
        /// 零件来源类型侦听优先级
        /// </summary>
        public string Default { get; set; }
    }
    /// <summary>
    /// 判定零件来源类型侦听条件
    /// </summary>
    public class Condition
    {
        /// <summary>
        /// Looked up through properties.Keys, which for a Dictionary uses that dictionary's own key
        /// comparer, so case sensitivity depends on how the caller built the map.
        /// </summary>
        public string Property { get; set; }//零件来源类型属性名称
        public string Value { get; set; }//零件来源类型属性值
        public string Op { get; set; }//零件来源类型侦听操作符
        public string Logic { get; set; }//零件来源类型侦听逻辑
        public string LeftBracket { get; set; }//零件来源类型侦听左括号
        public string RightBracket { get; set; }//零件来源类型侦听右括号
        /// <summary>
        /// 匹配抽取属性检测零件来源类型
        /// </summary>
        /// <param name="properties">抽取属性</param>
        /// <returns></returns>
        public bool Match(Dictionary<string, string> properties)
        {
            // When the property exists its value is trimmed, and a blank value fails every
            // operator, including the negative ones; " " with Op "Not equal to" returns false.
            if (properties != null && properties.Keys.Contains(this.Property))
            {
                var pv = properties[this.Property].ToString().Trim();
                if (string.IsNullOrEmpty(pv))
                {
                    return false;
                }
                var matched = false;
                // Equality tests ignore case; contain, prefix and suffix tests use the default
                // case-sensitive comparison, so "ABC" contains "B" but not "b".
                switch (this.Op)
                {
                    case "Be equal to":
                    case "等於":
                    case "等于":
                        matched = pv.Equals(this.Value, StringComparison.OrdinalIgnoreCase);
                        break;

                    case "Not equal to":
                    case "不等於":
                    case "不等于":
                        matched = !pv.Equals(this.Value, StringComparison.OrdinalIgnoreCase);
                        break;

                    case "Contain":
                    case "包含":
                        matched = pv.IndexOf(this.Value) >= 0;
                        break;

                    case "Does not contain":
                    case "不包含":
                        matched = pv.IndexOf(this.Value) < 0;
                        break;

                    case "Pre inclusion":
                    case "前包含":
                        matched = pv.StartsWith(this.Value);
                        break;

                    case "Not included before":
                    case "前不包含":
                        matched = !pv.StartsWith(this.Value);
                        break;

                    case "Post inclusion":
                    case "後包含":
                    case "后包含":
                        matched = pv.EndsWith(this.Value);
                        break;

                    case "After do not contain":
                    case "後不包含":
                    case "后不包含":
                        matched = !pv.EndsWith(this.Value);
                        break;

                    // An unrecognised operator never matches.
                    default:
                        break;
                }
                return matched;
            }
            else
            {
                // A missing property, or a null map, satisfies only the negative operators: Op
                // "不包含" returns true while "等于" or "包含" returns false. This differs from a present
                // but blank value, which fails them all.
                var matched = false;
                switch (this.Op)
                {
                    case "Not equal to":
                    case "不等於":
                    case "不等于":
                        matched = true;
                        break;

                    case "Does not contain":
                    case "不包含":
                        matched = true;
                        break;

                    case "Not included before":
                    case "前不包含":
                        matched = true;
                        break;

                    case "After do not contain":
                    case "後不包含":
                    case "后不包含":
                        matched = true;
                        break;

                    default:
                        break;
                }

                return matched;
            }
        }
    }
}

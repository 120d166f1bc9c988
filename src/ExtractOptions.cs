/*
 * Holds the names and current values of the data extraction switches. Each switch has a public
 * static key string, a read-only instance property that returns that key, and an instance value
 * property backed by a private string field. Values are text flags. Every switch starts at "0"
 * except the matched rule type and structure rule switches, which start at "1". The class itself
 * never pairs a key with its value beyond the shared naming. GetExtractOPsbyKey on
 * ImportContextClass uses the same "0" as its answer for a missing key.
 */
namespace SYDATO.Import.Common
{
    /// <summary>
    /// The static key fields are public and not readonly, so assigning one changes the key seen
    /// through every instance's key property.
    /// </summary>
    public class ExtractOptions
    {
        //提取对象选项类型，书写方式一定要大小写统一
        /// <summary>
        /// 从二维图提取三维KEY
        /// </summary>
        public static string _extractGet2dSamename3dKey = "ExtractGet2dSamename3d";
        /// <summary>
        /// 提取工程图文件
        /// </summary>
        public static string _extractDrawingKey = "ExtractDrawing";
        /// <summary>
        /// 提取3D图纸
        /// </summary>
        public static string _exrtact3DDocumentKey = "Extract3DDocument";
        /// <summary>
        /// 提取装配结构
        /// </summary>
        public static string _extractDrawingStractKey = "ExtractDrawingStruct";
        /// <summary>
        /// 轻量化生成
        /// </summary>
        public static string _extractSpeedpakKey = "ExtractSpeedpak";
        /// <summary>
        /// 从BOM中排除目标物料
        /// </summary>
        public static string _extractExcludeFromBOMKey = "ExtractExcludeFromBOM";
        /// <summary>
        /// 提取焊接BOM结构树
        /// </summary>
        public static string _extractWeldingBOMKey = "ExtractWeldingBOM";
        /// <summary>
        /// 仅提取选中节点集合
        /// </summary>
        public static string _extractOnlySelectedKey = "ExtractOnlySelected";


        /// <summary>
        /// 从三维图提取二维KEY
        /// </summary>
        public static string _extractGet3dSamename2dKey = "ExtractGet3dSamename2d";
        /// <summary>
        /// 清除云端缓存
        /// </summary>
        public static string _extractClearCacheKey = "ExtractClearCache";
        /// <summary>
        /// 类型匹配规则
        /// </summary>
        public static string _matchedOpRuleTypeKey = "MatchedOpRuleType";
        /// <summary>
        /// 结构化属性规则
        /// </summary>
        public static string _structureOpRuleKey = "StructureOpRule";
        /// <summary>
        /// 已存在的物料文件是否覆盖
        /// </summary>
        public static string _ExtractExistsItemFileDeleteKey = "ExtractExistsItemFileDelete";
        /// <summary>
        /// 选中的对象一级提取
        /// </summary>
        public static string _ExtractOneLevelKey = "ExtractOneLevelValue";

        //选项类型的Value值
        /// <summary>
        /// 提取2D图纸的值
        /// </summary>
        public string ExtractDrawingValue
        {
            // Plain pass-through to the backing field with no check, so null or any text such as
            // "yes" is stored as given.
            get { return this._extractDrawingValue; }
            set { this._extractDrawingValue = value; }
        }
        /// <summary>
        /// 提取的3D图纸的值
        /// </summary>
        public string Extract3DDocumentValue
        {
            // Starts at "0" like most switches, and its field is declared further down with the
            // other defaults.
            get { return this._extract3DDocumentValue; }
            set { this._extract3DDocumentValue = value; }
        }
        /// <summary>
        /// 提取装配结构的值
        /// </summary>
        public string ExtractDrawingStructValue
        {
            // Pairs with the key text "ExtractDrawingStruct", which is held in the static field
            // named _extractDrawingStractKey.
            get { return this._extractDrawingStructValue; }
            set { this._extractDrawingStructValue = value; }
        }
        /// <summary>
        /// 轻量化生成的值
        /// </summary>
        public string ExtractSpeedpakValue
        {
            // Defaults to "0", and its key text is "ExtractSpeedpak".
            get { return this._extractSpeedpakValue; }
            set { this._extractSpeedpakValue = value; }
        }
        /// <summary>
        /// 从BOM中排除目标物料的值
        /// </summary>
        public string ExtractExcludeFromBOMValue
        {
            // Defaults to "0", and its key text is "ExtractExcludeFromBOM".
            get { return this._extractExcludeFromBOMValue; }
            set { this._extractExcludeFromBOMValue = value; }
        }
        /// <summary>
        /// 提取焊接BOM的值
        /// </summary>
        public string ExtractWeldingBOMValue
        {
            get { return this._extractWeldingBOMValue; }
            set { this._extractWeldingBOMValue = value; }
        }
        /// <summary>
        /// 仅提取选中节点集合的值
        /// </summary>
        public string ExtractOnlySelectedValue
        {
            get { return this._extractOnlySelectedValue; }
            set { this._extractOnlySelectedValue = value; }
        }
        /// <summary>
        /// 从二维图提取三维的值
        /// </summary>
        public string ExtractGet2dSamename3dValue
        {
            // The 2D-to-3D and 3D-to-2D same-name switches are separate fields, so both can be "1"
            // at once, and nothing here makes them exclusive.
            get { return this._extractGet2dSamename3dValue; }
            set { this._extractGet2dSamename3dValue = value; }
        }
        /// <summary>
        /// 从三维图提取二维的值
        /// </summary>
        public string ExtractGet3dSamename2dValue
        {
            get { return this._extractGet3dSamename2dValue; }
            set { this._extractGet3dSamename2dValue = value; }
        }
        /// <summary>
        /// 清除云端缓存的值
        /// </summary>
        public string ExtractClearCacheValue
        {
            // Defaults to "0", and its key text is "ExtractClearCache".
            get { return this._extractClearCacheValue; }
            set { this._extractClearCacheValue = value; }
        }
        /// <summary>
        /// 类型匹配规则的值
        /// </summary>
        public string MatchedOpRuleTypeValue
        {
            // One of only two values that start at "1" rather than "0".
            get { return this._matchedOpRuleTypeValue; }
            set { this._matchedOpRuleTypeValue = value; }
        }
        /// <summary>
        /// 结构化属性规则的值
        /// </summary>
        public string StructureOpRuleValue
        {
            get { return this._structureOpRuleValue; }
            set { this._structureOpRuleValue = value; }
        }
        /// <summary>
        /// 已存在的物料文件是否覆盖的值
        /// </summary>
        public string ExtractExistsItemFileDeleteValue
        {
            // Defaults to "0", and its key text is "ExtractExistsItemFileDelete".
            get { return this._extractExistsItemFileDeleteValue; }
            set { this._extractExistsItemFileDeleteValue = value; }
        }

        /// <summary>
        /// 选中的对象一级提取的值
        /// </summary>
        public string ExtractOneLevelValue
        {
            // Starts at "0". See ExtractOneLevelKey for the key text paired with it.
            get { return this._ExtractOneLevelValue; }
            set { this._ExtractOneLevelValue = value; }
        }
        /// <summary>
        /// These are the starting values for a fresh instance. They are instance fields, so each
        /// ExtractOptions object starts from them whatever was changed on another object.
        /// </summary>
        private string _extractDrawingValue = "0";
        private string _extract3DDocumentValue = "0";
        private string _extractDrawingStructValue = "0";
        private string _extractSpeedpakValue = "0";
        private string _extractExcludeFromBOMValue = "0";
        private string _extractWeldingBOMValue = "0";
        private string _extractOnlySelectedValue = "0";
        private string _extractGet2dSamename3dValue = "0";
        private string _extractGet3dSamename2dValue = "0";
        private string _extractClearCacheValue = "0";
        /// <summary>
        /// These two start at "1", so a new instance reports the matched rule type and structure
        /// rule values as "1".
        /// </summary>
        private string _matchedOpRuleTypeValue = "1";
        private string _structureOpRuleValue = "1";

        /// <summary>
        /// Starts at "0" like the extraction switches above.
        /// </summary>
        private string _extractExistsItemFileDeleteValue = "0";

        private string _ExtractOneLevelValue = "0";

        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractGet2dSamename3dKey
        {
            // Each key property reads the static field at call time rather than a copy, so it
            // reflects any later assignment to that field.
            get { return _extractGet2dSamename3dKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractDrawingKey
        {
            get { return _extractDrawingKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string Extract3DDocumentKey
        {
            // Reads the field spelled _exrtact3DDocumentKey, whose text is "Extract3DDocument".
            get { return _exrtact3DDocumentKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractDrawingStructKey
        {
            get { return _extractDrawingStractKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractSpeedpakKey
        {
            get { return _extractSpeedpakKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractExcludeFromBOMKey
        {
            get { return _extractExcludeFromBOMKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractWeldingBOMKey
        {
            get { return _extractWeldingBOMKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractOnlySelectedKey
        {
            get { return _extractOnlySelectedKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractGet3dSamename2dKey
        {
            get { return _extractGet3dSamename2dKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractClearCacheKey
        {
            get { return _extractClearCacheKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string MatchedOpRuleTypeKey
        {
            // Key text is "MatchedOpRuleType", paired with the value property that starts at "1".
            get { return _matchedOpRuleTypeKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string StructureOpRuleKey
        {
            get { return _structureOpRuleKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractExistsItemFileDeleteKey
        {
            get { return _ExtractExistsItemFileDeleteKey; }
        }
        /// <summary>
        /// 获取数据提取Key值
        /// </summary>
        public string ExtractOneLevelKey
        {
            // Its key text is "ExtractOneLevelValue", which ends in Value unlike every other key
            // here, so a lookup must use that exact string.
            get { return _ExtractOneLevelKey; }
        }

    }
}

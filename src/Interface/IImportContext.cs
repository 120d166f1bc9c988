namespace SYDATO.Import.Interface
{
    /// <summary>
    /// The run context that the host hands to the import pipeline; ImportContextClass implements it.
    /// </summary>
    public interface IImportContext
    {
        string GetAppName();
        string GetMethodName();
        string[] GetFileNames();
        string[] GetCheckOptions();
        void SetDocTypeOptions(string[] doctypeoptions);
        bool GetIfOnlyStructFile();
        bool GetLotInputDrawingState();
        string GetAppFileType();
        void SetStructuralFileList(object xmlcollection);
        bool HaveParameter(string name);
        void SetParameter(string name, object value);
        object GetParameter(string name);
    }

    /// <summary>
    /// 导入方式
    /// </summary>
    public enum EnumImportMode
    {
        EntityImport,
        LinkImport
    }
}

using System.Collections.Generic;

namespace SYDATO.Import.Interface
{
    /// <summary>
    /// The vault's document services, handed in by the host through ImportInterface.
    /// </summary>
    public interface IEAPDocmentHelper
    {
        uint GetClassIDByClassName(string className);

        /// <summary>
        /// Copies the stored object's file into downDir.
        /// </summary>
        void DownDocfile(int objid, uint classid, string downDir);

        /// <summary>
        /// Brings the stored objects' files into TempImportDir and fills the lists; a negative
        /// return is a failure.
        /// </summary>
        int GetFilesFromValutWithContext(IImportContext context, List<string> filetypes, List<string> filenames, List<string> templatenames, List<object> fileobjs, out string xmlResult);

        /// <summary>
        /// Like GetFilesFromValutWithContext, for the structure .xml files; 1 means some were missing.
        /// </summary>
        int GetStructuralFilesFromValut(IImportContext context, List<string> filetypes, List<string> filenames, List<string> templatenames, List<object> fileobjs, out string xmlResult);

        void GetCurrentUserCheckoutFiles();

        /// <summary>
        /// False when the user may not check the object in; the flags say why.
        /// </summary>
        bool AuthorizationJudge(uint classId, int objectId, bool isCheckin, ref uint designStep, ref bool ifauthorization, ref bool ifCheckoutByOther, ref bool checkoutBySame);
    }

    /// <summary>
    /// The vault's structure-file services.
    /// </summary>
    public interface IStructuralFileHelper
    {
        /// <summary>
        /// Checks that every ChildFile named in the structure file exists, adding the missing
        /// names to missingFiles.
        /// </summary>
        bool CheckChildStructuralFileExist(string fileName, string rootFileName, ref List<string> missingFiles);
    }

    /// <summary>
    /// Gives an entity's properties as they go into the result JSON.
    /// </summary>
    public interface IEntityResultHelper
    {
        Dictionary<string, object> GetProperties(uint classId, Dictionary<string, string> properties);
    }

    /// <summary>
    /// Gives a link's properties as they go into the result JSON.
    /// </summary>
    public interface ILinkResultHelper
    {
        Dictionary<string, object> GetProperties(uint classId, Dictionary<string, string> properties);
    }
}

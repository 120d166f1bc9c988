using System.Collections.Generic;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// One entity of the import result; EntityResult implements it.
    /// </summary>
    public interface IEntityResult
    {
        string RawID { get; set; }
        uint ClassID { get; set; }
        int ObjectID { get; set; }
        string reference { get; set; }
        string referenceRawID { get; set; }
        Dictionary<string, string> PropertiesDic { get; set; }
        Dictionary<string, IEntityResult> parentList { get; set; }
        Dictionary<string, object> ToDictionary();
    }

    /// <summary>
    /// One link of the import result; LinkResult implements it.
    /// </summary>
    public interface ILinkResult
    {
        string RawID { get; set; }
        uint ClassID { get; set; }
        int ObjectID { get; set; }
        string RoleARawID { get; set; }
        uint RoleAClassID { get; set; }
        int RoleAID { get; set; }
        string RoleBRawID { get; set; }
        uint RoleBClassID { get; set; }
        int RoleBID { get; set; }
        Dictionary<string, string> PropertiesDic { get; set; }
        Dictionary<string, object> ToDictionary();
    }

    /// <summary>
    /// One node of the structure tree; NodeResult implements it.
    /// </summary>
    public interface INodeResult
    {
        string GUID { get; set; }
        Dictionary<string, string> Properties { get; set; }
    }
}

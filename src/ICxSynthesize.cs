/*
 * Declares two integration entry points, one over XML node strings and one over a JSON string.
 * Both take entity and link names and return a string.
 */
using System;
using SYDATO.Import.Interface;
using Newtonsoft.Json;
namespace SYDATO.Import.Common
{
    //集成代码接口

    public interface ICxSynthesize
    {
        String Work(IImportContext context, string[] xmlNodes, string[] entityNames, string[] linkNames);//针对xml存储格式

        String WorkSimpleJson(IImportContext context, string jsonStr, string[] entityNames, string[] linkNames);//针对json存储格式
    }

}

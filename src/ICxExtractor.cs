/*
 * Declares one extraction step: it takes an ExtractParam and the import context and returns a
 * string.
 */
using System;
using SYDATO.Import.Interface;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 业务相关控制，获取json需要获取的数据
    /// 模块处理
    /// </summary>
    public interface ICxExtractor
    {
       String Extract(ExtractParam value, IImportContext context);

    }

}

/*
 * Supplies fixed class ID sets and constant answers used to classify import objects. Each ID
 * method builds and returns a new uint? array on every call, so a caller may change its copy
 * freely. partclassids and documentclassids turn those arrays into List<uint>, and isDocumentClass
 * tests membership in the document set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYDATO.Import.Interface;
using SYDATO.Import.Log;

namespace SYDATO.Import.Common
{
    /// <summary>
    ///  文件类型的Helper类
    /// </summary>
    public class FileClassHelper
    {
        /// <summary>
        /// Answers true whatever the object, and isPart below does the same.
        /// </summary>
        public static bool isDocument()
        {
            return true;
        }
        public static bool isPart()
        {
            return true;
        }
        public static string PartClassName()
        {
            return string.Empty;
        }
        public static string Draw2Extension()
        {
            return "..exb.cxp.dwg ";
        }
        /// <summary>
        /// Holds the three values of PartAndProductClassId plus 1006 and 1007.
        /// </summary>
        public static uint?[] allowClasses()
        {
            uint?[] res = new uint?[5];
            res[0] = 1012;
            res[1] = 1019;
            res[2] = 1006;
            res[3] = 1007;
            res[4] = 55150;

            return res;
        }
        public static uint?[] ProductClassId()
        {
            uint?[] res = new uint?[1];
            res[0] = 1012;
            return res;
        }
        /// <summary>
        /// 根据ClassId判断是否是图纸
        /// </summary>
        /// <param name="Value"></param>
        /// <returns></returns>
        public static bool isDocumentClass(uint Value)
        {
            // The uint argument is lifted to uint? for the LINQ Contains. For example, 1003 gives
            // true and 1012 gives false.
            if (DocClassId().Contains(Value))
            {
                return true;
            }
            return false;
        }
        public static uint?[] PartClassId()
        {
            uint?[] res = new uint?[2];
            res[0] = 1019;
            res[1] = 55150;
            return res;
        }
        public static uint?[] PartAndProductClassId()
        {
            uint?[] res = new uint?[3];

            res[0] = 1012;
            res[1] = 1019;
            res[2] = 55150;

            return res;
        }
        public static uint?[] DocClassId()
        {
            uint?[] res = new uint?[4];
            res[0] = 1001;
            res[1] = 1002;
            res[2] = 1003;
            res[3] = 1004;
            return res;
        }
        public static List<uint> partclassids()
        {
            List<uint> res = new List<uint>();

            foreach (var item in PartClassId())
            {
                // Value is read without a null check, which holds because every slot of
                // PartClassId is filled, giving [1019, 55150].
                res.Add(item.Value);
            }
            return res;
        }
        public static List<uint> documentclassids()
        {
            List<uint> res = new List<uint>();
            foreach (var item in DocClassId())
            {
                // Likewise every slot of DocClassId is filled, giving the four IDs 1001 to 1004 in
                // order.
                res.Add(item.Value);
            }
            return res;
        }
    }

    
}

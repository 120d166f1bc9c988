/*
 * A tree-shaped result node holding identifier strings, a string property dictionary and a child
 * list. The Children getter creates an empty list on first read, so reading Children never returns
 * null. Assigning null only makes the next read create a new empty list.
 */
using System.Collections.Generic;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// 统一返回值
    /// </summary>
    public class NodeResult : INodeResult
    {
        /// <summary>
        /// 返回值的根节点
        /// </summary>
        public string GUID { get; set; }
        
        /// <summary>
        /// 返回值的根节点映射节点
        /// </summary>
        public string KEYGUID { get; set; }

       
        public Dictionary<string, string> Properties { get; set; }

        List<INodeResult> _Children;

        public List<INodeResult> Children
        {
            get {
                if (_Children == null)
                {
                    _Children = new List<INodeResult>();
                }
                return _Children;
            }

            set { _Children = value; }
        }


    }

}

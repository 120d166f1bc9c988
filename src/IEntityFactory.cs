/*
 * Declares entity creation for a single node. Implementations report results by adding them to the
 * caller's lists rather than returning a value.
 */
using System;
using System.Collections.Generic;
using SYDATO.Import.Interface;

namespace SYDATO.Import.Common
{//创建实体参数，包括（1.上下文Context; 2.实体名称; 3.一个node节点，带中间节点的集合Results4entity; 4.一个存放实体结果的集合entities） 无返回值
    public interface IEntityFactory
    {
        void CreateEntity(IImportContext context, String metaName,//传入参数
            NodeResult node, List<IEntityResult> entities,
            List<Node2Entity> n2es, List<Node2Node> n2ns);
            
    }
}

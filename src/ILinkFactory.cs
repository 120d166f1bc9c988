/*
 * Declares link creation over arrays of nodes and node-to-node pairs. Results go into the caller's
 * links list, and the entity list and node-to-entity list are passed in alongside.
 */
using System;
using System.Collections.Generic;
using SYDATO.Import.Interface;

namespace SYDATO.Import.Common
{
    //创建连接参数，包括（1.上下文Context; 2.实体的名称; 3.一个node节点，带中间节点的集合Results4entity; 4.n2ns是node节点与node节点间的连线; 5.entities 实体的集合; 6.links连线结果的集合） 无返回
    public interface ILinkFactory
    {
        void CreateLink(IImportContext context, String metaName,
            NodeResult[] nodes, Node2Node[] n2ns,
            List<IEntityResult> entities,
            List<ILinkResult> links, List<Node2Entity> n2es);
    }
}

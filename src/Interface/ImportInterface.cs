/*
 * A single instance for the whole process holds the four vault helpers that the host hands in, and
 * the library reads them back through its getters. Every getter returns null until SetHelpers has
 * run. Each later call to SetHelpers replaces all four helpers at once.
 */
using SYDATO.Import.Interface;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// Holds the vault helpers that the host hands in; the library reads them from here.
    /// </summary>
    public class ImportInterface
    {
        /// <summary>
        /// The instance is created once, in the static initializer, and every caller shares it.
        /// </summary>
        private static readonly ImportInterface instance = new ImportInterface();
        private IEAPDocmentHelper docmentHelper;
        private IEntityResultHelper entityResultHelper;
        private ILinkResultHelper linkResultHelper;
        private IStructuralFileHelper structuralFileHelper;

        public static ImportInterface Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Called by the host before any import.
        /// </summary>
        public void SetHelpers(IEAPDocmentHelper docmentHelper, IEntityResultHelper entityResultHelper, ILinkResultHelper linkResultHelper, IStructuralFileHelper structuralFileHelper)
        {
            // Every helper is overwritten, so passing null for one of them clears it.
            this.docmentHelper = docmentHelper;
            this.entityResultHelper = entityResultHelper;
            this.linkResultHelper = linkResultHelper;
            this.structuralFileHelper = structuralFileHelper;
        }

        /// <summary>
        /// The name is ignored here: every key gives the same document helper. The same holds for
        /// each named getter below.
        /// </summary>
        public IEAPDocmentHelper this[string name]
        {
            get { return docmentHelper; }
        }

        public IEAPDocmentHelper get_EAPDocmentHelper(string name)
        {
            return docmentHelper;
        }

        public IEAPDocmentHelper GetEAPDocmentHelper(string name)
        {
            return docmentHelper;
        }

        public IEntityResultHelper get_EntityResultHelper(string name)
        {
            return entityResultHelper;
        }

        public ILinkResultHelper get_LinkResultHelper(string name)
        {
            return linkResultHelper;
        }

        public IStructuralFileHelper get_StructuralFileHelper(string name)
        {
            return structuralFileHelper;
        }
    }
}

/*
 * Supplies ICxExtractor instances without exposing their concrete type.
 */
namespace SYDATO.Import.Common
{
    /// <summary>
    /// ICxExtractor的出口
    /// </summary>
    public interface ICxExtractorFactory
    {
        ICxExtractor CreateExtractor();
    }

}

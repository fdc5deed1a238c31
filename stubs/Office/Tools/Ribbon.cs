// Stand-in for Microsoft.Office.Tools.Ribbon (the VSTO runtime; not rebuilt): the ribbon factory and the base of the generated ribbon collection. The add-in's ribbon is its own XML ribbon (IRibbonExtensibility); no designer ribbons exist.
namespace Microsoft.Office.Tools.Ribbon
{
    public partial interface RibbonFactory
    {
    }

    public abstract partial class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
        }
    }
}

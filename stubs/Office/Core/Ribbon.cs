// Stand-in for Microsoft.Office.Core ribbon extensibility (Office is the host; not rebuilt): the host implements IRibbonUI and IRibbonControl.
namespace Microsoft.Office.Core
{
    public partial interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public partial interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
        void ActivateTab(string ControlID);
    }

    public partial interface IRibbonControl
    {
        string Id { get; }
    }
}

// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): the Pp* enums the code uses, with PowerPoint's numbers.
namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSelectionType
    {
        ppSelectionNone = 0,
        ppSelectionSlides = 1,
        ppSelectionShapes = 2,
        ppSelectionText = 3
    }

    public enum PpSlideSizeType
    {
        ppSlideSizeCustom = 7,
        ppSlideSizeOnScreen16x9 = 15,
        ppSlideSizeOnScreen16x10 = 16
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsDefault = 11
    }

    public enum PpColorSchemeIndex
    {
        ppNotSchemeColor = 0,
        ppBackground = 1,
        ppForeground = 2,
        ppShadow = 3,
        ppTitle = 4,
        ppFill = 5,
        ppAccent1 = 6,
        ppAccent2 = 7,
        ppAccent3 = 8
    }

    public enum PpAutoSize
    {
        ppAutoSizeShapeToFitText = 1
    }

    public enum PpSlideLayout
    {
        ppLayoutBlank = 12
    }

    public enum PpViewType
    {
        ppViewNormal = 9
    }
}

// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): the object-model interfaces and event delegates the code uses.
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public delegate void EApplication_WindowSelectionChangeEventHandler(Selection Sel);
    public delegate void EApplication_SlideSelectionChangedEventHandler(SlideRange SldRange);
    public delegate void EApplication_PresentationCloseEventHandler(Presentation Pres);
    public delegate void EApplication_PresentationSaveEventHandler(Presentation Pres);

    public partial interface EApplication_Event
    {
        event EApplication_WindowSelectionChangeEventHandler WindowSelectionChange;
        event EApplication_SlideSelectionChangedEventHandler SlideSelectionChanged;
        event EApplication_PresentationCloseEventHandler PresentationClose;
        event EApplication_PresentationSaveEventHandler PresentationSave;
    }

    public partial interface Application : EApplication_Event
    {
        Presentations Presentations { get; }
        Presentation ActivePresentation { get; }
        DocumentWindow ActiveWindow { get; }
        DocumentWindows Windows { get; }
        CommandBars CommandBars { get; }
        string Version { get; }
        void StartNewUndoEntry();
    }

    public partial interface Presentations : IEnumerable
    {
        int Count { get; }
        Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue);
        Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue);
    }

    public partial interface Presentation
    {
        string FullName { get; }
        Slides Slides { get; }
        PageSetup PageSetup { get; }
        Designs Designs { get; }
        Master SlideMaster { get; }
        DocumentWindows Windows { get; }
        void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoFalse);
        void Close();
    }

    public partial interface PageSetup
    {
        float SlideWidth { get; }
        float SlideHeight { get; }
        PpSlideSizeType SlideSize { get; }
    }

    public partial interface Designs
    {
        Design this[object Index] { get; }
    }

    public partial interface Design
    {
        Master SlideMaster { get; }
    }

    public partial interface Master
    {
        float Height { get; }
        OfficeTheme Theme { get; }
    }

    public partial interface Slides : IEnumerable
    {
        int Count { get; }
        Slide Add(int Index, PpSlideLayout Layout);
        Slide FindBySlideID(int SlideID);
    }

    public partial interface Slide
    {
        object Parent { get; }
        int SlideID { get; }
        int SlideIndex { get; }
        Shapes Shapes { get; }
        Tags Tags { get; }
        ShapeRange Background { get; }
        SlideRange Duplicate();
        void Delete();
        void Select();
        void Copy();
        /// <summary>
        /// ScaleWidth and ScaleHeight must be passed in this stub, unlike PowerPoint, where both
        /// are optional.
        /// </summary>
        void Export(string FileName, string FilterName, int ScaleWidth, int ScaleHeight);
    }

    public partial interface SlideRange
    {
        Slide this[object Index] { get; }
    }

    public partial interface Shapes : IEnumerable
    {
        int Count { get; }
        Shape this[object Index] { get; }
        MsoTriState HasTitle { get; }
        Shape Title { get; }
        Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height);
        Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height);
        Shape AddLine(float BeginX, float BeginY, float EndX, float EndY);
        Shape AddTable(int NumRows, int NumColumns, float Left = -1, float Top = -1, float Width = -1, float Height = -1);
        /// <summary>
        /// Index must be passed in this stub, unlike PowerPoint, where it is optional and leaving
        /// it out gives every shape in the collection.
        /// </summary>
        ShapeRange Range(object Index);
    }

    public partial interface Shape
    {
        string Name { get; set; }
        MsoShapeType Type { get; }
        MsoAutoShapeType AutoShapeType { get; set; }
        float Left { get; set; }
        float Top { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        float Rotation { get; set; }
        MsoTriState Visible { get; set; }
        MsoTriState HasTextFrame { get; }
        Tags Tags { get; }
        FillFormat Fill { get; }
        LineFormat Line { get; }
        ShadowFormat Shadow { get; }
        ThreeDFormat ThreeD { get; }
        ReflectionFormat Reflection { get; }
        TextEffectFormat TextEffect { get; }
        TextFrame TextFrame { get; }
        TextFrame2 TextFrame2 { get; }
        Adjustments Adjustments { get; }
        Table Table { get; }
        void Delete();
        void Select();
        void ZOrder(MsoZOrderCmd ZOrderCmd);
        void Flip(MsoFlipCmd FlipCmd);
        void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale = MsoScaleFrom.msoScaleFromTopLeft);
        void Copy();
        ShapeRange Ungroup();
    }

    public partial interface ShapeRange
    {
        int Count { get; }
        Shape this[object Index] { get; }
        FillFormat Fill { get; }
        Shape Group();
    }

    public partial interface Tags
    {
        int Count { get; }
        string this[string Name] { get; }
        void Add(string Name, string Value);
        void Delete(string Name);
        string Name(int Index);
        string Value(int Index);
    }

    public partial interface TextFrame
    {
        object Parent { get; }
        TextRange TextRange { get; }
        /// <summary>
        /// AutoSize can only be set in this stub, unlike PowerPoint, where TextFrame.AutoSize can
        /// also be read.
        /// </summary>
        PpAutoSize AutoSize { set; }
        MsoTriState WordWrap { get; set; }
        MsoVerticalAnchor VerticalAnchor { get; set; }
        float MarginLeft { get; set; }
        float MarginRight { get; set; }
        float MarginTop { get; set; }
        float MarginBottom { get; set; }
    }

    public partial interface TextRange
    {
        object Parent { get; }
        string Text { get; set; }
        Font Font { get; }
    }

    public partial interface Font
    {
        float Size { get; set; }
        ColorFormat Color { get; }
    }

    // PowerPoint's TextFrame2 carries the Office TextFrame2 members (TextRange is an Office TextRange2).
    public partial interface TextFrame2 : Microsoft.Office.Core.TextFrame2
    {
    }

    public partial interface ColorFormat
    {
        int RGB { get; set; }
        MsoThemeColorIndex ObjectThemeColor { get; set; }
        PpColorSchemeIndex SchemeColor { get; set; }
    }

    public partial interface FillFormat
    {
        ColorFormat ForeColor { get; }
        MsoTriState Visible { get; set; }
        float Transparency { get; set; }
        GradientStops GradientStops { get; }
        void Solid();
        void TwoColorGradient(MsoGradientStyle Style, int Variant);
    }

    public partial interface LineFormat
    {
        MsoTriState Visible { get; set; }
        float Weight { get; set; }
        ColorFormat ForeColor { get; }
        ColorFormat BackColor { get; }
        MsoLineDashStyle DashStyle { get; set; }
        MsoLineStyle Style { get; set; }
        float Transparency { get; set; }
        MsoArrowheadStyle BeginArrowheadStyle { get; set; }
        MsoArrowheadStyle EndArrowheadStyle { get; set; }
    }

    public partial interface ShadowFormat
    {
        MsoTriState Visible { get; set; }
        float Transparency { get; set; }
        float Blur { get; set; }
        float Size { get; set; }
        float OffsetX { get; set; }
        float OffsetY { get; set; }
        MsoTriState Obscured { get; set; }
        MsoTriState RotateWithShape { get; set; }
    }

    public partial interface ThreeDFormat
    {
        MsoBevelType BevelTopType { get; set; }
        float BevelTopInset { get; set; }
        float BevelTopDepth { get; set; }
        MsoLightRigType PresetLighting { get; set; }
        MsoPresetMaterial PresetMaterial { get; set; }
        float LightAngle { get; set; }
    }

    public partial interface TextEffectFormat
    {
        MsoTriState NormalizedHeight { get; set; }
    }

    public partial interface Adjustments
    {
        int Count { get; }
        float this[int Index] { get; set; }
    }

    public partial interface Table
    {
        Columns Columns { get; }
        Cell Cell(int Row, int Column);
    }

    public partial interface Columns
    {
        Column this[int Index] { get; }
    }

    public partial interface Column
    {
        float Width { get; set; }
    }

    public partial interface Cell
    {
        Shape Shape { get; }
        void Merge(Cell MergeTo);
    }

    public partial interface DocumentWindows
    {
        int Count { get; }
        DocumentWindow this[int Index] { get; }
    }

    public partial interface DocumentWindow
    {
        Presentation Presentation { get; }
        Selection Selection { get; }
        View View { get; }
        PpViewType ViewType { get; }
        int HWND { get; }
    }

    public partial interface View
    {
        object Slide { get; }
        void GotoSlide(int Index);
    }

    public partial interface Selection
    {
        PpSelectionType Type { get; }
        ShapeRange ShapeRange { get; }
        TextRange TextRange { get; }
    }
}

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
        string Name { get; }
        string Version { get; }
        string Caption { get; set; }
        MsoTriState Visible { get; set; }
        int HWND { get; }
        void StartNewUndoEntry();
    }

    public partial interface Presentations : IEnumerable
    {
        int Count { get; }
        Presentation this[object Index] { get; }
        Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue);
        Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue);
    }

    public partial interface Presentation
    {
        Application Application { get; }
        string Name { get; }
        string FullName { get; }
        string Path { get; }
        Slides Slides { get; }
        PageSetup PageSetup { get; }
        Designs Designs { get; }
        Master SlideMaster { get; }
        DocumentWindows Windows { get; }
        MsoTriState Saved { get; set; }
        void Save();
        void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed);
        void Export(string Path, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0);
        void Close();
    }

    public partial interface PageSetup
    {
        float SlideWidth { get; set; }
        float SlideHeight { get; set; }
        PpSlideSizeType SlideSize { get; set; }
    }

    public partial interface Designs : IEnumerable
    {
        int Count { get; }
        Design this[object Index] { get; }
    }

    public partial interface Design
    {
        string Name { get; }
        Master SlideMaster { get; }
    }

    public partial interface Master
    {
        string Name { get; }
        float Width { get; }
        float Height { get; }
        OfficeTheme Theme { get; }
        CustomLayouts CustomLayouts { get; }
    }

    public partial interface CustomLayouts : IEnumerable
    {
        int Count { get; }
        CustomLayout this[object Index] { get; }
    }

    public partial interface CustomLayout
    {
        string Name { get; }
    }

    public partial interface Slides : IEnumerable
    {
        int Count { get; }
        Slide this[object Index] { get; }
        Slide Add(int Index, PpSlideLayout Layout);
        Slide AddSlide(int Index, CustomLayout pCustomLayout);
        Slide FindBySlideID(int SlideID);
        SlideRange Range(object Index = null);
        SlideRange Paste(int Index = -1);
    }

    public partial interface Slide
    {
        Application Application { get; }
        object Parent { get; }
        int SlideID { get; }
        int SlideIndex { get; }
        int SlideNumber { get; }
        string Name { get; set; }
        Shapes Shapes { get; }
        Tags Tags { get; }
        PpSlideLayout Layout { get; set; }
        CustomLayout CustomLayout { get; set; }
        Design Design { get; }
        Master Master { get; }
        ShapeRange Background { get; }
        MsoTriState FollowMasterBackground { get; set; }
        SlideRange Duplicate();
        void Delete();
        void Select();
        void Copy();
        void Export(string FileName, string FilterName, int ScaleWidth = 0, int ScaleHeight = 0);
    }

    public partial interface SlideRange : IEnumerable
    {
        int Count { get; }
        Slide this[object Index] { get; }
        int SlideID { get; }
        int SlideIndex { get; }
        void Select();
        void Delete();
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
        Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1);
        ShapeRange Range(object Index = null);
        ShapeRange Paste();
    }

    public partial interface Shape
    {
        object Parent { get; }
        string Name { get; set; }
        int Id { get; }
        MsoShapeType Type { get; }
        MsoAutoShapeType AutoShapeType { get; set; }
        float Left { get; set; }
        float Top { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        float Rotation { get; set; }
        MsoTriState Visible { get; set; }
        MsoTriState HorizontalFlip { get; }
        MsoTriState VerticalFlip { get; }
        MsoTriState HasTextFrame { get; }
        MsoTriState HasTable { get; }
        int ZOrderPosition { get; }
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
        GroupShapes GroupItems { get; }
        void Delete();
        void Select(MsoTriState Replace = MsoTriState.msoTrue);
        void ZOrder(MsoZOrderCmd ZOrderCmd);
        void Flip(MsoFlipCmd FlipCmd);
        void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale = MsoScaleFrom.msoScaleFromTopLeft);
        void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale = MsoScaleFrom.msoScaleFromTopLeft);
        void Copy();
        ShapeRange Ungroup();
    }

    public partial interface ShapeRange : IEnumerable
    {
        int Count { get; }
        Shape this[object Index] { get; }
        FillFormat Fill { get; }
        Shape Group();
        ShapeRange Ungroup();
        void Copy();
        void Delete();
        void Select(MsoTriState Replace = MsoTriState.msoTrue);
    }

    public partial interface GroupShapes : IEnumerable
    {
        int Count { get; }
        Shape this[object Index] { get; }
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
        PpAutoSize AutoSize { get; set; }
        MsoTriState WordWrap { get; set; }
        MsoVerticalAnchor VerticalAnchor { get; set; }
        MsoHorizontalAnchor HorizontalAnchor { get; set; }
        float MarginLeft { get; set; }
        float MarginRight { get; set; }
        float MarginTop { get; set; }
        float MarginBottom { get; set; }
    }

    public partial interface TextRange
    {
        object Parent { get; }
        string Text { get; set; }
        int Start { get; }
        int Length { get; }
        Font Font { get; }
        float BoundLeft { get; }
        float BoundTop { get; }
        float BoundWidth { get; }
        float BoundHeight { get; }
        TextRange Paragraphs(int Start = -1, int Length = -1);
        TextRange Characters(int Start = -1, int Length = -1);
        void Select();
    }

    public partial interface Font
    {
        string Name { get; set; }
        float Size { get; set; }
        MsoTriState Bold { get; set; }
        MsoTriState Italic { get; set; }
        MsoTriState Underline { get; set; }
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
        ColorFormat BackColor { get; }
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
        Rows Rows { get; }
        Cell Cell(int Row, int Column);
    }

    public partial interface Columns : IEnumerable
    {
        int Count { get; }
        Column this[int Index] { get; }
    }

    public partial interface Column
    {
        float Width { get; set; }
    }

    public partial interface Rows : IEnumerable
    {
        int Count { get; }
        Row this[int Index] { get; }
    }

    public partial interface Row
    {
        float Height { get; set; }
    }

    public partial interface Cell
    {
        Shape Shape { get; }
        void Merge(Cell MergeTo);
    }

    public partial interface DocumentWindows : IEnumerable
    {
        int Count { get; }
        DocumentWindow this[int Index] { get; }
    }

    public partial interface DocumentWindow
    {
        Presentation Presentation { get; }
        Selection Selection { get; }
        View View { get; }
        PpViewType ViewType { get; set; }
        string Caption { get; }
        int HWND { get; }
        void Activate();
    }

    public partial interface View
    {
        object Slide { get; set; }
        PpViewType Type { get; }
        void GotoSlide(int Index);
    }

    public partial interface Selection
    {
        PpSelectionType Type { get; }
        ShapeRange ShapeRange { get; }
        SlideRange SlideRange { get; }
        TextRange TextRange { get; }
        void Unselect();
    }
}

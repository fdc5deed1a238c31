// Stand-in for Microsoft.Office.Core (Office is the host; not rebuilt): the shared drawing, text, theme and command-bar interfaces.
namespace Microsoft.Office.Core
{
    public partial interface ColorFormat
    {
        int RGB { get; set; }
        MsoThemeColorIndex ObjectThemeColor { get; set; }
    }

    public partial interface GradientStops
    {
        int Count { get; }
        void Insert(int RGB, float Position, float Transparency = 0f, int Index = -1);
        void Delete(int Index = -1);
    }

    public partial interface FillFormat
    {
        ColorFormat ForeColor { get; }
        ColorFormat BackColor { get; }
    }

    public partial interface ReflectionFormat
    {
        MsoReflectionType Type { get; set; }
    }

    public partial interface Font2
    {
        string Name { get; set; }
        float Size { get; set; }
        MsoTriState Bold { get; set; }
        MsoTriState Italic { get; set; }
        MsoTextUnderlineType UnderlineStyle { get; set; }
        FillFormat Fill { get; }
    }

    public partial interface BulletFormat2
    {
        MsoBulletType Type { get; set; }
    }

    public partial interface ParagraphFormat2
    {
        MsoParagraphAlignment Alignment { get; set; }
        BulletFormat2 Bullet { get; }
        MsoTriState LineRuleWithin { get; set; }
        float SpaceWithin { get; set; }
    }

    // COM indexed property TextRange2.Paragraphs[Start, Length].
    public partial interface TextRange2Parts
    {
        TextRange2 this[int Start = -1, int Length = -1] { get; }
    }

    public partial interface TextRange2
    {
        string Text { get; set; }
        Font2 Font { get; }
        ParagraphFormat2 ParagraphFormat { get; }
        TextRange2Parts Paragraphs { get; }
        float BoundLeft { get; }
        float BoundTop { get; }
        float BoundWidth { get; }
        float BoundHeight { get; }
    }

    public partial interface TextFrame2
    {
        TextRange2 TextRange { get; }
        MsoAutoSize AutoSize { get; set; }
        MsoTriState WordWrap { get; set; }
        MsoVerticalAnchor VerticalAnchor { get; set; }
        MsoHorizontalAnchor HorizontalAnchor { get; set; }
        float MarginLeft { get; set; }
        float MarginRight { get; set; }
        float MarginTop { get; set; }
        float MarginBottom { get; set; }
    }

    public partial interface ThemeFont
    {
        string Name { get; }
    }

    public partial interface ThemeFonts
    {
        ThemeFont Item(MsoFontLanguageIndex Index);
    }

    public partial interface ThemeFontScheme
    {
        ThemeFonts MajorFont { get; }
        ThemeFonts MinorFont { get; }
    }

    public partial interface OfficeTheme
    {
        ThemeFontScheme ThemeFontScheme { get; }
    }

    public partial interface CommandBar
    {
    }

    public partial interface CommandBars
    {
        CommandBar this[object Index] { get; }
        void ExecuteMso(string idMso);
    }
}

// Stand-in for Microsoft.Office.Core (Office is the host; not rebuilt): the Mso* enums the code uses, with Office's numbers.
namespace Microsoft.Office.Core
{
    /// <summary>
    /// Each enum here names only some of Office's members. A value Office reports outside them has
    /// no name here and prints as its number.
    /// </summary>
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1
    }

    public enum MsoShapeType
    {
        msoAutoShape = 1,
        msoGroup = 6,
        msoLine = 9,
        msoTextBox = 17,
        msoTable = 19
    }

    public enum MsoAutoShapeType
    {
        msoShapeMixed = -2,
        msoShapeRectangle = 1,
        msoShapeParallelogram = 2,
        msoShapeDiamond = 4,
        msoShapeRoundedRectangle = 5,
        // Not an Office name: the code uses it where it means the rounded rectangle.
        msoShapeRoundRectangle = msoShapeRoundedRectangle,
        msoShapeIsoscelesTriangle = 7,
        msoShapeCross = 11,
        msoShapeHeart = 21,
        msoShapeRightArrow = 33,
        msoShapeUpArrow = 35,
        msoShapeDownArrow = 36,
        msoShapeLeftRightArrow = 37,
        msoShapePentagon = 51,
        msoShapeChevron = 52,
        msoShapeFlowchartManualOperation = 72,
        msoShapeFlowchartMerge = 82,
        msoShape5pointStar = 92,
        msoShape8pointStar = 93,
        msoShapeNotPrimitive = 138,
        msoShapeRound2DiagRectangle = 153,
        msoShapeSnipRoundRectangle = 154,
        msoShapeSnip1Rectangle = 155,
        msoShapeSnip2DiagRectangle = 157,
        msoShapeTear = 160
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal = 1
    }

    public enum MsoAutoSize
    {
        msoAutoSizeNone = 0,
        msoAutoSizeShapeToFitText = 1,
        msoAutoSizeTextToFitShape = 2
    }

    public enum MsoParagraphAlignment
    {
        msoAlignLeft = 1,
        msoAlignCenter = 2,
        msoAlignRight = 3
    }

    public enum MsoVerticalAnchor
    {
        msoAnchorTop = 1,
        msoAnchorMiddle = 3,
        msoAnchorBottom = 4
    }

    public enum MsoHorizontalAnchor
    {
        msoAnchorNone = 1,
        msoAnchorCenter = 2
    }

    public enum MsoBulletType
    {
        msoBulletNone = 0
    }

    public enum MsoTextUnderlineType
    {
        msoNoUnderline = 0,
        msoUnderlineSingleLine = 2
    }

    public enum MsoThemeColorIndex
    {
        msoNotThemeColor = 0,
        msoThemeColorLight1 = 2,
        msoThemeColorLight2 = 4,
        msoThemeColorAccent1 = 5,
        msoThemeColorAccent2 = 6,
        msoThemeColorAccent3 = 7,
        msoThemeColorAccent4 = 8,
        msoThemeColorAccent5 = 9,
        msoThemeColorAccent6 = 10,
        msoThemeColorHyperlink = 11,
        msoThemeColorFollowedHyperlink = 12,
        msoThemeColorText1 = 13,
        msoThemeColorBackground1 = 14,
        msoThemeColorText2 = 15,
        msoThemeColorBackground2 = 16
    }

    public enum MsoZOrderCmd
    {
        msoBringToFront = 0,
        msoSendToBack = 1
    }

    public enum MsoArrowheadStyle
    {
        msoArrowheadNone = 1
    }

    public enum MsoLineDashStyle
    {
        msoLineSolid = 1
    }

    public enum MsoLineStyle
    {
        msoLineSingle = 1
    }

    public enum MsoGradientStyle
    {
        msoGradientHorizontal = 1
    }

    public enum MsoBevelType
    {
        msoBevelNone = 1,
        msoBevelCircle = 3
    }

    public enum MsoLightRigType
    {
        msoLightRigThreePoint = 13,
        msoLightRigBalanced = 14
    }

    public enum MsoPresetMaterial
    {
        msoMaterialWarmMatte = 8
    }

    public enum MsoReflectionType
    {
        msoReflectionTypeNone = 0,
        msoReflectionType5 = 5
    }

    public enum MsoFlipCmd
    {
        msoFlipVertical = 1
    }

    public enum MsoScaleFrom
    {
        msoScaleFromTopLeft = 0
    }

    public enum MsoFontLanguageIndex
    {
        msoThemeLatin = 1
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }
}

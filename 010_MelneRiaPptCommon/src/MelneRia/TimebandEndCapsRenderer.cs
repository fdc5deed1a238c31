/*
 * Draws the start and end year labels beside the timeline band on a slide. Initialize reads the
 * timeline's UTC start and end dates and fills the band position fields from the document map.
 * Each render method then builds a centred, non-wrapping text box, sets it flush against the
 * band's left or right edge and stores the shape name in the map's Timeband entry. A label is
 * skipped when its caps visibility flag is off.
 */
using System;
using System.Globalization;
using log4net;
using Microsoft.Office.Interop.PowerPoint;
using Otl.Analytics.Client;
using LanlaRo;
using Microsoft.Office.Core;

namespace MelneRia
{
    class TimebandEndCapsRenderer : RendererBase
    {
        public TimebandEndCapsRenderer(Slide slide, OtlDocument doc) : base(slide, doc)
        {
        }

        public override bool Initialize()
        {
            _actualStartDate = _doc.GetTimelineUtcStartDate();
            _actualEndDate   = _doc.GetTimelineUtcEndDate();

            SetTimebandPositionFieldsFromDocumentMap();

            return true;
        }

        public void RenderTimelineEndYear()
        {
            EnsureInitialized();

            if(!_doc.Style.TimelineSettings.RightCapsIsVisible) return;

            var content = _actualEndDate.Year.ToString(CultureInfo.CurrentCulture);
            var font    = _doc.Style.TimelineSettings.EndYearFont;
            var shape   = RenderEndCapsShape(content, font);

            // Puts the label's left edge on the band's right edge: a band at x 100 with width 500
            // places the label at 600.
            shape.Left = _bandXposition + _bandWidth;

            _map.Timeband.RightEndCapsShapeName = shape.Name;
        }

        public void RenderTimelineStartYear()
        {
            EnsureInitialized();

            if(!_doc.Style.TimelineSettings.LeftCapsIsVisible) return;

            var content = _actualStartDate.Year.ToString(CultureInfo.CurrentCulture);
            var font    = _doc.Style.TimelineSettings.StartYearFont;
            var shape   = RenderEndCapsShape(content, font);

            // Subtracting the label's own width makes its right edge meet the band's left edge.
            shape.Left = _bandXposition - shape.Width;

            _map.Timeband.LeftEndCapsShapeName = shape.Name;
        }

        private Shape RenderEndCapsShape(string content, OtlFontSettings font)
        {
            var themeFonts = PptThemeUtils.GetThemeFonts(PptUtils.GetParentPresentation(_slide));
            var themeFont  = themeFonts.BodyFont;
            // Word wrap is off, so the year stays on one line instead of wrapping inside the
            // 180-point box.
            var shape      = CreateTextBox(content, font, themeFont, false);
            shape.TextFrame2.TextRange.ParagraphFormat.Alignment = MsoParagraphAlignment.msoAlignCenter;
            shape.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
            // These replace the zero margins that CreateTextBox sets, padding the label by 10
            // points on each side.
            shape.TextFrame2.MarginLeft = 10;
            shape.TextFrame2.MarginRight = 10;
            // Centres the label vertically on the band: y 100, height 40 and label height 20 give
            // a top of 110.
            shape.Top = _bandYposition + (_bandHeight - shape.Height)/2;
            return shape;
        }
        
        public Shape CreateTextBox(string content, OtlFontSettings font, string themeFont, bool withWordWrap = true)
        {
            // Created at 1,1 with width 180 and height 1; callers set the final position.
            var shape         = _slide.Shapes.AddTextbox(MsoTextOrientation.msoTextOrientationHorizontal, 1f, 1f, 180f, 1f);
            shape.MarkAsOtlShape();
            shape.SetShapeFont(font, themeFont);
            SetShapeTextColor(shape, font.ForegroundColor);

            shape.TextFrame2.TextRange.Text                      = content;
            shape.TextFrame2.WordWrap                            = withWordWrap ? MsoTriState.msoTrue : MsoTriState.msoFalse;
            shape.TextFrame.MarginTop                            = 0;
            shape.TextFrame.MarginBottom                         = 0;
            shape.TextFrame.MarginLeft                           = 0;
            shape.TextFrame.MarginRight                          = 0;
            shape.TextFrame2.TextRange.ParagraphFormat.Bullet.Type = MsoBulletType.msoBulletNone;
            return shape;
        }
    }
}

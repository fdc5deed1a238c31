/*
 * Shared base for renderers that draw a timeline onto a slide. It holds the slide, the document
 * and the document's rendering map, plus the timeband's position and size in slide points.
 * Subclasses fill those fields either by computing a default centred layout or by reading back the
 * container shape already on the slide. Initialization is lazy: InitializeInternal calls the
 * subclass's Initialize until it returns true, and EnsureInitialized throws while it still fails.
 * Lines created here are tagged so the marker sweep in the deletion command removes them.
 */
namespace MelneRia {
    using System;
    using System.Drawing;
    using PowerPoint = Microsoft.Office.Interop.PowerPoint;
    using LanlaRo;
    using LanlaRo.Mapping;

    internal abstract partial class RendererBase {

        public static log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        protected const int ThinTimebandLineMarkerHeight = 10;

        protected OtlDocumentMap _map;
        protected OtlDocument    _doc;
        protected PowerPoint.Slide _slide;
        /// <summary>
        /// Band geometry in points. It stays zero until CalcTimebandSizeAndPosition or
        /// SetTimebandPositionFieldsFromDocumentMap sets it.
        /// </summary>
        protected float _bandWidth;
        protected float _bandHeight;
        protected float _bandXposition;
        protected float _bandYposition;
        protected DateTime _actualStartDate;
        protected DateTime _actualEndDate;

        protected bool Initialized { get; private set; }

        protected RendererBase(PowerPoint.Slide slide, OtlDocument document)  {
            _slide = slide;
            _doc = document;
            _map = document.RenderingMap;
        }
        public abstract bool Initialize();

        /// <summary>
        /// A failed Initialize is not remembered, so the next call tries again. Once it succeeds,
        /// Initialize is never called again for this instance.
        /// </summary>
        public bool InitializeInternal() {
            if (!Initialized) {
                Initialized = Initialize();
            }

            return Initialized;
        }
        protected void EnsureInitialized() {
            bool retCode = InitializeInternal();
            if (!retCode) {
                throw new InvalidOperationException("Initialize method was not successfully called");
            }
        }

        protected void SetShapeTextColor(PowerPoint.Shape shape, System.Drawing.Color color) {
            // Looks for a theme colour on the slide matching the colour's ARGB value. The theme
            // index is used when one matches; otherwise the raw colour is written.
            Microsoft.Office.Core.MsoThemeColorIndex themeColorIndex = PptThemeUtils.GetObjectThemeColorIndex(_slide, color.ToArgb());
            shape.SetTextColor(color, themeColorIndex);
        }

        public PowerPoint.Shape CreateLine(float x1, float y1, float x2, float y2) {
            PowerPoint.Shape shape = _slide.Shapes.AddLine(x1, y1, x2, y2);

            // Tagged immediately, so the line is swept by the deletion command even if the
            // formatting below throws.
            shape.MarkAsOtlShape();

            shape.Line.BeginArrowheadStyle = Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone;
            shape.Line.EndArrowheadStyle = Microsoft.Office.Core.MsoArrowheadStyle.msoArrowheadNone;
            shape.Line.Visible = Microsoft.Office.Core.MsoTriState.msoTrue;
            shape.Shadow.Visible = Microsoft.Office.Core.MsoTriState.msoFalse;

            return shape;
        }

        protected void SetTimebandPositionFieldsFromDocumentMap() {
            // Throws when the timeband has not been created yet. With no segment names, a blank
            // container name or no shape by that name, the band fields are left as they were.
            if ((_map == null) || (_map.Timeband == null) || (_map.Timeband.SegmentShapesNames == null)) {
                throw new InvalidOperationException("Cannot get timeband position before creating the timeband");
            }

            if (_map.Timeband.SegmentShapesNames.Count > 0) {
                var containerShapeName = _map.Timeband.GetContainerShapeName();
                if (String.IsNullOrWhiteSpace(containerShapeName)) {
                    return;
                }
                PowerPoint.Shape containerShape = GetShapeByName(containerShapeName);
                if (containerShape != null) {
                    _bandXposition = containerShape.Left;
                    _bandYposition = containerShape.Top;
                    _bandWidth = containerShape.Width;
                    _bandHeight = containerShape.Height;
                }
            }
        }

        protected PowerPoint.Shape GetShapeByName(string shapeName) {
            return _slide.GetShapeByNameSafe(shapeName);
        }

        protected void CalcTimebandSizeAndPosition() {
            System.Drawing.SizeF slideSize = PptUtils.GetSlideSize(_slide);

            // The band spans 74% of the slide width and is centred horizontally. On a
            // 960-point-wide slide this gives a width of 710.4 and an x of (960 - 710.4) / 2 =
            // 124.8. The height is a fixed constant, and y comes from the document's timeband
            // vertical position.
            _bandWidth = (slideSize.Width * 0.74f);
            _bandHeight = DataObjects.CommonConstants.F_DEFAULT_TIMELINE_THICK_HEIGHT;
            _bandXposition = (slideSize.Width - _bandWidth) / 2;
            _bandYposition = _doc.TimebandVerticalPosition.AbsolutePosition;
        }
    }
}

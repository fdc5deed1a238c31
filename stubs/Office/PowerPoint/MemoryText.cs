// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): in-memory text frames, ranges and fonts; text bounds are a plain estimate.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    // Character and paragraph formatting of a text range (one style for the whole text, one per sub-range asked for).
    public sealed partial class MemoryTextStyle : Font, Font2, ParagraphFormat2, BulletFormat2
    {
        private readonly MemoryFill _fill;
        private string _name = "+mn-lt";

        internal MemoryTextStyle(MsoThemeColorIndex color) => _fill = new MemoryFill(color, true);

        public string Name { get => MemoryTheme.Default.ResolveFont(_name); set => _name = value; }
        public float Size { get; set; } = 18f;
        public MsoTriState Bold { get; set; } = MsoTriState.msoFalse;
        public MsoTriState Italic { get; set; } = MsoTriState.msoFalse;
        public MsoTextUnderlineType UnderlineStyle { get; set; } = MsoTextUnderlineType.msoNoUnderline;

        public ColorFormat Color => _fill.ForeColor;
        public Core.FillFormat Fill => _fill;
        public MsoParagraphAlignment Alignment { get; set; } = MsoParagraphAlignment.msoAlignLeft;
        public BulletFormat2 Bullet => this;
        public MsoBulletType Type { get; set; } = MsoBulletType.msoBulletNone;
        public MsoTriState LineRuleWithin { get; set; } = MsoTriState.msoTrue;
        public float SpaceWithin { get; set; } = 1f;

        internal void CopyFrom(MemoryTextStyle other)
        {
            _name = other._name;
            Size = other.Size;
            Bold = other.Bold;
            Italic = other.Italic;
            UnderlineStyle = other.UnderlineStyle;
            _fill.CopyFrom(other._fill);
            Alignment = other.Alignment;
            Type = other.Type;
            LineRuleWithin = other.LineRuleWithin;
            SpaceWithin = other.SpaceWithin;
        }
    }

    // Holds the text state of a shape; also PowerPoint's TextFrame2.
    public sealed partial class MemoryTextFrame2 : TextFrame2
    {
        internal readonly MemoryShape Shape;
        internal readonly MemoryTextStyle Style;
        /// <summary>
        /// Each (start, length) pair asked for gets its own copy of the whole-text style, made the
        /// first time it is asked for. PowerPoint formats text character by character, but here
        /// overlapping or nested ranges do not share formatting. Later changes to the whole-text
        /// style do not reach copies already made, and editing the text does not move them.
        /// </summary>
        internal readonly Dictionary<(int, int), MemoryTextStyle> RangeStyles = new Dictionary<(int, int), MemoryTextStyle>();
        internal string Text = "";

        internal MemoryTextFrame2(MemoryShape shape, MsoThemeColorIndex color)
        {
            Shape = shape;
            Style = new MemoryTextStyle(color);
        }

        public TextRange2 TextRange => new MemoryTextRange2(this, 1, -1);
        private MsoAutoSize _autoSize = MsoAutoSize.msoAutoSizeNone;
        private MsoTriState _wordWrap = MsoTriState.msoTrue;

        // Leaving "shape to fit text" keeps the size the text gave the shape.
        public MsoAutoSize AutoSize
        {
            get => _autoSize;
            set
            {
                if (_autoSize == MsoAutoSize.msoAutoSizeShapeToFitText && value != _autoSize) Shape.FreezeSize();
                _autoSize = value;
            }
        }

        public MsoTriState WordWrap
        {
            get => _wordWrap;
            set
            {
                if (_autoSize == MsoAutoSize.msoAutoSizeShapeToFitText && !Wraps && value != MsoTriState.msoFalse) Shape.FreezeSize();
                _wordWrap = value;
            }
        }
        public MsoVerticalAnchor VerticalAnchor { get; set; } = MsoVerticalAnchor.msoAnchorTop;
        public MsoHorizontalAnchor HorizontalAnchor { get; set; } = MsoHorizontalAnchor.msoAnchorNone;
        public float MarginLeft { get; set; } = 7.2f;
        public float MarginRight { get; set; } = 7.2f;
        public float MarginTop { get; set; } = 3.6f;
        public float MarginBottom { get; set; } = 3.6f;

        internal bool Wraps => WordWrap != MsoTriState.msoFalse;

        internal void CopyFrom(MemoryTextFrame2 other)
        {
            Text = other.Text;
            Style.CopyFrom(other.Style);
            RangeStyles.Clear();
            foreach (var pair in other.RangeStyles)
            {
                var style = new MemoryTextStyle(MsoThemeColorIndex.msoThemeColorText1);
                style.CopyFrom(pair.Value);
                RangeStyles[pair.Key] = style;
            }
            _autoSize = other._autoSize;
            _wordWrap = other._wordWrap;
            VerticalAnchor = other.VerticalAnchor;
            HorizontalAnchor = other.HorizontalAnchor;
            MarginLeft = other.MarginLeft;
            MarginRight = other.MarginRight;
            MarginTop = other.MarginTop;
            MarginBottom = other.MarginBottom;
        }

        // start is 1-based; length -1 means "to the end of the text, whatever it is".
        internal (int Start, int Length) Clamp(int start, int length)
        {
            var s = Math.Max(0, Math.Min(start - 1, Text.Length));
            var l = length < 0 ? Text.Length - s : Math.Min(length, Text.Length - s);
            return (s, l);
        }

        internal string GetText(int start, int length)
        {
            var (s, l) = Clamp(start, length);
            return Text.Substring(s, l);
        }

        internal void SetText(int start, int length, string value)
        {
            var (s, l) = Clamp(start, length);
            Text = Text.Substring(0, s) + (value ?? "") + Text.Substring(s + l);
        }

        internal MemoryTextStyle StyleFor(int start, int length)
        {
            if (start == 1 && length < 0) return Style;
            if (!RangeStyles.TryGetValue((start, length), out var style))
            {
                style = new MemoryTextStyle(MsoThemeColorIndex.msoThemeColorText1);
                style.CopyFrom(Style);
                RangeStyles[(start, length)] = style;
            }
            return style;
        }

        // Finds paragraph number `index` (1-based) of the given range; returns the 1-based start and the length.
        internal (int Start, int Length) Paragraph(int rangeStart, int rangeLength, int index, int count)
        {
            var (s, l) = Clamp(rangeStart, rangeLength);
            if (index <= 0) return (rangeStart, rangeLength);
            if (count <= 0) count = 1;
            var bounds = new List<(int, int)>();
            var begin = s;
            for (var i = s; i <= s + l; i++)
            {
                if (i == s + l || Text[i] == '\r' || Text[i] == '\n' || Text[i] == '\v')
                {
                    bounds.Add((begin, i - begin));
                    if (i < s + l && Text[i] == '\r' && i + 1 < s + l && Text[i + 1] == '\n') i++;
                    begin = i + 1;
                }
            }
            if (index > bounds.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
            var first = bounds[index - 1];
            var last = bounds[Math.Min(bounds.Count, index + count - 1) - 1];
            // The returned range stops before the paragraph's break character, unlike PowerPoint,
            // whose paragraph ranges include their trailing paragraph mark.
            return (first.Item1 + 1, last.Item1 + last.Item2 - first.Item1);
        }

        // Plain estimate: a character is half the font size wide, a line is 1.2 times the font size high.
        internal void Measure(string text, float size, out int lines, out float width)
        {
            var charWidth = Math.Max(0.01f, 0.5f * size);
            var perLine = int.MaxValue;
            if (Wraps)
            {
                var available = Shape.RawWidth - MarginLeft - MarginRight;
                perLine = Math.Max(1, (int)Math.Floor(available / charWidth + 0.001f));
            }
            lines = 0;
            width = 0f;
            foreach (var paragraph in text.Replace("\r\n", "\r").Split('\r', '\n', '\v'))
            {
                var n = paragraph.Length;
                lines += n == 0 ? 1 : (n - 1) / perLine + 1;
                width = Math.Max(width, Math.Min(n, perLine) * charWidth);
            }
        }

        internal float BoundWidth(string text, float size)
        {
            Measure(text, size, out _, out var width);
            return width + MarginLeft + MarginRight;
        }

        internal float BoundHeight(string text, float size)
        {
            Measure(text, size, out var lines, out _);
            return lines * 1.2f * size + MarginTop + MarginBottom;
        }

        internal float BoundLeft(string text, MemoryTextStyle style)
        {
            var free = Shape.Width - BoundWidth(text, style.Size);
            switch (style.Alignment)
            {
                case MsoParagraphAlignment.msoAlignCenter: return Shape.Left + free / 2;
                case MsoParagraphAlignment.msoAlignRight: return Shape.Left + free;
                default: return Shape.Left;
            }
        }

        internal float BoundTop(string text, float size)
        {
            var free = Shape.Height - BoundHeight(text, size);
            switch (VerticalAnchor)
            {
                case MsoVerticalAnchor.msoAnchorMiddle: return Shape.Top + free / 2;
                case MsoVerticalAnchor.msoAnchorBottom: return Shape.Top + free;
                default: return Shape.Top;
            }
        }
    }

    public sealed partial class MemoryTextRange2 : TextRange2, TextRange2Parts
    {
        private readonly MemoryTextFrame2 _frame;
        private readonly int _start;
        private int _length;

        internal MemoryTextRange2(MemoryTextFrame2 frame, int start, int length)
        {
            _frame = frame;
            _start = start;
            _length = length;
        }

        public string Text
        {
            get => _frame.GetText(_start, _length);
            set
            {
                _frame.SetText(_start, _length, value);
                if (_length >= 0) _length = (value ?? "").Length;
            }
        }

        public Font2 Font => _frame.StyleFor(_start, _length);
        public ParagraphFormat2 ParagraphFormat => _frame.StyleFor(_start, _length);
        public TextRange2Parts Paragraphs => this;

        TextRange2 TextRange2Parts.this[int Start, int Length]
        {
            get
            {
                var (s, l) = _frame.Paragraph(_start, _length, Start, Length);
                return new MemoryTextRange2(_frame, s, l);
            }
        }

        private MemoryTextStyle Style => _frame.StyleFor(_start, _length);
        public float BoundLeft => _frame.BoundLeft(Text, Style);
        /// <summary>
        /// Every range reports the top of the frame's whole text, measured at the whole-text size.
        /// PowerPoint gives the top of the range's own lines, so here paragraph 2 gets the same
        /// BoundTop as paragraph 1.
        /// </summary>
        public float BoundTop => _frame.BoundTop(_frame.Text, _frame.Style.Size);
        public float BoundWidth => _frame.BoundWidth(Text, Style.Size);
        public float BoundHeight => _frame.BoundHeight(Text, Style.Size);
    }

    public sealed partial class MemoryTextFrame : TextFrame
    {
        private readonly MemoryTextFrame2 _frame;

        internal MemoryTextFrame(MemoryTextFrame2 frame) => _frame = frame;

        public object Parent => _frame.Shape;
        public TextRange TextRange => new MemoryTextRange(this, _frame);
        /// <summary>
        /// Only settable here, unlike PowerPoint, where it can also be read; any value other than
        /// shape-to-fit text turns auto-size off.
        /// </summary>
        public PpAutoSize AutoSize { set => _frame.AutoSize = value == PpAutoSize.ppAutoSizeShapeToFitText ? MsoAutoSize.msoAutoSizeShapeToFitText : MsoAutoSize.msoAutoSizeNone; }
        public MsoTriState WordWrap { get => _frame.WordWrap; set => _frame.WordWrap = value; }
        public MsoVerticalAnchor VerticalAnchor { get => _frame.VerticalAnchor; set => _frame.VerticalAnchor = value; }
        public float MarginLeft { get => _frame.MarginLeft; set => _frame.MarginLeft = value; }
        public float MarginRight { get => _frame.MarginRight; set => _frame.MarginRight = value; }
        public float MarginTop { get => _frame.MarginTop; set => _frame.MarginTop = value; }
        public float MarginBottom { get => _frame.MarginBottom; set => _frame.MarginBottom = value; }
    }

    // The whole text of a frame (the only range the code asks TextFrame for).
    public sealed partial class MemoryTextRange : TextRange
    {
        private readonly MemoryTextFrame _parent;
        private readonly MemoryTextFrame2 _frame;

        internal MemoryTextRange(MemoryTextFrame parent, MemoryTextFrame2 frame)
        {
            _parent = parent;
            _frame = frame;
        }

        public object Parent => _parent;
        public string Text { get => _frame.Text; set => _frame.Text = value ?? ""; }
        public Font Font => _frame.Style;
    }
}

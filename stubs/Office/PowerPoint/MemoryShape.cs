// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): an in-memory shape (geometry, text, formats, tags, groups, tables).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public sealed partial class MemoryShape : Shape
    {
        internal MemorySlide Slide;
        internal MemoryShape Group;
        internal readonly List<MemoryShape> Children = new List<MemoryShape>();
        internal MemoryTable TableData;
        internal bool Deleted;

        private readonly MemoryFill _fill;
        private readonly MemoryLine _line;
        private MemoryShadow _shadow = new MemoryShadow();
        private MemoryThreeD _threeD = new MemoryThreeD();
        private MemoryReflection _reflection = new MemoryReflection();
        private MemoryTextEffect _textEffect = new MemoryTextEffect();
        private readonly MemoryAdjustments _adjustments;
        private readonly MemoryTextFrame2 _text2;
        private readonly MemoryTextFrame _text;
        private readonly MemoryTags _tags = new MemoryTags();
        private MsoAutoShapeType _autoShapeType;
        private float _left, _top, _width, _height, _rotation;

        internal MemoryShape(MemorySlide slide, MsoShapeType type, MsoAutoShapeType autoShapeType, string name,
            float left, float top, float width, float height)
        {
            Slide = slide;
            Type = type;
            _autoShapeType = autoShapeType;
            Name = name;
            _left = left;
            _top = top;
            _width = width;
            _height = height;
            var isAutoShape = type == MsoShapeType.msoAutoShape;
            _fill = new MemoryFill(isAutoShape ? MsoThemeColorIndex.msoThemeColorAccent1 : MsoThemeColorIndex.msoThemeColorBackground1, isAutoShape);
            _line = new MemoryLine(isAutoShape || type == MsoShapeType.msoLine);
            _adjustments = new MemoryAdjustments(autoShapeType);
            _text2 = new MemoryTextFrame2(this, isAutoShape ? MsoThemeColorIndex.msoThemeColorBackground1 : MsoThemeColorIndex.msoThemeColorText1);
            _text = new MemoryTextFrame(_text2);
            if (isAutoShape)
            {
                _text2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
                _text2.Style.Alignment = MsoParagraphAlignment.msoAlignCenter;
            }
            if (type == MsoShapeType.msoTextBox) _text2.AutoSize = MsoAutoSize.msoAutoSizeShapeToFitText;
        }

        internal List<MemoryShape> Siblings => Group != null ? Group.Children : Slide?.Items;
        internal float RawWidth => _width;
        internal string Text => _text2.Text;
        internal bool IsGroup => Type == MsoShapeType.msoGroup;
        private bool FitsText => _text2.AutoSize == MsoAutoSize.msoAutoSizeShapeToFitText && HasTextFrame == MsoTriState.msoTrue;

        public string Name { get; set; }
        public MsoShapeType Type { get; }

        public MsoAutoShapeType AutoShapeType
        {
            get => _autoShapeType;
            set
            {
                _autoShapeType = value;
                _adjustments.Reset(value);
            }
        }

        public float Left
        {
            get => IsGroup && Children.Count > 0 ? Children.Min(c => c.Left) : _left;
            set
            {
                if (IsGroup) Children.ForEach(c => c.Left += value - Left);
                _left = value;
            }
        }

        public float Top
        {
            get => IsGroup && Children.Count > 0 ? Children.Min(c => c.Top) : _top;
            set
            {
                if (IsGroup) Children.ForEach(c => c.Top += value - Top);
                _top = value;
            }
        }

        public float Width
        {
            get
            {
                if (IsGroup && Children.Count > 0) return Children.Max(c => c.Left + c.Width) - Left;
                if (FitsText && !_text2.Wraps) return _text2.BoundWidth(_text2.Text, _text2.Style.Size);
                return _width;
            }
            set
            {
                if (IsGroup && Children.Count > 0 && Width > 0)
                {
                    var left = Left;
                    var factor = value / Width;
                    foreach (var c in Children)
                    {
                        c.Left = left + (c.Left - left) * factor;
                        c.Width *= factor;
                    }
                }
                _width = value;
            }
        }

        public float Height
        {
            get
            {
                if (IsGroup && Children.Count > 0) return Children.Max(c => c.Top + c.Height) - Top;
                if (FitsText) return _text2.BoundHeight(_text2.Text, _text2.Style.Size);
                return _height;
            }
            set
            {
                if (IsGroup && Children.Count > 0 && Height > 0)
                {
                    var top = Top;
                    var factor = value / Height;
                    foreach (var c in Children)
                    {
                        c.Top = top + (c.Top - top) * factor;
                        c.Height *= factor;
                    }
                }
                _height = value;
            }
        }

        public float Rotation
        {
            get => _rotation;
            set => _rotation = ((value % 360f) + 360f) % 360f;
        }

        private MsoTriState _visible = MsoTriState.msoTrue;
        public MsoTriState Visible
        {
            get => _visible;
            set => _visible = value == MsoTriState.msoFalse ? MsoTriState.msoFalse : MsoTriState.msoTrue;
        }

        public MsoTriState HasTextFrame =>
            Type == MsoShapeType.msoAutoShape || Type == MsoShapeType.msoTextBox ? MsoTriState.msoTrue : MsoTriState.msoFalse;

        public Tags Tags => _tags;
        public FillFormat Fill => _fill;
        public LineFormat Line => _line;
        public ShadowFormat Shadow => _shadow;
        public ThreeDFormat ThreeD => _threeD;
        public ReflectionFormat Reflection => _reflection;
        public TextEffectFormat TextEffect => _textEffect;
        public TextFrame TextFrame => _text;
        public TextFrame2 TextFrame2 => _text2;
        public Adjustments Adjustments => _adjustments;
        /// <summary>
        /// Wrong-shape calls here throw .NET InvalidOperationException or ArgumentException, unlike
        /// PowerPoint through interop, where such errors arrive as COMException.
        /// </summary>
        public Table Table => TableData ?? throw new InvalidOperationException("This member can only be accessed for a table.");

        internal void FreezeSize()
        {
            _width = Width;
            _height = Height;
        }

        public void Delete()
        {
            Siblings?.Remove(this);
            MarkDeleted();
        }

        private void MarkDeleted()
        {
            Deleted = true;
            Children.ForEach(c => c.MarkDeleted());
        }

        public void Select() => Slide?.Presentation?.FirstWindow?.Select(Slide, null, this);

        public void ZOrder(MsoZOrderCmd ZOrderCmd)
        {
            var list = Siblings;
            if (list == null || !list.Remove(this)) return;
            // Only msoSendToBack goes to the bottom; every other command, including
            // msoBringForward and msoSendBackward, moves the shape to the very top, unlike
            // PowerPoint, which moves those two by one step.
            list.Insert(ZOrderCmd == MsoZOrderCmd.msoSendToBack ? 0 : list.Count, this);
        }

        // Appearance only: nothing here reads a flip.
        public void Flip(MsoFlipCmd FlipCmd)
        {
        }

        /// <summary>
        /// RelativeToOriginalSize and fScale are ignored: the current width is always multiplied
        /// and Left stays put, unlike PowerPoint, where msoScaleFromMiddle or
        /// msoScaleFromBottomRight also moves the shape.
        /// </summary>
        public void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale = MsoScaleFrom.msoScaleFromTopLeft) => Width *= Factor;

        // The clipboard picture is not drawn here (nothing draws pixels), and no code pastes copied shapes.
        public void Copy()
        {
        }

        ShapeRange Shape.Ungroup()
        {
            if (!IsGroup) throw new InvalidOperationException("Shape.Ungroup : This member can only be accessed for a group.");
            return new MemoryShapeRange(Ungroup());
        }

        // Puts the children in the group's place; the group is gone.
        internal List<MemoryShape> Ungroup()
        {
            var list = Siblings;
            var index = list.IndexOf(this);
            var children = Children.ToList();
            list.RemoveAt(index);
            list.InsertRange(index, children);
            foreach (var c in children) c.Group = Group;
            Children.Clear();
            Deleted = true;
            return children;
        }

        // Deep copy of this shape onto `slide` (not inserted in any list).
        internal MemoryShape CloneTo(MemorySlide slide)
        {
            var copy = new MemoryShape(slide, Type, _autoShapeType, Name, _left, _top, _width, _height);
            copy._rotation = _rotation;
            copy._visible = _visible;
            copy._fill.CopyFrom(_fill);
            copy._line.CopyFrom(_line);
            copy._shadow = _shadow.Clone();
            copy._threeD = _threeD.Clone();
            copy._reflection = _reflection.Clone();
            copy._textEffect = _textEffect.Clone();
            copy._adjustments.Values.Clear();
            copy._adjustments.Values.AddRange(_adjustments.Values);
            copy._text2.CopyFrom(_text2);
            copy._tags.CopyFrom(_tags);
            copy.TableData = TableData?.CloneTo(copy);
            foreach (var child in Children)
            {
                var c = child.CloneTo(slide);
                c.Group = copy;
                copy.Children.Add(c);
            }
            return copy;
        }
    }

    public sealed partial class MemoryTags : Tags
    {
        private readonly List<KeyValuePair<string, string>> _items = new List<KeyValuePair<string, string>>();

        public int Count => _items.Count;
        public string this[string Name]
        {
            get
            {
                var i = IndexOf(Name);
                return i < 0 ? "" : _items[i].Value;
            }
        }

        // PowerPoint keeps tag names in upper case and compares them without case.
        public void Add(string Name, string Value)
        {
            var item = new KeyValuePair<string, string>(Name.ToUpperInvariant(), Value ?? "");
            var i = IndexOf(Name);
            if (i < 0) _items.Add(item);
            else _items[i] = item;
        }

        public void Delete(string Name)
        {
            var i = IndexOf(Name);
            if (i >= 0) _items.RemoveAt(i);
        }

        public string Name(int Index) => At(Index).Key;
        public string Value(int Index) => At(Index).Value;

        internal IEnumerable<KeyValuePair<string, string>> Items => _items;

        internal void CopyFrom(MemoryTags other)
        {
            _items.Clear();
            _items.AddRange(other._items);
        }

        private int IndexOf(string name) =>
            _items.FindIndex(i => string.Equals(i.Key, name, StringComparison.OrdinalIgnoreCase));

        private KeyValuePair<string, string> At(int index)
        {
            if (index < 1 || index > _items.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
            return _items[index - 1];
        }
    }

    // Also its column collection; the rows keep the height the table was made with.
    public sealed partial class MemoryTable : Table, Columns
    {
        private readonly MemoryShape _shape;
        private readonly List<MemoryColumn> _columns = new List<MemoryColumn>();
        private readonly MemoryCell[,] _cells;

        internal MemoryTable(MemoryShape shape, int rows, int columns)
        {
            _shape = shape;
            for (var c = 0; c < columns; c++) _columns.Add(new MemoryColumn(this, shape.RawWidth / columns));
            _cells = new MemoryCell[rows, columns];
            for (var r = 0; r < rows; r++)
            for (var c = 0; c < columns; c++)
                _cells[r, c] = new MemoryCell(new MemoryShape(shape.Slide, MsoShapeType.msoAutoShape, MsoAutoShapeType.msoShapeRectangle, "Cell", 0, 0, 0, 0));
        }

        public Columns Columns => this;
        internal int RowCount => _cells.GetLength(0);
        internal int ColumnCount => _columns.Count;

        Column Columns.this[int Index]
        {
            get
            {
                if (Index < 1 || Index > ColumnCount) throw new ArgumentException("The index into the specified collection is out of bounds.");
                return _columns[Index - 1];
            }
        }

        public Cell Cell(int Row, int Column)
        {
            if (Row < 1 || Row > RowCount || Column < 1 || Column > ColumnCount)
                throw new ArgumentException("The index into the specified collection is out of bounds.");
            return _cells[Row - 1, Column - 1];
        }

        internal void Resized() => _shape.Width = _columns.Sum(c => c.Width);

        internal MemoryTable CloneTo(MemoryShape shape)
        {
            var copy = new MemoryTable(shape, RowCount, ColumnCount);
            for (var c = 0; c < ColumnCount; c++) copy._columns[c].Size = _columns[c].Size;
            for (var r = 0; r < RowCount; r++)
            for (var c = 0; c < ColumnCount; c++)
                copy._cells[r, c] = new MemoryCell(_cells[r, c].CellShape.CloneTo(shape.Slide));
            return copy;
        }
    }

    public sealed partial class MemoryColumn : Column
    {
        private readonly MemoryTable _table;
        internal float Size;

        internal MemoryColumn(MemoryTable table, float size)
        {
            _table = table;
            Size = size;
        }

        public float Width { get => Size; set { Size = value; _table.Resized(); } }
    }

    // Merging is appearance only here: each cell keeps its own text.
    public sealed partial class MemoryCell : Cell
    {
        internal readonly MemoryShape CellShape;

        internal MemoryCell(MemoryShape shape) => CellShape = shape;

        public Shape Shape => CellShape;

        public void Merge(Cell MergeTo)
        {
        }
    }
}

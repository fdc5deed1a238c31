// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): in-memory shape collections and shape ranges.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public sealed partial class MemoryShapes : Shapes
    {
        private readonly MemorySlide _slide;

        internal MemoryShapes(MemorySlide slide) => _slide = slide;

        public int Count => _slide.Items.Count;
        public Shape this[object Index] => MemoryShapeRange.Find(_slide.Items, Index);
        public IEnumerator GetEnumerator() => _slide.Items.ToList().GetEnumerator();

        // Blank-layout slides have no title placeholder.
        public MsoTriState HasTitle => MsoTriState.msoFalse;
        public Shape Title => throw new ArgumentException("Shapes.Title : Invalid request.  This slide has no title.");

        public Shape AddShape(MsoAutoShapeType Type, float Left, float Top, float Width, float Height) =>
            _slide.Add(MsoShapeType.msoAutoShape, Type, Regex.Replace(Type.ToString().Replace("msoShape", ""), "(?<=[a-z0-9])(?=[A-Z])", " "), Left, Top, Width, Height);

        /// <summary>
        /// Orientation is ignored, so the text box always has the default text direction, unlike
        /// PowerPoint, which sets the text orientation from it.
        /// </summary>
        public Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height) =>
            _slide.Add(MsoShapeType.msoTextBox, MsoAutoShapeType.msoShapeRectangle, "TextBox", Left, Top, Width, Height);

        /// <summary>
        /// Only the bounding box is kept, so which end is the begin point is lost, unlike
        /// PowerPoint, which records a line from right to left or bottom to top through its flips.
        /// </summary>
        public Shape AddLine(float BeginX, float BeginY, float EndX, float EndY) =>
            _slide.Add(MsoShapeType.msoLine, MsoAutoShapeType.msoShapeMixed, "Straight Connector",
                Math.Min(BeginX, EndX), Math.Min(BeginY, EndY), Math.Abs(EndX - BeginX), Math.Abs(EndY - BeginY));

        public Shape AddTable(int NumRows, int NumColumns, float Left = -1, float Top = -1, float Width = -1, float Height = -1)
        {
            if (NumRows < 1 || NumColumns < 1) throw new ArgumentException("The specified value is out of range.");
            var presentation = _slide.Presentation;
            if (Width < 0) Width = 100f * NumColumns;
            if (Height < 0) Height = 20f * NumRows;
            if (Left < 0) Left = ((presentation?.SlideWidth ?? Width) - Width) / 2;
            if (Top < 0) Top = ((presentation?.SlideHeight ?? Height) - Height) / 2;
            var shape = _slide.Add(MsoShapeType.msoTable, MsoAutoShapeType.msoShapeNotPrimitive, "Table", Left, Top, Width, Height);
            shape.TableData = new MemoryTable(shape, NumRows, NumColumns);
            return shape;
        }

        // Index: an array of shape names or positions.
        public ShapeRange Range(object Index) =>
            new MemoryShapeRange(((Array)Index).Cast<object>().Select(i => MemoryShapeRange.Find(_slide.Items, i)).ToList());
    }

    public sealed partial class MemoryShapeRange : ShapeRange
    {
        internal readonly IList<MemoryShape> Shapes;

        internal MemoryShapeRange(IList<MemoryShape> shapes) => Shapes = shapes;

        public int Count => Shapes.Count;
        public Shape this[object Index] => Find(Shapes, Index);
        /// <summary>
        /// Only the first shape's fill is returned, so changes reach that shape alone, unlike
        /// PowerPoint, whose ShapeRange.Fill applies to every shape in the range.
        /// </summary>
        public FillFormat Fill => Find(Shapes, 1).Fill;

        public Shape Group()
        {
            var shapes = Shapes.ToList();
            if (shapes.Count < 2) throw new InvalidOperationException("ShapeRange.Group : This member can only be accessed when two or more shapes are selected.");
            var slide = shapes[0].Slide;
            var list = shapes[0].Siblings;
            var top = shapes.Max(s => list.IndexOf(s));
            var group = slide.NewShape(MsoShapeType.msoGroup, MsoAutoShapeType.msoShapeMixed, "Group", 0, 0, 0, 0);
            group.Group = shapes[0].Group;
            foreach (var shape in shapes)
            {
                list.Remove(shape);
                shape.Group = group;
                group.Children.Add(shape);
            }
            list.Insert(Math.Max(0, Math.Min(list.Count, top - shapes.Count + 1)), group);
            return group;
        }

        internal static MemoryShape Find(IList<MemoryShape> list, object index)
        {
            if (index is string name)
                return list.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                       ?? throw new ArgumentException("Item " + name + " not found in the Shapes collection.");
            var i = Convert.ToInt32(index);
            if (i < 1 || i > list.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
            return list[i - 1];
        }
    }
}

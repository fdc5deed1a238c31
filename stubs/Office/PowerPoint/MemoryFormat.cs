// Stand-in for Microsoft.Office.Interop.PowerPoint (PowerPoint is the host program; not rebuilt): in-memory colours, fills, lines, effects, adjustments and the theme.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    // The default "Office Theme" palette and fonts; RGB ints in Office's order (red in the lowest byte).
    public sealed partial class MemoryTheme : OfficeTheme, ThemeFontScheme
    {
        internal static readonly MemoryTheme Default = new MemoryTheme();

        private static readonly int[] Palette =
        {
            0, ToRgb(0, 0, 0), ToRgb(255, 255, 255), ToRgb(31, 73, 125), ToRgb(238, 236, 225),
            ToRgb(79, 129, 189), ToRgb(192, 80, 77), ToRgb(155, 187, 89), ToRgb(128, 100, 162),
            ToRgb(75, 172, 198), ToRgb(247, 150, 70), ToRgb(0, 0, 255), ToRgb(128, 0, 128)
        };

        public ThemeFontScheme ThemeFontScheme => this;
        public ThemeFonts MajorFont { get; } = new MemoryThemeFont("Cambria");
        public ThemeFonts MinorFont { get; } = new MemoryThemeFont("Calibri");

        private static int ToRgb(int r, int g, int b) => r | (g << 8) | (b << 16);

        internal int Rgb(MsoThemeColorIndex index)
        {
            var i = (int)index;
            if (i > 12) i -= 12;
            return i >= 1 && i <= 12 ? Palette[i] : 0;
        }

        internal string ResolveFont(string name)
        {
            if (name == "+mn-lt") return MinorFont.Item(MsoFontLanguageIndex.msoThemeLatin).Name;
            if (name == "+mj-lt") return MajorFont.Item(MsoFontLanguageIndex.msoThemeLatin).Name;
            return name;
        }
    }

    // A theme's font list, holding its Latin font only.
    public sealed partial class MemoryThemeFont : ThemeFonts, ThemeFont
    {
        internal MemoryThemeFont(string name) => Name = name;

        public string Name { get; }
        /// <summary>
        /// Any language index gives the Latin font here, unlike PowerPoint, whose theme fonts keep
        /// a separate font per script.
        /// </summary>
        public ThemeFont Item(MsoFontLanguageIndex Index) => this;
    }

    public sealed partial class MemoryColor : ColorFormat, Core.ColorFormat
    {
        private int _rgb;
        private MsoThemeColorIndex _themeColor;
        private PpColorSchemeIndex _schemeColor;

        internal MemoryColor(MsoThemeColorIndex themeColor) => _themeColor = themeColor;

        public int RGB
        {
            get
            {
                if (_themeColor != MsoThemeColorIndex.msoNotThemeColor) return MemoryTheme.Default.Rgb(_themeColor);
                if (_schemeColor != PpColorSchemeIndex.ppNotSchemeColor) return MemoryTheme.Default.Rgb(SchemeToTheme(_schemeColor));
                return _rgb;
            }
            set
            {
                _rgb = value;
                _themeColor = MsoThemeColorIndex.msoNotThemeColor;
                _schemeColor = PpColorSchemeIndex.ppNotSchemeColor;
            }
        }

        public MsoThemeColorIndex ObjectThemeColor
        {
            get => _themeColor;
            set
            {
                _rgb = RGB;
                _themeColor = value;
                _schemeColor = PpColorSchemeIndex.ppNotSchemeColor;
            }
        }

        public PpColorSchemeIndex SchemeColor
        {
            get => _schemeColor;
            set
            {
                _rgb = RGB;
                _schemeColor = value;
                _themeColor = MsoThemeColorIndex.msoNotThemeColor;
            }
        }

        internal void CopyFrom(MemoryColor other)
        {
            _rgb = other._rgb;
            _themeColor = other._themeColor;
            _schemeColor = other._schemeColor;
        }

        private static MsoThemeColorIndex SchemeToTheme(PpColorSchemeIndex index)
        {
            switch (index)
            {
                case PpColorSchemeIndex.ppBackground: return MsoThemeColorIndex.msoThemeColorBackground1;
                case PpColorSchemeIndex.ppForeground: return MsoThemeColorIndex.msoThemeColorText1;
                case PpColorSchemeIndex.ppShadow: return MsoThemeColorIndex.msoThemeColorBackground2;
                case PpColorSchemeIndex.ppTitle: return MsoThemeColorIndex.msoThemeColorText2;
                case PpColorSchemeIndex.ppFill: return MsoThemeColorIndex.msoThemeColorAccent1;
                case PpColorSchemeIndex.ppAccent1: return MsoThemeColorIndex.msoThemeColorAccent2;
                case PpColorSchemeIndex.ppAccent2: return MsoThemeColorIndex.msoThemeColorHyperlink;
                case PpColorSchemeIndex.ppAccent3: return MsoThemeColorIndex.msoThemeColorFollowedHyperlink;
                default: return MsoThemeColorIndex.msoNotThemeColor;
            }
        }
    }

    public sealed partial class MemoryGradientStops : GradientStops
    {
        internal readonly List<(int Rgb, float Position, float Transparency)> Stops = new List<(int, float, float)>();

        public int Count => Stops.Count;

        public void Insert(int RGB, float Position, float Transparency = 0f, int Index = -1)
        {
            if (Index == -1) Index = Stops.Count + 1;
            if (Index < 1 || Index > Stops.Count + 1) throw new ArgumentException("The index into the specified collection is out of bounds.");
            Stops.Insert(Index - 1, (RGB, Position, Transparency));
        }

        public void Delete(int Index = -1)
        {
            if (Index == -1) Index = Stops.Count;
            if (Index < 1 || Index > Stops.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
            Stops.RemoveAt(Index - 1);
        }
    }

    public sealed partial class MemoryFill : FillFormat, Core.FillFormat
    {
        private readonly MemoryColor _fore;
        private readonly MemoryColor _back;
        private readonly MemoryGradientStops _stops = new MemoryGradientStops();

        internal MemoryFill(MsoThemeColorIndex foreColor, bool visible)
        {
            _fore = new MemoryColor(foreColor);
            _back = new MemoryColor(MsoThemeColorIndex.msoThemeColorBackground1);
            Visible = visible ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        }

        public ColorFormat ForeColor => _fore;
        Core.ColorFormat Core.FillFormat.ForeColor => _fore;
        Core.ColorFormat Core.FillFormat.BackColor => _back;
        public MsoTriState Visible { get; set; }
        public float Transparency { get; set; }
        public GradientStops GradientStops => _stops;

        public void Solid()
        {
            _stops.Stops.Clear();
            Visible = MsoTriState.msoTrue;
        }

        /// <summary>
        /// Style and Variant are ignored: the gradient is always two stops, from the fore colour at
        /// 0 to the back colour at 1, unlike PowerPoint, which applies the requested gradient style
        /// and variant.
        /// </summary>
        public void TwoColorGradient(MsoGradientStyle Style, int Variant)
        {
            _stops.Stops.Clear();
            _stops.Stops.Add((_fore.RGB, 0f, 0f));
            _stops.Stops.Add((_back.RGB, 1f, 0f));
            Visible = MsoTriState.msoTrue;
        }

        internal void CopyFrom(MemoryFill other)
        {
            _fore.CopyFrom(other._fore);
            _back.CopyFrom(other._back);
            Visible = other.Visible;
            Transparency = other.Transparency;
            _stops.Stops.Clear();
            _stops.Stops.AddRange(other._stops.Stops);
        }
    }

    public sealed partial class MemoryLine : LineFormat
    {
        private readonly MemoryColor _fore;
        private readonly MemoryColor _back;

        internal MemoryLine(bool visible)
        {
            _fore = new MemoryColor(MsoThemeColorIndex.msoThemeColorAccent1);
            _back = new MemoryColor(MsoThemeColorIndex.msoThemeColorBackground1);
            Visible = visible ? MsoTriState.msoTrue : MsoTriState.msoFalse;
        }

        public MsoTriState Visible { get; set; }
        public float Weight { get; set; } = 0.75f;
        public ColorFormat ForeColor => _fore;
        public ColorFormat BackColor => _back;
        public MsoLineDashStyle DashStyle { get; set; } = MsoLineDashStyle.msoLineSolid;
        public MsoLineStyle Style { get; set; } = MsoLineStyle.msoLineSingle;
        public float Transparency { get; set; }
        public MsoArrowheadStyle BeginArrowheadStyle { get; set; } = MsoArrowheadStyle.msoArrowheadNone;
        public MsoArrowheadStyle EndArrowheadStyle { get; set; } = MsoArrowheadStyle.msoArrowheadNone;

        internal void CopyFrom(MemoryLine other)
        {
            _fore.CopyFrom(other._fore);
            _back.CopyFrom(other._back);
            Visible = other.Visible;
            Weight = other.Weight;
            DashStyle = other.DashStyle;
            Style = other.Style;
            Transparency = other.Transparency;
            BeginArrowheadStyle = other.BeginArrowheadStyle;
            EndArrowheadStyle = other.EndArrowheadStyle;
        }
    }

    public sealed partial class MemoryShadow : ShadowFormat
    {
        public MsoTriState Visible { get; set; } = MsoTriState.msoFalse;
        public float Transparency { get; set; }
        public float Blur { get; set; }
        public float Size { get; set; } = 100f;
        public float OffsetX { get; set; }
        public float OffsetY { get; set; }
        public MsoTriState Obscured { get; set; } = MsoTriState.msoFalse;
        public MsoTriState RotateWithShape { get; set; } = MsoTriState.msoFalse;
        internal MemoryShadow Clone() => (MemoryShadow)MemberwiseClone();
    }

    public sealed partial class MemoryThreeD : ThreeDFormat
    {
        public MsoBevelType BevelTopType { get; set; } = MsoBevelType.msoBevelNone;
        public float BevelTopInset { get; set; }
        public float BevelTopDepth { get; set; }
        public MsoLightRigType PresetLighting { get; set; } = MsoLightRigType.msoLightRigThreePoint;
        public MsoPresetMaterial PresetMaterial { get; set; } = MsoPresetMaterial.msoMaterialWarmMatte;
        public float LightAngle { get; set; }
        internal MemoryThreeD Clone() => (MemoryThreeD)MemberwiseClone();
    }

    public sealed partial class MemoryReflection : ReflectionFormat
    {
        public MsoReflectionType Type { get; set; } = MsoReflectionType.msoReflectionTypeNone;
        internal MemoryReflection Clone() => (MemoryReflection)MemberwiseClone();
    }

    public sealed partial class MemoryTextEffect : TextEffectFormat
    {
        public MsoTriState NormalizedHeight { get; set; } = MsoTriState.msoFalse;
        internal MemoryTextEffect Clone() => (MemoryTextEffect)MemberwiseClone();
    }

    public sealed partial class MemoryAdjustments : Adjustments
    {
        internal readonly List<float> Values = new List<float>();

        internal MemoryAdjustments(MsoAutoShapeType type) => Reset(type);

        public int Count => Values.Count;

        public float this[int Index]
        {
            get
            {
                if (Index < 1 || Index > Values.Count) throw new ArgumentException("The index into the specified collection is out of bounds.");
                return Values[Index - 1];
            }
            set
            {
                // An index past the end does not throw here; the list is padded with zeros up to
                // that index, unlike PowerPoint, which rejects an index beyond the shape's
                // adjustment count.
                if (Index < 1) throw new ArgumentException("The index into the specified collection is out of bounds.");
                while (Values.Count < Index) Values.Add(0f);
                Values[Index - 1] = value;
            }
        }

        /// <summary>
        /// Shape types not listed here get no adjustment values at all, unlike PowerPoint, where
        /// other adjustable autoshapes have defaults of their own.
        /// </summary>
        internal void Reset(MsoAutoShapeType type)
        {
            Values.Clear();
            switch (type)
            {
                case MsoAutoShapeType.msoShapeRoundedRectangle:
                case MsoAutoShapeType.msoShapeSnip1Rectangle:
                    Values.Add(0.16667f);
                    break;
                case MsoAutoShapeType.msoShapeIsoscelesTriangle:
                case MsoAutoShapeType.msoShapePentagon:
                case MsoAutoShapeType.msoShapeChevron:
                    Values.Add(0.5f);
                    break;
                case MsoAutoShapeType.msoShapeParallelogram:
                case MsoAutoShapeType.msoShapeCross:
                    Values.Add(0.25f);
                    break;
                case MsoAutoShapeType.msoShape5pointStar:
                    Values.Add(0.19098f);
                    break;
                case MsoAutoShapeType.msoShape8pointStar:
                    Values.Add(0.38f);
                    break;
                case MsoAutoShapeType.msoShapeTear:
                    Values.Add(1f);
                    break;
                case MsoAutoShapeType.msoShapeRightArrow:
                case MsoAutoShapeType.msoShapeLeftRightArrow:
                case MsoAutoShapeType.msoShapeUpArrow:
                case MsoAutoShapeType.msoShapeDownArrow:
                    Values.Add(0.5f);
                    Values.Add(0.5f);
                    break;
                case MsoAutoShapeType.msoShapeRound2DiagRectangle:
                case MsoAutoShapeType.msoShapeSnipRoundRectangle:
                    Values.Add(0.16667f);
                    Values.Add(0f);
                    break;
                case MsoAutoShapeType.msoShapeSnip2DiagRectangle:
                    Values.Add(0f);
                    Values.Add(0.16667f);
                    break;
            }
        }
    }
}

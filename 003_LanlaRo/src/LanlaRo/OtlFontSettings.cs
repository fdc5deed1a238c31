/*
 * Holds one font description (name, size, foreground and optional background colour,
 * bold/italic/underline) as properties set through the base class's SetObservableProperty, and
 * converts it to a System.Drawing Font. Values come in through the constructors or the two Copy
 * overloads. Equality compares the name case-insensitively and colours by ARGB value. Two static
 * lists back font pickers: a fixed size list, and installed font family names built once under a
 * lock, either on first read or ahead of time on a background task.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using DataObjects.Model;

// ReSharper disable InconsistentNaming

namespace LanlaRo
{
    [Serializable]
    public class OtlFontSettings : ObservableObject
    {
        #region AUTO-GENERATED-PROPERTIES

        private string _fontName;
        private int _fontSize;
        private System.Drawing.Color _foregroundColor;
        /// <summary>
        /// Null means no background colour; Equals treats null the same as Color.Transparent.
        /// </summary>
        private System.Nullable<System.Drawing.Color> _backColor = null;
        private bool _isBold;
        private bool _isItalic;
        private bool _isUnderlined;

        #endregion

        /// <summary>
        /// Serialises the one-time build of the font-name list across threads.
        /// </summary>
        private static readonly object SyncLock = new object();

        public const int MaxFontSize = 96;
        public const int MinFontSize = 1;


        /// <summary>
        /// Static and shared by every instance; every entry lies within MinFontSize..MaxFontSize.
        /// </summary>
        private static readonly List<int> _powerPointKnownFontSizes = new List<int>()
        {
            8, 9, 10, 11, 12, 14, 16, 18, 20, 24, 28, 32, 36, 40, 44, 48, 54, 60, 66, 72, 80, 88, 96
        };

        public OtlFontSettings()
        {
            FontSize = 12;
            FontName = "Calibri";
            IsBold = false;
            IsItalic = false;
            IsUnderlined = false;
            ForegroundColor = System.Drawing.Color.White;
        }

        /// <summary>
        /// Assigns fields, not properties, so the FontSize range check is skipped and no change
        /// notification is raised; a null source throws NullReferenceException.
        /// </summary>
        public OtlFontSettings(OtlFontSettings source)
        {
            _fontName = source.FontName;
            _fontSize = source.FontSize;
            _foregroundColor = source.ForegroundColor;
            _backColor = source.BackColor;
            _isBold = source.IsBold;
            _isItalic = source.IsItalic;
            _isUnderlined = source.IsUnderlined;
        }

        public int FontSize
        {
            get { return _fontSize; }

            // Out-of-range values are dropped silently: setting 0 or 97 leaves the previous size
            // in place.
            set
            {
                if (value >= MinFontSize && value <= MaxFontSize)
                {
                    SetObservableProperty(ref _fontSize, value, () => FontSize);
                }
            }
        }

        public string FontName
        {
            get { return _fontName; }

            set { SetObservableProperty(ref _fontName, value, () => FontName); }
        }

        public bool IsBold
        {
            get { return _isBold; }

            set { SetObservableProperty(ref _isBold, value, () => IsBold); }
        }

        public bool IsItalic
        {
            get { return _isItalic; }

            set { SetObservableProperty(ref _isItalic, value, () => IsItalic); }
        }

        public bool IsUnderlined
        {
            get { return _isUnderlined; }

            set { SetObservableProperty(ref _isUnderlined, value, () => IsUnderlined); }
        }

        public System.Drawing.Color ForegroundColor
        {
            get { return _foregroundColor; }

            set { SetObservableProperty(ref _foregroundColor, value, () => ForegroundColor); }
        }

        public System.Nullable<System.Drawing.Color> BackColor
        {
            get { return _backColor; }

            set { SetObservableProperty(ref _backColor, value, () => BackColor); }
        }

        /// <summary>
        /// Keeps alpha and green and exchanges red and blue, e.g. 0xFF112233 becomes 0xFF332211.
        /// </summary>
        public static int SwapRAndB(int rgb)
        {
            var c = Color.FromArgb(rgb);
            return Color.FromArgb(c.A, c.B, c.G, c.R).ToArgb();
        }

        #region IEquatable

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived type never equals this
            // one here.
            if (obj.GetType() != typeof (OtlFontSettings)) return false;
            return Equals((OtlFontSettings) obj);
        }

        public bool Equals(OtlFontSettings other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Colours compare by ARGB, so a named colour matches an unnamed colour with the same
            // channels, and a null BackColor matches Transparent.
            return 
                String.Compare(other.FontName, FontName, StringComparison.OrdinalIgnoreCase) == 0 
                && other.FontSize == FontSize
                && other.IsBold == IsBold
                && other.IsItalic == IsItalic
                && other.IsUnderlined == IsUnderlined
                && other.ForegroundColor.ToArgb() == ForegroundColor.ToArgb()
                && (other.BackColor ?? Color.Transparent).ToArgb() == (BackColor ?? Color.Transparent).ToArgb();
        }

        public override int GetHashCode()
        {
            // Multiply-by-397 and XOR mixing; unchecked lets the products wrap on overflow instead
            // of throwing.
            unchecked
            {
                int hashCode = FontSize;
                hashCode = (hashCode * 397) ^ (FontName != null ? FontName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ IsBold.GetHashCode();
                hashCode = (hashCode * 397) ^ IsItalic.GetHashCode();
                hashCode = (hashCode*397) ^ IsUnderlined.GetHashCode();
                hashCode = (hashCode*397) ^ ForegroundColor.GetHashCode();
                hashCode = (hashCode * 397) ^ BackColor.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Two nulls are equal and exactly one null is unequal; otherwise the typed Equals decides.
        /// </summary>
        public static bool operator ==(OtlFontSettings first, OtlFontSettings second)
        {
            if (ReferenceEquals(null, first) && ReferenceEquals(null, second))
            {
                return true;
            }
            if (ReferenceEquals(null, first) || ReferenceEquals(null, second))
            {
                return false;
            }
            return first.Equals(second);
        }

        public static bool operator !=(OtlFontSettings first, OtlFontSettings second)
        {
            return !(first == second);
        }

        #endregion

        /// <summary>
        /// Runs each value through its setter, so an out-of-range size is ignored and changes are
        /// notified; BackColor is left untouched.
        /// </summary>
        public void Copy(FontSettings other)
        {
            FontName = other.FontName;
            FontSize = other.FontSize;
            ForegroundColor = other.ForegroundColor;
            IsBold = other.IsBold;
            IsItalic = other.IsItalic;
            IsUnderlined = other.IsUnderlined;
        }

        /// <summary>
        /// Like the other overload, but also copies BackColor.
        /// </summary>
        public void Copy(OtlFontSettings other)
        {
            FontName = other.FontName;
            FontSize = other.FontSize;
            ForegroundColor = other.ForegroundColor;
            IsBold = other.IsBold;
            IsItalic = other.IsItalic;
            IsUnderlined = other.IsUnderlined;
            BackColor = other.BackColor;
        }

        /// <summary>
        /// Volatile so the unlocked null checks see the list only after it is fully assigned.
        /// </summary>
        private static volatile List<string> _powerPointKnownFontNames = null;

        public static List<string> PowerPointKnownFontNames
        {
            get
            {
                if (_powerPointKnownFontNames == null)
                {
                    InitializeFontNames();
                }
                return _powerPointKnownFontNames;
            }
        }

        /// <summary>
        /// Double-checked locking: the outer check avoids the lock once the list exists, and the
        /// inner check stops a racing caller (getter or background task) from enumerating font
        /// families a second time.
        /// </summary>
        private static void InitializeFontNames()
        {
            if (_powerPointKnownFontNames == null)
            {
                lock (SyncLock)
                {
                    if (_powerPointKnownFontNames == null)
                    {
                        // Only families that support the regular style are listed.
                        var regularFontFamilies = System.Drawing.FontFamily.Families.Where(i => i.IsStyleAvailable(System.Drawing.FontStyle.Regular));
                        _powerPointKnownFontNames = regularFontFamilies.Select(i => i.Name).ToList();
                    }
                }
            }
        }

        /// <summary>
        /// Starts the build without waiting for it; a getter that runs meanwhile blocks on the lock
        /// until the list is ready.
        /// </summary>
        public static void BeginFontNameInitialization()
        {
            var t = new System.Threading.Tasks.Task(InitializeFontNames);
            t.Start();
        }

        public static List<int> PowerPointKnownFontSizes
        {
            get { return _powerPointKnownFontSizes; }
        }

        public Font GetWfFont()
        {
            // A style with no flags is FontStyle.Regular (0); each set flag adds its bit.
            FontStyle fs = (IsBold ? FontStyle.Bold : 0) | (IsItalic ? FontStyle.Italic : 0) |
                           (IsUnderlined ? FontStyle.Underline : 0);
            // Reads the backing fields directly and uses the Font constructor's default unit,
            // points.
            return new Font(_fontName, _fontSize, fs);
        }
    }
}

/*
 * Holds a timeline's visual options: colors, fonts, end caps, elapsed-time style, 3D and rounding
 * flags, and today-marker placement. Most setters go through SetObservableProperty from
 * ObservableObject, passing a lambda that names the property. The boolean views LeftCapsIsVisible,
 * RightCapsIsVisible, IsThick and TodayMarkerIsVisible are marked IgnoreDataMember and read or
 * write the stored _capsPosition, _isThin and _todayMarkerPosition. Value equality is provided by
 * Equals, GetHashCode and the == and != operators.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Linq.Expressions;

namespace LanlaRo
{
	[Serializable]
	public class TimelineSettings : ObservableObject, IEquatable<TimelineSettings>
	{
		/// <summary>
		/// Each font starts as a new instance, so its getter returns non-null until a caller
		/// assigns null.
		/// </summary>
		private OtlFontSettings _endYearFont = new OtlFontSettings();
		private OtlFontSettings _startYearFont = new OtlFontSettings();
		private OtlFontSettings _timebandFontSettings = new OtlFontSettings();
		private OtlFontSettings _todayMarkerFontSettings = new OtlFontSettings();

		/// <summary>
		/// Kept nullable so that "never set" is distinct from an explicit color. The getter then
		/// falls back to Red, but Equals still tells the two states apart.
		/// </summary>
		private Color? _todayMarkerColor;

		public Color TodayMarkerColor
		{
			get { return _todayMarkerColor ?? Color.Red; }
			set { _todayMarkerColor = value; }
		}

		public OtlFontSettings TodayMarkerFontSettings
		{
			get { return _todayMarkerFontSettings; }
			set { SetObservableProperty(ref _todayMarkerFontSettings, value, () => TodayMarkerFontSettings); }
		}

		public OtlFontSettings StartYearFont
		{
			get { return _startYearFont; }
			set { SetObservableProperty(ref _startYearFont, value, () => StartYearFont); }
		}

		public OtlFontSettings EndYearFont
		{
			get { return _endYearFont; }
			set { SetObservableProperty(ref _endYearFont, value, () => EndYearFont); }
		}

		private CapsPosition _capsPosition;

		private Color _elapsedTimeColor;

		private ElapsedTimeStyle _elapsedTimeStyle;

		private bool _has3DEffect;

		private Color _timebandColor;

		private bool _timebandIsRounded;

		private TodayMarkerPosition _todayMarkerPosition;

		/// <summary>
		/// Sets and Gets if the left caps are visible
		/// </summary>
		[IgnoreDataMember]
		public bool LeftCapsIsVisible
		{
			// For example, CapsPosition.ShowRight (2) has no ShowLeft bit, so this returns false.
			get { return _capsPosition.HasFlag(CapsPosition.ShowLeft); }
			set
			{
				if (value != _capsPosition.HasFlag(CapsPosition.ShowLeft))
				{
					// Writes the field directly rather than through the CapsPosition setter, so
					// SetObservableProperty is not called on this path.
					_capsPosition = _capsPosition.SetFlag(CapsPosition.ShowLeft, value);
				}
			}
		}

		/// <summary>
		/// Sets and Gets if the right caps are visible
		/// </summary>
		[IgnoreDataMember]
		public bool RightCapsIsVisible
		{
			get { return _capsPosition.HasFlag(CapsPosition.ShowRight); }
			set
			{
				if (value != _capsPosition.HasFlag(CapsPosition.ShowRight))
				{
					// Same direct field write as LeftCapsIsVisible, acting on the ShowRight bit.
					_capsPosition = _capsPosition.SetFlag(CapsPosition.ShowRight, value);
				}
			}
		}

		/// <summary>
		/// Sets and Gets if the elapsed time bar is thick. This behavior
		/// is not used anymore, but is still available for backward compatibility.
		/// </summary>
		[IgnoreDataMember]
		public bool IsThick
		{
			// IsThick and IsThin share the single _isThin field, so setting IsThick = true stores
			// _isThin = false.
			get { return !IsThin; }
			set { IsThin = !value; }
		}

		#region Serializable security issue: do not blindly change the name of this property below

		private bool _isThin;

		public bool IsThin
		{
			get { return _isThin; }
			set { SetObservableProperty(ref _isThin, value, () => IsThin); }
		}

		#endregion

		public bool Has3DEffect
		{
			get { return _has3DEffect; }
			set { SetObservableProperty(ref _has3DEffect, value, () => Has3DEffect); }
		}

		public bool TimebandIsRounded
		{
			get { return _timebandIsRounded; }
			set { SetObservableProperty(ref _timebandIsRounded, value, () => TimebandIsRounded); }
		}

		/// <summary>
		/// Sets and Gets if the today marker can be see or not
		/// </summary>
		[IgnoreDataMember]
		public bool TodayMarkerIsVisible
		{
			// The marker counts as visible for any position except Hide.
			get { return TodayMarkerPosition != TodayMarkerPosition.Hide; }
			set
			{
				if (value == false)
				{
					TodayMarkerPosition = TodayMarkerPosition.Hide;
				}
				else
				{
					// Only false is accepted, because true cannot say which visible position to
					// pick; callers must set TodayMarkerPosition instead.
					throw new ArgumentException("Use the TodayMarkerPosition property to make the marker visible");
				}
			}
		}

		public Color TimebandColor
		{
			get { return _timebandColor; }
			set { SetObservableProperty(ref _timebandColor, value, () => TimebandColor); }
		}

		public OtlFontSettings TimebandFontSettings
		{
			get { return _timebandFontSettings; }
			set { SetObservableProperty(ref _timebandFontSettings, value, () => TimebandFontSettings); }
		}

		public Color ElapsedTimeColor
		{
			get { return _elapsedTimeColor; }
			set { SetObservableProperty(ref _elapsedTimeColor, value, () => ElapsedTimeColor); }
		}

		public ElapsedTimeStyle ElapsedTimeStyle
		{
			get { return _elapsedTimeStyle; }
			set { SetObservableProperty(ref _elapsedTimeStyle, value, () => ElapsedTimeStyle); }
		}

		public TodayMarkerPosition TodayMarkerPosition
		{
			get { return _todayMarkerPosition; }
			set { SetObservableProperty(ref _todayMarkerPosition, value, () => TodayMarkerPosition); }
		}

		public CapsPosition CapsPosition
		{
			get { return _capsPosition; }
			set { SetObservableProperty(ref _capsPosition, value, () => CapsPosition); }
		}

		/// <summary>
		/// Compares style, colors, today position, the timeband, start and end fonts, caps and the
		/// raw today-marker color. Has3DEffect, TimebandIsRounded, IsThin and
		/// TodayMarkerFontSettings are not compared, so settings that differ only in those compare
		/// equal. An unset today-marker color and an explicit Red are unequal, even though both
		/// getters return Red.
		/// </summary>
		public bool Equals(TimelineSettings other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return _elapsedTimeStyle == other._elapsedTimeStyle &&
				   _elapsedTimeColor.Equals(other._elapsedTimeColor) &&
				   _timebandColor.Equals(other._timebandColor) &&
				   _todayMarkerPosition == other._todayMarkerPosition &&
				   Equals(_timebandFontSettings, other._timebandFontSettings) &&
				   _capsPosition == other._capsPosition &&
				   _todayMarkerColor == other._todayMarkerColor &&
				   _startYearFont.Equals(other._startYearFont) &&
				   _endYearFont.Equals(other.EndYearFont);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact runtime type must match, so a derived-class instance never equals a plain
			// TimelineSettings.
			if (obj.GetType() != GetType()) return false;
			return Equals((TimelineSettings)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Starts from the enum value, for example 2 for ElapsedTimeStyle.Thin. Each later
				// step multiplies by 397 and XORs in the next field's hash, and unchecked lets the
				// product wrap on overflow.
				int hashCode = (int)_elapsedTimeStyle;
				hashCode = (hashCode * 397) ^ _elapsedTimeColor.GetHashCode();
				hashCode = (hashCode * 397) ^ _timebandColor.GetHashCode();
				hashCode = (hashCode * 397) ^ (int)_todayMarkerPosition;
				// Every field hashed here is also compared in Equals, so equal objects get equal
				// hashes even though some compared fields are left out.
				hashCode = (hashCode * 397) ^ (_timebandFontSettings != null ? _timebandFontSettings.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (int)_capsPosition;
				return hashCode;
			}
		}

		public static bool operator ==(TimelineSettings left, TimelineSettings right)
		{
			// The static object.Equals handles a null on either side before calling the override,
			// so two nulls are equal and a single null is not.
			return Equals(left, right);
		}

		public static bool operator !=(TimelineSettings left, TimelineSettings right)
		{
			return !Equals(left, right);
		}
	}
}

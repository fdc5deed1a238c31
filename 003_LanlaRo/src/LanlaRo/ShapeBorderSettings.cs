/*
 * Holds a shape border's color and line weight as an observable, serializable settings object, and
 * maps the weight to and from the four ShapeBorderLineThickness levels. Setters go through
 * SetObservableProperty, so a change raises PropertyChanged and marks the object changed. The copy
 * constructor copies silently while Copy goes through the setters, and equality compares color and
 * weight.
 */
using System;
using System.Drawing;

namespace LanlaRo
{
    [Serializable()]
    public class ShapeBorderSettings : ObservableObject, IEquatable<ShapeBorderSettings>
    {
        public const float OnePointAndHalfThickness = 1.5F;
        public const float TwoPointsAndQuarterThickness = 2.25F;
        public const float ThreePointsThickness = 3F;
        public const float NoLineBorderThickness = 0F;

        /// <summary>
        /// A new instance starts red with weight 0, which GetShapeBorderThickness reports as
        /// NoLine.
        /// </summary>
        private Color _color = Color.Red;
        private float _lineWeight;

        public ShapeBorderSettings()
        {
			
        }

        /// <summary>
        /// Copies the fields directly, raising no events; the base constructor copies IsNew and
        /// IsChanged.
        /// </summary>
        public ShapeBorderSettings(ShapeBorderSettings shapeBorder) : base(shapeBorder)
        {
            _color = shapeBorder.Color;
            _lineWeight = shapeBorder.LineWeight;
        }

        public Color Color { 
            get { return _color; } 
            set { SetObservableProperty(ref _color, value, () => Color); }
        }

        public float LineWeight
        {
            get { return _lineWeight; }
            set { SetObservableProperty(ref _lineWeight, value, () => LineWeight); }
        }

        /// <summary>
        /// Each level maps to its fixed weight through the setter; undefined enum values throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void SetShapeBorderThickness(ShapeBorderLineThickness thickness)
        {
            switch (thickness)
            {

                case ShapeBorderLineThickness.OnePointAndHalf:
                    LineWeight = OnePointAndHalfThickness;
                    break;
                case ShapeBorderLineThickness.TwoPointsAndQuarter:
                    LineWeight = TwoPointsAndQuarterThickness;
                    break;
                case ShapeBorderLineThickness.ThreePoints:
                    LineWeight = ThreePointsThickness;
                    break;
                case ShapeBorderLineThickness.NoLine:
                    LineWeight = NoLineBorderThickness;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("shape border thickness invalid value");
            }
        }

        /// <summary>
        /// Uses exact float matches against the three nonzero constants and returns NoLine for
        /// everything else, so a weight of 2.0 or 0.5 set directly reads back as NoLine. Values
        /// written by SetShapeBorderThickness round-trip because they are the same constants.
        /// </summary>
        public ShapeBorderLineThickness GetShapeBorderThickness()
        {
            if (LineWeight == OnePointAndHalfThickness)
            {
                return ShapeBorderLineThickness.OnePointAndHalf;
            }

            if (LineWeight == TwoPointsAndQuarterThickness)
            {
                return ShapeBorderLineThickness.TwoPointsAndQuarter;
            }

            if (LineWeight == ThreePointsThickness)
            {
                return ShapeBorderLineThickness.ThreePoints;
            }

            return ShapeBorderLineThickness.NoLine;

        }

        #region IEquatable

        public bool Equals(ShapeBorderSettings other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Compares through the other instance's properties, which return its fields, so the
            // result matches a field comparison.
            return _color.Equals(other.Color) && _lineWeight.Equals(other.LineWeight);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact runtime type match is required, so a derived instance never equals a base
            // one.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((ShapeBorderSettings) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = _color.GetHashCode();
                hashCode = (hashCode*397) ^ _lineWeight.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Delegates to object.Equals, so two nulls are equal and null versus an instance is not.
        /// </summary>
        public static bool operator ==(ShapeBorderSettings left, ShapeBorderSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ShapeBorderSettings left, ShapeBorderSettings right)
        {
            return !Equals(left, right);
        }

        #endregion

        /// <summary>
        /// Color is assigned before LineWeight, so listeners see two separate change events when
        /// both differ; a null source throws NullReferenceException.
        /// </summary>
        public void Copy(ShapeBorderSettings source)
        {
            Color = source.Color;
            LineWeight = source.LineWeight;
        }
    }
}

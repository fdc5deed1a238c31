/*
 * Holds a connector line's color, visibility and weight as an observable, serializable settings
 * object, and maps the weight to and from the three TaskConnectorThickness levels. Setters go
 * through SetObservableProperty, so a change raises PropertyChanged with the old and new values
 * and marks the object changed. The copy constructor and Copy duplicate another instance, and
 * equality compares all three values.
 */
using System;
using System.Drawing;

namespace LanlaRo
{
    [Serializable()]
    public class ConnectorSettings : ObservableObject, IEquatable<ConnectorSettings>
    {

        public const float ThinConnectorThickness = 0.1F;
        public const float ThickConnectorThickness = 1.5F;
        public const float InvisibleConnectorThickness = 0F;

        private Color _color;
        private bool _isVisible;
        /// <summary>
        /// Starts at the thin weight, while color and visibility keep their type defaults
        /// (Color.Empty and false).
        /// </summary>
        private float _lineWeight = ThinConnectorThickness;

        public ConnectorSettings()
        {


        }

        /// <summary>
        /// Assigns the fields directly, so no change events fire; the base constructor copies IsNew
        /// and IsChanged from the source.
        /// </summary>
        public ConnectorSettings(ConnectorSettings connectorSettings) : base(connectorSettings)
        {
            _color = connectorSettings.Color;
            _isVisible = connectorSettings.IsVisible;
            _lineWeight = connectorSettings.LineWeight;
        }

        public Color Color
        {
            get { return _color; }
            set { SetObservableProperty(ref _color, value, () => Color); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetObservableProperty(ref _isVisible, value, () => IsVisible); }
        }

        public float LineWeight
        {
            get { return _lineWeight; }
            set { SetObservableProperty(ref _lineWeight, value, () => LineWeight); }
        }

        /// <summary>
        /// Maps each level to its fixed weight through the LineWeight setter; any other enum value
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetConnectorThickness(TaskConnectorThickness thickness)
        {
            switch (thickness)
            {

                case TaskConnectorThickness.Thin:
                    LineWeight = ThinConnectorThickness;
                    break;
                case TaskConnectorThickness.Thick:
                    LineWeight = ThickConnectorThickness;
                    break;
                case TaskConnectorThickness.Invisible:
                    LineWeight = InvisibleConnectorThickness;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("connector thickness invalid value");
            }
        }

        /// <summary>
        /// Uses thresholds rather than exact matches. Exactly 0 is Invisible, anything up to 0.1
        /// (including negatives) is Thin, and anything larger is Thick. So a weight of 0.5 set
        /// elsewhere reads back as Thick, while a round trip through SetConnectorThickness returns
        /// the same level.
        /// </summary>
        public TaskConnectorThickness GetConnectorThickness()
        {
            if (LineWeight == InvisibleConnectorThickness)
            {
                return TaskConnectorThickness.Invisible;
            }

            if (LineWeight <= ThinConnectorThickness)
            {
                return TaskConnectorThickness.Thin;
            }

            return TaskConnectorThickness.Thick;
        }

        #region IEquatable

        public bool Equals(ConnectorSettings other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            return _color.Equals(other._color) && _isVisible.Equals(other._isVisible) && _lineWeight.Equals(other._lineWeight);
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
            // Requires the exact same runtime type, so a derived instance never equals a plain
            // ConnectorSettings.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }
            return Equals((ConnectorSettings)obj);
        }

        /// <summary>
        /// Combines the same three fields that Equals compares, so equal instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = _color.GetHashCode();
                hashCode = (hashCode * 397) ^ _isVisible.GetHashCode();
                hashCode = (hashCode * 397) ^ _lineWeight.GetHashCode();
                return hashCode;
            }
        }

        /// <summary>
        /// Goes through object.Equals, which handles nulls on either side before calling the
        /// overridden Equals.
        /// </summary>
        public static bool operator ==(ConnectorSettings left, ConnectorSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ConnectorSettings left, ConnectorSettings right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region public

        /// <summary>
        /// Unlike the copy constructor, this assigns through the setters, so each differing value
        /// raises PropertyChanged and sets IsChanged; a null source throws NullReferenceException.
        /// </summary>
        public void Copy(ConnectorSettings source)
        {
            IsVisible = source.IsVisible;
            Color = source.Color;
            LineWeight = source.LineWeight;
        }

        #endregion
    }





}

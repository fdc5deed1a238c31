/*
 * Holds the milestone defaults that per-milestone settings are built from. It extends
 * MilestoneSettings with a connector setup for flag-style milestones and a date format, and both
 * setters go through SetObservableProperty. The MilestoneSettings constructor that takes a
 * DefaultMilestoneSettings reads its fonts, its date visibility and its FlagConnectorSettings.
 * Equality and hashing add the flag connector to the base comparison.
 */
using System;
using System.Diagnostics;

namespace LanlaRo
{
    [Serializable]
    public class DefaultMilestoneSettings : MilestoneSettings, IEquatable<DefaultMilestoneSettings>
    {
        #region AUTO-GENERATED
        /// <summary>
        /// Starts as a new instance, so FlagConnectorSettings is non-null both for GetHashCode and
        /// for the MilestoneSettings constructor that builds flag connectors from it.
        /// </summary>
        private ConnectorSettings _flagConnectorSettings = new ConnectorSettings();
        private BrabetroDateFormat _dateFormat = new BrabetroDateFormat();
        private bool _wordWrap;

        public ConnectorSettings FlagConnectorSettings
        {
            [DebuggerStepThrough]
            get
            {
                return _flagConnectorSettings;
            }
            set
            {
                SetObservableProperty(ref _flagConnectorSettings, value, () => FlagConnectorSettings);
            }

        }
        public BrabetroDateFormat DateFormat
        {
            [DebuggerStepThrough]
            get { return _dateFormat; }

            set { SetObservableProperty(ref _dateFormat, value, () => DateFormat); }
        }
        #endregion

        public DefaultMilestoneSettings()
        {
        }

        #region IEquatable
        /// <summary>
        /// Delegates to MilestoneSettings.Equals for fonts, date visibility and connector, then
        /// compares the flag connector. Only those base fields and the flag connector decide the
        /// result.
        /// </summary>
        public bool Equals(DefaultMilestoneSettings other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return base.Equals(other) && Equals(_flagConnectorSettings, other._flagConnectorSettings);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DefaultMilestoneSettings) obj);
        }

        /// <summary>
        /// Mixes the base hash with the flag connector hash using the same multiply-by-397 and XOR
        /// scheme, and unchecked lets the multiplication wrap instead of throwing on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ _flagConnectorSettings.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(DefaultMilestoneSettings left, DefaultMilestoneSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DefaultMilestoneSettings left, DefaultMilestoneSettings right)
        {
            return !Equals(left, right);
        }
        #endregion

    }
}

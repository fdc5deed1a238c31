/*
 * Holds the settings a milestone can override: date visibility, fonts for title and date, and
 * connector settings, each exposed through SetObservableProperty setters. A milestone's
 * CustomSettings is one of these, and the DefaultMilestoneSettings subclass adds flag defaults
 * that the copying constructor reads. MarkOld clears IsNew and forwards to both font settings.
 * Equality and hashing cover all four fields.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using DataObjects;

namespace LanlaRo
{
    [Serializable]
    public class MilestoneSettings : ObservableObject, IEquatable<MilestoneSettings> // properties that can be changes
    {
        #region AUTO-GENERATED PROPERTIES

        /// <summary>
        /// Field initialisers give each instance its own font and connector objects, so the
        /// parameterless constructor and an early return from the copying constructor still leave
        /// them non-null.
        /// </summary>
        private bool _isDateVisible;
        private OtlFontSettings _dateFontSettings = new OtlFontSettings();
        private OtlFontSettings _titleFontSettings = new OtlFontSettings();
        private ConnectorSettings _connectorSettings = new ConnectorSettings();

        #endregion

		/// <summary>
		/// With a null source nothing is copied and the initialiser values remain. Otherwise fonts
		/// are rebuilt from the source's, date visibility is copied, and the connector is chosen by
		/// milestone kind. A flag gets a new ConnectorSettings built from
		/// source.FlagConnectorSettings, while any other milestone gets a fresh one whose Color is
		/// milestoneColor, so a red rectangle gets a red connector whatever the defaults hold.
		/// </summary>
		public MilestoneSettings(DefaultMilestoneSettings source, bool milestoneIsFlag, System.Drawing.Color milestoneColor)
		{
			if (source == null) return;
				
			_titleFontSettings = new OtlFontSettings(source.TitleFontSettings);
			_dateFontSettings = new OtlFontSettings(source.DateFontSettings);
			_isDateVisible = source.IsDateVisible;
			// Unlike the lines above, the connector is assigned through the property, so it passes
			// through SetObservableProperty.
			ConnectorSettings = milestoneIsFlag
			                    	? new ConnectorSettings(source.FlagConnectorSettings)
									: new ConnectorSettings { Color = milestoneColor };
		}

        public MilestoneSettings()
        {
        }

        /// <summary>
        /// Clears IsNew, then marks both font settings old. The connector settings are not touched
        /// here.
        /// </summary>
        public override void MarkOld()
        {
            IsNew = false;
            TitleFontSettings.MarkOld();
            DateFontSettings.MarkOld();
        }



            #region AUTO-GENERATED PROPERTIES

        public bool IsDateVisible
        {
            get { return _isDateVisible; }
            set { SetObservableProperty(ref _isDateVisible, value, () => IsDateVisible); }
        }

        public OtlFontSettings TitleFontSettings
        {
            get { return _titleFontSettings; }
            set { SetObservableProperty(ref _titleFontSettings, value, () => TitleFontSettings); }
        }

        /// <summary>
        /// A convenience read of TitleFontSettings.FontName, kept out of data-contract
        /// serialization because it is derived.
        /// </summary>
        [IgnoreDataMember]
        public string TitleFontName
        {
            get { return TitleFontSettings.FontName; }
        }

        public OtlFontSettings DateFontSettings
        {
            get { return _dateFontSettings; }
            set { SetObservableProperty(ref _dateFontSettings, value, () => DateFontSettings); }
        }

        public ConnectorSettings ConnectorSettings
        {
            get { return _connectorSettings; }
            set { SetObservableProperty(ref _connectorSettings, value, () => ConnectorSettings); }
        }

        #endregion

        #region IEquatable
        /// <summary>
        /// Compares the fields directly. _dateFontSettings is dereferenced first, so it must be
        /// non-null on this instance.
        /// </summary>
        public bool Equals(MilestoneSettings other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return _dateFontSettings.Equals(other._dateFontSettings) && _titleFontSettings.Equals(other._titleFontSettings) && _isDateVisible.Equals(other._isDateVisible) 
                && _connectorSettings.Equals(other._connectorSettings);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((MilestoneSettings)obj);
        }

        /// <summary>
        /// Combines the four fields with multiply-by-397 and XOR, unchecked so overflow wraps. Null
        /// font or connector settings hash as 0.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hashCode = _isDateVisible.GetHashCode();
                hashCode = (hashCode*397) ^ (_dateFontSettings != null ? _dateFontSettings.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (_titleFontSettings != null ? _titleFontSettings.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (_connectorSettings != null ? _connectorSettings.GetHashCode() : 0);
                return hashCode;
            }
        }

        public static bool operator ==(MilestoneSettings left, MilestoneSettings right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MilestoneSettings left, MilestoneSettings right)
        {
            return !Equals(left, right);
        }
        #endregion
    }
}

/*
 * Groups the default milestone, default task, timeline and scale settings, each created at
 * construction and replaceable through observable setters. MarkOld cascades to all four groups
 * before marking the style itself. Equality compares the four groups through their own Equals. Two
 * helpers report where the default task labels sit relative to the task shape.
 */
using System;
using System.Linq.Expressions;
using DataObjects.Model;

namespace LanlaRo {
    
    [Serializable]
    public class BrabetroStyle : ObservableObject, IEquatable<BrabetroStyle> {
        private DefaultMilestoneSettings _defaultMilestoneSettings = new DefaultMilestoneSettings();
        private ScaleSettings _scaleSettings = new ScaleSettings();
        private DefaultTaskSettings _defaultTaskSettings = new DefaultTaskSettings();
        private TimelineSettings _timelineSettings = new TimelineSettings();

        public TimelineSettings TimelineSettings {
            get { return _timelineSettings; }
            set { SetObservableProperty(ref _timelineSettings, value, () => TimelineSettings); }
        }

        public DefaultMilestoneSettings DefaultMilestoneSettings {
            get { return _defaultMilestoneSettings; }
            set { SetObservableProperty(ref _defaultMilestoneSettings, value, () => DefaultMilestoneSettings); }
        }

        public DefaultTaskSettings DefaultTaskSettings {
            get { return _defaultTaskSettings; }
            set { SetObservableProperty(ref _defaultTaskSettings, value, () => DefaultTaskSettings); }
        }

        public ScaleSettings ScaleSettings {
            get { return _scaleSettings; }
            set { SetObservableProperty(ref _scaleSettings, value, () => ScaleSettings); }
        }

        /// <summary>
        /// The four groups are marked before base.MarkOld. A group replaced with null through its
        /// setter would throw here.
        /// </summary>
        public override void MarkOld() {
            DefaultMilestoneSettings.MarkOld();
            DefaultTaskSettings.MarkOld();
            TimelineSettings.MarkOld();
            ScaleSettings.MarkOld();
            base.MarkOld();
        }

        #region Methods

        public bool Equals(BrabetroStyle other) {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // The two-argument Equals here is object.Equals, which treats two null groups as equal
            // and otherwise calls the first group's own Equals.
            return Equals(_defaultMilestoneSettings, other._defaultMilestoneSettings) && Equals(_scaleSettings, other._scaleSettings) && Equals(_defaultTaskSettings, other._defaultTaskSettings) && Equals(_timelineSettings, other._timelineSettings);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((BrabetroStyle)obj);
        }

        public override int GetHashCode() {
            unchecked {
                // A null group contributes 0, which stays consistent with Equals treating two null
                // groups as equal.
                int hashCode = (_defaultMilestoneSettings != null ? _defaultMilestoneSettings.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_scaleSettings != null ? _scaleSettings.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_defaultTaskSettings != null ? _defaultTaskSettings.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (_timelineSettings != null ? _timelineSettings.GetHashCode() : 0);
                return hashCode;
            }
        }

        /// <summary>
        /// Routes through object.Equals, so two null references compare equal and a single null
        /// compares unequal without throwing.
        /// </summary>
        public static bool operator ==(BrabetroStyle left, BrabetroStyle right) {
            return Equals(left, right);
        }

        public static bool operator !=(BrabetroStyle left, BrabetroStyle right) {
            return !Equals(left, right);
        }

        /// <summary>
        /// True only when both the interval text and the interval date are Centered. If only the
        /// text is Centered, this returns false while TasksTextInsideShape returns true.
        /// </summary>
        public bool TasksTextAndDateAreCentered() {
            return (_defaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Centered && _defaultTaskSettings.IntervalDatePosition == IntervalDatePosition.Centered);
        }

        /// <summary>
        /// True when any one of four labels is placed in the shape: the text or date is Centered,
        /// or the duration or percentage completed is Inside.
        /// </summary>
        public bool TasksTextInsideShape() {
            return _defaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Centered ||
                   _defaultTaskSettings.IntervalDatePosition == IntervalDatePosition.Centered || 
                   _defaultTaskSettings.DurationPosition == TaskDurationPosition.Inside || 
                    _defaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside;
        }

        #endregion
    }
}

/*
 * Tracks where the timeband sits vertically on a slide, as an absolute offset, a percentage of
 * slide height and a quick preset. CalcTimebandVerticalPosition derives the absolute value from
 * the preset and slide height, then the percentage from that absolute value. SetRelativePosition
 * goes the other way and switches the preset to Custom. SetQuickPosition sets a non-custom preset
 * and recalculates.
 */
using System;
using DataObjects.Model;

namespace LanlaRo
{
        [Serializable]
        public class TimebandVerticalPosition : ObservableObject
        {
            #region AUTO-GENERATED PROPERTIES

            private float _relativePosition;
            private float _absolutePosition;
            private float _previousAbsolutePosition;

            public TimebandPositionDefinition QuickPosition
            {
                get { return _quickPosition; }
                set { SetObservableProperty(ref _quickPosition, value, () => QuickPosition); }
            }

            public float RelativePosition
            {
                get { return _relativePosition; }
                set { SetObservableProperty(ref _relativePosition, value, () => RelativePosition); }
            }

            public float AbsolutePosition
            {
                get { return _absolutePosition; }
                set { SetObservableProperty(ref _absolutePosition, value, () => AbsolutePosition); }
            }

            public float PreviousAbsolutePosition
            {
                get { return _previousAbsolutePosition; }
                set { SetObservableProperty(ref _previousAbsolutePosition, value, () => PreviousAbsolutePosition); }
            }
            #endregion

            /// <summary>
            /// For slideHeight 540, Top gives 135 and 25, Middle gives 240 and about 44.4, and
            /// Bottom gives 405 and 75. Custom leaves AbsolutePosition as it is and only refreshes
            /// the percentage. A zero slideHeight makes the float division yield infinity or NaN
            /// rather than throw.
            /// </summary>
            public void CalcTimebandVerticalPosition(float slideHeight)
            {
                switch (QuickPosition)
                {
                    case TimebandPositionDefinition.Top:
                        AbsolutePosition = slideHeight*0.25f;
                        break;
                    case TimebandPositionDefinition.Middle:
                        AbsolutePosition = (slideHeight/2) - 30;
                        break;
                    case TimebandPositionDefinition.Bottom:
                        AbsolutePosition = slideHeight*0.75f;
                        break;
                    case TimebandPositionDefinition.Custom:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                RelativePosition = (AbsolutePosition*100)/slideHeight;
            }

            /// <summary>
            /// relativePos is a fraction of slide height: 0.4 on a 540 slide gives RelativePosition
            /// 40 and AbsolutePosition 216. Marking the preset Custom keeps a later
            /// CalcTimebandVerticalPosition from overwriting the absolute value.
            /// </summary>
            public void SetRelativePosition(float relativePos, float slideHeight)
            {
                RelativePosition = relativePos*100;
                AbsolutePosition = relativePos*slideHeight;
                QuickPosition = TimebandPositionDefinition.Custom;
            }

            /// <summary>
            /// Custom is rejected because it has no formula. The field is written directly,
            /// bypassing the property setter, before the recalculation.
            /// </summary>
            public void SetQuickPosition(TimebandPositionDefinition quickPosition, float slideHeight)
            {
                if (quickPosition == TimebandPositionDefinition.Custom)
                {
                    throw new ArgumentException("quickPosition.Custom cannot be used in that context, use SetCustomQuickPosition instead.");
                }
                _quickPosition = quickPosition;
                CalcTimebandVerticalPosition(slideHeight);
            }
            /// <summary>
            /// Middle is the starting preset.
            /// </summary>
            private TimebandPositionDefinition _quickPosition = TimebandPositionDefinition.Middle;
        }
}

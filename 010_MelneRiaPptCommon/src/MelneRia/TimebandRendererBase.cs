/*
 * Adds time-scale computation to the base renderer. CalcTimelineRenderingParameters widens the
 * document's UTC start and end dates to whole units of the chosen scale interval, counts the
 * divisions, and divides the band width by the number of days to get points per day. It therefore
 * needs _bandWidth set beforehand by one of the base layout methods, otherwise the per-day width
 * comes out as zero. DeleteShape removes a shape by name and reports whether one was deleted.
 */
using System;
using LanlaRo;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace MelneRia {
    internal abstract class TimebandRendererBase : RendererBase {
        protected float OneDayRenderingWidth;
        protected float TimeScaleWidth;
        protected int TimelineDivisionsCount;
        private int _daysInTimeline;

        protected TimebandRendererBase(PowerPoint.Slide slide, OtlDocument document) : base(slide, document) {}

        protected void CalcTimelineRenderingParameters() {
            var calc = new TimeScaleCalculation();

            _actualStartDate = _doc.GetTimelineUtcStartDate();
            _actualEndDate = _doc.GetTimelineUtcEndDate();

            switch (_doc.Style.ScaleSettings.IntervalType) {
                case ScaleInterval.Days:
                    TimelineDivisionsCount = calc.DaysCalculation(_actualStartDate, _actualEndDate);
                    break;
                case ScaleInterval.Weeks:
                case ScaleInterval.Ruler:
                    // Moves the start back to Sunday (DayOfWeek 0) and the end forward to
                    // Saturday, keeping the time of day. For example, a Wednesday start moves back
                    // 3 days and a Wednesday end moves forward 3 days.
                    _actualStartDate = _actualStartDate.AddDays(0.0 - Convert.ToDouble(_actualStartDate.DayOfWeek));
                    _actualEndDate = _actualEndDate.AddDays(6.0 - Convert.ToDouble(_actualEndDate.DayOfWeek));
                    TimelineDivisionsCount = calc.WeeksCalculation(_actualStartDate, _actualEndDate);
                    break;
                case ScaleInterval.Months:
                    int endDays = DateTime.DaysInMonth(_actualEndDate.Year, _actualEndDate.Month);
                    // Widens to the first day of the start month and the last day of the end
                    // month, dropping the time of day. For example, an end in February 2024
                    // becomes 29 February.
                    _actualStartDate = new DateTime(_actualStartDate.Year, _actualStartDate.Month, 1);
                    _actualEndDate = new DateTime(_actualEndDate.Year, _actualEndDate.Month, endDays);
                    TimelineDivisionsCount = calc.MonthsCalculation(_actualStartDate, _actualEndDate);
                    break;
                case ScaleInterval.Quarters:
                    // Rounds to quarter boundaries. A start in month 5 gives 1 + 3 * (4 / 3) = 4,
                    // so 1 April. An end in month 5 gives 5 % 3 = 2, so 3 * (1 + 1) = 6, June,
                    // while an end in month 6 stays 6.
                    int startMonth = 1 + 3 * ((_actualStartDate.Month - 1) / 3);
                    int endMonth = _actualEndDate.Month % 3 > 0 ? 3 * (_actualEndDate.Month / 3 + 1) : _actualEndDate.Month;
                    int endQuaterDays = DateTime.DaysInMonth(_actualEndDate.Year, endMonth);
                    _actualStartDate = new DateTime(_actualStartDate.Year, startMonth, 1);
                    _actualEndDate = new DateTime(_actualEndDate.Year, endMonth, endQuaterDays);
                    TimelineDivisionsCount = calc.QuartersCalculation(_actualStartDate, _actualEndDate);
                    break;
                case ScaleInterval.Years:
                    // December always has 31 days, so the end becomes 31 December of the end year.
                    int yearEndDays = DateTime.DaysInMonth(_actualEndDate.Year, 12);
                    _actualStartDate = new DateTime(_actualStartDate.Year, 1, 1);
                    _actualEndDate = new DateTime(_actualEndDate.Year, 12, yearEndDays);
                    TimelineDivisionsCount = calc.YearCalculation(_actualStartDate, _actualEndDate);
                    break;
                default:
                    // Any interval type not listed above throws before the timeline dates or width
                    // are used.
                    throw new ArgumentOutOfRangeException();
            }

            // Days are counted over the widened range, not the original dates. For example, a
            // 710.4-point band spanning 30 days gives 23.68 points per day.
            _daysInTimeline = calc.DaysCalculation(_actualStartDate, _actualEndDate);
            OneDayRenderingWidth = _bandWidth / _daysInTimeline;
        }

        /// <summary>
        /// Returns false for a blank name or when no shape has that name. Unlike the static
        /// deletion command, an exception from Delete is not caught here.
        /// </summary>
        protected bool DeleteShape(string shapeName) {
            if (!string.IsNullOrWhiteSpace(shapeName)) {
                var shape = _slide.GetShapeByNameSafe(shapeName);
                if (shape != null) {
                    shape.Delete();
                    return true;
                }

            }
            return false;
        }
    }
}

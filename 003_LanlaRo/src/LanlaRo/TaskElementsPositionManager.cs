using System;
using DataObjects.Model;

namespace LanlaRo
{
    /// <summary>
    /// Extension class for task elements position simultaneouse management
    /// </summary>
    public static class TaskElementsPositionManager
    {
        #region Extension Methods
        /// <summary>
        /// Compare a DURATION position with a TITLE position
        /// </summary>
        /// <param name="durationPosition">The duration position</param>
        /// <param name="titlePosition">The title position</param>
        /// <returns>True if titlePosition is semantically equivalent with durationPosition</returns>
        public static bool SemanticEquals(this TaskDurationPosition durationPosition, IntervalTextPosition titlePosition)
        {
            // The title enum uses OutsideLeft and OutsideRight where duration uses Left and Right,
            // and each such pair is treated as the same slot. Hide is not listed, so it matches
            // nothing.
            if ((durationPosition == TaskDurationPosition.Below && titlePosition == IntervalTextPosition.Below)
                || (durationPosition == TaskDurationPosition.Above && titlePosition == IntervalTextPosition.Above)
                || (durationPosition == TaskDurationPosition.Left && titlePosition == IntervalTextPosition.OutsideLeft)
                || (durationPosition == TaskDurationPosition.Inside && titlePosition == IntervalTextPosition.Inside)
                || (durationPosition == TaskDurationPosition.Right && titlePosition == IntervalTextPosition.OutsideRight))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compare a TITLE position with a DURATION position
        /// </summary>
        /// <param name="titlePosition">The TITLE position</param>
        /// <param name="durationPosition">The DURATION position</param>
        /// <returns>True if titlePosition is semantically equivalent with durationPosition</returns>
        public static bool SemanticEquals(this IntervalTextPosition titlePosition, TaskDurationPosition durationPosition)
        {
            // The reversed overloads all delegate to the single table for their pair, so the
            // relation stays symmetric. Mapping changes belong in that table only.
            return SemanticEquals(durationPosition, titlePosition);
        }

        /// <summary>
        /// Compare a DURATION position with a DATE position
        /// </summary>
        /// <param name="durationPosition">The duration position</param>
        /// <param name="datePosition">The DATE position</param>
        /// <returns>True if datePosition is semantically equivalent with durationPosition</returns>
        public static bool SemanticEquals(this TaskDurationPosition durationPosition, IntervalDatePosition datePosition)
        {
            // Date Outside counts as taking both sides, so it matches duration Left and duration
            // Right alike. No branch names Hide, so a hidden element matches nothing here and
            // never counts as a collision.
            if ((durationPosition == TaskDurationPosition.Below && datePosition == IntervalDatePosition.Below)
                || (durationPosition == TaskDurationPosition.Above && datePosition == IntervalDatePosition.Above)
                || (durationPosition == TaskDurationPosition.Left && (datePosition == IntervalDatePosition.OutsideLeft || datePosition == IntervalDatePosition.Outside))
                || (durationPosition == TaskDurationPosition.Inside && datePosition == IntervalDatePosition.Inside)
                || (durationPosition == TaskDurationPosition.Right && (datePosition == IntervalDatePosition.OutsideRight || datePosition == IntervalDatePosition.Outside)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compare a DURATION position with a PERCENTAGE position
        /// </summary>
        /// <param name="durationPosition">The duration position</param>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <returns>True if percentagePosition is semantically equivalent with durationPosition</returns>
        public static bool SemanticEquals(this TaskDurationPosition durationPosition, TaskPercentageCompletedPosition percentagePosition)
        {
            // Both enums use the same name for every slot, so this is a name-for-name match. Hide
            // still matches nothing.
            if ((durationPosition == TaskDurationPosition.Below && percentagePosition == TaskPercentageCompletedPosition.Below)
                || (durationPosition == TaskDurationPosition.Above && percentagePosition == TaskPercentageCompletedPosition.Above)
                || (durationPosition == TaskDurationPosition.Left && percentagePosition == TaskPercentageCompletedPosition.Left)
                || (durationPosition == TaskDurationPosition.Inside && percentagePosition == TaskPercentageCompletedPosition.Inside)
                || (durationPosition == TaskDurationPosition.Right && percentagePosition == TaskPercentageCompletedPosition.Right))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compare a DATE position with a DURATION position
        /// </summary>
        /// <param name="datePosition">The DATE position</param>
        /// <param name="durationPosition">The DURATION position</param>
        /// <returns>True if datePosition is semantically equivalent with durationPosition</returns>
        public static bool SemanticEquals(this IntervalDatePosition datePosition, TaskDurationPosition durationPosition)
        {
            // Uses the duration-first table, so Outside still matches both Left and Right.
            return SemanticEquals(durationPosition, datePosition);
        }

        /// <summary>
        /// Compare a PERCENTAGE position with a DURATION position
        /// </summary>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <param name="durationPosition">The DURATION position</param>
        /// <returns>True if percentagePosition is semantically equivalent with durationPosition</returns>
        public static bool SemanticEquals(this TaskPercentageCompletedPosition percentagePosition, TaskDurationPosition durationPosition)
        {
            return SemanticEquals(durationPosition, percentagePosition);
        }

        /// <summary>
        /// Compare a TITLE position with a DATE position
        /// </summary>
        /// <param name="titlePosition">The TITLE position</param>
        /// <param name="datePosition">The DATE position</param>
        /// <returns>True if datePosition is semantically equivalent with titlePosition</returns>
        public static bool SemanticEquals(this IntervalTextPosition titlePosition, IntervalDatePosition datePosition)
        {
            // As with the duration, date Outside matches both title OutsideLeft and title
            // OutsideRight.
            if ((titlePosition == IntervalTextPosition.Below && datePosition == IntervalDatePosition.Below)
                || (titlePosition == IntervalTextPosition.Above && datePosition == IntervalDatePosition.Above)
                || (titlePosition == IntervalTextPosition.OutsideLeft && (datePosition == IntervalDatePosition.OutsideLeft || datePosition == IntervalDatePosition.Outside))
                || (titlePosition == IntervalTextPosition.Inside && datePosition == IntervalDatePosition.Inside)
                || (titlePosition == IntervalTextPosition.OutsideRight && (datePosition == IntervalDatePosition.OutsideRight || datePosition == IntervalDatePosition.Outside)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compare a DATE position with a TITLE position
        /// </summary>
        /// <param name="datePosition">The DATE position</param>
        /// <param name="titlePosition">The TITLE position</param>
        /// <returns>True if datePosition is semantically equivalent with titlePosition</returns>
        public static bool SemanticEquals(this IntervalDatePosition datePosition, IntervalTextPosition titlePosition)
        {
            // Uses the title-first table, so Outside still matches both outside title slots.
            return SemanticEquals(titlePosition, datePosition);
        }

        /// <summary>
        /// Compare a TITLE position with a PERCENTAGE position
        /// </summary>
        /// <param name="titlePosition">The TITLE position</param>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <returns>True if percentagePosition is semantically equivalent with titlePosition</returns>
        public static bool SemanticEquals(this IntervalTextPosition titlePosition, TaskPercentageCompletedPosition percentagePosition)
        {
            // Title OutsideLeft and OutsideRight line up with percentage Left and Right.
            if ((titlePosition == IntervalTextPosition.Below && percentagePosition == TaskPercentageCompletedPosition.Below)
                || (titlePosition == IntervalTextPosition.Above && percentagePosition == TaskPercentageCompletedPosition.Above)
                || (titlePosition == IntervalTextPosition.OutsideLeft && percentagePosition == TaskPercentageCompletedPosition.Left)
                || (titlePosition == IntervalTextPosition.Inside && percentagePosition == TaskPercentageCompletedPosition.Inside)
                || (titlePosition == IntervalTextPosition.OutsideRight && percentagePosition == TaskPercentageCompletedPosition.Right))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compare a PERCENTAGE position with a TITLE position
        /// </summary>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <param name="titlePosition">The TITLE position</param>
        /// <returns>True if percentagePosition is semantically equivalent with titlePosition</returns>
        public static bool SemanticEquals(this TaskPercentageCompletedPosition percentagePosition, IntervalTextPosition titlePosition)
        {
            return SemanticEquals(titlePosition, percentagePosition);
        }

        /// <summary>
        /// Compare a PERCENTAGE position with a DATE position
        /// </summary>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <param name="datePosition">The DATE position</param>
        /// <returns>True if datePosition is semantically equivalent with percentagePosition</returns>
        public static bool SemanticEquals(this TaskPercentageCompletedPosition percentagePosition, IntervalDatePosition datePosition)
        {
            // Date Outside matches both percentage Left and percentage Right.
            if ((percentagePosition == TaskPercentageCompletedPosition.Below && datePosition == IntervalDatePosition.Below)
                || (percentagePosition == TaskPercentageCompletedPosition.Above && datePosition == IntervalDatePosition.Above)
                || (percentagePosition == TaskPercentageCompletedPosition.Left && (datePosition == IntervalDatePosition.OutsideLeft || datePosition == IntervalDatePosition.Outside))
                || (percentagePosition == TaskPercentageCompletedPosition.Inside && datePosition == IntervalDatePosition.Inside)
                || (percentagePosition == TaskPercentageCompletedPosition.Right && (datePosition == IntervalDatePosition.OutsideRight || datePosition == IntervalDatePosition.Outside)))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compare a DATE position with a PERCENTAGE position
        /// </summary>
        /// <param name="datePosition">The DATE position</param>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <returns>True if percentagePosition is semantically equivalent with datePosition</returns>
        public static bool SemanticEquals(this IntervalDatePosition datePosition, TaskPercentageCompletedPosition percentagePosition)
        {
            // Uses the percentage-first table, so Outside still matches both Left and Right.
            return SemanticEquals(percentagePosition, datePosition);
        }

        #endregion Extension Methods

        #region Single position setter (by priority order)

        /// <summary>
        /// Returns the first FREE position to be used for the DURATION
        /// </summary>
        /// <param name="titlePosition">The TITLE position</param>
        /// <param name="datePosition">The DATE position</param>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <param name="checkInsidePos">If the INSIDE position should be checked too</param>
        /// <returns>The first acceptable position where a duration could be set</returns>
        public static TaskDurationPosition GetFirstFreeSlot(IntervalTextPosition titlePosition, IntervalDatePosition datePosition, TaskPercentageCompletedPosition percentagePosition, bool checkInsidePos = true)
        {
            // Duration priority is Below, Inside, Above, Left, Right. A slot is free only when
            // none of the other three holds it, and date Outside blocks both Left and Right.
            // Example: title Below, date Inside, percentage Above skips the first three and gives
            // Left.
            if (titlePosition != IntervalTextPosition.Below && datePosition != IntervalDatePosition.Below
                && percentagePosition != TaskPercentageCompletedPosition.Below)
            {
                return TaskDurationPosition.Below;
            }
            // With checkInsidePos false, Inside is not dropped. It moves to last place, after
            // Right.
            if (checkInsidePos && titlePosition != IntervalTextPosition.Inside && datePosition != IntervalDatePosition.Inside
                && percentagePosition != TaskPercentageCompletedPosition.Inside)
            {
                return TaskDurationPosition.Inside;
            }
            if (titlePosition != IntervalTextPosition.Above && datePosition != IntervalDatePosition.Above
                && percentagePosition != TaskPercentageCompletedPosition.Above)
            {
                return TaskDurationPosition.Above;
            }
            if (titlePosition != IntervalTextPosition.OutsideLeft && datePosition != IntervalDatePosition.OutsideLeft
                && datePosition != IntervalDatePosition.Outside && percentagePosition != TaskPercentageCompletedPosition.Left)
            {
                return TaskDurationPosition.Left;
            }
            if (titlePosition != IntervalTextPosition.OutsideRight && datePosition != IntervalDatePosition.OutsideRight
                && datePosition != IntervalDatePosition.Outside && percentagePosition != TaskPercentageCompletedPosition.Right)
            {
                return TaskDurationPosition.Right;
            }
            // This is the last-resort Inside when checkInsidePos is false. When it is true, this
            // test was already tried and failed above, so falling through means every slot is
            // taken and Hide is returned.
            if (!checkInsidePos && titlePosition != IntervalTextPosition.Inside && datePosition != IntervalDatePosition.Inside
                && percentagePosition != TaskPercentageCompletedPosition.Inside)
            {
                return TaskDurationPosition.Inside;
            }
            return TaskDurationPosition.Hide;
        }

        /// <summary>
        /// Retuns the first FREE position to be used for the PERCENTAGEs
        /// </summary>
        /// <param name="titlePosition">The TITLE position</param>
        /// <param name="datePosition">The DATE position</param>
        /// <param name="durationPosition">The DURATION position</param>
        /// <param name="checkInsidePos">If the INSIDE position should be checked too</param>
        /// <returns>The first acceptable position where a percentage could be set</returns>
        public static TaskPercentageCompletedPosition GetFirstFreeSlot(IntervalTextPosition titlePosition, IntervalDatePosition datePosition, TaskDurationPosition durationPosition, bool checkInsidePos = true)
        {
            // Percentage priority starts with Inside, then Below, Above, Left, Right. Example with
            // checkInsidePos false: title Below, date Above, duration Left skips Inside, finds
            // Below, Above and Left taken, and lands on Right.
            if (checkInsidePos && titlePosition != IntervalTextPosition.Inside && datePosition != IntervalDatePosition.Inside
                && durationPosition != TaskDurationPosition.Inside)
            {
                return TaskPercentageCompletedPosition.Inside;
            }
            if (titlePosition != IntervalTextPosition.Below && datePosition != IntervalDatePosition.Below
                && durationPosition != TaskDurationPosition.Below)
            {
                return TaskPercentageCompletedPosition.Below;
            }
            if (titlePosition != IntervalTextPosition.Above && datePosition != IntervalDatePosition.Above
                && durationPosition != TaskDurationPosition.Above)
            {
                return TaskPercentageCompletedPosition.Above;
            }
            if (titlePosition != IntervalTextPosition.OutsideLeft && datePosition != IntervalDatePosition.OutsideLeft
                && datePosition != IntervalDatePosition.Outside && durationPosition != TaskDurationPosition.Left)
            {
                return TaskPercentageCompletedPosition.Left;
            }
            if (titlePosition != IntervalTextPosition.OutsideRight && datePosition != IntervalDatePosition.OutsideRight
                && datePosition != IntervalDatePosition.Outside && durationPosition != TaskDurationPosition.Right)
            {
                return TaskPercentageCompletedPosition.Right;
            }
            // Same last-resort Inside as for the duration: reached only with checkInsidePos false,
            // otherwise the result is Hide.
            if (!checkInsidePos && titlePosition != IntervalTextPosition.Inside && datePosition != IntervalDatePosition.Inside
                && durationPosition != TaskDurationPosition.Inside)
            {
                return TaskPercentageCompletedPosition.Inside;
            }
            return TaskPercentageCompletedPosition.Hide;
        }

        /// <summary>
        /// Retuns the first FREE position to be used for the DATE
        /// </summary>
        /// <param name="titlePosition">The TITLE position</param>
        /// <param name="durationPosition">The DURATION position</param>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <param name="checkInsidePos">If the INSIDE position should be checked too</param>
        /// <returns>The first acceptable position where a date could be set</returns>
        public static IntervalDatePosition GetFirstFreeSlot(IntervalTextPosition titlePosition, TaskDurationPosition durationPosition, TaskPercentageCompletedPosition percentagePosition, bool checkInsidePos = true)
        {
            // Date priority is OutsideRight, OutsideLeft, Inside, Below, Above. Outside is never
            // returned here, so a relocated date always takes a single side.
            if (titlePosition != IntervalTextPosition.OutsideRight && durationPosition != TaskDurationPosition.Right
                && percentagePosition != TaskPercentageCompletedPosition.Right)
            {
                return IntervalDatePosition.OutsideRight;
            }
            if (titlePosition != IntervalTextPosition.OutsideLeft && durationPosition != TaskDurationPosition.Left
                && percentagePosition != TaskPercentageCompletedPosition.Left)
            {
                return IntervalDatePosition.OutsideLeft;
            }
            if (checkInsidePos && durationPosition != TaskDurationPosition.Inside && titlePosition != IntervalTextPosition.Inside
                && percentagePosition != TaskPercentageCompletedPosition.Inside)
            {
                return IntervalDatePosition.Inside;
            }
            if (durationPosition != TaskDurationPosition.Below && titlePosition != IntervalTextPosition.Below
                && percentagePosition != TaskPercentageCompletedPosition.Below)
            {
                return IntervalDatePosition.Below;
            }
            if (durationPosition != TaskDurationPosition.Above && titlePosition != IntervalTextPosition.Above
                && percentagePosition != TaskPercentageCompletedPosition.Above)
            {
                return IntervalDatePosition.Above;
            }
            if (!checkInsidePos && durationPosition != TaskDurationPosition.Inside && titlePosition != IntervalTextPosition.Inside
                && percentagePosition != TaskPercentageCompletedPosition.Inside)
            {
                return IntervalDatePosition.Inside;
            }
            // The date has no hidden result. When every slot is taken this still returns
            // OutsideRight, so the value is not guaranteed to be free.
            return IntervalDatePosition.OutsideRight;
        }

        /// <summary>
        /// Retuns the first FREE position to be used for the TITLE
        /// </summary>
        /// <param name="datePosition">The DATE position</param>
        /// <param name="durationPosition">The DURATION position</param>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <param name="checkInsidePos">If the INSIDE position should be checked too</param>
        /// <returns>The first acceptable position where a title could be set</returns>
        public static IntervalTextPosition GetFirstFreeSlot(IntervalDatePosition datePosition, TaskDurationPosition durationPosition, TaskPercentageCompletedPosition percentagePosition, bool checkInsidePos = true)
        {
            // Title priority is OutsideLeft, Inside, OutsideRight, Below, Above. Date Outside
            // blocks both outside slots. Example: date Outside, duration Inside, percentage Below
            // with checkInsidePos true gives Above.
            if (datePosition != IntervalDatePosition.OutsideLeft && datePosition != IntervalDatePosition.Outside
                && durationPosition != TaskDurationPosition.Left && percentagePosition != TaskPercentageCompletedPosition.Left)
            {
                return IntervalTextPosition.OutsideLeft;
            }
            if (checkInsidePos && datePosition != IntervalDatePosition.Inside && durationPosition != TaskDurationPosition.Inside
                && percentagePosition != TaskPercentageCompletedPosition.Inside)
            {
                return IntervalTextPosition.Inside;
            }
            if (datePosition != IntervalDatePosition.OutsideRight && datePosition != IntervalDatePosition.Outside
                && durationPosition != TaskDurationPosition.Right && percentagePosition != TaskPercentageCompletedPosition.Right)
            {
                return IntervalTextPosition.OutsideRight;
            }
            if (datePosition != IntervalDatePosition.Below && durationPosition != TaskDurationPosition.Below
                && percentagePosition != TaskPercentageCompletedPosition.Below)
            {
                return IntervalTextPosition.Below;
            }
            if (datePosition != IntervalDatePosition.Above && durationPosition != TaskDurationPosition.Above
                && percentagePosition != TaskPercentageCompletedPosition.Above)
            {
                return IntervalTextPosition.Above;
            }
            // Reached only with checkInsidePos false. A title with no free slot is hidden.
            if (!checkInsidePos && datePosition != IntervalDatePosition.Inside
                && durationPosition != TaskDurationPosition.Inside && percentagePosition != TaskPercentageCompletedPosition.Inside)
            {
                return IntervalTextPosition.Inside;
            }
            return IntervalTextPosition.Hide;
        }

        #endregion Single position setter (by priority order)

        #region 2 elements position collision management

        /// <summary>
        /// Corrects the positions in order to have TITLE DATE did not collide
        /// </summary>
        /// <param name="requestedDurationPosition">The desired DURATION position</param>
        /// <param name="currentTitlePosition">The current TITLE position</param>
        /// <param name="currentDatePosition">The current DATE position</param>
        /// <param name="currentPercentagePosition">The current PERCENTAGE position</param>
        /// <returns>A list object that contains all corrected positions</returns>
        public static TitleDatePercentageCorrection GetCorrection(TaskDurationPosition requestedDurationPosition, IntervalTextPosition currentTitlePosition, IntervalDatePosition currentDatePosition, TaskPercentageCompletedPosition currentPercentagePosition)
        {
            // A title that collides with the requested duration is hidden, not moved; date and
            // percentage are moved instead. Each new slot is computed from the current values of
            // the other elements, not from the corrected ones in this object. The current title
            // therefore still counts as occupying its slot while the date is placed, even when
            // that title is being hidden.
            return new TitleDatePercentageCorrection
            {
                TaskTitlePosition = requestedDurationPosition.SemanticEquals(currentTitlePosition)
                ? IntervalTextPosition.Hide : currentTitlePosition,
                TaskDatePosition = requestedDurationPosition.SemanticEquals(currentDatePosition) ?
                GetFirstFreeSlot(currentTitlePosition, requestedDurationPosition, currentPercentagePosition) : currentDatePosition,
                TaskPercentageCompletedPosition = requestedDurationPosition.SemanticEquals(currentPercentagePosition) ?
                GetFirstFreeSlot(currentTitlePosition, currentDatePosition, requestedDurationPosition) : currentPercentagePosition
            };
        }

        /// <summary>
        /// Corrects the positions in order to have TITLE DURATION did not collide
        /// </summary>
        /// <param name="requestedDatePosition">The desired DATE position</param>
        /// <param name="currentTitlePosition">The current TITLE position</param>
        /// <param name="currentDurationPosition">The current DURATION position</param>
        /// <param name="currentPercentagePosition">The current PERCENTAGE position</param>
        /// <returns>A list object that contains all corrected positions</returns>
        public static TitleDurationPercentageCorrection GetCorrection(IntervalDatePosition requestedDatePosition, IntervalTextPosition currentTitlePosition, TaskDurationPosition currentDurationPosition, TaskPercentageCompletedPosition currentPercentagePosition)
        {
            // A colliding title is moved only when the requested date is not Inside. With date
            // Inside the title keeps Inside, matching the rule in IsPositionCombinationValid that
            // lets title and date share Inside. The slot searches get the requested date rather
            // than the current one, so a requested Outside blocks both sides for the other
            // elements.
            return new TitleDurationPercentageCorrection
            {
                TaskTitlePosition = requestedDatePosition.SemanticEquals(currentTitlePosition)
                ? (requestedDatePosition != IntervalDatePosition.Inside) ? GetFirstFreeSlot(requestedDatePosition, currentDurationPosition, currentPercentagePosition) : currentTitlePosition
                : currentTitlePosition,

                TaskDurationPosition = requestedDatePosition.SemanticEquals(currentDurationPosition) ?
                GetFirstFreeSlot(currentTitlePosition, requestedDatePosition, currentPercentagePosition) : currentDurationPosition,

                TaskPercentageCompletedPosition = requestedDatePosition.SemanticEquals(currentPercentagePosition) ?
                GetFirstFreeSlot(currentTitlePosition, requestedDatePosition, currentDurationPosition) : currentPercentagePosition
            };
        }

        /// <summary>
        /// Corrects the positions in order to have DURATION DATE did not collide
        /// </summary>
        /// <param name="requestedTitlePosition">The desired TITLE position</param>
        /// <param name="currentDatePosition">The current DATE position</param>
        /// <param name="currentDurationPosition">The current DURATION position</param>
        /// <param name="currentPercentagePosition">The current PERCENTAGE position</param>
        /// <returns>A list object that contains all corrected positions</returns>
        public static DateDurationPercentageCorrection GetCorrection(IntervalTextPosition requestedTitlePosition, IntervalDatePosition currentDatePosition, TaskDurationPosition currentDurationPosition, TaskPercentageCompletedPosition currentPercentagePosition)
        {
            // Every element that collides with the requested title is moved, using the requested
            // title in place of the current one. The other inputs are current values, not
            // corrected ones.
            return new DateDurationPercentageCorrection
            {
                TaskDatePosition = requestedTitlePosition.SemanticEquals(currentDatePosition)
                ? GetFirstFreeSlot(requestedTitlePosition, currentDurationPosition, currentPercentagePosition)
                : currentDatePosition,

                TaskDurationPosition = requestedTitlePosition.SemanticEquals(currentDurationPosition) ?
                GetFirstFreeSlot(requestedTitlePosition, currentDatePosition, currentPercentagePosition) : currentDurationPosition,

                TaskPercentageCompletedPosition = requestedTitlePosition.SemanticEquals(currentPercentagePosition) ?
                GetFirstFreeSlot(requestedTitlePosition, currentDatePosition, currentDurationPosition) : currentPercentagePosition
            };
        }

        /// <summary>
        /// Corrects the positions in order to have TITLE DATE DURATION did not collide
        /// </summary>
        /// <param name="requestedPercentagePosition">The desired PERCENTAGE position</param>
        /// <param name="currentTitlePosition">The current TITLE position</param>
        /// <param name="currentDatePosition">The current DATE position</param>
        /// <param name="currentDurationPosition">The current DURATION position</param>
        /// <returns>A list object that contains all corrected positions</returns>
        public static TitleDateDurationCorrection GetCorrection(TaskPercentageCompletedPosition requestedPercentagePosition, IntervalTextPosition currentTitlePosition, IntervalDatePosition currentDatePosition, TaskDurationPosition currentDurationPosition)
        {
            // Title, date and duration are each relocated around the requested percentage, using
            // the current values of the other two.
            return new TitleDateDurationCorrection
            {
                TaskTitlePosition = requestedPercentagePosition.SemanticEquals(currentTitlePosition) ?
                GetFirstFreeSlot(currentDatePosition, currentDurationPosition, requestedPercentagePosition) : currentTitlePosition,

                TaskDatePosition = requestedPercentagePosition.SemanticEquals(currentDatePosition) ?
                GetFirstFreeSlot(currentTitlePosition, currentDurationPosition, requestedPercentagePosition) : currentDatePosition,

                TaskDurationPosition = requestedPercentagePosition.SemanticEquals(currentDurationPosition) ?
                GetFirstFreeSlot(currentTitlePosition, currentDatePosition, requestedPercentagePosition) : currentDurationPosition
            };
        }

        /// <summary>
        /// Checks whether the given positions can be used together
        /// </summary>
        /// <param name="titlePosition">The TITLE position</param>
        /// <param name="datePosition">The DATE position</param>
        /// <param name="durationPosition">The DURATION position</param>
        /// <param name="percentagePosition">The PERCENTAGE position</param>
        /// <returns>True if the positions do not collide</returns>
        public static bool IsPositionCombinationValid(IntervalTextPosition titlePosition, IntervalDatePosition datePosition, TaskDurationPosition durationPosition, TaskPercentageCompletedPosition percentagePosition)
        {
            // Inside may be shared by title and date, title and duration, or date and duration,
            // but never by all three and never with percentage. When two of them share it, the
            // other two must stay off Inside and must not match each other. They need no check
            // against the Inside pair, since they are not Inside themselves.
            if (titlePosition == IntervalTextPosition.Inside && datePosition == IntervalDatePosition.Inside)
            {
                return durationPosition != TaskDurationPosition.Inside
                    && percentagePosition != TaskPercentageCompletedPosition.Inside
                    && !durationPosition.SemanticEquals(percentagePosition);
            }
            if (titlePosition == IntervalTextPosition.Inside && durationPosition == TaskDurationPosition.Inside)
            {
                return datePosition != IntervalDatePosition.Inside
                    && percentagePosition != TaskPercentageCompletedPosition.Inside
                    && !datePosition.SemanticEquals(percentagePosition);
            }
            if (durationPosition == TaskDurationPosition.Inside && datePosition == IntervalDatePosition.Inside)
            {
                return titlePosition != IntervalTextPosition.Inside
                    && percentagePosition != TaskPercentageCompletedPosition.Inside
                    && !titlePosition.SemanticEquals(percentagePosition);
            }
            // Outside the shared-Inside cases every pair must differ. Hide matches nothing, so any
            // number of elements may be hidden at once. Example: duration Left with date Outside
            // is invalid, because Outside holds both sides.
            return !titlePosition.SemanticEquals(datePosition)
                && !durationPosition.SemanticEquals(datePosition)
                && !durationPosition.SemanticEquals(titlePosition)
                && !titlePosition.SemanticEquals(percentagePosition)
                && !datePosition.SemanticEquals(percentagePosition)
                && !durationPosition.SemanticEquals(percentagePosition);
        }

        #endregion 2 elements position collision management
    }// end class

    #region Helper classes

    /// <summary>
    /// Result of GetCorrection for a requested date: the new positions of the title, duration and
    /// percentage.
    /// </summary>
    public class TitleDurationPercentageCorrection
    {
        public IntervalTextPosition TaskTitlePosition { get; set; }
        public TaskDurationPosition TaskDurationPosition { get; set; }
        public TaskPercentageCompletedPosition TaskPercentageCompletedPosition { get; set; }
    }

    /// <summary>
    /// Result of GetCorrection for a requested duration. Its title may come back as Hide rather
    /// than moved.
    /// </summary>
    public class TitleDatePercentageCorrection
    {
        public IntervalTextPosition TaskTitlePosition { get; set; }
        public IntervalDatePosition TaskDatePosition { get; set; }
        public TaskPercentageCompletedPosition TaskPercentageCompletedPosition { get; set; }
    }

    /// <summary>
    /// Result of GetCorrection for a requested title: the new positions of the date, duration and
    /// percentage.
    /// </summary>
    public class DateDurationPercentageCorrection
    {
        public IntervalDatePosition TaskDatePosition { get; set; }
        public TaskDurationPosition TaskDurationPosition { get; set; }
        public TaskPercentageCompletedPosition TaskPercentageCompletedPosition { get; set; }
    }

    /// <summary>
    /// Result of GetCorrection for a requested percentage: the new positions of the title, date and
    /// duration.
    /// </summary>
    public class TitleDateDurationCorrection
    {
        public IntervalTextPosition TaskTitlePosition { get; set; }
        public IntervalDatePosition TaskDatePosition { get; set; }
        public TaskDurationPosition TaskDurationPosition { get; set; }
    }

    #endregion Helper classes
}

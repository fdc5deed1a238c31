/*
 * Reads an int as a WorkingDays flag set, either testing one named day or counting which of the
 * seven days are set; DefaultWorkingDays is Monday to Friday.
 */
using DataObjects.Model;
using System;

namespace DataObjects
{
    // This is the central class point for WorkingDays bit-field values
    public class WorkingDaysManager
    {
        public static WorkingDays DefaultWorkingDays = WorkingDays.Monday | WorkingDays.Tuesday | WorkingDays.Wednesday | WorkingDays.Thursday | WorkingDays.Friday;
    
        public static bool DayIsWorkingDay(int workingDayValue, string dayOfWeekName)
        {
            WorkingDays days = (WorkingDays)workingDayValue;

            // Enum.Parse is case-sensitive and throws for null or an unknown name; the method
            // returns true when any bit of the parsed day is also set in days.
            WorkingDays dayOfWeek = (WorkingDays)Enum.Parse(typeof(WorkingDays), dayOfWeekName);
            return (days & dayOfWeek) != 0;
        }

        public static int GetWeekWorkingDaysNumber(int workingDaysValue)
        {
            WorkingDays days = (WorkingDays) workingDaysValue;

            int count = 0;

            // Bits other than the seven days are ignored, so DefaultWorkingDays cast to int gives
            // a count of 5.
            if (days.HasFlag(WorkingDays.Monday)) count++;
            if (days.HasFlag(WorkingDays.Tuesday)) count++;
            if (days.HasFlag(WorkingDays.Wednesday)) count++;
            if (days.HasFlag(WorkingDays.Thursday)) count++;
            if (days.HasFlag(WorkingDays.Friday)) count++;
            if (days.HasFlag(WorkingDays.Saturday)) count++;
            if (days.HasFlag(WorkingDays.Sunday)) count++;

            return count;
        }
    }
}

/*
 * Lower-case unit names; the short forms wks and mons are 5 and 6.
 */
namespace LanlaRo
{
    public enum TaskDurationFormat
    {
        days,
        weeks,
        months,
        quarters,
        years,
        wks,
        mons
    }
}

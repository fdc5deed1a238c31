/*
 * Hidden, Off and HideTimeline all equal Hide; Thick and Thin follow as 1 and 2.
 */
namespace LanlaRo
{
    public enum ElapsedTimeStyle
    {
        Hide,
        Hidden = Hide,
        Off = Hide,
        HideTimeline = Hide,
        Thick,
        Thin
    }
}

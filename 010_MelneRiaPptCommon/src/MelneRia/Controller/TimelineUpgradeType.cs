/*
 * Names four timeline upgrade cases for callers to switch on.
 */
namespace MelneRia.Controller
{
    public enum TimelineUpgradeType
    {
        None,
        TagsBasedTimelineToDom,
        DomBasedTimelineToNewerDom,
        NewerDomVersionDetected
    }
}

/*
 * Carries the result of a shape-name lookup: element kind, Guid and section.
 */
namespace LanlaRo.Mapping
{
    public class TimelineElement
    {
        public System.Guid Id { get; set; }
        public TimelineElementType ElementType { get; set; }
        public TimelineElementSection SectionType { get; set; }
    }
}

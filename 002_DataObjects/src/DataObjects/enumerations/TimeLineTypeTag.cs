/*
 * Exposes the string tags for timeline types and version tiers as static fields; some values
 * differ from the field name, e.g. Gantt holds "Rounded".
 */
namespace DataObjects
{
    public struct TimeLineTypeTag
    {
        public static string Standard = "Standard";
        public static string Gantt = "Rounded";
        public static string Phases = "Phases";
        public static string Intervals = "Roadmap";
        public static string Modern = "Modern";
        public static string Leaf = "Leaf";
    }

    public struct TimeLineTypeVersionTag
    {
        public static string Basic = "Basic";
        public static string Plus = "Plus";
    }
}

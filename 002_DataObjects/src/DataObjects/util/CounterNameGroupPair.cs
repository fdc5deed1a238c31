/*
 * Defines data holders for counters: Counter carries a name, an integer value and a group label,
 * CountersDocument wraps a list of them, and CounterNameGroupPair pairs one eCounters value with
 * one eCountersGroups value.
 */
namespace DataObjects
{
    public class Counter
    {
        public string Name { get; set; }
        public int Value { get; set; }
        public string Group { get; set; }
    }

    public class CountersDocument
    {
        /// <summary>
        /// Starts as an empty list, so Counters stays non-null unless the setter assigns null.
        /// </summary>
        private System.Collections.Generic.List<Counter> _counters = new System.Collections.Generic.List<Counter>();
        public System.Collections.Generic.List<Counter> Counters { get { return this._counters; } set { this._counters = value; } }
    }

    public class CounterNameGroupPair
    {
        public CounterNameGroupPair(eCounters counter, eCountersGroups group)
        {
            this.counter = counter;
            this.group = group;
        }
        public eCounters counter { get; set; }
        public eCountersGroups group { get; set; }
    }


}

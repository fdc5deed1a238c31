/*
 * Records the timeband's shape names: single names for the caps, the today marker and the
 * elapsed-time shapes, and a list for the band segments that the constructor creates empty.
 */
using System.Collections.Generic;

namespace LanlaRo.Mapping
{
    [System.Serializable]
    public sealed class TimebandMap
    {
        public string ElapsedTimeShapeName { get; set; }
        public string TodayMarkerShapeName { get; set; }
        public string TodayMarkerTextShapeName { get; set; }
        public string RightEndCapsShapeName { get; set; }
        public string LeftEndCapsShapeName { get; set; }
        public string ElapsedRectangleShapeName { get; set; }
        public List<string> SegmentShapesNames { get; set; }

        public TimebandMap()
        {
            this.SegmentShapesNames = new List<string>();
        }

        /// <summary>
        /// The first segment serves as the container; the method returns null when the segment list
        /// is null or empty and index 0 otherwise.
        /// </summary>
        public string GetContainerShapeName()
        {
            if (this.SegmentShapesNames == null || this.SegmentShapesNames.Count == 0)
                return null;
            return this.SegmentShapesNames[0];
        }
    }
}

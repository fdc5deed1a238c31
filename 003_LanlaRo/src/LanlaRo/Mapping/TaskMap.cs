/*
 * Records the shape names drawn for one task, keyed by its Guid, and lists them for callers that
 * treat vertical connectors separately. GetAllShapesNames builds on the other two listing methods,
 * putting the non-vertical names first and the vertical connectors after them.
 */
using System.Collections.Generic;
using MelneRia;

namespace LanlaRo.Mapping
{
    [System.Serializable]
    public sealed class TaskMap
    {
        public System.Guid TaskId { get; set; }
        public string TitleShapeName { get; set; }
        public string DurationTextShapeName { get; set; }
        public string SegmentShapeName { get; set; }
        public string VerticalLeftConnectorShapeName { get; set; }
        public string VerticalRightConnectorShapeName { get; set; }
        public string HorizontalConnectorShapeName { get; set; }
        public string LeftDateShapeName { get; set; }
        public string RightDateShapeName { get; set; }
        public string OutsidePercentageShapeName { get; set; }
        public string InsidePercentageShapeName { get; set; }

        public List<string> GetAllShapesNames()
        {
            // This list is newly created by the call, so appending the connectors to it changes
            // nothing else. Example: title "T", segment "S", empty dates and a left connector "V"
            // with no right connector gives ["T", "S", "V"].
            var result = GetAllShapesNamesExceptVerticalConnectors();

            result.AddRange(this.GetVerticalConnectorsShapesNames());

            return result;
        }
        public List<string> GetAllShapesNamesExceptVerticalConnectors()
        {
            var result = new List<string>();

            // Title and segment are added unconditionally, so a null or empty value there still
            // produces an entry; every other name is added only when it is non-empty.
            result.Add(this.TitleShapeName);
            result.Add(this.SegmentShapeName);
            if (!string.IsNullOrEmpty(this.LeftDateShapeName))
                result.Add(this.LeftDateShapeName);
            if (!string.IsNullOrEmpty(this.RightDateShapeName))
                result.Add(this.RightDateShapeName);
            if (!string.IsNullOrEmpty(this.DurationTextShapeName))
                result.Add(this.DurationTextShapeName);
            if (!string.IsNullOrEmpty(this.HorizontalConnectorShapeName))
                result.Add(this.HorizontalConnectorShapeName);
            if (!string.IsNullOrEmpty(this.OutsidePercentageShapeName))
                result.Add(this.OutsidePercentageShapeName);
            if (!string.IsNullOrEmpty(this.InsidePercentageShapeName))
                result.Add(this.InsidePercentageShapeName);

            return result;
        }
        public List<string> GetVerticalConnectorsShapesNames()
        {
            var result = new List<string>();

            // The left connector comes before the right, and either is skipped when null or empty,
            // so the result holds zero, one or two names.
            if (!string.IsNullOrEmpty(this.VerticalLeftConnectorShapeName))
                result.Add(this.VerticalLeftConnectorShapeName);
            if (!string.IsNullOrEmpty(this.VerticalRightConnectorShapeName))
                result.Add(this.VerticalRightConnectorShapeName);

            return result;
        }
    }
}

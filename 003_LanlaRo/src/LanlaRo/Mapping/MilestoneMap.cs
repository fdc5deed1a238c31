/*
 * Records the shape names drawn for one milestone, identified by a Guid, and lists them in title,
 * date, marker, connector order through AddIfNotNull.
 */
using System.Collections.Generic;
using MelneRia;

namespace LanlaRo.Mapping
{
    /// <summary>
    /// Marked serializable because ObjectCopier.DeepClone checks for this before copying.
    /// </summary>
    [System.Serializable]
    public sealed class MilestoneMap
    {
        public System.Guid MilestoneId { get; set; }
        public string TitleShapeName { get; set; }
        public string DateShapeName { get; set; }
        public string MarkerShapeName { get; set; }
        public string ConnectorShapeName { get; set; }

        public List<string> GetAllShapesNames()
        {
            var result = new List<string>();

            result.AddIfNotNull(this.TitleShapeName);
            result.AddIfNotNull(this.DateShapeName);
            result.AddIfNotNull(this.MarkerShapeName);
            result.AddIfNotNull(this.ConnectorShapeName);

            return result;
        }
    }
}

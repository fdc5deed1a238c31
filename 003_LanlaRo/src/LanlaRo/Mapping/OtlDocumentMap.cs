/*
 * Ties every shape name drawn for a timeline to the element it belongs to, holding one map per
 * milestone, one per task and one for the timeband. The listing methods walk these maps to collect
 * shape names, either all of them or by kind, in a fixed timeband, milestones, tasks order.
 * GetTimelineElementByShapeName works in the other direction, turning one shape name into an
 * element kind, its Guid and the part of the element it names. The private section helpers run
 * only after a map has matched, so each can fall back to the marker or segment part.
 */
using System.Collections.Generic;
using System;
using System.Linq;

namespace LanlaRo.Mapping
{
    /// <summary>
    /// Marked serializable because ObjectCopier.DeepClone checks for this on the static type before
    /// copying.
    /// </summary>
    [System.Serializable]
    public sealed class OtlDocumentMap
    {
        public List<MilestoneMap> Milestones { get; set; }
        public List<TaskMap> Tasks { get; set; }
        public TimebandMap Timeband { get; set; }

        /// <summary>
        /// Creating the lists and the timeband map here lets every listing and lookup method run on
        /// a fresh instance; they must stay non-null, since the methods below dereference them
        /// directly.
        /// </summary>
        public OtlDocumentMap()
        {
            this.Milestones = new List<MilestoneMap>();
            this.Tasks = new List<TaskMap>();
            this.Timeband = new TimebandMap();
        }

        /// <summary>
        /// Returns the names of all the OTL-created shapes: timeband, milestones and tasks shapes, including connectors
        /// </summary>
        public List<string> GetShapesNames()
        {
            // Names are gathered without checks and stripped of null or empty entries in a single
            // pass at the end, so an unset name never reaches the caller.
            var shapesNames = new List<string>();

            shapesNames.Add(this.Timeband.LeftEndCapsShapeName);
            shapesNames.Add(this.Timeband.RightEndCapsShapeName);
            // Segment names are appended in list order, and this step needs SegmentShapesNames to
            // be non-null.
            shapesNames.AddRange(this.Timeband.SegmentShapesNames);
            shapesNames.Add(this.Timeband.TodayMarkerShapeName);
            shapesNames.Add(this.Timeband.TodayMarkerTextShapeName);
            shapesNames.Add(this.Timeband.ElapsedRectangleShapeName);
            shapesNames.Add(this.Timeband.ElapsedTimeShapeName);

            foreach (MilestoneMap milestone in this.Milestones)
            {
                shapesNames.Add(milestone.TitleShapeName);
                shapesNames.Add(milestone.DateShapeName);
                if (!string.IsNullOrEmpty(milestone.ConnectorShapeName))
                    shapesNames.Add(milestone.ConnectorShapeName);
                shapesNames.Add(milestone.MarkerShapeName);
            }

            foreach (TaskMap task in this.Tasks)
            {
                shapesNames.Add(task.TitleShapeName);
                shapesNames.Add(task.LeftDateShapeName);
                shapesNames.Add(task.RightDateShapeName);
                shapesNames.Add(task.SegmentShapeName);
                shapesNames.Add(task.HorizontalConnectorShapeName);
                shapesNames.Add(task.VerticalLeftConnectorShapeName);
                shapesNames.Add(task.VerticalRightConnectorShapeName);
                shapesNames.Add(task.DurationTextShapeName);
                shapesNames.Add(task.OutsidePercentageShapeName);
                shapesNames.Add(task.InsidePercentageShapeName);
            }

            // Example: gathered entries ["L", null, "S1", "", "M"] come out as ["L", "S1", "M"].
            shapesNames = shapesNames.Where(i => !string.IsNullOrEmpty(i)).ToList();

            return shapesNames;
        }
        /// <summary>
        /// Gives the same timeband part as GetShapesNames but without the final filter, so unset
        /// names come back as null or empty entries that callers must skip.
        /// </summary>
        public List<string> GetTimebandShapesNames()
        {
            var shapesNames = new List<string>();

            shapesNames.Add(this.Timeband.LeftEndCapsShapeName);
            shapesNames.Add(this.Timeband.RightEndCapsShapeName);
            shapesNames.AddRange(this.Timeband.SegmentShapesNames);
            shapesNames.Add(this.Timeband.TodayMarkerShapeName);
            shapesNames.Add(this.Timeband.TodayMarkerTextShapeName);
            shapesNames.Add(this.Timeband.ElapsedRectangleShapeName);
            shapesNames.Add(this.Timeband.ElapsedTimeShapeName);


            return shapesNames;
        }
        /// <summary>
        /// Milestone names come in title, date, connector, marker order. Only the connector is
        /// skipped when null or empty, so a missing title, date or marker still yields an entry.
        /// </summary>
        public List<string> GetMilestonesShapesNames()
        {
            var shapesNames = new List<string>();

            foreach (MilestoneMap milestone in this.Milestones)
            {
                shapesNames.Add(milestone.TitleShapeName);
                shapesNames.Add(milestone.DateShapeName);
                if (!string.IsNullOrEmpty(milestone.ConnectorShapeName))
                    shapesNames.Add(milestone.ConnectorShapeName);
                shapesNames.Add(milestone.MarkerShapeName);
            }

            return shapesNames;
        }
        /// <summary>
        /// Adds ten names per task in a fixed order with no filtering, so a task whose connectors
        /// or percentage shapes were never created still adds a null or empty entry for each.
        /// </summary>
        public List<string> GetTasksShapesNames()
        {
            var shapesNames = new List<string>();

            foreach (TaskMap task in this.Tasks)
            {
                shapesNames.Add(task.TitleShapeName);
                shapesNames.Add(task.LeftDateShapeName);
                shapesNames.Add(task.RightDateShapeName);
                shapesNames.Add(task.SegmentShapeName);
                shapesNames.Add(task.HorizontalConnectorShapeName);
                shapesNames.Add(task.VerticalLeftConnectorShapeName);
                shapesNames.Add(task.VerticalRightConnectorShapeName);
                shapesNames.Add(task.DurationTextShapeName);
                shapesNames.Add(task.OutsidePercentageShapeName);
                shapesNames.Add(task.InsidePercentageShapeName);
            }

            return shapesNames;
        }

        /// <summary>
        /// Return info about a Milestone or a Task, given one of his shapes name
        /// </summary>
        public TimelineElement GetTimelineElementByShapeName(string shapeName)
        {
            //Check if is a Milestone shape
            MilestoneMap mMap = this.Milestones.FirstOrDefault(i => i.TitleShapeName == shapeName || i.DateShapeName == shapeName || i.ConnectorShapeName == shapeName || i.MarkerShapeName == shapeName);
            // Milestones are searched before tasks and timeband shapes, and the first map with a
            // matching name wins, so a name shared by a milestone and a task is reported as the
            // milestone.
            if (mMap != null)
            {
                // The helper gets the matched map, so it only has to tell which of that
                // milestone's names equals shapeName.
                return new TimelineElement()
                {
                    Id = mMap.MilestoneId,
                    ElementType = TimelineElementType.Milestone,
                    SectionType = this.GetMilestoneSectionType(mMap, shapeName)
                };
            }

            //Check if is a Task shape
            TaskMap tMap = this.Tasks.FirstOrDefault(i => i.TitleShapeName == shapeName || i.SegmentShapeName == shapeName || i.DurationTextShapeName == shapeName || i.LeftDateShapeName == shapeName || i.RightDateShapeName == shapeName || i.HorizontalConnectorShapeName == shapeName || i.VerticalLeftConnectorShapeName == shapeName || i.VerticalRightConnectorShapeName == shapeName || i.LeftDateShapeName == shapeName || i.RightDateShapeName == shapeName || i.OutsidePercentageShapeName == shapeName || i.InsidePercentageShapeName == shapeName);
            // Tasks are checked only after no milestone matched; the section helper again gets the
            // matched map.
            if (tMap != null)
            {
                return new TimelineElement()
                {
                    Id = tMap.TaskId,
                    ElementType = TimelineElementType.Task,
                    SectionType = this.GetTaskSectionType(tMap, shapeName)
                };
            }

            //Timeband shapes
            string segmentShapeName = this.Timeband.SegmentShapesNames.FirstOrDefault(i => i == shapeName);
            // FirstOrDefault returns the matching segment name itself or null, and the emptiness
            // test turns that into a yes or no, so an empty shapeName never counts as a segment.
            // Timeband results leave Id at Guid.Empty and SectionType at its default.
            if (!string.IsNullOrEmpty(segmentShapeName))
                return new TimelineElement() { ElementType = TimelineElementType.Timeband };

            // The marker and its text both map to the same element kind.
            if (this.Timeband.TodayMarkerShapeName == shapeName || Timeband.TodayMarkerTextShapeName == shapeName)
                return new TimelineElement() { ElementType = TimelineElementType.TodayMarker };

            if (this.Timeband.LeftEndCapsShapeName == shapeName)
                return new TimelineElement() { ElementType = TimelineElementType.LeftCaps };

            if (this.Timeband.RightEndCapsShapeName == shapeName)
                return new TimelineElement() { ElementType = TimelineElementType.RightCaps };

            // Both elapsed-time shapes map to one element kind.
            if (this.Timeband.ElapsedTimeShapeName == shapeName || this.Timeband.ElapsedRectangleShapeName == shapeName)
                return new TimelineElement() { ElementType = TimelineElementType.ElapsedTime };

            // Null means the name matches no recorded shape, and callers have to check for it.
            return null;
        }

        /// <summary>
        /// Runs only after milestone has matched shapeName, so when the title, date and connector
        /// names all differ, the name must be the marker, which is the fallback.
        /// </summary>
        private TimelineElementSection GetMilestoneSectionType(MilestoneMap milestone, string shapeName)
        {
            if (shapeName == milestone.TitleShapeName)
                return TimelineElementSection.MilestoneTitle;
            if (shapeName == milestone.DateShapeName)
                return TimelineElementSection.MilestoneDate;
            if (shapeName == milestone.ConnectorShapeName)
                return TimelineElementSection.MilestoneConnector;

            return TimelineElementSection.MilestoneShape;
        }
        /// <summary>
        /// Uses the same scheme for tasks: the nine named parts are tested in turn, and a name
        /// matching none of them is the segment, returned as TaskShape.
        /// </summary>
        private TimelineElementSection GetTaskSectionType(TaskMap task, string shapeName)
        {
            if (shapeName == task.TitleShapeName)
                return TimelineElementSection.TaskTitle;
            if (shapeName == task.DurationTextShapeName)
                return TimelineElementSection.TaskDuration;
            if (shapeName == task.LeftDateShapeName)
                return TimelineElementSection.TaskDateLeft;
            if (shapeName == task.RightDateShapeName)
                return TimelineElementSection.TaskDateRight;
            if (shapeName == task.HorizontalConnectorShapeName)
                return TimelineElementSection.TaskConnectorHorizontal;
            if (shapeName == task.VerticalLeftConnectorShapeName)
                return TimelineElementSection.TaskConnectorVerticalLeft;
            if (shapeName == task.VerticalRightConnectorShapeName)
                return TimelineElementSection.TaskConnectorVerticalRight;
            if (shapeName == task.OutsidePercentageShapeName)
                return TimelineElementSection.TaskPercentageOutside;
            if (shapeName == task.InsidePercentageShapeName)
                return TimelineElementSection.TaskPercentageInside;

            return TimelineElementSection.TaskShape;
        }

        /// <summary>
        /// Returns the first map with this Guid, or null if there is none; Guid.Empty matches any
        /// map whose id was never set.
        /// </summary>
        public MilestoneMap GetMilestoneMapById(System.Guid internalId)
        {
            return this.Milestones.FirstOrDefault(i => i.MilestoneId == internalId);
        }
        public TaskMap GetTaskMapById(System.Guid internalId)
        {
            return this.Tasks.FirstOrDefault(i => i.TaskId == internalId);
        }
        /// <summary>
        /// Unlike GetMilestonesShapesNames, this uses each map's own GetAllShapesNames, so the
        /// order per milestone is title, date, marker, connector, and filtering is whatever
        /// AddIfNotNull does.
        /// </summary>
        public List<string> GetAllMilestonesShapesNames()
        {
            return this.Milestones.SelectMany(i => i.GetAllShapesNames()).ToList();
        }
        /// <summary>
        /// Keeps each task's names together, non-vertical names first: for tasks A and B the result
        /// is A's names, A's connectors, B's names, B's connectors.
        /// </summary>
        public List<string> GetAllTasksShapesNames()
        {
            return this.Tasks.SelectMany(i => i.GetAllShapesNames()).ToList();
        }
        /// <summary>
        /// This method and the next split each task's names into two groups that together hold the
        /// same names as GetAllTasksShapesNames, in a different order.
        /// </summary>
        public List<string> GetAllTasksShapesNamesExceptVerticalConnectors()
        {
            return this.Tasks.SelectMany(i => i.GetAllShapesNamesExceptVerticalConnectors()).ToList();
        }
        public List<string> GetAllTasksVerticalConnectorsShapes()
        {
            return this.Tasks.SelectMany(i => i.GetVerticalConnectorsShapesNames()).ToList();
        }
    }
}

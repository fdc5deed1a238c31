/*
 * Removes a timeline's shapes from a PowerPoint slide in two passes. The first deletes by the
 * shape names recorded in the document map for the timeband, the milestones and the tasks. The
 * second sweeps the slide for any shape still carrying the OTL marker tag. Blank names are
 * skipped. Each lookup or deletion that throws is logged, and the remaining shapes are still
 * processed.
 */
namespace Brabetro {
    using System;
    using System.Collections.Generic;
    using Microsoft.Office.Interop.PowerPoint;
    using MelneRia;
    using LanlaRo.Mapping;
    using Shape = Microsoft.Office.Interop.PowerPoint.Shape;

    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = false, Feature = "renaming")]
    internal static class DeleteTimelineShapesCmd {
        public static log4net.ILog Logger = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Runs the deletion inside a DurationLogger scope labelled "DeleteTimelineShapes". The
        /// scope is disposed whether the deletion returns or throws.
        /// </summary>
        internal static void DeleteTimelineShapes(Slide slide, OtlDocumentMap map) {
            using (new DurationLogger("DeleteTimelineShapes")) {
                DeleteTimelineShapesInternal(slide, map);
            }
        }

        internal static void DeleteTimelineShapesInternal(Slide slide, OtlDocumentMap map) {
            // A null map returns at once, so the marker sweep below is skipped as well.
            if (map == null) { return; }

            DeleteTimebandShapes(slide, map.Timeband);
            DeleteMilestonesShapes(slide, map.Milestones);
            DeleteTasksShapes(slide, map.Tasks);

            // Runs after the name-based deletions. It catches tagged shapes that the map does not
            // record, or records under a name that no longer matches.
            DeleteOtlMarkedShapes(slide);
        }

        private static void DeleteOtlMarkedShapes(Slide slide) {
            var shapesToDelete = new List<Shape>();

            // Matching shapes are collected first and deleted afterwards. Deleting inside this
            // 1-based index loop would shift the later shapes down and skip some of them. A shape
            // that throws while being read or tested is logged and the loop moves on.
            for (int i = 1; i <= slide.Shapes.Count; i++) {
                try {
                    Shape shape = slide.Shapes[i];
                    if (shape.IsOtlShape()) {
                        shapesToDelete.Add(shape);
                    }
                }
                catch (Exception exc) {
                    Logger.Error(exc);
                }
            }

            foreach (Shape shape in shapesToDelete) {
                try {
                    shape.Delete();
                }
                catch (Exception exc) {
                    Logger.Error(exc);
                }
            }
        }

        internal static void DeleteTasksShapes(Slide slide, List<TaskMap> tasks) {
            foreach (TaskMap map in tasks) {
                DeleteTaskShapes(slide, map);
            }
        }

        /// <summary>
        /// Passes all ten recorded names in turn. Empty ones are ignored by DeleteShape, so a task
        /// without a connector or a percentage label needs no special case.
        /// </summary>
        private static void DeleteTaskShapes(Slide slide, TaskMap map) {
            DeleteShape(slide, map.TitleShapeName);
            DeleteShape(slide, map.LeftDateShapeName);
            DeleteShape(slide, map.RightDateShapeName);
            DeleteShape(slide, map.HorizontalConnectorShapeName);
            DeleteShape(slide, map.VerticalLeftConnectorShapeName);
            DeleteShape(slide, map.VerticalRightConnectorShapeName);
            DeleteShape(slide, map.DurationTextShapeName);
            DeleteShape(slide, map.SegmentShapeName);
            DeleteShape(slide, map.OutsidePercentageShapeName);
            DeleteShape(slide, map.InsidePercentageShapeName);
        }

        private static void DeleteMilestonesShapes(Slide slide, List<MilestoneMap> milestones) {
            foreach (MilestoneMap milestone in milestones) {
                DeleteMilestoneShapes(slide, milestone);
            }
        }

        private static void DeleteMilestoneShapes(Slide slide, MilestoneMap map) {
            DeleteShape(slide, map.TitleShapeName);
            DeleteShape(slide, map.DateShapeName);

            if (!String.IsNullOrEmpty(map.ConnectorShapeName)) {
                DeleteShape(slide, map.ConnectorShapeName);
            }
            DeleteShape(slide, map.MarkerShapeName);
        }

        private static void DeleteTimebandShapes(Slide slide, TimebandMap map) {
            DeleteShape(slide, map.LeftEndCapsShapeName);
            DeleteShape(slide, map.RightEndCapsShapeName);
            DeleteShape(slide, map.TodayMarkerShapeName);
            DeleteShape(slide, map.TodayMarkerTextShapeName);
            DeleteShape(slide, map.ElapsedTimeShapeName);
            DeleteShape(slide, map.ElapsedRectangleShapeName);

            // Each timeband segment has its own shape name, so all of them are deleted one by one
            // after the fixed parts.
            foreach (var segment in map.SegmentShapesNames) {
                DeleteShape(slide, segment);
            }
        }

        internal static void DeleteShapes(Slide slide, List<String> shapesNames) {
            foreach (String shapeName in shapesNames) {
                DeleteShape(slide, shapeName);
            }
        }

        /// <summary>
        /// Looks the shape up by name in the slide's Shapes collection and deletes it. Any failure,
        /// such as no shape with that name, is logged as an error and not rethrown, so callers can
        /// pass stale names.
        /// </summary>
        internal static void DeleteShape(Slide slide, String shapeName) {
            if (String.IsNullOrEmpty(shapeName)) {
                return;
            }

            try {
                Shape s = slide.Shapes[shapeName];
                s.Delete();
            }
            catch (Exception exc) {
                Logger.Error(exc);
            }
        }
    }
}

namespace MelneRia.TaskPanes {
    using System;
    using System.Linq;
    using System.Reflection;
    using Dom;
    using LanlaRo;

    /// <summary>
    /// Scoped object that handles shift of <see cref="PptShape"/> implipcating tasks.
    /// Due to a milestone position from above/below timeband to above/below the timeband, implicating tasks should be shifted to avoid collision.
    /// Edited milestone candidate object will also be Shifted.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    internal class TasksShapesPositionHandlerForMilestonePositionRelativeToTimebandChange : IDisposable {
         bool _hasTasks;
         /// <summary>
         /// Both stay 0 when there are no visible tasks, and CheckAndExecuteShift then returns
         /// before reading them. Otherwise they hold the areas as they were before the edit, and
         /// null means there were no milestones on that side.
         /// </summary>
         float? _milestonesAreaTop = 0;
         float? _milestonesAreaBottom = 0;
        readonly Milestone _toMove;
        bool _discard;

        /// <summary>
        /// The areas are captured here, so the handler must be created before the milestone's
        /// position changes. The shift comes from the before/after difference at Dispose.
        /// </summary>
        public TasksShapesPositionHandlerForMilestonePositionRelativeToTimebandChange(Milestone toMove) {
            _toMove = toMove;
            InitMilestonesRenderingAreaTopAndBottomIfNeeded();
        }

        /// <summary>
        /// If Dispose is never called, the shift still runs when the object is finalized, unless
        /// Discard was set.
        /// </summary>
        ~TasksShapesPositionHandlerForMilestonePositionRelativeToTimebandChange() {
            Dispose(false);
        }

        void InitMilestonesRenderingAreaTopAndBottomIfNeeded() {
            _hasTasks = PresentationDom.CurrentDocument.VisibleTasks.Any();

            if (!_hasTasks) {
                return;
            }

            _milestonesAreaTop = RendererV2.GetMilestonesAreaTop(PresentationDom.CurrentDocument);
            _milestonesAreaBottom = RendererV2.GetMilestonesAreaBottom(PresentationDom.CurrentDocument);
        }

        /// <summary>
        /// If Discard property is set to true, then the effect of the shift of taks will be discarded.
        /// </summary>
        public bool Discard {
            set { _discard = value; }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public void Dispose() {
            Dispose(true);
            // Suppressing finalization keeps the shift from being applied a second time.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            if (_discard) {
                return;
            }

            CheckAndExecuteShift();
        }

        /// <summary>
        /// Call this method at end of scope
        /// </summary>
        /// NOTE: When moving milestone the milestone object bounds will already be set,
        /// so we need to check if milesotne was either above/below timeband and look at other milestones 
        /// to determine if there is consequent shift of implicating tasks.
        private void CheckAndExecuteShift() {
            // Whether there are tasks was decided at construction, not now.
            if (!_hasTasks) {
                return;
            }

            // take into account if there are milestones above timeband or not
            if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband) {
                var currentMilestonesAreaTop = RendererV2.GetMilestonesAreaTop(PresentationDom.CurrentDocument);

                if (!currentMilestonesAreaTop.HasValue) {
                      var tasksAboveTimebandAreaBottom = RendererV2.GetTasksAboveTimebandAreaBottomWhenNoMilestonesExistAboveTimeband(PresentationDom.CurrentDocument);
                      // Milestones above the timeband existed before and are gone now. The target
                      // is the old milestones top minus 16: an old top of 100 gives 84, and a
                      // tasks bottom of 90 gives a shift of -6.
                      var newMilestonePosition = _milestonesAreaTop.Value - 16f;
                      var shift = newMilestonePosition - tasksAboveTimebandAreaBottom;
                      RendererV2.ShiftVerticallyAllTasksShapes(shift);
                }
                else {
                    if (_milestonesAreaTop.HasValue) {
                        // There were milestones both before and after the edit, so tasks follow
                        // the area's top. An old top of 100 and a current top of 80 give a shift
                        // of 20.
                        var shift = _milestonesAreaTop.Value - currentMilestonesAreaTop.Value;
                        RendererV2.ShiftVerticallyAllTasksShapes(shift);
                    }
                    else {
                        var tasksAboveTimebandAreaBottom = RendererV2.GetTasksAboveTimebandAreaBottomWhenNoMilestonesExistAboveTimeband(PresentationDom.CurrentDocument);
                        var newMilestonesAreaTop =  currentMilestonesAreaTop.Value - 16f;
                        // Milestones now exist where there were none. The target is the current
                        // top minus 16: a tasks bottom of 90 and a top of 100 give 90 - 84 = 6.
                        var shift = tasksAboveTimebandAreaBottom - newMilestonesAreaTop;
                        RendererV2.ShiftVerticallyAllTasksShapes(shift);
                    }
                }
            }
            else {
                // Below the timeband the same three cases mirror these, using area bottoms and
                // adding 16 instead of subtracting it.
                var currentMilestonesAreaBottom = RendererV2.GetMilestonesAreaBottom(PresentationDom.CurrentDocument);

                if (!currentMilestonesAreaBottom.HasValue) {
                    var tasksBelowTimebandAreaTop = RendererV2.GetTasksBelowTimebandAreaTopWhenNoMilestonesExistBelowTimeband(PresentationDom.CurrentDocument);
                    var newMilestonePosition = _milestonesAreaBottom.Value + 16f;
                    var shift = newMilestonePosition - tasksBelowTimebandAreaTop;
                    RendererV2.ShiftVerticallyAllTasksShapes(shift);
                }
                else
                {
                    if (_milestonesAreaBottom.HasValue) {
                        var shift = _milestonesAreaBottom.Value - currentMilestonesAreaBottom.Value;
                        RendererV2.ShiftVerticallyAllTasksShapes(shift);
                    }
                    else {
                        var tasksBelowTimebandAreaTop = RendererV2.GetTasksBelowTimebandAreaTopWhenNoMilestonesExistBelowTimeband(PresentationDom.CurrentDocument);
                        var newMilestonesAreaBottom = currentMilestonesAreaBottom.Value + 16f;
                        var shift = tasksBelowTimebandAreaTop - newMilestonesAreaBottom;
                        RendererV2.ShiftVerticallyAllTasksShapes(shift);
                    }
                }
            }
        }
    }
}

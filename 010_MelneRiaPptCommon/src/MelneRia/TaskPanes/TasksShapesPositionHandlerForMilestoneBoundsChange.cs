namespace MelneRia.TaskPanes {
    using System;
    using System.Linq;
    using System.Reflection;
    using Dom;
    using LanlaRo;

    /// <summary>
    /// Scoped object that handles shift of <see cref="PptShape"/> implipcating tasks.
    /// Due to a milestone bounds change theie implicating tasks should be shifted ot avoid collision.
    /// Existing milestone will be used as a shift base position.
    /// </summary>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    internal class TasksShapesPositionHandlerForMilestoneBoundsChange : IDisposable {
         bool _hasTasks;
        float _milestonesAreaTop;
        float _milestonesAreaBottom;

        /// <summary>
        /// Date in milestone object is alreafy updated so need to iknow if milestone was abovetimeband or not.
        /// </summary>
        readonly Milestone _updateCandidate;

        bool _discard;

        /// <summary>
        /// Create this before changing the milestone and dispose it afterwards. The constructor
        /// records the milestones-area edge that Dispose compares against.
        /// </summary>
        public TasksShapesPositionHandlerForMilestoneBoundsChange(Milestone updateCandidate) {
            _updateCandidate = updateCandidate;
            InitMilestonesRenderingAreaTopAndBottomIfNeeded();
        }

        ~TasksShapesPositionHandlerForMilestoneBoundsChange() {
            Dispose(false);
        }

        void InitMilestonesRenderingAreaTopAndBottomIfNeeded() {
            // Task presence is sampled only once, here. If there are no tasks now, Dispose does
            // nothing even if tasks exist later.
            _hasTasks = PresentationDom.CurrentDocument.VisibleTasks.Any();

            if (!_hasTasks) {
                return;
            }

            // Only the edge facing the tasks is recorded. That is the top when tasks and the
            // milestone are above the timeband, or the bottom when tasks are not above and the
            // milestone is below. Other combinations record nothing and shift nothing.
            if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband) {
                if (_updateCandidate.AboveTimeband) {
                    var milestonesAreaTop = RendererV2.GetMilestonesAreaTop(PresentationDom.CurrentDocument);
                    _milestonesAreaTop = milestonesAreaTop.Value;
                }
            }
            else if (_updateCandidate.BelowTimeband) {
                var milestonesAreaBottom = RendererV2.GetMilestonesAreaBottom(PresentationDom.CurrentDocument);
                _milestonesAreaBottom = milestonesAreaBottom.Value;
            }
        }

        /// <summary>
        /// If Discard property is set to true, then the effect of the shift of tasks will be discarded.
        /// </summary>
        public bool Discard {
            set { _discard = value; }
        }

        [Obfuscation(Exclude = true, Feature = "renaming")]
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing) {
            // When Discard is true, no shift happens, whether Dispose or the finalizer runs.
            if (_discard) {
                return;
            }

            CheckAndExecuteShift();
        }

        /// <summary>
        /// Call this method at end of scope
        /// </summary>
        private void CheckAndExecuteShift() {
            if (!_hasTasks) {
                return;
            }

            if (PresentationDom.CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband) {
                if (_updateCandidate.AboveTimeband) {
                    var milestonesAreaTop = RendererV2.GetMilestonesAreaTop(PresentationDom.CurrentDocument);
                    // If the edge did not move, the tasks are left where they are.
                    if (!Utils.SafeEquals(milestonesAreaTop.Value, _milestonesAreaTop)) {
                        // The shift is the old edge minus the new one, so a top moving from 100 to
                        // 120 gives -20.
                        var shift = _milestonesAreaTop - milestonesAreaTop.Value;
                        RendererV2.ShiftVerticallyAllTasksShapes(shift);
                    }
                }
            }
            else if (_updateCandidate.BelowTimeband) {
                var milestonesAreaBottom = RendererV2.GetMilestonesAreaBottom(PresentationDom.CurrentDocument);
                if (!Utils.SafeEquals(milestonesAreaBottom.Value, _milestonesAreaBottom)) {
                    // This mirrors the top-edge case: a bottom moving from 300 to 280 gives 20.
                    var shift = _milestonesAreaBottom - milestonesAreaBottom.Value;
                    RendererV2.ShiftVerticallyAllTasksShapes(shift);
                }
            }
        }
    }
}

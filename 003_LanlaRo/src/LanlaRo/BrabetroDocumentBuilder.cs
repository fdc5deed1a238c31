/*
 * Builds and edits the timeline in Document: it creates or adopts the document, seeds new tasks
 * and milestones from the document's default style, removes tasks and untitled entries, and
 * switches the timeline type. Only Initialize hooks the document's PropertyChanged, so later
 * TimeLineType changes reset the style through DocumentStylist; Dispose unhooks it. New tasks and
 * milestones are returned rather than added, so the caller inserts them into Document's
 * collections. ChangeTimelineType reads Document.TimeLineType as the old type and never assigns
 * it, so it must run before that property changes.
 */
using System;
using System.Linq;
using DataObjects;
using DataObjects.Model;
using LanlaRo.Styles;


namespace LanlaRo {
    public class BrabetroDocumentBuilder : IDisposable {
        public OtlDocument Document { get; private set; }
        private bool _disposed;

        public void NewDocument() {
            Document = new OtlDocument();
        }

        /// <summary>
        /// Unlike NewDocument, this hooks PropertyChanged so a later TimeLineType change restyles
        /// the whole document; every other property change is ignored.
        /// </summary>
        public void Initialize(OtlDocument document) {
            Document = document;
            Document.PropertyChanged += Document_PropertyChanged;
        }

        private void Document_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == Nameof<OtlDocument>.Property(d => d.TimeLineType)) {
                DocumentStylist.ResetDocumentStyle(Document);
            }
        }

        public Milestone NewMilestone() {
            // The milestone is dated from the latest existing milestone date, or today for an
            // empty document. For example, with milestones on day D and day D+3, the maximum D+3
            // is passed to AddWeeksToDate with 1.
            var milestone = MilestoneFactory.NewMilestone(Document.TimeLineType, Document.Style.DefaultMilestoneSettings.IsDateVisible,
                                                          Document.IsPlusEdition);
            DateTime maxDate = Document.Milestones.Count > 0 ? DateTimeUtils.AddWeeksToDate(Document.Milestones.Select(t => t.UtcDate).Max(), 1) : DateTime.Today;
            
            milestone.UtcDate = maxDate;
            milestone.ShowDate = Document.Style.DefaultMilestoneSettings.IsDateVisible;
            return milestone;
        }

        public Task NewTask() {
            Task task = TaskFactory.NewTask(Document.TimeLineType, Document.IsPlusEdition);
            // The index is one past the highest existing index, not the count, so gaps persist:
            // indexes 1, 2 and 5 give 6, and an empty list gives 1.
            task.Index = Document.Tasks.Count > 0 ? Document.Tasks.Max(t => t.Index) + 1 : 1;
            // The task starts the day after the latest end date among existing tasks, or today
            // when there are none, and ends at AddWeeksToDate(start, 1).
            DateTime maxDate = Document.Tasks.Count > 0 ? Document.Tasks.Select(t => t.UtcEndDate).Max().AddDays(1) : DateTime.Today;
            
            task.UtcStartDate = maxDate;
            task.UtcEndDate = DateTimeUtils.AddWeeksToDate(maxDate, 1);
            // The working-day settings and duration format must be set before the duration is
            // computed below, because those values are passed to
            // GetDurationValueByEndDateAndDurationFormat.
            task.CustomSettings.IncludeNonWorkingDaysInDuration = Document.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration;
            task.DurationFormat = Document.Style.DefaultTaskSettings.DurationFormat;
            task.CustomSettings.WorkingDays = Document.Style.DefaultTaskSettings.WorkingDays;
            task.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(task.DurationFormat, task.UtcStartDate, task.UtcEndDate,
                                                                                 task.CustomSettings.IncludeNonWorkingDaysInDuration,
                                                                                 task.CustomSettings.WorkingDays);
            task.TaskDatePosition = Document.Style.DefaultTaskSettings.IntervalDatePosition;
            task.TaskDurationPosition = Document.Style.DefaultTaskSettings.DurationPosition;
            task.TaskDatePosition = Document.Style.DefaultTaskSettings.IntervalDatePosition;
            task.CustomSettings.ShapeHeight = Document.Style.DefaultTaskSettings.ShapeHeight;
            task.CustomSettings.TasksSpacing = Document.Style.DefaultTaskSettings.TasksSpacing;
            // Both connector settings go through ObjectCopier.DeepClone instead of taking the
            // style's instance.
            task.CustomSettings.VerticalConnectorSettings = ObjectCopier.DeepClone<ConnectorSettings>(Document.Style.DefaultTaskSettings.VerticalConnectorSettings);
            task.CustomSettings.HorizontalConnectorSettings = ObjectCopier.DeepClone<ConnectorSettings>(Document.Style.DefaultTaskSettings.HorizontalConnectorSettings);
            task.CustomSettings.PercentageCompletedPosition = Document.Style.DefaultTaskSettings.PercentageCompletedPosition;
            return task;
        }

        /// <summary>
        /// A task that is not in the list is ignored. Unlike RemoveTaskAt, this does not renumber
        /// the remaining indexes.
        /// </summary>
        public void RemoveTask(Task task) {
            if (Document.Tasks.Contains(task)) {
                Document.Tasks.Remove(task);
            }
        }

        /// <summary>
        /// Renumbers the tasks 1-based by list position. For example, after the second of three
        /// tasks is removed, the remaining two become 1 and 2.
        /// </summary>
        private void RebuildTaskIndexes() {
            for (int i = 0; i < Document.Tasks.Count; i++) {
                Document.Tasks[i].Index = i + 1;
            }
        }

        public void RemoveTaskAt(int index) {
            Document.Tasks.RemoveAt(index);
            RebuildTaskIndexes();
        }

        /// <summary>
        /// Untitled entries are stripped before ApplyStyle, so the style applies only to what
        /// remains.
        /// </summary>
        public void SetDefaultDocumentSettings() {
            CleanupEmptyEntities();
            Document.ApplyStyle();
        }

        private void CleanupEmptyEntities() {
            if (Document != null) {
                CleanupEmptyTasks();
                RemoveEmptyMilestone();
            }
        }

        private void RemoveEmptyMilestone() {
            // A null or empty title counts as empty, but a whitespace-only title is kept. The
            // matches are copied to an array first so the collection is not modified while the
            // query is still enumerating it.
            Milestone[] emptyMilestones = Document.Milestones.Where(m => string.IsNullOrEmpty(m.Title)).ToArray();
            foreach (var emptyMilestone in emptyMilestones) {
                Document.Milestones.Remove(emptyMilestone);
            }
        }

        private void CleanupEmptyTasks() {
            Task[] emptyTasks = Document.Tasks.Where(t => string.IsNullOrEmpty(t.Title)).ToArray();
            foreach (var emptyTask in emptyTasks) {
                Document.Tasks.Remove(emptyTask);
            }
        }

        /// <summary>
        /// Returns without changes when the type is the same. Otherwise it first adjusts milestone
        /// title offsets while the old type is still set. Any milestone style or task shape that
        /// still equals the old type's default then gets the new type's default, and customised
        /// ones stay as they are.
        /// </summary>
        public void ChangeTimelineType(TimeLineType timeLineType, bool isPlusEdition) {
            var oldStyleBuilder = StyleBuilderFactory.Create(Document.TimeLineType, isPlusEdition);
            var newStyleBuilder = StyleBuilderFactory.Create(timeLineType, isPlusEdition);
            if (Document.TimeLineType == timeLineType) return;
            ProcessMilestoneBelowTimeband(timeLineType);
            foreach (var milestone in Document.Milestones) {
                if (oldStyleBuilder.DefaultMilestoneShape == milestone.Style) {
                    milestone.Style = newStyleBuilder.DefaultMilestoneShape;
                }
            }
            foreach (var task in Document.Tasks) {
                if (oldStyleBuilder.DefaultTaskShape == task.Shape) {
                    task.Shape = newStyleBuilder.DefaultTaskShape;
                }
            }
        }

        /// <summary>
        /// Moving to Linear lowers TitleTop by 20 on milestones below the timeband, and moving from
        /// Linear to another listed type raises it by 20. Moves between non-linear types change
        /// nothing. For example, TitleTop 50 becomes 70 going Linear to Monthly and returns to 50
        /// going back. Null TitleTop values are skipped, and an unlisted type throws
        /// ArgumentException.
        /// </summary>
        private void ProcessMilestoneBelowTimeband(TimeLineType timeLineType) {
            switch (timeLineType) {
                case TimeLineType.Weekly:
                    if (Document.TimeLineType == TimeLineType.Linear) {
                        foreach (var mln in Document.Milestones) {
                            if (mln.BelowTimeband) {
                                if (mln.TitleTop != null) mln.TitleTop += 20;
                            }
                        }
                    }
                    break;
                case TimeLineType.Monthly:
                    if (Document.TimeLineType == TimeLineType.Linear) {
                        foreach (var mln in Document.Milestones) {
                            if (mln.BelowTimeband) {
                                if (mln.TitleTop != null) mln.TitleTop += 20;
                            }
                        }
                    }
                    break;
                case TimeLineType.Quarterly:
                    if (Document.TimeLineType == TimeLineType.Linear) {
                        foreach (var mln in Document.Milestones) {
                            if (mln.BelowTimeband) {
                                if (mln.TitleTop != null) mln.TitleTop += 20;
                            }
                        }
                    }
                    break;
                case TimeLineType.Linear:
                    foreach (var mln in Document.Milestones) {
                        if (mln.BelowTimeband) {
                            if (mln.TitleTop != null) mln.TitleTop -= 20;
                        }
                    }
                    break;
                case TimeLineType.SemiYearly:
                    if (Document.TimeLineType == TimeLineType.Linear) {
                        foreach (var mln in Document.Milestones) {
                            if (mln.BelowTimeband) {
                                if (mln.TitleTop != null) mln.TitleTop += 20;
                            }
                        }
                    }
                    break;
                case TimeLineType.Yearly:
                    if (Document.TimeLineType == TimeLineType.Linear) {
                        foreach (var mln in Document.Milestones) {
                            if (mln.BelowTimeband) {
                                if (mln.TitleTop != null) mln.TitleTop += 20;
                            }
                        }
                    }
                    break;
                default:
                    throw new ArgumentException("timelineType");

            }
        }

        public void Dispose() {
            Dispose(true);
        }

        ~BrabetroDocumentBuilder() {
            Dispose(false);
        }
        /// <summary>
        /// The Dispose path detaches the handler, while the finalizer path only drops the Document
        /// reference. _disposed turns later calls into no-ops.
        /// </summary>
        private void Dispose(bool disposing) {
            if (!_disposed) {
                if (disposing) {
                    if (Document != null) {
                        Document.PropertyChanged -= Document_PropertyChanged;
                    }
                }
                Document = null;
            }
            _disposed = true;
        }
    }
}

/*
 * Holds a timeline document: lists of milestones and tasks, a BrabetroStyle whose default
 * milestone and task settings act as templates, the timeline type and the timeband's vertical
 * position. Create builds a document from a style builder and theme values. ApplyStyle later turns
 * items still marked new into items that carry the current defaults. ChangeTimelineType,
 * ResetChanges and ApplyNewStyle first rewrite the style defaults and then push them onto the
 * tasks through ApplyPositionChangesForTaskElements, which keeps style and items in step. Many
 * small Update methods edit one milestone or task found by InternalId, and further methods derive
 * the timeline's date range and compare the stored format version.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

using DataObjects;
using DataObjects.Model;

using log4net;

using MelneRia;

using LanlaRo.Mapping;
using LanlaRo.Styles;

namespace LanlaRo
{
	/// <summary>
	/// Equality, hashing and the == operators look only at the milestone list, style, task list,
	/// timeline type, edition and version string. Rendering options, culture, timeband position and
	/// the rendering map take no part in them.
	/// </summary>
	[Serializable]
	public class OtlDocument : ObservableObject, IEquatable<OtlDocument>
	{
		/// <summary>
		/// One logger shared by all instances and named after the declaring type; the id-based
		/// Update methods write to it when an id is not found instead of throwing.
		/// </summary>
		public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Initialized inline, so RenderingOptions is not null on a new instance; Create sets its
		/// overlap-handling and long-title flags right after construction.
		/// </summary>
		private RenderingOptions _renderingOptions = new RenderingOptions();
		/// <summary>
		/// Left at the enum's default value until Edition is set; IsPlusEdition compares it against
		/// Plus only.
		/// </summary>
		private BrabetroEdition _edition;
		private List<Milestone> _milestones;
		private BrabetroStyle _style;
		private List<Task> _tasks;
		private TimeLineType _timeLineType;
		private string _version;
		/// <summary>
		/// Static and shared by every instance: the constructor stamps it into _version of each new
		/// document, and IsNewerVersionFormat and IsOlderVersionFormat compare a loaded document's
		/// version against it.
		/// </summary>
		private static string _masterVersion = "2.3.0.0";
		private TimebandVerticalPosition _timebandVerticalPosition;
		/// <summary>
		/// Not initialized here, and its property setter skips SetObservableProperty, so it stays
		/// null until something assigns it.
		/// </summary>
		private OtlDocumentMap _renderingMap;
		/// <summary>
		/// Null on a fresh instance; Create fills it from the current culture, and the CultureInfo
		/// getter cannot build a culture before it is set.
		/// </summary>
		private string _cultureInfoName;
		private string _originalAssemblyVersion;


		/// <summary>
		/// Defaults to true and is exposed through a property marked IgnoreDataMember, unlike most
		/// other state here.
		/// </summary>
		private bool _autoAdjustOverlappingMilestones = true;

		/// <summary>
		/// Starts as a Thick timeline with empty lists, a new style and timeband position, and the
		/// current master version. Create then overwrites the type, edition, culture and style.
		/// </summary>
		public OtlDocument()
		{
			_timeLineType = TimeLineType.Thick;
			_milestones = new List<Milestone>();
			_tasks = new List<Task>();
			_style = new BrabetroStyle();
			_timebandVerticalPosition = new TimebandVerticalPosition();
			_version = _masterVersion;
		}

		[IgnoreDataMember]
		public bool AutoAdjustOverlappingMilestones
		{
			get
			{
				return _autoAdjustOverlappingMilestones;
			}
			set
			{
				_autoAdjustOverlappingMilestones = value;
			}
		}

		public RenderingOptions RenderingOptions
		{
			get
			{
				return _renderingOptions;
			}
			set
			{
				SetObservableProperty(ref _renderingOptions, value, () => RenderingOptions);
			}
		}

		public OtlDocumentMap RenderingMap
		{
			get
			{
				return _renderingMap;
			}
			set
			{
				_renderingMap = value;
			}
		}

		public BrabetroEdition Edition 
		{ 
			get{ return _edition; }
			set
			{
				SetObservableProperty(ref _edition, value, () => Edition);
			} 
		}
		/// <summary>
		/// Derived from _edition alone. ApplySettingsSpecificToCurrentTimelineType and ApplyStyle
		/// read it, while several other methods take an isPlusEdition argument instead.
		/// </summary>
		public bool IsPlusEdition { get { return _edition == BrabetroEdition.Plus; }  }

		public string CultureInfoName
		{
			get { return _cultureInfoName; }
			set { SetObservableProperty(ref _cultureInfoName, value, () => CultureInfoName); }
		}

		/// <summary>
		/// Built anew on every read from _cultureInfoName, so reading it while the name is still
		/// null throws ArgumentNullException. The setter stores only the Name and skips
		/// SetObservableProperty, unlike CultureInfoName's own setter; assigning null throws
		/// NullReferenceException.
		/// </summary>
		[IgnoreDataMember]
		public CultureInfo CultureInfo
		{
			get { return new CultureInfo(_cultureInfoName); }
			set { _cultureInfoName = value.Name; }
		}

		public string Version 
		{ 
			get { return _version; }
			set
			{
				SetObservableProperty(ref _version, value, () => Version);
			}
		}

		public string OriginalAssemblyVersion
		{
			get { return _originalAssemblyVersion; }
			set { SetObservableProperty(ref _originalAssemblyVersion, value, () => OriginalAssemblyVersion); }
		}

		/// <summary>
		/// Exposes the static _masterVersion, shared by every instance.
		/// </summary>
		[IgnoreDataMember]
		public string MasterVersion { get { return _masterVersion; } }


		/// <summary>
		/// The setter is protected, so outside code changes contents through ReloadMilestones or
		/// the Update methods. UpdateMilestone(Milestone) replaces the list instance, while
		/// ReloadMilestones keeps the instance and swaps its contents.
		/// </summary>
		public List<Milestone> Milestones
		{ 
			get { return _milestones; }
			protected set
			{
				SetObservableProperty(ref _milestones, value, () => Milestones);
			}
		}
		/// <summary>
		/// Builds a new filtered list on every read, so callers that use it several times in a row,
		/// like the Has... checks below, filter the whole list again each time.
		/// </summary>
		[IgnoreDataMember]
		public List<Milestone> VisibleMilestones
		{
			get { return Milestones.Where(i => i.IsVisible).ToList(); }
		}

		public TimeLineType TimeLineType
		{ 
			get { return _timeLineType; }
			set
			{
				SetObservableProperty(ref _timeLineType, value, () => TimeLineType);
			}
		}

		public List<Task> Tasks
		{ 
			get { return _tasks; }
			protected set
			{
				SetObservableProperty(ref _tasks, value, () => Tasks);
			}
		}

		/// <summary>
		/// Same per-read filtering as VisibleMilestones, applied to Tasks; hidden tasks never
		/// appear in it.
		/// </summary>
		[IgnoreDataMember]
		public List<Task> VisibleTasks
		{
			get { return Tasks.Where(i => i.IsVisible).ToList(); }
		}

		public BrabetroStyle Style { 
			get { return _style; }
			set
			{
				SetObservableProperty(ref _style, value, () => Style);
			}
		}

		public TimebandVerticalPosition TimebandVerticalPosition
		{
			get { return _timebandVerticalPosition; }
			set { SetObservableProperty(ref _timebandVerticalPosition, value, () => TimebandVerticalPosition); }
		}

		/// <summary>
		/// Returns false when no milestone is visible; otherwise true if any visible milestone has
		/// the Flag style. Hidden flag milestones never count.
		/// </summary>
		public bool HasFlagMilestones()
		{
			if (this.VisibleMilestones.Count > 0)
				return this.VisibleMilestones.Any(i => i.Style == MilestoneStyle.Flag);

			return false;
		}

		/// <summary>
		/// True when at least one visible milestone has BelowTimeband false; false when no
		/// milestone is visible.
		/// </summary>
		public bool HasMilestonesAboveTimeband()
		{
			if (this.VisibleMilestones.Count > 0)
				return this.VisibleMilestones.Any(i => !i.BelowTimeband);

			return false;
		}

		/// <summary>
		/// Mirror of HasMilestonesAboveTimeband: true when a visible milestone has BelowTimeband
		/// set.
		/// </summary>
		public bool HasMilestonesBelowTimeband()
		{
			if (this.VisibleMilestones.Count > 0)
				return this.VisibleMilestones.Any(i => i.BelowTimeband);

			return false;
		}

		/// <summary>
		/// Keeps the same list instance and swaps its contents, so code holding the Tasks reference
		/// sees the new tasks. The incoming order is kept; nothing is sorted.
		/// </summary>
		public void ReloadTasks(IEnumerable<Task> tasks)
		{
			this.Tasks.Clear();
			this.Tasks.AddRange(tasks);
		}

		/// <summary>
		/// Replaces the milestone contents. Incoming milestones whose side of the timeband changed
		/// and whose title top is custom are moved first, and retitled ones get their TitleWidth
		/// cleared. Every comparison joins old and new entries on InternalId, so incoming
		/// milestones with no old counterpart are taken unchanged. The adjustments edit the
		/// incoming objects, and they must run before Clear because they read the old entries.
		/// </summary>
		public void ReloadMilestones(List<Milestone> milestones)
		{
			// The band's height is taken as 20 when the timeline settings say thin and 30
			// otherwise. With a top of 100 and a thick band, timebandBottom is 130.
			float timebandTop = this.TimebandVerticalPosition.AbsolutePosition, timebandHeight = this.Style.TimelineSettings.IsThin ? 20f : 30f;
			float timebandBottom = timebandTop + timebandHeight;

			// Picks incoming milestones that were above the timeband and are now below it, and
			// only those with a custom title top.
			List<Milestone> movedBelowTimeband = (from i in this.Milestones
											   join j in milestones on i.InternalId equals j.InternalId
											   select new { i, j } into c
											   where c.i.BelowTimeband != c.j.BelowTimeband && c.j.BelowTimeband && c.j.TitleTopIsCustom
											   select c.j).ToList();
			// Example with top 100, bottom 130, TitleTop 60 and TitleHeight 20: the new TitleTop
			// is 130 + (100 - 60 + 20) = 190. The shape top moves the same way using ShapeHeight,
			// but only when it is set, so a null shape top stays null.
			movedBelowTimeband.ForEach(i => 
			{
				i.TitleTop = timebandBottom + (timebandTop - i.TitleTop + i.TitleHeight);
				if (i.ShapeTop != null)
					i.ShapeTop = timebandBottom + (timebandTop - i.ShapeTop + i.ShapeHeight);
			});

			// Picks incoming milestones that crossed back above the timeband, again only when the
			// title top is custom.
			List<Milestone> movedAboveTimeband = (from i in this.Milestones
												join j in milestones on i.InternalId equals j.InternalId
												select new { i, j } into c
												where c.i.BelowTimeband != c.j.BelowTimeband && c.j.AboveTimeband && c.j.TitleTopIsCustom
												select c.j).ToList();
			// The distance below the band is turned into a distance above it: with top 100, bottom
			// 130 and TitleTop 190, the new TitleTop is 100 - (190 - 130) = 40. No height is added
			// in this direction.
			movedAboveTimeband.ForEach(i =>
			{
				i.TitleTop = timebandTop - (i.TitleTop - timebandBottom);
				if (i.ShapeTop != null)
					i.ShapeTop = timebandTop - (i.ShapeTop - timebandBottom);
			});

			// Incoming milestones whose title differs from the stored one get TitleWidth reset to
			// null; the rest keep theirs.
			List<Milestone> retitledMilestones = (from i in Milestones
												join j in milestones on i.InternalId equals j.InternalId
												select new { i, j } into c
												where c.i.Title != c.j.Title
												select c.j).ToList();
			retitledMilestones.ForEach(i =>
			{
				i.TitleWidth = null;
			});

			// Clear and AddRange keep the list instance, so references held elsewhere see the new
			// milestones, in the order of the incoming list.
			this.Milestones.Clear();
			this.Milestones.AddRange(milestones);
		}

		/// <summary>
		/// Shapes with custom positions will remain the same, however their TitleTopIsCustom will be set to false
		/// </summary>
		public void MakeAllMilestonesFlags()
		{
			// Applies to every milestone, hidden ones included, and leaves TitleTop itself as it
			// was.
			foreach (var milestone in this.Milestones)
			{
				milestone.Style = MilestoneStyle.Flag;
				milestone.TitleTopIsCustom = false;
			}
		}

		/// <summary>
		/// Delegates to TimebandVerticalPosition; the conversion from relative to absolute position
		/// happens there.
		/// </summary>
		public void SetTimebandRelativePosition(float relativePos, float slideHeight)
		{
			this.TimebandVerticalPosition.SetRelativePosition(relativePos, slideHeight);
		}

		/// <summary>
		/// Rebuilds each milestone's settings from the style defaults, passing its flag state and
		/// color. It then drops the custom title width, the custom-title flag and the shape top,
		/// and sets the default date format. ResetChanges calls it after rebuilding the style, so
		/// it reads the new defaults.
		/// </summary>
		public void ResetMilestonesCustomSettings()
		{
			foreach (var milestone in Milestones)
			{
				milestone.CustomSettings = new MilestoneSettings(Style.DefaultMilestoneSettings, milestone.IsFlag, milestone.Color);
				milestone.TitleWidth = default(float?);
				milestone.TitleTopIsCustom = false;
				milestone.ShapeTop = default(float?);
				milestone.DateFormat = ObjectCopier.DeepClone(Style.DefaultMilestoneSettings.DateFormat);
			}
		}

		public void ResetTasksCustomSettings()
		{
			foreach (var task in Tasks)
			{
				// Shape height and tasks spacing are read before the settings object is replaced
				// and written back afterwards, so they survive the reset; everything else comes
				// from DefaultTaskSettings.
				float height = task.CustomSettings.ShapeHeight;
				int taskSpace = task.CustomSettings.TasksSpacing;
				task.CustomSettings = new TaskSettings(Style.DefaultTaskSettings);
				task.CustomSettings.TitleWidth = default(float?);
				task.DateFormat = ObjectCopier.DeepClone(Style.DefaultTaskSettings.DateFormat);
				task.CustomSettings.ShapeHeight = height;
				task.CustomSettings.TasksSpacing = taskSpace;
			}
		}

		/// <summary>
		/// Rebuilds the style from the builder for the current timeline type while keeping the
		/// user's default date formats, task shape height and spacing. These values are saved first
		/// because SetDefaultStyleForCurrentTimelineType replaces the whole Style object. They are
		/// then written into the new one.
		/// </summary>
		public void ResetChanges(string themeFontName, int[,] themeColors, bool isPlusEdition)
		{
			var bakMilDateFormat = ObjectCopier.DeepClone(this.Style.DefaultMilestoneSettings.DateFormat);
			var bakTasDateFormat = ObjectCopier.DeepClone(this.Style.DefaultTaskSettings.DateFormat);
			float tasksShapeHeight = this.Style.DefaultTaskSettings.ShapeHeight;
			int tasksSpace = this.Style.DefaultTaskSettings.TasksSpacing;
			TaskPercentageCompletedPosition perc = this.Style.DefaultTaskSettings.PercentageCompletedPosition;
			this.SetDefaultStyleForCurrentTimelineType(themeFontName, themeColors, isPlusEdition);
			this.Style.DefaultMilestoneSettings.DateFormat = bakMilDateFormat;
			this.Style.DefaultTaskSettings.DateFormat = bakTasDateFormat;
			this.Style.DefaultTaskSettings.ShapeHeight = tasksShapeHeight;
			this.Style.DefaultTaskSettings.TasksSpacing = tasksSpace;
			// The percentage position is not restored as it was. If it was shown at all, it goes
			// to the first slot left free by the new style's title, date and duration positions,
			// so it cannot collide with them. If it was None, the builder's value stays.
			if (perc != TaskPercentageCompletedPosition.None)
				this.Style.DefaultTaskSettings.PercentageCompletedPosition = TaskElementsPositionManager.GetFirstFreeSlot(this.Style.DefaultTaskSettings.IntervalTextPosition, this.Style.DefaultTaskSettings.IntervalDatePosition, this.Style.DefaultTaskSettings.DurationPosition, true);

			// PreviousAbsolutePosition is zeroed before the item resets. Those resets push the
			// rebuilt defaults onto every milestone and task, so they must run after the style
			// rebuild.
			this.TimebandVerticalPosition.PreviousAbsolutePosition = 0f;
			this.ResetMilestonesCustomSettings();
			this.ResetTasksCustomSettings();
		}

		/// <summary>
		/// Asking for the current type returns at once with nothing changed. Each case first
		/// converts the milestone styles and task shapes that belong to the old type, then the
		/// shapes shared by several types, so old-type shapes can pass through both steps.
		/// Afterwards the type is stored, its default settings are applied and pushed to all tasks.
		/// </summary>
		public void ChangeTimelineType(
			TimeLineType newTimelineType,
			string themeFont, int[,] themeColors, bool useEuropeanDateFormat, bool isPlusEdition,
			Color slideBackgroundColor)
		{
			if (newTimelineType == this.TimeLineType)
				return;

			switch (newTimelineType)
			{
				// To Thick
				case TimeLineType.Thick:
					// Every move away from Thin adds 20 to the TitleTop of below-band milestones
					// that have one, and the Thin case subtracts 20, so a round trip through Thin
					// restores the value.
					if (this.TimeLineType == TimeLineType.Thin)
					{
						this.Milestones.Where(i => i.BelowTimeband && i.TitleTop != null).ToList().ForEach(i => i.TitleTop += 20);
					}

					// Chevron is handled before the shared mapping below, so a chevron becomes
					// Leaf here and then Triangle in the next statement.
					if (this.TimeLineType == TimeLineType.Timeband)
					{
						this.Milestones.Where(i => i.Style == MilestoneStyle.Chevron).ToList().ForEach(i => i.Style = MilestoneStyle.Leaf);
					}

					this.Milestones.Where(i => i.Style == MilestoneStyle.Default || i.Style == MilestoneStyle.Leaf || i.Style == MilestoneStyle.Diamond || i.Style == MilestoneStyle.RoundedRectangle || i.Style == MilestoneStyle.Rectangle).ToList().ForEach(i => i.Style = MilestoneStyle.Triangle);


					// Coming from Callout, snipped rectangles become plain rectangles while their
					// thickness and spacing are left as they were, unlike the Alternating branch
					// below.
					if (this.TimeLineType == TimeLineType.Callout)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.SnipDiagonalCornerRectangle).ToList().ForEach(i => i.Shape = TaskShape.Rectangle);
					}

					if (this.TimeLineType == TimeLineType.Alternating)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.RoundDiagonalCornerRectangle).ToList().ForEach(i =>
						{
							i.Shape = TaskShape.Rectangle;
							i.SetTaskShapeThickness(TaskShapeThickness.Regular);
							i.SetTasksSpacing(TasksSpacing.Medium);
						});
					}

					// Runs whatever the previous type was: every Ellipse and RoundedRectangle task
					// ends as a Rectangle with Regular thickness and Medium spacing.
					this.Tasks.Where(i => i.Shape == TaskShape.Ellipse || i.Shape == TaskShape.RoundedRectangle).ToList().ForEach(i =>
					{
						i.Shape = TaskShape.Rectangle;
						i.SetTaskShapeThickness(TaskShapeThickness.Regular);
						i.SetTasksSpacing(TasksSpacing.Medium);
					});
					break;

				// To Callout
				case TimeLineType.Callout:
					if (this.TimeLineType == TimeLineType.Thin)
					{
						this.Milestones.Where(i => i.BelowTimeband && i.TitleTop != null).ToList().ForEach(i => i.TitleTop += 20);
					}
					if (this.TimeLineType == TimeLineType.Timeband)
					{
						// Coming from Timeband, a chevron becomes Rectangle. The shared mapping
						// below leaves Rectangle alone because it is already the Callout milestone
						// shape.
						this.Milestones.Where(i => i.Style == MilestoneStyle.Chevron).ToList().ForEach(i => i.Style = MilestoneStyle.Rectangle);
					}

					this.Milestones.Where(i => i.Style == MilestoneStyle.Default || i.Style == MilestoneStyle.Leaf || i.Style == MilestoneStyle.Diamond || i.Style == MilestoneStyle.RoundedRectangle).ToList().ForEach(i => i.Style = MilestoneStyle.Rectangle);


					if (this.TimeLineType == TimeLineType.Alternating)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.RoundDiagonalCornerRectangle).ToList().ForEach(i =>
						{
							i.Shape = TaskShape.SnipDiagonalCornerRectangle;
							i.SetTaskShapeThickness(TaskShapeThickness.Regular);
							i.SetTasksSpacing(TasksSpacing.Medium);
						});
					}

					// Plain Rectangle tasks are converted too, so after this case every Ellipse,
					// RoundedRectangle and Rectangle task is a snipped-corner rectangle with
					// Regular thickness and Medium spacing.
					this.Tasks.Where(i => i.Shape == TaskShape.Ellipse || i.Shape == TaskShape.RoundedRectangle || i.Shape == TaskShape.Rectangle).ToList().ForEach(i =>
						{
							i.Shape = TaskShape.SnipDiagonalCornerRectangle;
							i.SetTaskShapeThickness(TaskShapeThickness.Regular);
							i.SetTasksSpacing(TasksSpacing.Medium);
						});
					break;

				// To Alternating
				case TimeLineType.Alternating:
					if (this.TimeLineType == TimeLineType.Thin)
					{
						this.Milestones.Where(i => i.BelowTimeband && i.TitleTop != null).ToList().ForEach(i => i.TitleTop += 20);
					}
					if (this.TimeLineType == TimeLineType.Timeband)
					{
						this.Milestones.Where(i => i.Style == MilestoneStyle.Chevron).ToList().ForEach(i => i.Style = MilestoneStyle.Leaf);
					}

					// Default, Diamond, RoundedRectangle and Rectangle milestones become Leaf;
					// chevrons already turned into Leaf above stay Leaf.
					this.Milestones.Where(i => i.Style == MilestoneStyle.Default || i.Style == MilestoneStyle.Diamond || i.Style == MilestoneStyle.RoundedRectangle || i.Style == MilestoneStyle.Rectangle).ToList().ForEach(i => i.Style = MilestoneStyle.Leaf);


					if (this.TimeLineType == TimeLineType.Callout)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.SnipDiagonalCornerRectangle).ToList().ForEach(i =>
						{
							i.Shape = TaskShape.RoundDiagonalCornerRectangle;
							i.SetTaskShapeThickness(TaskShapeThickness.Regular);
							i.SetTasksSpacing(TasksSpacing.Medium);
						});
					}

					this.Tasks.Where(i => i.Shape == TaskShape.Ellipse || i.Shape == TaskShape.RoundedRectangle || i.Shape == TaskShape.Rectangle).ToList().ForEach(i => 
					{
						i.Shape = TaskShape.RoundDiagonalCornerRectangle;
						i.SetTaskShapeThickness(TaskShapeThickness.Regular);
						i.SetTasksSpacing(TasksSpacing.Medium);
					});
					break;

				// To Thin
				case TimeLineType.Thin:
					// Runs for every source type and reverses the +20 applied when a timeline
					// leaves Thin.
					this.Milestones.Where(i => i.BelowTimeband && i.TitleTop != null).ToList().ForEach(i => i.TitleTop -= 20);

					if (this.TimeLineType == TimeLineType.Timeband)
					{
						// Moving to Thin turns chevrons and the shared shapes into flags and
						// clears TitleTopIsCustom on each milestone converted this way.
						this.Milestones.Where(i => i.Style == MilestoneStyle.Chevron).ToList().ForEach(i =>
						{
							i.Style = MilestoneStyle.Flag; 
							i.TitleTopIsCustom = false;
						});
					}

					this.Milestones.Where(i => i.Style == MilestoneStyle.Default || i.Style == MilestoneStyle.Leaf || i.Style == MilestoneStyle.Diamond || i.Style == MilestoneStyle.RoundedRectangle || i.Style == MilestoneStyle.Rectangle).ToList().ForEach(i =>
					{
						i.Style = MilestoneStyle.Flag;
						i.TitleTopIsCustom = false;
					});


					if (this.TimeLineType == TimeLineType.Callout)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.SnipDiagonalCornerRectangle).ToList().ForEach(i => i.Shape = TaskShape.RoundedRectangle);
					}

					if (this.TimeLineType == TimeLineType.Alternating)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.RoundDiagonalCornerRectangle).ToList().ForEach(i => i.Shape = TaskShape.RoundedRectangle);
					}

					this.Tasks.Where(i => i.Shape == TaskShape.Ellipse || i.Shape == TaskShape.Rectangle).ToList().ForEach(i => i.Shape = TaskShape.RoundedRectangle);
					// Every task, not only the remapped ones, gets Medium spacing and a thickness
					// that depends on edition: Thin for Plus, Regular otherwise.
					this.Tasks.ForEach(i => 
					{
						i.SetTaskShapeThickness(isPlusEdition ? TaskShapeThickness.Thin : TaskShapeThickness.Regular);
						i.SetTasksSpacing(TasksSpacing.Medium);
					});
					break;

				// To Timeband
				case TimeLineType.Timeband:
					if (this.TimeLineType == TimeLineType.Thin)
					{
						this.Milestones.Where(i => i.BelowTimeband && i.TitleTop != null).ToList().ForEach(i => i.TitleTop += 20);
					}

					// Default, Leaf, Diamond, RoundedRectangle and Rectangle milestones become
					// Chevron; there is no chevron branch here because Timeband is the type that
					// uses chevrons.
					this.Milestones.Where(i => i.Style == MilestoneStyle.Default || i.Style == MilestoneStyle.Leaf || i.Style == MilestoneStyle.Diamond || i.Style == MilestoneStyle.RoundedRectangle || i.Style == MilestoneStyle.Rectangle).ToList().ForEach(i => i.Style = MilestoneStyle.Chevron);


					if (this.TimeLineType == TimeLineType.Callout)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.SnipDiagonalCornerRectangle).ToList().ForEach(i => i.Shape = TaskShape.Rectangle);
					}

					if (this.TimeLineType == TimeLineType.Alternating)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.RoundDiagonalCornerRectangle).ToList().ForEach(i => 
						{
							i.Shape = TaskShape.Rectangle;
							// Tasks coming to Timeband get Thick shapes, unlike the Regular
							// thickness used by the other targets.
							i.SetTaskShapeThickness(TaskShapeThickness.Thick);
							i.SetTasksSpacing(TasksSpacing.Medium);
						});
					}

					this.Tasks.Where(i => i.Shape == TaskShape.Ellipse || i.Shape == TaskShape.RoundedRectangle).ToList().ForEach(i => 
					{
						i.Shape = TaskShape.Rectangle;
						i.SetTaskShapeThickness(TaskShapeThickness.Thick);
						i.SetTasksSpacing(TasksSpacing.Medium);
					});
					break;

				// To Flag
				case TimeLineType.Flag:
					if (this.TimeLineType == TimeLineType.Thin)
					{
						this.Milestones.Where(i => i.BelowTimeband && i.TitleTop != null).ToList().ForEach(i => i.TitleTop += 20);
					}

					if (this.TimeLineType == TimeLineType.Timeband)
					{
						this.Milestones.Where(i => i.Style == MilestoneStyle.Chevron).ToList().ForEach(i => i.Style = MilestoneStyle.Triangle);
					}

					// Default, Leaf, Diamond and Rectangle milestones become Triangle, the same
					// shape the chevron branch above produces.
					this.Milestones.Where(i => i.Style == MilestoneStyle.Default || i.Style == MilestoneStyle.Leaf || i.Style == MilestoneStyle.Diamond || i.Style == MilestoneStyle.Rectangle).ToList().ForEach(i => i.Style = MilestoneStyle.Triangle);


					if (this.TimeLineType == TimeLineType.Callout)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.SnipDiagonalCornerRectangle).ToList().ForEach(i => i.Shape = TaskShape.Ellipse);
					}

					if (this.TimeLineType == TimeLineType.Alternating)
					{
						this.Tasks.Where(i => i.Shape == TaskShape.RoundDiagonalCornerRectangle).ToList().ForEach(i => 
						{
							i.Shape = TaskShape.Ellipse;
							i.SetTaskShapeThickness(TaskShapeThickness.Regular);
							i.SetTasksSpacing(TasksSpacing.Medium);
						});
					}

					// Default, RoundedRectangle and snipped-corner tasks become ellipses with
					// Regular thickness and Medium spacing.
					this.Tasks.Where(i => i.Shape == TaskShape.Default || i.Shape == TaskShape.RoundedRectangle || i.Shape == TaskShape.SnipDiagonalCornerRectangle || i.Shape == TaskShape.SnipDiagonalCornerRectangle).ToList().ForEach(i => 
					{
						i.Shape = TaskShape.Ellipse;
						i.SetTaskShapeThickness(TaskShapeThickness.Regular);
						i.SetTasksSpacing(TasksSpacing.Medium);
					});
					break;
				default:
					// Reached for TimeLineType.Default or any other value. No remapping has run
					// for such a value, so the document is left unchanged when this throws.
					throw new ArgumentException("timelineType");
			}

			// The type must be stored before ApplySettingsSpecificToCurrentTimelineType because
			// that method switches on _timeLineType. The title position is captured before that
			// call so the connector correction can see whether the new type moved the title onto
			// or off the horizontal connector.
			this.TimeLineType = newTimelineType;
			IntervalTextPosition previousPosition_Text = this.Style.DefaultTaskSettings.IntervalTextPosition;
			ApplySettingsSpecificToCurrentTimelineType();
			CorrectHorizontalConnectors_WhenTaskTitleChanged(this.Style.DefaultTaskSettings, previousPosition_Text);
			// Pushes the new default positions onto each task whose positions differ, computing
			// smart colors in Plus edition.
			ApplyPositionChangesForTaskElements(this.Style.DefaultTaskSettings, slideBackgroundColor, isPlusEdition);

			// Runs after the position push, so any horizontal connector set there is replaced
			// again: every task ends with the default vertical and horizontal connector settings.
			foreach (Task task in Tasks)
			{
				task.CustomSettings.VerticalConnectorSettings = ObjectCopier.DeepClone(Style.DefaultTaskSettings.VerticalConnectorSettings);
				task.CustomSettings.HorizontalConnectorSettings = ObjectCopier.DeepClone(Style.DefaultTaskSettings.HorizontalConnectorSettings);
			}
		}

		/// <summary>
		/// Call this method after a task title is changed. The method will check if the new position of the task title is deffered
		/// from the old position. If new position is forced to be on an horizontal connector then the horizontal connector is enabled.
		/// Otherwise if the old position was using the horizontal connector but it is no longer needed, the horizontal connector will 
		/// be disabled
		/// </summary>
		public static void CorrectHorizontalConnectors_WhenTaskTitleChanged(DefaultTaskSettings settings, IntervalTextPosition initialIntervalTextPosition)
		{
			// Nothing happens when the position is unchanged. Example: Inside to
			// Horizontal_connector turns the connector on with the thin weight.
			// Horizontal_connector to Inside hides it with the invisible weight. Inside to
			// Timeline_scale touches nothing.
			if (settings.IntervalTextPosition != initialIntervalTextPosition)
			{
				if (settings.IntervalTextPosition == IntervalTextPosition.Horizontal_connector)
				{
					// The boolean flag, the connector's own IsVisible and its line weight are kept
					// in agreement; the early return skips the disabling branch.
					settings.IsHorizontalConnectorVisible = true;
					settings.HorizontalConnectorSettings.IsVisible = true;
					settings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
					return;
				}
				else if (initialIntervalTextPosition == IntervalTextPosition.Horizontal_connector)
				{
					settings.IsHorizontalConnectorVisible = false;
					settings.HorizontalConnectorSettings.IsVisible = false;
					settings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
				}
			}
		}

        /// <summary>
        /// Writes the timeline settings and default task settings that go with a timeline type,
        /// switching on _timeLineType, so ChangeTimelineType must store the new type first. Only
        /// Style.DefaultTaskSettings, TimelineSettings and the timeband quick position change here.
        /// Tasks pick up the result later through ApplyPositionChangesForTaskElements.
        /// </summary>
        private void ApplySettingsSpecificToCurrentTimelineType()
        {
            
            // Set before the switch, so it happens for every type, even Default, which then
            // throws.
            this.Style.DefaultMilestoneSettings.FlagConnectorSettings.Color = Color.FromArgb(79, 129, 189);
            
            switch (this._timeLineType)
			{
				case TimeLineType.Default: throw new InvalidOperationException("Timeline type is not set");
				#region Common Thick
				case TimeLineType.Thick:
				    Style.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thin;
					Style.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Below;
					// Caps are hidden when the timeline spans more than 1095 days, otherwise only
					// the start cap shows. The span comes from GetTimelineTimeSpan, so on an
					// automatic scale it depends on the visible items' dates.
					Style.TimelineSettings.CapsPosition = GetTimelineTimeSpan().TotalDays > 1095d ? CapsPosition.ShowNone : CapsPosition.ShowStart;
					Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Horizontal_connector;
					Style.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Regular);
					Style.DefaultTaskSettings.IsVerticalConnectorVisible = false;
					Style.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = false;
					Style.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
					Style.DefaultTaskSettings.IsHorizontalConnectorVisible = true;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = true;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
					Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Bottom_of_interval;
					// Duration cannot sit to the Right on Thick, so it moves Below. Percentage
					// then leaves Right, or leaves Below when duration sits Below: it goes Above,
					// or Below if duration is Above. Example: duration Right and percentage Below
					// end as duration Below and percentage Above.
					if (Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Right)
					{
						Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Below;
					}
					if (Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Right ||
						(Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Below && Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Below))
					{
						if (Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.Above)
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Above;
						}
						else
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Below;
						}
					}
					// Thick places tasks below the band, centers the band vertically and turns off
					// rounding, 3D and the thin band.
					Style.DefaultTaskSettings.TasksBelowTimeband = true;
					this.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.YCenter;
					Style.TimelineSettings.TimebandIsRounded = false;
					Style.TimelineSettings.Has3DEffect = false;
					Style.TimelineSettings.IsThin = false;
					break;
				#endregion
				#region Common Thin
				case TimeLineType.Thin:
				    Style.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
					Style.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Hide;
					// Thin shows both caps when the span is 1095 days or less, and hides the today
					// marker.
					Style.TimelineSettings.CapsPosition = GetTimelineTimeSpan().TotalDays > 1095d ? CapsPosition.ShowNone : CapsPosition.ShowBoth;
					Style.DefaultTaskSettings.SetTaskShapeThickness(IsPlusEdition ? TaskShapeThickness.Thin : TaskShapeThickness.Regular);
					Style.DefaultTaskSettings.IsVerticalConnectorVisible = true;
					Style.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = true;
					Style.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
					Style.DefaultTaskSettings.IsHorizontalConnectorVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
					Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Timeline_scale;
					Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Top_of_interval;
					// Duration at Left or Right moves Below, and a percentage at Left or Right is
					// moved, with the same Above/Below swap as Thick resolving a collision with
					// duration.
					if (Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Right || Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Left)
					{
						Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Below;
					}
					if (Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Right || Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Left ||
						(Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Below && Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Below))
					{
						if (Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.Above)
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Above;
						}
						else
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Below;
						}
					}
					// Thin puts tasks above a band placed at the top, rounded and marked thin; the
					// thin flag also sets the 20-unit band height used in ReloadMilestones.
					Style.DefaultTaskSettings.TasksAboveTimeband = true;
					this.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.Top;
					Style.TimelineSettings.TimebandIsRounded = true;
					Style.TimelineSettings.Has3DEffect = false;
					Style.TimelineSettings.IsThin = true;
					break;
				#endregion
				#region Common Alternating
				case TimeLineType.Alternating:
				    Style.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
					Style.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Hide;
					Style.TimelineSettings.CapsPosition = GetTimelineTimeSpan().TotalDays > 1095d ? CapsPosition.ShowNone : CapsPosition.ShowStart;
					Style.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Regular);
					Style.DefaultTaskSettings.IsVerticalConnectorVisible = true;
					Style.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = true;
					Style.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
					Style.DefaultTaskSettings.IsHorizontalConnectorVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
					Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Inside;
					Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Beneath_the_interval;
					// Duration is always forced Above on Alternating, so a percentage that was
					// Above collides and moves Below, as do Inside, Left and Right.
					Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Above;
					if (Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside ||
						Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Left ||
						Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Right ||
						(Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Above &&
						Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Above))
					{
						Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Below;
					}
					Style.DefaultTaskSettings.TasksAboveTimeband = false;
					this.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.Bottom;
					Style.TimelineSettings.TimebandIsRounded = true;
					Style.TimelineSettings.Has3DEffect = false;
					Style.TimelineSettings.IsThin = false;
					break;
				#endregion
				#region Common Callout
				case TimeLineType.Callout:
				    Style.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
					Style.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Below;
					Style.TimelineSettings.CapsPosition = GetTimelineTimeSpan().TotalDays > 1095d ? CapsPosition.ShowNone : CapsPosition.ShowStart;
					// Callout sets TasksAboveTimeband true here and TasksBelowTimeband false
					// further down.
					Style.DefaultTaskSettings.TasksAboveTimeband = true;
					Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Horizontal_connector;
					Style.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Regular);
					Style.DefaultTaskSettings.IsVerticalConnectorVisible = false;
					Style.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = false;
					Style.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
					Style.DefaultTaskSettings.IsHorizontalConnectorVisible = true;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = true;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
					Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Bottom_of_interval;
					// Duration always goes Inside on Callout, so a percentage at Inside or Right
					// is moved Below; Left and Above are kept.
					Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Inside;
					if (Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside ||
						Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Right)
					{
						Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Below;
					}
					Style.DefaultTaskSettings.TasksBelowTimeband = false;
					this.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.Top;
					Style.TimelineSettings.TimebandIsRounded = false;
					Style.TimelineSettings.Has3DEffect = false;
					Style.TimelineSettings.IsThin = false;
					break;
				#endregion
				#region Common Timeband
				// Timeband tasks get Thick shapes and a 3D band. Duration at Right or Inside moves
				// Below, and percentage then resolves as in Thick, with Inside added to its list.
				case TimeLineType.Timeband: Style.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
					Style.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Below;
					Style.TimelineSettings.CapsPosition = GetTimelineTimeSpan().TotalDays > 1095d ? CapsPosition.ShowNone : CapsPosition.ShowStart;
					Style.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Thick);
					Style.DefaultTaskSettings.IsVerticalConnectorVisible = true;
					Style.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = true;
					Style.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.ThinConnectorThickness;
					Style.DefaultTaskSettings.IsHorizontalConnectorVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
					Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Inside;
					Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Bottom_of_interval;
					if (Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Right || Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Inside)
					{
						Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Below;
					}
					if (Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside || Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Right ||
						(Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Below && Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Below))
					{
						if (Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.Above)
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Above;
						}
						else
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Below;
						}
					}
					Style.TimelineSettings.Has3DEffect = true;
					Style.DefaultTaskSettings.TasksAboveTimeband = true;
					this.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.Top;
					Style.TimelineSettings.TimebandIsRounded = false;
					Style.TimelineSettings.IsThin = false;
					break;
				#endregion
				#region Common Flag
				case TimeLineType.Flag:
					Style.TimelineSettings.ElapsedTimeStyle = ElapsedTimeStyle.Thick;
					Style.TimelineSettings.TodayMarkerPosition = TodayMarkerPosition.Below;
					Style.TimelineSettings.CapsPosition = GetTimelineTimeSpan().TotalDays > 1095d ? CapsPosition.ShowNone : CapsPosition.ShowStart;
					Style.DefaultTaskSettings.SetTaskShapeThickness(TaskShapeThickness.Regular);
					Style.DefaultTaskSettings.IsVerticalConnectorVisible = false;
					Style.DefaultTaskSettings.VerticalConnectorSettings.IsVisible = false;
					Style.DefaultTaskSettings.VerticalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
					Style.DefaultTaskSettings.IsHorizontalConnectorVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.IsVisible = false;
					Style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = ConnectorSettings.InvisibleConnectorThickness;
					Style.DefaultTaskSettings.IntervalTextPosition = IntervalTextPosition.Inside;
					Style.DefaultTaskSettings.IntervalDatePosition = IntervalDatePosition.Beneath_the_interval;
					// Flag keeps duration only Above or Below: Inside, Left and Right become
					// Below, and percentage follows the usual Above/Below swap.
					if (Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Inside || Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Left || Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Right)
					{
						Style.DefaultTaskSettings.DurationPosition = TaskDurationPosition.Below;
					}
					if (Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside || Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Right ||
						Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Left ||
						(Style.DefaultTaskSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Below && Style.DefaultTaskSettings.DurationPosition == TaskDurationPosition.Below))
					{
						if (Style.DefaultTaskSettings.DurationPosition != TaskDurationPosition.Above)
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Above;
						}
						else
						{
							Style.DefaultTaskSettings.PercentageCompletedPosition = TaskPercentageCompletedPosition.Below;
						}
					}
					Style.DefaultTaskSettings.TasksAboveTimeband = false;
					this.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.Bottom;
					Style.TimelineSettings.TimebandIsRounded = true;
					Style.TimelineSettings.Has3DEffect = false;
					Style.TimelineSettings.IsThin = false;
					break;
					#endregion
				// Any value outside the listed cases throws ArgumentOutOfRangeException after the
				// flag connector color has already been set.
				default: throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Toggles the 3D flag on the timeline settings; milestones and tasks are not touched.
		/// </summary>
		public void Switch3DEffect()
		{
			var has3DEffect = Style.TimelineSettings.Has3DEffect;
			Style.TimelineSettings.Has3DEffect = !has3DEffect;
		}

		/// <summary>
		/// Flips the default date visibility and writes the new value to every milestone's
		/// ShowDate, replacing per-milestone choices.
		/// </summary>
		public void SwitchMilestoneShowDate()
		{
			var showDate = Style.DefaultMilestoneSettings.IsDateVisible;
			var newSetting = !showDate;
			Style.DefaultMilestoneSettings.IsDateVisible = newSetting;

			Milestones.ForEach(i => i.ShowDate = newSetting);
		}

		/// <summary>
		/// Hiding calls HideDate on the defaults and sets every task's date position to None
		/// directly. Showing picks the first slot not used by title, duration and percentage.
		/// ApplyPositionChangesForTaskElements then moves each task's date there and, in Plus
		/// edition, computes smart colors.
		/// </summary>
		public void SwitchTaskShowDate(Color slideBackgroundColor, bool isPlusEdition)
		{
			var showDate = Style.DefaultTaskSettings.IsDateVisible;

			if (showDate == true)
			{
				Style.DefaultTaskSettings.HideDate();
				Tasks.ForEach(i => i.TaskDatePosition = IntervalDatePosition.None);
			}
			else
			{
				Style.DefaultTaskSettings.IntervalDatePosition = TaskElementsPositionManager.GetFirstFreeSlot(Style.DefaultTaskSettings.IntervalTextPosition, Style.DefaultTaskSettings.DurationPosition, Style.DefaultTaskSettings.PercentageCompletedPosition, true);
				ApplyPositionChangesForTaskElements(Style.DefaultTaskSettings, slideBackgroundColor, isPlusEdition);
			}
		}

		public bool IsNewerVersionFormat()
		{
			Version masterISO = new Version(_masterVersion);
			Version currISO = new Version(_version);
			return currISO > masterISO;
		}

		public bool IsOlderThen_2_1_VersionFormat()
		{
			Version _2_1_ISO = new Version("2.1.0.0");
			Version currISO = new Version(_version);
			return currISO < _2_1_ISO;
		}

        public bool Is_2_1_VersionFormat()
        {
            Version _2_1_ISO = new Version("2.1.0.0");
            Version currISO = new Version(_version);
            if (currISO == _2_1_ISO)
                return true;
            return false;
        }

        /// <summary>
        /// Same exact match, against 2.2.0.0.
        /// </summary>
        public bool Is_2_2_VersionFormat()
        {
            Version _2_2_ISO = new Version("2.2.0.0");
            Version currISO = new Version(_version);
            if (currISO == _2_2_ISO)
                return true;
            return false;
        }

		/// <summary>
		/// True when the stored version is below the master; an equal version gives false both here
		/// and in IsNewerVersionFormat.
		/// </summary>
		public bool IsOlderVersionFormat()
		{
			Version masterISO = new Version(_masterVersion);
			Version currISO = new Version(_version);
			return currISO < masterISO;
		}

		/// <summary>
		/// Replaces the milestone with the same InternalId by the result of
		/// ObjectCopier.DeepClone(newData), then sorts by UtcDate and Title. Single throws when no
		/// milestone, or more than one, has that id. The sorted list goes through the setter, so
		/// the Milestones instance changes and older references keep the previous list.
		/// </summary>
		public void UpdateMilestone(Milestone newData)
		{
			Milestone original = Milestones.Single(i => i.InternalId == newData.InternalId);
			Milestones.Remove(original);
			Milestones.Add(ObjectCopier.DeepClone(newData));
			var reordered = Milestones.OrderBy(i => i.UtcDate).ThenBy(i => i.Title);
			Milestones = reordered.ToList();
		}

		/// <summary>
		/// Same pattern as UpdateMilestone for tasks, sorting by UtcStartDate then Title; Single
		/// throws on a missing or repeated id.
		/// </summary>
		public void UpdateTask(Task newData)
		{
			Task original = Tasks.Single(i => i.InternalId == newData.InternalId);
			Tasks.Remove(original);
			Tasks.Add(ObjectCopier.DeepClone(newData));
			var reordered = Tasks.OrderBy(i => i.UtcStartDate).ThenBy(i => i.Title);
			Tasks = reordered.ToList();
		}

		/// <summary>
		/// Sets every milestone's DateFormat from the style default through ObjectCopier.DeepClone,
		/// replacing per-milestone formats; SetNewDateFormatToTasks does the same for tasks.
		/// </summary>
		public void SetNewDateFormatToMilestones()
		{
			foreach (var milestone in Milestones)
			{
				milestone.DateFormat = ObjectCopier.DeepClone(Style.DefaultMilestoneSettings.DateFormat);
			}
		}

		public void SetNewDateFormatToTasks()
		{
			foreach (var task in Tasks)
			{
				task.DateFormat = ObjectCopier.DeepClone(Style.DefaultTaskSettings.DateFormat);
			}
		}

		/// <summary>
		/// Replaces the style's timeline and scale settings with DeepClone results; items and the
		/// default task and milestone settings stay as they are.
		/// </summary>
		public void UpdateGeneral(TimelineSettings timelineSettings, ScaleSettings scaleSettings)
		{
			this.Style.TimelineSettings = ObjectCopier.DeepClone(timelineSettings);
			this.Style.ScaleSettings = ObjectCopier.DeepClone(scaleSettings);
		}

		#region CommonTimeband

		/// <summary>
		/// The id-based update methods below share one pattern. FirstOrDefault finds the first item
		/// with the InternalId; a missing id is logged and ignored without throwing, and only the
		/// named property is written. If ids repeat, only the first match changes.
		/// </summary>
		public void UpdateMilestoneTitle(Guid internalId, string title)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == internalId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneTitle called, no milestone with id {0} exists", internalId);
				return;
			}
			milestone.Title = title;
		}

		public void UpdateMilestoneTitleFontSettings(Guid milestoneId, Color foregroundColor)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneTitleFontSettings called, no milestone with id {0} exists", milestoneId);
				return;
			}
			// Only the foreground color changes; font name, size and style flags are set by the
			// overloads below.
			milestone.CustomSettings.TitleFontSettings.ForegroundColor = foregroundColor;
		}

		public void UpdateMilestoneTitleFontSettings(Guid milestoneId, string fontName)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneTitleFontSettings called, no milestone with id {0} exists", milestoneId);
				return;
			}
			milestone.CustomSettings.TitleFontSettings.FontName = fontName;
		}

		public void UpdateMilestoneTitleFontSettings(Guid milestoneId, int fontSize)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneTitleFontSettings called, no milestone with id {0} exists", milestoneId);
				return;
			}
			milestone.CustomSettings.TitleFontSettings.FontSize = fontSize;
		}

		/// <summary>
		/// Copies only the bold, italic and underline flags from settings; its name, size and color
		/// are ignored.
		/// </summary>
		public void UpdateMilestoneTitleFontSettingsBIU(Guid milestoneId, OtlFontSettings settings)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneTitleFontSettings called, no milestone with id {0} exists", milestoneId);
				return;
			}
			milestone.CustomSettings.TitleFontSettings.IsBold = settings.IsBold;
			milestone.CustomSettings.TitleFontSettings.IsItalic = settings.IsItalic;
			milestone.CustomSettings.TitleFontSettings.IsUnderlined = settings.IsUnderlined;
		}

		public void UpdateMilestoneDate(Guid milestoneId, DateTime date)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneDate called, no milestone with id {0} exists", milestoneId);
				return;
			}
			// Only the date is written; the list is not re-sorted, unlike
			// UpdateMilestone(Milestone).
			milestone.UtcDate = date;
		}

        public void UpdateMilestoneDateFontName(Guid milestoneId, string fontName)
        {
            var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
            if (milestone == null)
            {
                Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
                return;
            }
            milestone.CustomSettings.DateFontSettings.FontName = fontName;
        }

        public void UpdateMilestoneDateFontSize(Guid milestoneId, int fontSize)
        {
            var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
            if (milestone == null)
            {
                Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
                return;
            }
            milestone.CustomSettings.DateFontSettings.FontSize = fontSize;
        }

        public void UpdateMilestoneDateFontBIU(Guid milestoneId, OtlFontSettings settings)
        {
            var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
            if (milestone == null)
            {
                Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
                return;
            }
            milestone.CustomSettings.DateFontSettings.IsBold = settings.IsBold;
            milestone.CustomSettings.DateFontSettings.IsItalic = settings.IsItalic;
            milestone.CustomSettings.DateFontSettings.IsUnderlined = settings.IsUnderlined;
        }

        public void UpdateMilestoneDateFormat(Guid milestoneId, BrabetroDateFormat dateFormat)
        {
            var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
            if (milestone == null)
            {
                Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
                return;
            }
            // Copy is called on the milestone's existing DateFormat rather than assigning
            // dateFormat to it.
            milestone.DateFormat.Copy(dateFormat);
        }

        public void UpdateMilestoneDateFontSettings(Guid milestoneId, Color foregroundColor)
        {
            var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
            if (milestone == null)
            {
                Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
                return;
            }
            milestone.CustomSettings.DateFontSettings.ForegroundColor = foregroundColor;
        }

		public void UpdateMilestoneShape(Guid milestoneId, MilestoneStyle shape)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
				return;
			}
			// The shape is written as given; nothing checks it against the current timeline type.
			milestone.Style = shape;
		}

		public void UpdateMilestoneShapeColor(Guid milestoneId, Color shapeColor)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
				return;
			}
			milestone.Color = shapeColor;
		}

		public void UpdateMilestoneConnectorColor(Guid milestoneId, Color connectorColor)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestoneXyz called, no milestone with id {0} exists", milestoneId);
				return;
			}
			milestone.CustomSettings.ConnectorSettings.Color = connectorColor;
		}

		public void UpdateTaskTitle(Guid internalId, string title)
		{
			var task = this.Tasks.FirstOrDefault(i => i.InternalId == internalId);
			if (task == null)
			{
				Logger.ErrorFormat("UpdateTaskTitle called, no task with id {0} exists", internalId);
				return;
			}
			task.Title = title;
		}

        public void UpdateTaskTitleFontSettings(Guid taskId, Color foregroundColor)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskTitleFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            // An explicit title color also clears SmartTitleForegroundIsActive, turning the
            // computed smart title color off for this task.
            task.CustomSettings.TitleFontSettings.ForegroundColor = foregroundColor;
            task.CustomSettings.SmartTitleForegroundIsActive = false;
        }

        public void UpdateTaskTitleFontSettings(Guid taskId, string fontName)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskTitleFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.TitleFontSettings.FontName = fontName;
        }

        public void UpdateTaskTitleFontSettings(Guid taskId, int fontSize)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskTitleFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.TitleFontSettings.FontSize = fontSize;
        }

        public void UpdateTaskTitleFontSettingsBIU(Guid taskId, OtlFontSettings settings)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskTitleFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.TitleFontSettings.IsBold = settings.IsBold;
            task.CustomSettings.TitleFontSettings.IsItalic = settings.IsItalic;
            task.CustomSettings.TitleFontSettings.IsUnderlined = settings.IsUnderlined;
        }
		
		/// <summary>
		/// Four passes over the tasks, in order: format, non-working-day flag, working days, then
		/// duration value. The last pass reads the values the first three wrote, so it must stay
		/// last.
		/// </summary>
		public void UpdateTaskDuration_whenIncludeWeekendsInDurationIsChanged(bool includeNonWorkingDaysInDuration, TaskDurationFormat durationFormat, int workingDays)
		{
			Tasks.ForEach(i => i.DurationFormat = durationFormat);
			Tasks.ForEach(i => i.CustomSettings.IncludeNonWorkingDaysInDuration = includeNonWorkingDaysInDuration);
			Tasks.ForEach(i => i.CustomSettings.WorkingDays = workingDays);
			Tasks.ForEach(i => i.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(i.DurationFormat, i.UtcStartDate, i.UtcEndDate, i.CustomSettings.IncludeNonWorkingDaysInDuration, i.CustomSettings.WorkingDays));
		}

        /// <summary>
        /// Sets the format on every task and recomputes each value from its start and end dates
        /// with that task's own working-day settings.
        /// </summary>
        public void UpdateTaskDuration_whenDurationFormatIsChanged(TaskDurationFormat durationFormat)
        {
            Tasks.ForEach(i => i.DurationFormat = durationFormat);
            Tasks.ForEach(i => i.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(i.DurationFormat, i.UtcStartDate, i.UtcEndDate, i.CustomSettings.IncludeNonWorkingDaysInDuration, i.CustomSettings.WorkingDays));
        }

		public void UpdateTaskDuration_whenWorkingDaysAreChanged(int workingDays)
		{
			Tasks.ForEach(i => i.CustomSettings.WorkingDays = workingDays);
			Tasks.ForEach(i => i.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(i.DurationFormat, i.UtcStartDate, i.UtcEndDate, i.CustomSettings.IncludeNonWorkingDaysInDuration, i.CustomSettings.WorkingDays));
		}

		/// <summary>
		/// Writes the value as given, without recomputing it from the dates.
		/// </summary>
		public void UpdateTaskDuration(Guid internalId, TaskDurationFormat durationFormat, double durationValue)
		{
			var task = this.Tasks.FirstOrDefault(i => i.InternalId == internalId);
			if (task == null)
			{
				Logger.ErrorFormat("UpdateTaskDurationFormat called, no task with id {0} exists", internalId);
				return;
			}
			task.DurationFormat = durationFormat;
			task.DurationValue = durationValue;
		}

		public void UpdateTaskDurationFontSettings(Guid taskId, Color foregroundColor)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskDurationFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            // As with the title color, an explicit duration color turns the smart duration color
            // off.
            task.CustomSettings.DurationFontSettings.ForegroundColor = foregroundColor;
            task.CustomSettings.SmartDurationForegroundIsActive = false;
        }

        public void UpdateTaskDurationFontSettings(Guid taskId, string fontName)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskDurationFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.DurationFontSettings.FontName = fontName;
        }

        public void UpdateTaskDurationFontSettings(Guid taskId, int fontSize)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskDurationFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.DurationFontSettings.FontSize = fontSize;
        }

        public void UpdateTaskDurationFontSettingsBIU(Guid taskId, OtlFontSettings settings)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskDurationFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.DurationFontSettings.IsBold = settings.IsBold;
            task.CustomSettings.DurationFontSettings.IsItalic = settings.IsItalic;
            task.CustomSettings.DurationFontSettings.IsUnderlined = settings.IsUnderlined;
        }

        public void UpdateTaskStartDate(Guid taskId, DateTime date)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskStartDate called, no task with id {0} exists", taskId);
                return;
            }
            // Only the start date changes; the duration value is not recomputed and the list is
            // not re-sorted.
            task.UtcStartDate = date;
        }

        /// <summary>
        /// One color goes to both the start and end date fonts, and the smart date color is turned
        /// off.
        /// </summary>
        public void UpdateTaskJoinedDateFontSettings(Guid taskId, Color foregroundColor)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskJoinedDateFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.StartDateFontSettings.ForegroundColor = foregroundColor;
            task.CustomSettings.SmartDateForegroundIsActive = false;
            task.CustomSettings.EndDateFontSettings.ForegroundColor = foregroundColor;
        }

        /// <summary>
        /// Writes the same color to both start and end date fonts and turns the smart date color
        /// off.
        /// </summary>
        public void UpdateTaskDateFontSettings(Guid taskId, Color foregroundColor, bool isDateJoined)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskStartDateFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.StartDateFontSettings.ForegroundColor = foregroundColor;
            task.CustomSettings.SmartDateForegroundIsActive = false;
            task.CustomSettings.EndDateFontSettings.ForegroundColor = foregroundColor;
        }

        public void UpdateTaskStartDateFontName(Guid taskId, string fontName)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTasStartDateFontName called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.StartDateFontSettings.FontName = fontName;
        }

        public void UpdateTaskStartDateFontSize(Guid taskId, int fontSize)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskStartDateFontSize called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.StartDateFontSettings.FontSize = fontSize;
        }

        public void UpdateTaskStartDateFontBIU(Guid taskId, OtlFontSettings settings)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskStartDateFontBIU called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.StartDateFontSettings.IsBold = settings.IsBold;
            task.CustomSettings.StartDateFontSettings.IsItalic = settings.IsItalic;
            task.CustomSettings.StartDateFontSettings.IsUnderlined = settings.IsUnderlined;
        }

        public void UpdateTaskDateFormat(Guid taskId, BrabetroDateFormat dateFormat)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskDateFormat called, no task with id {0} exists", taskId);
                return;
            }
            // Copy is called on the task's existing DateFormat rather than assigning dateFormat to
            // it.
            task.DateFormat.Copy(dateFormat);
        }

        public void UpdateTaskEndDateFontName(Guid taskId, string fontName)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskEndDateFontName called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.EndDateFontSettings.FontName = fontName;
        }

        public void UpdateTaskEndDateFontSize(Guid taskId, int fontSize)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskEndFontSize called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.EndDateFontSettings.FontSize = fontSize;
        }

        public void UpdateTaskEndDateFontBIU(Guid taskId, OtlFontSettings settings)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskEndDateFontBIU called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.EndDateFontSettings.IsBold = settings.IsBold;
            task.CustomSettings.EndDateFontSettings.IsItalic = settings.IsItalic;
            task.CustomSettings.EndDateFontSettings.IsUnderlined = settings.IsUnderlined;
        }

        public void UpdateTaskShape(Guid taskId, TaskShape shape)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskShape called, no task with id {0} exists", taskId);
                return;
            }
            task.Shape = shape;
        }

        public void UpdateTaskShapeColor(Guid taskId, Color shapeColor)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskShapeColor called, no task with id {0} exists", taskId);
                return;
            }
            task.Color = shapeColor;
        }

        public void UpdateTaskShapeHeight(Guid taskId, TaskShapeThickness shapeHeight)
        {
            var task = Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskShapeHeight called, no task with id {0} exists", taskId);
                return;
            }
            // Thickness goes through the task's SetTaskShapeThickness, the same call
            // ChangeTimelineType uses.
            task.SetTaskShapeThickness(shapeHeight);
        }

        public void UpdateTaskVerticalConnectorColor(Guid taskId, Color verticalConnectorColor)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskVErticalConnectorColor called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.VerticalConnectorSettings.Color = verticalConnectorColor;
        }

        public void UpdateTaskVerticalConnector(Guid taskId, ConnectorSettings verticalConnector)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskVerticalConnector called, no task with id {0} exists", taskId);
                return;
            }
            // Copy is called on the existing vertical connector settings rather than assigning
            // verticalConnector; UpdateTaskHorizontalConnector does the same for the horizontal
            // one.
            task.CustomSettings.VerticalConnectorSettings.Copy(verticalConnector);
        }

        public void UpdateTaskHorizontalConnectorColor(Guid taskId, Color horizontalConnectorColor)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskHorizontalConnectorColor called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.HorizontalConnectorSettings.Color = horizontalConnectorColor;
        }

        public void UpdateTaskHorizontalConnector(Guid taskId, ConnectorSettings horizontalConnector)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskVerticalConnector called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.HorizontalConnectorSettings.Copy(horizontalConnector);
        }

		public void UpdateTasksSpacing(Guid taskId, TasksSpacing taskSpace)
		{
			var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
			if (task == null)
			{
				Logger.ErrorFormat("UpdateTasksSpacing called, no task with id {0} exists", taskId);
				return;
			}
			// Spacing goes through SetTasksSpacing, the same call ChangeTimelineType uses when it
			// resets spacing to Medium.
			task.SetTasksSpacing(taskSpace);
		}
		#endregion

		#region Plus
        /// <summary>
        /// Besides setting the border color, a border whose thickness is None is given
        /// OnePointAndHalf; any other thickness is kept.
        /// </summary>
        public void UpdateTaskShapeBorderColor(Guid taskId, Color shapeBorderColor)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskShapeBorderColor called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.TaskShapeBorderSettings.Color = shapeBorderColor;
            if (task.CustomSettings.TaskShapeBorderSettings.GetShapeBorderThickness() == ShapeBorderLineThickness.None)
            {
                task.CustomSettings.TaskShapeBorderSettings.SetShapeBorderThickness(ShapeBorderLineThickness.OnePointAndHalf);
            }
        }

        public void UpdateTaskShapeBorder(Guid taskId, ShapeBorderSettings shapeBorderSettings)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskVerticalConnector called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.TaskShapeBorderSettings.Copy(shapeBorderSettings);
        }

        public void UpdateTaskPercentageCompletedFontSettingsForeColor(Guid taskId, Color color)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskPercentageCompletedFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            // An explicit percentage color turns the smart percentage color off; the back color
            // method below leaves that flag alone and accepts null.
            task.CustomSettings.PercentageCompletedFontSettings.ForegroundColor = color;
            task.CustomSettings.SmartPercentageCompletedIsActive = false;
        }

        public void UpdateTaskPercentageCompletedFontSettingsBackColor(Guid taskId, Color? color)
        {
            var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
            if (task == null)
            {
                Logger.ErrorFormat("UpdateTaskPercentageCompletedFontSettings called, no task with id {0} exists", taskId);
                return;
            }
            task.CustomSettings.PercentageCompletedFontSettings.BackColor = color;
        }
		#endregion
		#region Generic Actions on Milestone and Task

		/// <summary>
		/// The action runs on the found item; when the id is missing the call is logged and the
		/// action is never invoked.
		/// </summary>
		public void UpdateMilestone(Guid milestoneId, Action<Milestone> action)
		{
			var milestone = this.Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
			if (milestone == null)
			{
				Logger.ErrorFormat("UpdateMilestone called, no milestone with id {0} exists", milestoneId);
				return;
			}
			action(milestone);
		}

		public void UpdateTask(Guid taskId, Action<Task> action)
		{
			var task = this.Tasks.FirstOrDefault(i => i.InternalId == taskId);
			if (task == null)
			{
				Logger.ErrorFormat("UpdateTask called, no task with id {0} exists", taskId);
				return;
			}
			action(task);
		} 
		#endregion

		/// <summary>
		/// Brings each task's date, duration, title and percentage positions to the values in
		/// settings, touching only elements whose position differs. In Plus edition each moved
		/// element first goes through Task.ApplyTextSmartColor with the new and old positions. The
		/// smart color is stored only when that call reports it applied, while the active flag is
		/// written either way. Outside Plus only positions change.
		/// </summary>
		public void ApplyPositionChangesForTaskElements(DefaultTaskSettings settings, Color slideBackgroundColor, bool isPlusEdition)
        {
			// Shared by all tasks and elements: the flag is reset before every ApplyTextSmartColor
			// call, and smartColor is read only when the flag comes back true.
			bool isSmartColorApplied = false;
			Color smartColor= Color.White;
            foreach (var task in Tasks)
			{
				if (task.TaskDatePosition != settings.IntervalDatePosition)
				{
					if (isPlusEdition)
					{
						// The date's reference color is the start date font, except when the new
						// position is Bottom_of_interval, where the end date font is used.
						Color dateColor = (settings.IntervalDatePosition != IntervalDatePosition.Bottom_of_interval) ? task.CustomSettings.StartDateFontSettings.ForegroundColor : task.CustomSettings.EndDateFontSettings.ForegroundColor;
						isSmartColorApplied = false;
						Task.ApplyTextSmartColor(slideBackgroundColor, task.Color, dateColor, TaskElementType.Date, settings.IntervalDatePosition, task.TaskDatePosition, ref isSmartColorApplied, ref smartColor);
						if (isSmartColorApplied == true)
                            task.CustomSettings.SmartDateForeground = smartColor;
						task.CustomSettings.SmartDateForegroundIsActive = isSmartColorApplied;
					}
					task.TaskDatePosition = settings.IntervalDatePosition;
				}
                if (task.TaskDurationPosition != settings.DurationPosition)
				{
					if (isPlusEdition)
                    {
						Color durationColor = task.CustomSettings.DurationFontSettings.ForegroundColor;
						isSmartColorApplied = false;
						Task.ApplyTextSmartColor(slideBackgroundColor, task.Color, durationColor, TaskElementType.Duration, settings.DurationPosition, task.TaskDurationPosition, ref isSmartColorApplied, ref smartColor);
						if (isSmartColorApplied == true)
							task.CustomSettings.SmartDurationForeground = smartColor;
						task.CustomSettings.SmartDurationForegroundIsActive = isSmartColorApplied;
					}
					task.TaskDurationPosition = settings.DurationPosition;
				}
				if (task.TaskTitlePosition != settings.IntervalTextPosition)
				{
					if (isPlusEdition)
					{
						Color titleColor = task.CustomSettings.TitleFontSettings.ForegroundColor;
						isSmartColorApplied = false;
						Task.ApplyTextSmartColor(slideBackgroundColor, task.Color, titleColor, TaskElementType.Title, settings.IntervalTextPosition, task.TaskTitlePosition, ref isSmartColorApplied, ref smartColor);
						if (isSmartColorApplied == true)
							task.CustomSettings.SmartTitleForeground = smartColor;
						task.CustomSettings.SmartTitleForegroundIsActive = isSmartColorApplied;
					}
					// Moving the title onto or off the horizontal connector position gives the
					// task the default horizontal connector settings; other title moves keep the
					// task's own connector.
					if (task.TaskTitlePosition == IntervalTextPosition.Horizontal_connector)
					{
						task.CustomSettings.HorizontalConnectorSettings = ObjectCopier.DeepClone(settings.HorizontalConnectorSettings);
					}
					if (settings.IntervalTextPosition == IntervalTextPosition.Horizontal_connector)
					{
						task.CustomSettings.HorizontalConnectorSettings = ObjectCopier.DeepClone(settings.HorizontalConnectorSettings);
					}
					task.TaskTitlePosition = settings.IntervalTextPosition;
                }
                if (task.CustomSettings.PercentageCompletedPosition != settings.PercentageCompletedPosition)
                {
					if (isPlusEdition)
					{
						Color percentageColor = task.CustomSettings.PercentageCompletedFontSettings.ForegroundColor;
						isSmartColorApplied = false;
						Task.ApplyTextSmartColor(slideBackgroundColor, task.Color, percentageColor, TaskElementType.PercentageCompleted, settings.PercentageCompletedPosition, task.CustomSettings.PercentageCompletedPosition, ref isSmartColorApplied, ref smartColor);
						if (isSmartColorApplied == true)
						{
							// For an Inside percentage the smart color is
							// Task.GetPercentageInsideDefaultColor, not the color returned by
							// ApplyTextSmartColor.
							if (settings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside)
								task.CustomSettings.SmartPercentageCompletedForeground = Task.GetPercentageInsideDefaultColor();
							else
								task.CustomSettings.SmartPercentageCompletedForeground = smartColor;
						}
						task.CustomSettings.SmartPercentageCompletedIsActive = isSmartColorApplied;
					}
                    task.CustomSettings.PercentageCompletedPosition = settings.PercentageCompletedPosition;
                }
            }
        }

		/// <summary>
		/// Returns null when no milestone has the id; unlike the Update methods nothing is logged.
		/// GetTaskById behaves the same for tasks.
		/// </summary>
		public Milestone GetMilestoneById(Guid milestoneId)
		{
			return Milestones.FirstOrDefault(i => i.InternalId == milestoneId);
		}

		public Task GetTaskById(Guid taskId)
        {
			return Tasks.FirstOrDefault(i => i.InternalId == taskId);
        }
        
        /// <summary>
        /// The type is set before the style because the style builder is chosen from TimeLineType.
        /// The edition, current culture name, default style with theme fonts and colors, date
        /// formats and user working-day settings are then applied.
        /// ApplySettingsSpecificToCurrentTimelineType is not called, so type-specific settings come
        /// from the builder alone.
        /// </summary>
        public static OtlDocument Create(TimeLineType type, string themeFontName, int[,] themeColors, bool isPlusEdition, bool useInternationalDateFormat)
		{
			OtlDocument document = new OtlDocument();
            document.TimeLineType = type;
			document.Edition = isPlusEdition ? BrabetroEdition.Plus : BrabetroEdition.Standard;

			document.CultureInfoName = CultureInfo.CurrentCulture.Name;

			document.SetDefaultStyleForCurrentTimelineType(themeFontName, themeColors, useInternationalDateFormat, isPlusEdition, type);

            document.RenderingOptions.MilestonesOverlappingHandlingOptions = MilestonesOverlappingHandlingOptions.Check;
            document.RenderingOptions.TasksWithTitlesLongerThanTheTaskShapeDetected = false;

			document.Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration = OtlUserSettings.GetIncludeNonWorkingDaysInTasksDuration(isPlusEdition);
			document.Style.DefaultTaskSettings.WorkingDays = OtlUserSettings.GetWorkingDays();

			return document;
		}

		/// <summary>
		/// Builder defaults and theme come first, then the milestone and task default date formats;
		/// the order matters because the first call replaces Style, which would discard formats set
		/// earlier.
		/// </summary>
		private void SetDefaultStyleForCurrentTimelineType(string themeFontName, int[,] themeColors, bool useInternationalDateFormat, bool isPlusEdition, TimeLineType type)
		{
			SetDefaultStyleForCurrentTimelineType(themeFontName, themeColors, isPlusEdition);
			InitDateFormat(Style.DefaultMilestoneSettings.DateFormat, useInternationalDateFormat, isPlusEdition, type);
			InitDateFormat(Style.DefaultTaskSettings.DateFormat, useInternationalDateFormat, isPlusEdition, type);
		}

		/// <summary>
		/// Replaces Style with the builder's default for the current TimeLineType and sets the
		/// timeband quick position from the builder. Theme fonts and colors apply only in Plus
		/// edition with non-null themeColors; otherwise the builder's fonts stay. themeColors needs
		/// at least six rows of three values.
		/// </summary>
		private void SetDefaultStyleForCurrentTimelineType(string themeFontName, int[,] themeColors, bool isPlusEdition)
		{
			var builder = StyleBuilderFactory.Create(TimeLineType, isPlusEdition);
			Style = builder.CreateDefaultStyle(isPlusEdition);
			this.TimebandVerticalPosition.QuickPosition = builder.DefaultTimebandPositionDefinition;

			if (isPlusEdition && themeColors != null)
			{
				SetDefaultFontSettingsFromTheme(Style.DefaultMilestoneSettings.TitleFontSettings, themeFontName, themeColors, 1);
				SetDefaultFontSettingsFromTheme(Style.DefaultMilestoneSettings.DateFontSettings, themeFontName, themeColors, 3);
				SetDefaultFontSettingsFromTheme(Style.DefaultTaskSettings.TitleFontSettings, themeFontName, themeColors, 1);
				SetDefaultFontSettingsFromTheme(Style.DefaultTaskSettings.DateFontSettings, themeFontName, themeColors, 3);
				SetDefaultFontSettingsFromTheme(Style.DefaultTaskSettings.DurationFontSettings, themeFontName, themeColors, 5);
				SetDefaultFontSettingsFromTheme(Style.TimelineSettings.StartYearFont, themeFontName, themeColors, 5);
				SetDefaultFontSettingsFromTheme(Style.TimelineSettings.EndYearFont, themeFontName, themeColors, 5);
				SetDefaultFontSettingsFromTheme(Style.TimelineSettings.TodayMarkerFontSettings, themeFontName, themeColors, 1);
				SetDefaultFontSettingsFromTheme(Style.DefaultTaskSettings.PercentageCompletedFontSettings, themeFontName, themeColors, 5);
				// After the theme pass, Flag, Timeband and Alternating override the default task
				// title color with white.
				if (this.TimeLineType == TimeLineType.Flag || this.TimeLineType == TimeLineType.Timeband || this.TimeLineType == TimeLineType.Alternating)
				{
					Style.DefaultTaskSettings.TitleFontSettings.ForegroundColor = Color.White;
				}
			}
		}

		/// <summary>
		/// Every valid type ends with the same choice. Plus uses a day and abbreviated month name,
		/// Standard a numeric date with the year, and the international flag puts the day first,
		/// e.g. "d MMM" instead of "MMM d". Default or unknown types throw before Separator is set.
		/// </summary>
		private void InitDateFormat(BrabetroDateFormat dateFormat, bool useInternationalDateFormat, bool isPlusEdition, TimeLineType type)
		{
			dateFormat.UseInternationalDateFormat = useInternationalDateFormat;
			switch (type)
			{
				case TimeLineType.Default: throw new ArgumentException("type");
				case TimeLineType.Thick:
					if (isPlusEdition)
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d MMM" : "MMM d";
					}
					else
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d/M/yyyy" : "M/d/yyyy";
					}
					break;
				case TimeLineType.Callout:
					if (isPlusEdition)
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d MMM" : "MMM d";
					}
					else
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d/M/yyyy" : "M/d/yyyy";
					}

					break;
				case TimeLineType.Alternating:
					if (isPlusEdition)
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d MMM" : "MMM d";
					}
					else
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d/M/yyyy" : "M/d/yyyy";
					}
					break;
				case TimeLineType.Thin:
					if (isPlusEdition)
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d MMM" : "MMM d";
					}
					else
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d/M/yyyy" : "M/d/yyyy";
					}
					break;
				case TimeLineType.Timeband:
					if (isPlusEdition)
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d MMM" : "MMM d";
					}
					else
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d/M/yyyy" : "M/d/yyyy";
					}
					break;
				case TimeLineType.Flag:
					if (isPlusEdition)
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d MMM" : "MMM d";
					}
					else
					{
						dateFormat.FormatString = useInternationalDateFormat ? "d/M/yyyy" : "M/d/yyyy";
					}
					break;
				default: throw new InvalidOperationException("Unknown timeline type");
			}
			dateFormat.Separator = '/';
		}
		
		/// <summary>
		/// colorBaseIndex picks the row of themeColors, and columns 0, 1 and 2 become red, green
		/// and blue. Color.FromArgb throws ArgumentException for values outside 0 to 255.
		/// </summary>
		private void SetDefaultFontSettingsFromTheme(OtlFontSettings settings, string themeFontName, int[,] themeColors, int colorBaseIndex)
		{
			settings.FontName = themeFontName;
			settings.ForegroundColor = Color.FromArgb(themeColors[colorBaseIndex, 0], themeColors[colorBaseIndex, 1], themeColors[colorBaseIndex, 2]);
		}

		/// <summary>
		/// Returns a fresh object on each call with fixed values: size 10, a set color and no bold,
		/// italic or underline. CreateDefaultPercentageFontSettings returns the same values.
		/// </summary>
		public static OtlFontSettings CreateDefaultDurationFontSettings()
		{
			return new OtlFontSettings()
				{
					FontName = "Calibri",
					FontSize = 10,
					ForegroundColor = Color.FromArgb(192, 80, 77),
					IsBold = false,
					IsItalic = false,
					IsUnderlined = false
				};
		}

		public static OtlFontSettings CreateDefaultPercentageFontSettings()
        {
            return new OtlFontSettings()
                {
                    FontName = "Calibri",
                    FontSize = 10,
                    ForegroundColor = Color.FromArgb(192, 80, 77),
                    IsBold = false,
                    IsItalic = false,
                    IsUnderlined = false
                };
        }
        
        /// <summary>
        /// Rebuilds the style for the current type, passing the user's European date format setting
        /// as the international flag. Unlike ResetChanges nothing is preserved, and no milestone or
        /// task is updated.
        /// </summary>
        public void ResetStyle(string themeFontName, int[,] themeColors, bool isPlusEdition)
		{
			bool useEuropeanDateFormat = OtlUserSettings.GetUseEuropeanDateFormat();
			TimeLineType timelineType = this.TimeLineType;
			SetDefaultStyleForCurrentTimelineType(themeFontName, themeColors, useEuropeanDateFormat, isPlusEdition, timelineType);
		}

		/// <summary>
		/// Lists and style are compared with object.Equals. List&lt;T&gt; does not override
		/// equality, so two documents are equal only when they share the same list instances (or
		/// both are null), with equal type, edition and version string.
		/// </summary>
		public bool Equals(OtlDocument other)
		{
			if (ReferenceEquals(null, other))
			{
				return false;
			}
			if (ReferenceEquals(this, other))
			{
				return true;
			}
			return Equals(_milestones, other._milestones) && Equals(_style, other._style) && Equals(_tasks, other._tasks) && _timeLineType == other._timeLineType && _edition == other._edition && string.Equals(_version, other._version);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
			{
				return false;
			}
			if (ReferenceEquals(this, obj))
			{
				return true;
			}
			// An exact runtime type check, so an instance of a derived type never equals a plain
			// OtlDocument.
			if (obj.GetType() != this.GetType())
			{
				return false;
			}
			return Equals((OtlDocument)obj);
		}

		/// <summary>
		/// Uses the same fields as Equals, so equal documents hash alike, and the list hashes are
		/// reference-based. Replacing a list, or changing the type, edition or version, changes the
		/// hash, so a document should not change while it is a hash key.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = (_milestones != null ? _milestones.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (_style != null ? _style.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (_tasks != null ? _tasks.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (int)_timeLineType;
				hashCode = (hashCode * 397) ^ (int)_edition;
				hashCode = (hashCode * 397) ^ (_version != null ? _version.GetHashCode() : 0);
				return hashCode;
			}
		}

		/// <summary>
		/// Resolves to the static object.Equals, which handles nulls and then calls the virtual
		/// Equals: two nulls are equal, one null is not.
		/// </summary>
		public static bool operator ==(OtlDocument left, OtlDocument right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(OtlDocument left, OtlDocument right)
		{
			return !Equals(left, right);
		}

		/// <summary>
		/// Recalculates the timeband position from the slide height; ExecuteInternalAdjustments
		/// calls it last.
		/// </summary>
		private void AdjustTimebandVerticalPosition(float slideHeight)
		{
			this.TimebandVerticalPosition.CalcTimebandVerticalPosition(slideHeight);
		}

		/// <summary>
		/// Derives date bounds and passes them to AdjustTimelineIntervalAndCaps, then recomputes
		/// the timeband position for the slide height. Milestone bounds are taken over all
		/// milestones once any is visible, while task bounds use visible tasks only. Missing dates,
		/// and an empty set, fall back to the current UTC time.
		/// </summary>
		public void ExecuteInternalAdjustments(SizeF slideSize)
		{
			var minMilestoneDate = VisibleMilestones.Any() ? Milestones.Min(i => i.UtcDate.GetValueOrDefault(DateTime.UtcNow)) : DateTime.UtcNow;
			var maxMilestoneDate = VisibleMilestones.Any() ? Milestones.Max(i => i.UtcDate.GetValueOrDefault(DateTime.UtcNow)) : DateTime.UtcNow;

			var minTaskDate = VisibleTasks.Any() ? VisibleTasks.Min(i => i.UtcStartDate.GetValueOrDefault(DateTime.UtcNow)) : DateTime.UtcNow;
			var maxTaskDate = VisibleTasks.Any() ? VisibleTasks.Max(i => i.UtcEndDate.GetValueOrDefault(DateTime.UtcNow)) : DateTime.UtcNow;

			AdjustTimelineIntervalAndCaps(maxMilestoneDate, minMilestoneDate, maxTaskDate, minTaskDate);
			AdjustTimebandVerticalPosition(slideSize.Height);
		}

		/// <summary>
		/// Only pushes settings one way: a long span switches the scale to years or hides caps, but
		/// a shorter span never restores them. Only Year fields are compared, so December to
		/// January of the next year counts as 1.
		/// </summary>
		private void AdjustTimelineIntervalAndCaps(DateTime milestonesMaxDate, DateTime milestonesMinDate, DateTime tasksMaxDate, DateTime tasksMinDate)
		{
			// adjust scale interval so that more years would fit to timeline
			if ((milestonesMaxDate.Year - milestonesMinDate.Year >= 3) || (tasksMaxDate.Year - tasksMinDate.Year > 99))
			{
				// Example: milestones whose years differ by 3 switch the scale to years; a
				// difference of 2 leaves it alone unless the task years differ by more than 99.
				Style.ScaleSettings.IntervalType = ScaleInterval.Years;
			}


			// adjust caps, if timeline is more than 99 years caps would overlap the nodes
			if ((milestonesMaxDate.Year - milestonesMinDate.Year >= 99) || (tasksMaxDate.Year - tasksMinDate.Year > 99))
			{
				// Milestones hide the caps from a year difference of 99, tasks only above 99.
				Style.TimelineSettings.CapsPosition = CapsPosition.ShowNone;
			}
		}

		/// <summary>
		/// With a manual scale the custom start is used, falling back to the current UTC time when
		/// it is unset; otherwise the automatic start.
		/// </summary>
		public DateTime GetTimelineUtcStartDate()
		{
			if (!Style.ScaleSettings.UseAutomaticTimeScale)
				return Style.ScaleSettings.CustomTimeScaleUtcStartDate.GetValueOrDefault(DateTime.UtcNow);

			return GetAutomaticTimelineUtcStartDate();
		}

		/// <summary>
		/// Earliest date among visible milestones and visible tasks' start dates, so hidden items
		/// never widen the range. With nothing visible it returns DateTimeUtils.FirstDayOfMonth of
		/// DateTime.Today.
		/// </summary>
		public DateTime GetAutomaticTimelineUtcStartDate()
		{
			bool hasMilestones = VisibleMilestones.Any();
			bool hasTasks = VisibleTasks.Any();

			if (hasMilestones == true && hasTasks == true)
			{
				DateTime milestoneMin = VisibleMilestones.Min(i => i.UtcDate);
				DateTime taskMin = VisibleTasks.Min(i => i.UtcStartDate);
				return DateTimeUtils.Min(milestoneMin, taskMin);
			}
			else if (hasMilestones == true)
			{
				return VisibleMilestones.Min(i => i.UtcDate);
			}
			else if (hasTasks == true)
			{
				return VisibleTasks.Min(i => i.UtcStartDate);
			}
			else
			{
				return DateTimeUtils.FirstDayOfMonth(DateTime.Today);
			}
		}

		public DateTime GetTimelineUtcEndDate()
		{
			if (!Style.ScaleSettings.UseAutomaticTimeScale)
				return Style.ScaleSettings.CustomTimeScaleUtcEndDate.GetValueOrDefault(DateTime.UtcNow);

			return GetAutomaticTimelineUtcEndDate();
		}

		/// <summary>
		/// Latest visible milestone date or task end date, or DateTimeUtils.LastDayOfMonth of
		/// DateTime.Today when nothing is visible.
		/// </summary>
		public DateTime GetAutomaticTimelineUtcEndDate()
		{
			bool hasMilestones = VisibleMilestones.Any();
			bool hasTasks = VisibleTasks.Any();

			if (hasMilestones == true && hasTasks == true)
			{
				DateTime milestoneMax = VisibleMilestones.Max(i => i.UtcDate);
				DateTime taskMax = VisibleTasks.Max(i => i.UtcEndDate);
				return DateTimeUtils.Max(milestoneMax, taskMax); 
			}
			else if (hasMilestones == true)
			{
				return VisibleMilestones.Max(i => i.UtcDate);
			}
			else if (hasTasks == true)
			{
				return VisibleTasks.Max(i => i.UtcEndDate);
			}
			else
			{
				return DateTimeUtils.LastDayOfMonth(DateTime.Today);
			}
		}

		/// <summary>
		/// End minus start of whichever scale is active; a custom end before the custom start gives
		/// a negative span. ApplySettingsSpecificToCurrentTimelineType compares its TotalDays with
		/// 1095 to choose caps.
		/// </summary>
		public TimeSpan GetTimelineTimeSpan()
		{
			var start = GetTimelineUtcStartDate();
			var end = GetTimelineUtcEndDate();

			return end - start;
		}

		/// <summary>
		/// Changes are computed before _style is replaced because GetChanges needs the old style,
		/// and the field is assigned directly without the Style setter. Only the changed groups are
		/// then pushed: milestone title and date fonts to every milestone, the flag connector color
		/// to flag milestones, and task changes through ApplyNewStyleForTasks.
		/// </summary>
		public void ApplyNewStyle(BrabetroStyle newStyle, Color slideBackgroundColor, bool isPlusEdition)
		{
			BrabetroStyleChanges changes = BrabetroStyleChanges.GetChanges(Style, newStyle);
			var hasTaskStyleChanges = changes.HasTaskStyleChanges();

			//apply new style
			_style = newStyle;

			if (changes.MilestoneTitleFontSettings == true)
			{
				Milestones.ForEach(i => i.CustomSettings.TitleFontSettings = ObjectCopier.DeepClone(newStyle.DefaultMilestoneSettings.TitleFontSettings));
			}

			if (changes.MilestoneDateFontSettings == true)
			{
				Milestones.ForEach(i => i.CustomSettings.DateFontSettings = ObjectCopier.DeepClone(newStyle.DefaultMilestoneSettings.DateFontSettings));
			}

			if (changes.FlagMilestoneConnectorSettings == true)
			{
				// Only Color is copied; each flag milestone keeps its other connector settings.
				Milestones.Where(i => i.IsFlag == true).ToList().ForEach(i => i.CustomSettings.ConnectorSettings.Color = newStyle.DefaultMilestoneSettings.FlagConnectorSettings.Color);
			}

			if (hasTaskStyleChanges == true)
			{
				ApplyNewStyleForTasks(changes, slideBackgroundColor, isPlusEdition);
			}
		}

		/// <summary>
		/// Initializes only items whose CustomSettings are still marked new, from the current
		/// defaults; items that are already initialized are left alone.
		/// </summary>
		public void ApplyStyle()
		{
			Milestones.Where(i => i.CustomSettings.IsNew).ToList().ForEach(i =>
				{
					// Settings are rebuilt with the milestone's flag state and color; in Plus
					// edition the title then takes the milestone's own color.
					i.CustomSettings = new MilestoneSettings(Style.DefaultMilestoneSettings, i.IsFlag, i.Color);
					i.DateFormat = ObjectCopier.DeepClone(Style.DefaultMilestoneSettings.DateFormat);

					if (IsPlusEdition == true)
					{
						i.CustomSettings.TitleFontSettings.ForegroundColor = i.Color;
					}
				});

			Tasks.Where(i => i.CustomSettings.IsNew).ToList().ForEach(i =>
			    {
                    i.CustomSettings = new TaskSettings(Style.DefaultTaskSettings);
			        i.DateFormat = ObjectCopier.DeepClone(Style.DefaultTaskSettings.DateFormat);
                    // Positions, connector visibility and duration settings come from the
                    // defaults, and the duration value is computed from the task's dates with its
                    // new settings.
                    i.TaskTitlePosition = Style.DefaultTaskSettings.IntervalTextPosition;
                    i.TaskDatePosition = Style.DefaultTaskSettings.IntervalDatePosition;
                    i.TaskDurationPosition = Style.DefaultTaskSettings.DurationPosition;
                    i.CustomSettings.PercentageCompletedPosition = Style.DefaultTaskSettings.PercentageCompletedPosition;
                    i.CustomSettings.VerticalConnectorSettings.IsVisible = Style.DefaultTaskSettings.IsVerticalConnectorVisible;
                    i.CustomSettings.HorizontalConnectorSettings.IsVisible = Style.DefaultTaskSettings.IsHorizontalConnectorVisible;
					i.CustomSettings.IncludeNonWorkingDaysInDuration = Style.DefaultTaskSettings.IncludeNonWorkingDaysInDuration;
					i.DurationFormat = Style.DefaultTaskSettings.DurationFormat;
					i.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(i.DurationFormat, i.UtcStartDate, i.UtcEndDate, i.CustomSettings.IncludeNonWorkingDaysInDuration, i.CustomSettings.WorkingDays);


                    // Set smart colors on new taks
                    if (IsPlusEdition == true)
                    {
						// The title first takes the task color. A title placed Inside, a date
						// integrated into the title and a duration Inside then get the contrast of
						// the task color as active smart colors, and an Inside percentage gets
						// Task.GetPercentageInsideDefaultColor.
						i.CustomSettings.TitleFontSettings.ForegroundColor = i.Color;

                        if (Style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Inside)
                        {
                            i.CustomSettings.SmartTitleForeground = i.Color.GetContrastColor();
                            i.CustomSettings.SmartTitleForegroundIsActive = true;
                        }

						if (Style.DefaultTaskSettings.IntervalDatePosition == IntervalDatePosition.Integrated_into_title)
						{
							i.CustomSettings.SmartDateForeground = i.Color.GetContrastColor();
							i.CustomSettings.SmartDateForegroundIsActive = true;
						}

                        
                        if (i.TaskDurationPosition == TaskDurationPosition.Inside)
                        {
                            i.CustomSettings.SmartDurationForeground = i.Color.GetContrastColor();
                            i.CustomSettings.SmartDurationForegroundIsActive = true;
                        }

                        if (i.CustomSettings.PercentageCompletedPosition == TaskPercentageCompletedPosition.Inside)
                        {
                            i.CustomSettings.SmartPercentageCompletedForeground = Task.GetPercentageInsideDefaultColor();
                            i.CustomSettings.SmartPercentageCompletedIsActive = true;
                        }
                    }
                });
		}

		/// <summary>
		/// Merges each task's settings with the new defaults via TaskSettings.SetNewTaskSettings,
		/// resolves position collisions in the defaults and updates durations. Positions are pushed
		/// to tasks last, so tasks see the corrected defaults.
		/// </summary>
		private void ApplyNewStyleForTasks(BrabetroStyleChanges styleChanges, Color slideBackgroundColor, bool isPlusEdition)
		{
			Tasks.ForEach(i => i.CustomSettings = TaskSettings.SetNewTaskSettings(Style.DefaultTaskSettings, styleChanges, i.CustomSettings));

			// TaskDurationPosition was changed, update title position, date position and percentage position
			if (styleChanges.TaskDurationPosition == true)
			{
				// The changed duration position is passed first and kept. GetCorrection returns
				// title, date and percentage positions, written back only where they differ. A
				// title moved onto or off the horizontal connector also shows the connector with
				// the thin weight or hides it with the invisible weight.
				var corrections = TaskElementsPositionManager.GetCorrection(_style.DefaultTaskSettings.DurationPosition, _style.DefaultTaskSettings.IntervalTextPosition, _style.DefaultTaskSettings.IntervalDatePosition, _style.DefaultTaskSettings.PercentageCompletedPosition);

				if (corrections.TaskTitlePosition != Style.DefaultTaskSettings.IntervalTextPosition)
				{
					_style.DefaultTaskSettings.IntervalTextPosition = corrections.TaskTitlePosition;
					_style.DefaultTaskSettings.IsHorizontalConnectorVisible = _style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Horizontal_connector;
					_style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = _style.DefaultTaskSettings.IsHorizontalConnectorVisible ? ConnectorSettings.ThinConnectorThickness : ConnectorSettings.InvisibleConnectorThickness;
				}
                if (corrections.TaskDatePosition != Style.DefaultTaskSettings.IntervalDatePosition)
                {
                    _style.DefaultTaskSettings.IntervalDatePosition = corrections.TaskDatePosition;
                }
                if (corrections.TaskPercentageCompletedPosition != Style.DefaultTaskSettings.PercentageCompletedPosition)
                {
                    _style.DefaultTaskSettings.PercentageCompletedPosition = corrections.TaskPercentageCompletedPosition;
                }
			}

			//Reapply new duration format
			if (styleChanges.TaskDurationFormat == true)
			{
				Tasks.ForEach(i => i.DurationFormat = Style.DefaultTaskSettings.DurationFormat);
				Tasks.ForEach(i => i.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(i.DurationFormat, i.UtcStartDate, i.UtcEndDate, i.CustomSettings.IncludeNonWorkingDaysInDuration, i.CustomSettings.WorkingDays));
			}
			// IncludeNonWorkingDaysInDuration was changed, nonworking days need to be added to tasks durations.
			// Do not apply for the case that TaskDurationFormat was changed. The task duration will be updated in the statement above
			else if (styleChanges.IncludeNonWorkingDaysInDuration == true)
			{
				Tasks.ForEach(i => i.DurationValue = Task.GetDurationValueByEndDateAndDurationFormat(i.DurationFormat, i.UtcStartDate, i.UtcEndDate, i.CustomSettings.IncludeNonWorkingDaysInDuration, i.CustomSettings.WorkingDays));
			}

			if (styleChanges.TaskPercentageCompletedPosition == true)
			{
				// Same correction with the percentage position kept fixed, adjusting title, date
				// and duration. It runs after the duration block, so when both changed the
				// percentage correction is applied last.
				var corrections = TaskElementsPositionManager.GetCorrection(_style.DefaultTaskSettings.PercentageCompletedPosition, _style.DefaultTaskSettings.IntervalTextPosition, _style.DefaultTaskSettings.IntervalDatePosition, _style.DefaultTaskSettings.DurationPosition);

				if (corrections.TaskTitlePosition != Style.DefaultTaskSettings.IntervalTextPosition)
				{
					_style.DefaultTaskSettings.IntervalTextPosition = corrections.TaskTitlePosition;
					_style.DefaultTaskSettings.IsHorizontalConnectorVisible = _style.DefaultTaskSettings.IntervalTextPosition == IntervalTextPosition.Horizontal_connector;
					_style.DefaultTaskSettings.HorizontalConnectorSettings.LineWeight = _style.DefaultTaskSettings.IsHorizontalConnectorVisible ? ConnectorSettings.ThinConnectorThickness : ConnectorSettings.InvisibleConnectorThickness;
				}
				if (corrections.TaskDatePosition != Style.DefaultTaskSettings.IntervalDatePosition)
				{
					_style.DefaultTaskSettings.IntervalDatePosition = corrections.TaskDatePosition;
				}
				if (corrections.TaskDurationPosition != Style.DefaultTaskSettings.DurationPosition)
				{
					_style.DefaultTaskSettings.DurationPosition = corrections.TaskDurationPosition;
				}
			}

			// Runs last, so every task picks up the positions left by both corrections.
			ApplyPositionChangesForTaskElements(Style.DefaultTaskSettings, slideBackgroundColor, isPlusEdition);
		}

        /// <summary>
        /// Clears IsNew on the document and cascades MarkOld to every milestone, every task and the
        /// style.
        /// </summary>
        public override void MarkOld()
        {
            IsNew = false;
            foreach (var milestone in Milestones)
            {
                milestone.MarkOld();
            }
            foreach (var task in Tasks)
            {
                task.MarkOld();
            }

            Style.MarkOld();
        }
    }
}

/*
 * Backs a WPF task pane that edits general timeline settings and pushes each edit into the current
 * presentation. The pane listens to PropertyChanged on its TimelineGeneralSettingsUIWrapper data
 * context. Each property name is looked up in a static map that the static constructor builds
 * once. The matching action writes the new value into the style of PresentationDom.CurrentDocument
 * and updates the shapes on the active slide, mostly through RendererV2. After the action runs, a
 * new PowerPoint undo entry is started and a usage counter for that property is incremented in the
 * background, while a separate setter opens the one pane section that matches a timeline element
 * type.
 */
namespace MelneRia.TaskPanes
{
    using System;
    using System.Collections.Generic;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using MelneRia.Controller;
    using MelneRia.Dom;
    using LanlaRo;
    using LanlaRo.Mapping;
    using DataObjects;
    using System.ComponentModel;
    using System.Windows.Input;
    using log4net;
    using Otl.ViewModels;
    using Microsoft.Office.Interop.PowerPoint;
    using ScaleInterval = LanlaRo.ScaleInterval;

    [System.Reflection.Obfuscation(Exclude=true, Feature="renaming")]
    public partial class CustomTaskPaneGeneral : UserControl
    {
        /// <summary>
        /// Maps a wrapper property name to the action that applies that property's new value. It is
        /// filled once in the static constructor and only read afterwards. Properties with no entry
        /// are ignored by HandleDataPropertyChanged.
        /// </summary>
        private static readonly Dictionary<string, Action<TimelineGeneralSettingsUIWrapper>> DataPropertyChangedHandlerMap;
        /// <summary>
        /// Assigned at the end of the static constructor, so it is already set before any instance
        /// handler logs through it.
        /// </summary>
        public static ILog Logger;

        /// <summary>
        /// InitializeComponent must run before the Section expanders are touched, because it
        /// creates the named elements of this partial class.
        /// </summary>
        public CustomTaskPaneGeneral()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Write-only. Assigning a value collapses every section and then expands the one matching
        /// the element type, so at most one section is open afterwards. Both end-cap texts share
        /// the end-caps section, and the elapsed-time label text opens the timeband section rather
        /// than the elapsed-time one. A value not listed throws ArgumentOutOfRangeException after
        /// the sections have already been collapsed, which leaves all four closed.
        /// </summary>
        public TimelineElementType ActiveSectionType
        {
            set
            {
                this.CollapseAllSections ();
                switch(value)
                {
                    case TimelineElementType.Shape:
                        this.SectionTimeband.IsExpanded = true;
                        break;
                    case TimelineElementType.LeftEndCapText:
                        this.SectionEndCaps.IsExpanded = true;
                        break;
                    case TimelineElementType.RightEndCapText:
                        this.SectionEndCaps.IsExpanded = true;
                        break;
                    case TimelineElementType.TodayMarkerText:
                        this.SectionTodayMarker.IsExpanded = true;
                        break;
                    case TimelineElementType.ElapsedTimeText:
                        this.SectionElapsedTime.IsExpanded = true;
                        break;
                    case TimelineElementType.ElapsedTimeLabelText:
                        this.SectionTimeband.IsExpanded = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        /// <summary>
        /// Collapses the four expanders. The ActiveSectionType setter calls it first so that only
        /// the chosen section stays open.
        /// </summary>
        private void CollapseAllSections()
        {
            this.SectionTimeband.IsExpanded = false;
            this.SectionElapsedTime.IsExpanded = false;
            this.SectionTodayMarker.IsExpanded = false;
            this.SectionEndCaps.IsExpanded = false;
        }

        /// <summary>
        /// Moves the PropertyChanged subscription from the old data context to the new one. Edits
        /// on a replaced wrapper then no longer reach this pane, and the new wrapper is subscribed
        /// once per assignment.
        /// </summary>
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Logger.Info("Entered General Task Pane HandleDataContextChanged");
            // The old value is tested with a type check because it may be null or of any type.
            // Removing a handler that was never added has no effect.
            if (e.OldValue is INotifyPropertyChanged)
                ((INotifyPropertyChanged) e.OldValue).PropertyChanged -= this.HandleDataPropertyChanged;

            // The explicit cast throws InvalidCastException if DataContext holds anything other
            // than a TimelineGeneralSettingsUIWrapper or null. A null context disables the whole
            // pane, so no edit can be made without settings to apply it to.
            var dataContext = (TimelineGeneralSettingsUIWrapper)this.DataContext;
            this.IsEnabled = dataContext != null;

            if (dataContext != null)
                dataContext.PropertyChanged += this.HandleDataPropertyChanged;

            // Asks WPF to re-evaluate CanExecute on its commands, since their availability can
            // depend on the new context and on the enabled state set above.
            CommandManager.InvalidateRequerySuggested ();
        }

        /// <summary>
        /// Routes one property change of the wrapper to its apply action. Each handled change runs
        /// in a fixed order: the action runs, then a new undo entry is started, then a counter
        /// keyed by the property name is incremented. Unmapped properties skip all three steps, so
        /// changes the map does not know produce no undo boundary and no count.
        /// </summary>
        private void HandleDataPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            TimelineGeneralSettingsUIWrapper dataContext = (TimelineGeneralSettingsUIWrapper)this.DataContext;
            Action<TimelineGeneralSettingsUIWrapper> dataPropertyChangedHandler = GetDataPropertyChangedHandler (e.PropertyName);
            if (dataPropertyChangedHandler != null)
            {
                // The wait cursor object covers the apply action, the undo entry and the
                // scheduling of the counter. It is disposed at the end of the using block even if
                // the action throws.
                using (new WaitCursorManager ())
                {
                    dataPropertyChangedHandler (dataContext);
                    // Called after the action, so the slide changes that the action made come
                    // before the new undo boundary.
                    PptUtils.StartNewUndoEntry ();

                    // The lambda captures e, so the counter uses this event's property name.
                    // RunActionAsync is given the increment and the handler does not wait for it
                    // to finish.
                    AsyncUtility.RunActionAsync (() => CountersManager.IncrementCounter (
                        e.PropertyName,
                        eCountersGroups.TimelineSettings));
                }
            }
        }

        /// <summary>
        /// Returns null when the name has no entry, because TryGetValue sets the out value to its
        /// default. A null name, which PropertyChanged uses to mean that all properties changed,
        /// makes TryGetValue throw ArgumentNullException.
        /// </summary>
        private static Action<TimelineGeneralSettingsUIWrapper> GetDataPropertyChangedHandler(string propertyName)
        {
            Action<TimelineGeneralSettingsUIWrapper> action;
            DataPropertyChangedHandlerMap.TryGetValue(propertyName, out action);
            return action;
        }

        /// <summary>
        /// Runs once, before the first instance is created or a static member is used, and builds
        /// the handler map. Keys are produced by Nameof from expression lambdas, so renaming a
        /// wrapper property breaks the build instead of silently dropping its entry. Add throws on
        /// a repeated key, which here would surface as a TypeInitializationException and leave the
        /// class unusable. Most entries pass two lambdas to
        /// OtlController.PersistPartiallyRedrawAndSelect: one stores the value in the document
        /// style and the other updates the slide shapes.
        /// </summary>
        static CustomTaskPaneGeneral()
        {
            var map = new Dictionary<string, Action<TimelineGeneralSettingsUIWrapper>>();
            // The timeband font entries write into TimebandFontSettings and pass the new value,
            // together with the rendering map, straight to the renderer. Each lambda reads data at
            // the time it runs, not when it is created.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimebandFontName), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TimebandFontSettings.FontName = data.TimebandFontName,
                    ()=>RendererV2.ApplyTimebandFontNameChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TimebandFontName));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimebandFontSize), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TimebandFontSettings.FontSize = data.TimebandFontSize,
                    ()=>RendererV2.ApplyTimebandFontSizeChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TimebandFontSize));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimebandFontIsBold), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TimebandFontSettings.IsBold = data.TimebandFontIsBold,
                    ()=>RendererV2.ApplyTimebandFontIsBoldChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TimebandFontIsBold));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimebandFontIsItalic), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TimebandFontSettings.IsItalic = data.TimebandFontIsItalic,
                    ()=>RendererV2.ApplyTimebandFontIsItalicChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TimebandFontIsItalic));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimebandFontIsUnderlined), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TimebandFontSettings.IsUnderlined = data.TimebandFontIsUnderlined,
                    ()=>RendererV2.ApplyTimebandFontIsUnderlinedChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TimebandFontIsUnderlined));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimebandForegroundColor), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TimebandFontSettings.ForegroundColor = data.TimebandForegroundColor,
                    ()=>RendererV2.ApplyTimebandForegroundColorChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TimebandForegroundColor));
            });

            // The timeband fill color is stored directly on TimelineSettings, not in the font
            // settings.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimebandColor), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TimebandColor = data.TimebandColor,
                    ()=>RendererV2.ApplyTimebandColorChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TimebandColor));
            });

            // The date format is stored in ScaleSettings. Its renderer call receives the whole
            // current document rather than the new value.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimescaleDateFormat), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    () => PresentationDom.CurrentDocument.Style.ScaleSettings.DateFormat = data.TimescaleDateFormat,
                    ()=> RendererV2.ApplyTimebandDateFormatChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument));
            });

            // The scale interval uses PersistRedrawAndSelect instead of the partial variant. There
            // is no per-shape apply lambda, and SelectTimebandFirstTextSegment is passed as the
            // selection step.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TimescaleScaleInterval), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistRedrawAndSelect(
                    () => PresentationDom.CurrentDocument.Style.ScaleSettings.IntervalType = data.TimescaleScaleInterval,
                    OtlController.SelectTimebandFirstTextSegment);
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.ElapsedTimeStyle), delegate(TimelineGeneralSettingsUIWrapper data) {
                // The selection is read before the redraw, so the decision below reflects what was
                // selected when the style changed.
                var selectedShape = PptUtils.GetSelectedShape();
                var elapsedTimeShapeSelected = selectedShape != null && (selectedShape.Name == PresentationDom.CurrentDocument.RenderingMap.Timeband.ElapsedTimeShapeName
                                                                         || selectedShape.Name == PresentationDom.CurrentDocument.RenderingMap.Timeband.ElapsedRectangleShapeName);

                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.ElapsedTimeStyle = data.ElapsedTimeStyle,
                    ()=>RendererV2.ApplyElapsedTimeStyleChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument));

                // When neither elapsed-time shape was selected, this handler does not change the
                // selection.
                if (!elapsedTimeShapeSelected) return;
                
                // Example: if the elapsed rectangle was selected, any style other than
                // HideTimeline reselects ElapsedTimeShapeName, not the rectangle. HideTimeline
                // moves the selection to the first timeband text segment instead.
                if (data.ElapsedTimeStyle == ElapsedTimeStyle.HideTimeline)
                {
                    OtlController.SelectTimebandFirstTextSegment();
                }
                else
                {
                    PptUtils.SelectShapeByName(PresentationDom.CurrentDocument.RenderingMap.Timeband.ElapsedTimeShapeName);
                }
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.ElapsedTimeColor), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.ElapsedTimeColor = data.ElapsedTimeColor,
                    ()=>RendererV2.ApplyElapsedTimeChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TodayMarkerPosition), delegate(TimelineGeneralSettingsUIWrapper data) {
                // Two flags are taken before the redraw, one for the marker shape and one for its
                // text. Each flag reselects its own shape by name unless the position becomes
                // None, in which case the selection falls back to the first timeband text segment.
                var selectedShape = PptUtils.GetSelectedShape();
                var todayMarkerSelected = selectedShape != null && selectedShape.Name == PresentationDom.CurrentDocument.RenderingMap.Timeband.TodayMarkerShapeName;
                var todayMarkerTextSelected = selectedShape != null && selectedShape.Name == PresentationDom.CurrentDocument.RenderingMap.Timeband.TodayMarkerTextShapeName;

                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TodayMarkerPosition = data.TodayMarkerPosition,
                    ()=>RendererV2.ApplyTodayMarkerPositionChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument));

                if (todayMarkerSelected)
                {
                    if (data.TodayMarkerPosition == TodayMarkerPosition.None)
                    {
                        OtlController.SelectTimebandFirstTextSegment();
                    }
                    else
                    {
                        PptUtils.SelectShapeByName(PresentationDom.CurrentDocument.RenderingMap.Timeband.TodayMarkerShapeName);
                    }
                }
                
                // This check is made independently of the one above. Both can only be true if the
                // marker and its text have the same shape name.
                if (todayMarkerTextSelected)
                {
                    if (data.TodayMarkerPosition == TodayMarkerPosition.None)
                    {
                        OtlController.SelectTimebandFirstTextSegment();
                    }
                    else
                    {
                        PptUtils.SelectShapeByName(PresentationDom.CurrentDocument.RenderingMap.Timeband.TodayMarkerTextShapeName);
                    }
                }
            });

            // A color change, unlike a position change, does not adjust the selection here.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.TodayMarkerColor), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.TodayMarkerColor = data.TodayMarkerColor,
                    ()=>RendererV2.ApplyTodayMarkerChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.TodayMarkerColor));
            });

            // The left end-cap entries store their values in TimelineSettings.LeftCapsIsVisible
            // and in StartYearFont.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.LeftCapsIsVisible), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.LeftCapsIsVisible = data.LeftCapsIsVisible,
                    ()=>RendererV2.ApplyLeftEndCapsVisibilityChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument, data.LeftCapsIsVisible));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.LeftCapsFontName), delegate(TimelineGeneralSettingsUIWrapper data) {
                // Font changes for the left cap go through a PptTextboxChangeManager bound to the
                // left end-cap shape on the active slide. A new manager is created each time the
                // lambda runs.
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.StartYearFont.FontName = data.LeftCapsFontName,
                    ()=>RendererV2.ApplyEndCapsFontNameChange(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.LeftEndCapsShapeName), data.LeftCapsFontName));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.LeftCapsFontSize), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.StartYearFont.FontSize = data.LeftCapsFontSize,
                    ()=>RendererV2.ApplyEndCapsFontSizeChange(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.LeftEndCapsShapeName), data.LeftCapsFontSize));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.LeftCapsFontIsBold), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.StartYearFont.IsBold = data.LeftCapsFontIsBold,
                    ()=>RendererV2.ApplyEndCaptFontWeight(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.LeftEndCapsShapeName), data.LeftCapsFontIsBold));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.LeftCapsFontIsItalic), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.StartYearFont.IsItalic = data.LeftCapsFontIsItalic,
                    ()=>RendererV2.ApplyEndCapsFontStyle(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.LeftEndCapsShapeName), data.LeftCapsFontIsItalic));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.LeftCapsFontIsUnderlined), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.StartYearFont.IsUnderlined = data.LeftCapsFontIsUnderlined,
                    ()=>RendererV2.ApplyEndCapsTextDecoration(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.LeftEndCapsShapeName), data.LeftCapsFontIsUnderlined));
            });

            // The foreground color uses ApplyLeftCapsChange with the rendering map instead of a
            // change manager.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.LeftCapsForegroundColor), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.StartYearFont.ForegroundColor = data.LeftCapsForegroundColor,
                    ()=>RendererV2.ApplyLeftCapsChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.LeftCapsForegroundColor));
            });

            // The right end-cap entries follow the same pattern as the left ones, storing their
            // values in RightCapsIsVisible and in EndYearFont.
            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.RightCapsIsVisible), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.RightCapsIsVisible = data.RightCapsIsVisible,
                    ()=>RendererV2.ApplyRightEndCapsVisibilityChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument, data.RightCapsIsVisible));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.RightCapsFontName), delegate(TimelineGeneralSettingsUIWrapper data) {
                // The right cap's change managers are created with ApplyNegativeOffset set to
                // true, which the left cap's managers never set.
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.EndYearFont.FontName = data.RightCapsFontName,
                    ()=>RendererV2.ApplyEndCapsFontNameChange(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.RightEndCapsShapeName){ApplyNegativeOffset = true}, data.RightCapsFontName));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.RightCapsFontSize), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.EndYearFont.FontSize = data.RightCapsFontSize,
                    ()=>RendererV2.ApplyEndCapsFontSizeChange(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.RightEndCapsShapeName){ApplyNegativeOffset = true}, data.RightCapsFontSize));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.RightCapsFontIsBold), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.EndYearFont.IsBold = data.RightCapsFontIsBold,
                    ()=>RendererV2.ApplyEndCaptFontWeight(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.RightEndCapsShapeName){ApplyNegativeOffset = true}, data.RightCapsFontIsBold));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.RightCapsFontIsItalic), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.EndYearFont.IsItalic = data.RightCapsFontIsItalic,
                    ()=>RendererV2.ApplyEndCapsFontStyle(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.RightEndCapsShapeName){ApplyNegativeOffset = true}, data.RightCapsFontIsItalic));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.RightCapsFontIsUnderlined), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.EndYearFont.IsUnderlined = data.RightCapsFontIsUnderlined,
                    ()=>RendererV2.ApplyEndCapsTextDecoration(new PptTextboxChangeManager(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap.Timeband.RightEndCapsShapeName){ApplyNegativeOffset = true}, data.RightCapsFontIsUnderlined));
            });

            map.Add(Nameof<TimelineGeneralSettingsUIWrapper>.Property(i => i.RightCapsForegroundColor), delegate(TimelineGeneralSettingsUIWrapper data) {
                OtlController.PersistPartiallyRedrawAndSelect(
                    ()=>PresentationDom.CurrentDocument.Style.TimelineSettings.EndYearFont.ForegroundColor = data.RightCapsForegroundColor,
                    ()=>RendererV2.ApplyRightCapsChange(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument.RenderingMap, data.RightCapsForegroundColor));
            });

            // The field is assigned only after every entry has been added.
            DataPropertyChangedHandlerMap = map;
            // The logger is named after the declaring type, which is found by reflection on the
            // method that is currently running.
            Logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }
    }
}

/*
 * Lets a WPF task pane edit the formatting and placement of one timeline milestone on the current
 * PowerPoint slide. The pane's DataContext is a MilestoneUIWrapper, and the control listens to
 * that wrapper's PropertyChanged events. Each changed property name is looked up in a static table
 * that routes it to one static Apply method. Most Apply methods first write the new value into the
 * milestone held by PresentationDom.CurrentDocument, then ask RendererV2 to update only the
 * affected shapes, and then save the document. Changes to shape type and to the side of the
 * timeband move or rebuild slide shapes directly. After each handled change, a new undo entry is
 * started and a usage counter is incremented in the background.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using DataObjects;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using MelneRia.Controller;
using MelneRia.Dom;
using LanlaRo;
using LanlaRo.Mapping;
using Otl.ViewModels;

namespace MelneRia.TaskPanes
{
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public partial class CustomTaskPaneMilestone : UserControl
    {
        /// <summary>
        /// Shared by every instance; it is named after this control's type so its log lines can be
        /// filtered per pane.
        /// </summary>
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Returns a dictionary that maps data properties to handlers in this class
        /// </summary>
        private static readonly Dictionary<string, Action<MilestoneUIWrapper>> DataPropertyChangedHandlerMap = new Dictionary<string, Action<MilestoneUIWrapper>>
        {
            //title
            { Nameof<MilestoneUIWrapper>.Property(i => i.TitleForegroundColor), i => ApplyTitleForegroundColor(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.TitleFontName), i => ApplyTitleFontName(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.TitleFontSize), i => ApplyTitleFontSizeChange(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.TitleFontIsBold), i => ApplyTitleFontIsBold(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.TitleFontIsItalic), i => ApplyTitleFontIsItalic(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.TitleFontIsUnderlined), i => ApplyTitleFontIsUnderlined(i) },

            //date
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateForegroundColor), i => ApplyDateForegroundColor(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateFontName), i => ApplyDateFontName(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateFontSize), i => ApplyDateFontSize(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateFontIsBold), i => ApplyDateFontIsBold(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateFontIsItalic), i => ApplyDateFontIsItalic(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateFontIsUnderlined), i => ApplyDateFontIsUnderlined(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateIsVisible), i => ApplyDateVisibilityChange(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.DateFormat), i => ApplyDateFormatChange(i) },

            //shape
            { Nameof<MilestoneUIWrapper>.Property(i => i.ShapeSize), i => ApplyShapeSizeChange(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.Color), i => ApplyShapeColorChange(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.MilestoneShape), i => ApplyMilestoneShapeChange(i) },
            { Nameof<MilestoneUIWrapper>.Property(i => i.AboveTimeband), i => ApplyPositionRelativeToTimeband(i) },

            //connector
            { Nameof<MilestoneUIWrapper>.Property(i => i.ConnectorColor), i => ApplyConnectorColorChange(i) }
        };

        /// <summary>
        /// Constructor
        /// </summary>
        public CustomTaskPaneMilestone()
        {
            // Builds the XAML content, including the four section expanders that ActiveSectionType
            // and CollapseAllSections switch between.
            this.InitializeComponent();
        }

        /// <summary>
        /// Expands only the section of the given section type
        /// </summary>
        public TimelineElementSection ActiveSectionType
        {
            set
            {
                // All sections are collapsed first, so at most one stays open. An undefined
                // section value still leaves every section collapsed before the exception below is
                // thrown.
                this.CollapseAllSections();

                switch (value)
                {
                    case TimelineElementSection.Date:
                        this.SectionMilestoneDate.IsExpanded = true;
                        break;
                    case TimelineElementSection.Title:
                        this.SectionMilestoneTitle.IsExpanded = true;
                        break;
                    case TimelineElementSection.Connector:
                        this.SectionMilestoneConnector.IsExpanded = true;
                        break;
                    case TimelineElementSection.Shape:
                        this.SectionMilestoneShape.IsExpanded = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("value");
                }
            }
        }

        /// <summary>Collapses all expanders</summary>
        private void CollapseAllSections()
        {
            this.SectionMilestoneTitle.IsExpanded = false;
            this.SectionMilestoneDate.IsExpanded = false;
            this.SectionMilestoneShape.IsExpanded = false;
            this.SectionMilestoneConnector.IsExpanded = false;
        }

        /// <summary>Handles the case where the selected milestone has changed</summary>
        private void HandleDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the old wrapper stops edits to a milestone that is no longer
            // shown from reaching this pane's handlers.
            Logger.Info("Entered HandleDataContextChanged");

            // Detach old listener if any
            if (e.OldValue != null)
            {
                (e.OldValue as MilestoneUIWrapper).PropertyChanged -= HandleDataPropertyChanged;
            }

            // A DataContext that is not a MilestoneUIWrapper makes this cast throw; null is
            // allowed and disables the pane.
            var data = (MilestoneUIWrapper)DataContext;
            // Attach new listener
            if (data != null)
            {
                IsEnabled = true;
                data.PropertyChanged += HandleDataPropertyChanged;
            }
            else
            {
                IsEnabled = false;
            }

            // Makes WPF re-evaluate the CanExecute state of its commands, so buttons bound to
            // commands reflect the newly enabled or disabled pane.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>Detects what was changed, and acts appropriately</summary>
        private void HandleDataPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes that the wrapper makes by its own rules are ignored here. Such changes start
            // no undo entry and add no count, which keeps derived updates from being applied a
            // second time.
            if (((MilestoneUIWrapper)DataContext).PropertyChangedByInternalRules)
            {
                return;
            }

            // Property names that are missing from DataPropertyChangedHandlerMap give a null
            // handler, so only the mapped formatting properties touch the slide.
            Action<MilestoneUIWrapper> propertyChangedHandler = GetDataPropertyChangedHandler(e.PropertyName);
            if (propertyChangedHandler != null)
            {
                var data = (MilestoneUIWrapper)DataContext;
                propertyChangedHandler(data);
                // The undo entry is started only after the handler has changed the slide, so the
                // whole change is grouped as one undo step. This also happens when
                // ApplyPartialUpdate has logged and swallowed a failure.
                PptUtils.StartNewUndoEntry();
                // Counting runs asynchronously, so it does not hold up the UI thread after the
                // edit. The property name itself is the counter key.
                AsyncUtility.RunActionAsync(() => DataObjects.CountersManager.IncrementCounter(e.PropertyName, DataObjects.eCountersGroups.Milestone));
            }
        }

        /// <summary>
        /// TryGetValue leaves handler at its default of null when the name is not a key, and that
        /// null is what HandleDataPropertyChanged checks for.
        /// </summary>
        private static Action<MilestoneUIWrapper> GetDataPropertyChangedHandler(string propertyName)
        {
            Action<MilestoneUIWrapper> handler;
            DataPropertyChangedHandlerMap.TryGetValue(propertyName, out handler);

            return handler;
        }

        #region Apply Changes To Milestone

        #region Position Relative To Timeband

        /// <summary>
        /// The model flag is set before the Move calls. Afterwards the resulting title top, and the
        /// marker top for flags, are read back from the slide and stored, so the model matches what
        /// was drawn. The document is saved inside the using block, before the position handler is
        /// disposed.
        /// </summary>
        private static void UpdateMilestonePositionRelativeToTimeband(Guid internalId, bool aboveTimeband)
        {
            Milestone milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            MilestoneMap map = PresentationDom.CurrentDocument.RenderingMap.GetMilestoneMapById(internalId);

            using (new TasksShapesPositionHandlerForMilestonePositionRelativeToTimebandChange(milestone))
            {
                milestone.AboveTimeband = aboveTimeband;
                if (aboveTimeband)
                {
                    MoveMilestoneAboveTimeband(milestone, map);
                }
                else
                {
                    MoveMilestoneBelowTimeband(milestone, map);
                }

                var titleShape = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
                milestone.TitleTop = titleShape.Top;
                // update the vertical positions of the markers since they depend on alignment above or below the timeband
                if (milestone.IsFlag)
                {
                    var markerShape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);
                    milestone.ShapeTop = markerShape.Top;
                }
                PresentationDom.SaveCurrentDocument();
            }
        }

        /// <summary>
        /// Flag milestones and other milestone styles use different layout rules, so the work is
        /// split by IsFlag. MoveMilestoneAboveTimeband does the same split for the opposite side.
        /// </summary>
        private static void MoveMilestoneBelowTimeband(Milestone milestone, MilestoneMap map)
        {
            if (milestone.IsFlag)
            {
                MoveFlagMilestoneBelowTimeband(milestone, map);
            }
            else
            {
                MoveNonFlagMilestoneBelowTimeband(milestone, map);
            }
        }

        /// <summary>
        /// The marker overlaps the timeband top by 7% of the timeband height for Small, or 10% for
        /// other sizes. For example, with top 100, height 20 and marker height 10, a Small marker
        /// gets top 100 + 1.4 - 10 = 91.4.
        /// </summary>
        private static void MoveNonFlagMilestoneAboveTimeband(Milestone m, MilestoneMap map)
        {
            var timeband = RendererV2.GetTimebandRc();
            var shape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);
            switch (m.QuickShapeSize)
            {
                case MilestoneShapeSize.Small:
                    shape.Top = timeband.Top + timeband.Height * 0.07f - shape.Height;
                    break;
                case MilestoneShapeSize.Medium:
                case MilestoneShapeSize.Large:
                    shape.Top = timeband.Top + timeband.Height * 0.1f - shape.Height;
                    break;
                default:
                    shape.Top = timeband.Top + timeband.Height * 0.1f - shape.Height;
                    break;
            }

            // The rotation depends on the side of the timeband, so the marker can point toward the
            // timeband. That side is read from the milestone after AboveTimeband has been set.
            shape.Rotation = RendererV2.GetMilestoneMarkerShapeRotationAngle(m.Style, m.BelowTimeband);

            // y is the lowest free position for stacked text. With no connector it is 2 points
            // above the marker, for example 89.4. With a connector of height 15, the connector
            // ends at the marker top (76.4 to 91.4), and y becomes 76.4.
            float y = shape.Top - 2;
            var connector = PptUtils.GetShapeByNameSafe(map.ConnectorShapeName);
            if (connector != null)
            {
                connector.Top = shape.Top - connector.Height;
                y = connector.Top;
            }

            var date = PptUtils.GetShapeByNameSafe(map.DateShapeName);
            if (date != null)
            {
                date.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorCenter;
                date.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorTop;
                // The date sits directly above y. Its text is anchored to the top, while the title
                // text is anchored to the bottom, so both grow away from each other.
                date.Top = y - date.Height;
            }

            var title = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
            title.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorCenter;
            title.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorBottom;
            // The title stacks 2 points above the date when the date is shown; otherwise its
            // bottom edge is at y.
            title.Top = (m.ShowDate ? date.Top - 2 : y) - title.Height;
        }

        /// <summary>
        /// This mirrors MoveNonFlagMilestoneAboveTimeband: the marker overlaps the timeband bottom
        /// by 7% or 10% of its height. For example, with bottom 120 and height 20, a Small marker
        /// gets top 118.6.
        /// </summary>
        private static void MoveNonFlagMilestoneBelowTimeband(Milestone m, MilestoneMap map)
        {
            var timeband = RendererV2.GetTimebandRc();
            var shape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);
            switch (m.QuickShapeSize)
            {
                case MilestoneShapeSize.Small:
                    shape.Top = timeband.Bottom - timeband.Height * 0.07f;
                    break;
                case MilestoneShapeSize.Medium:
                case MilestoneShapeSize.Large:
                    shape.Top = timeband.Bottom - timeband.Height * 0.1f;
                    break;
                default:
                    shape.Top = timeband.Bottom - timeband.Height * 0.1f;
                    break;
            }

            shape.Rotation = RendererV2.GetMilestoneMarkerShapeRotationAngle(m.Style, m.BelowTimeband);

            // Text starts 2 points under the marker. A connector hangs from the marker's bottom
            // edge instead, and the text then starts right where the connector ends.
            float y = shape.Bottom() + 2;
            var connector = PptUtils.GetShapeByNameSafe(map.ConnectorShapeName);
            if (connector != null)
            {
                connector.Top = shape.Bottom();
                y = connector.Bottom();
            }

            var date = PptUtils.GetShapeByNameSafe(map.DateShapeName);
            if (date != null)
            {
                date.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorCenter;
                date.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorMiddle;
                date.Top = y;
            }

            var title = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
            title.TextFrame2.HorizontalAnchor = MsoHorizontalAnchor.msoAnchorCenter;
            title.TextFrame2.VerticalAnchor = MsoVerticalAnchor.msoAnchorTop;
            // The title goes 2 points below the date when the date is shown; otherwise it starts
            // at y.
            title.Top = m.ShowDate ? date.Bottom() + 2 : y;
        }

        private static void MoveMilestoneAboveTimeband(Milestone milestone, MilestoneMap map)
        {
            if (milestone.IsFlag)
            {
                MoveFlagMilestoneAboveTimeband(milestone, map);
            }
            else
            {
                MoveNonFlagMilestoneAboveTimeband(milestone, map);
            }
        }

        /// <summary>
        /// The flag is mirrored from below to above. The amount it reaches below the timeband
        /// bottom is subtracted from the timeband top. For example, with timeband 100 to 120 and
        /// flag bottom 150, the offset is 30, and the flag and its pole both get top 70.
        /// </summary>
        private static void MoveFlagMilestoneAboveTimeband(Milestone m, MilestoneMap map)
        {
            var timebandRc = RendererV2.GetTimebandRc();
            var flagShape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);

            float markerHeightBelowTimeband = flagShape.Bottom() - timebandRc.Bottom;
            float y = timebandRc.Top - markerHeightBelowTimeband;

            TranslateFlagMilestoneShapes(m, map, flagShape, y, y);
        }

        /// <summary>
        /// The mirror case: the gap between the flag bottom and the timeband top is added to the
        /// timeband bottom. For example, with timeband 100 to 120 and flag bottom 90, the flag gets
        /// top 130 while the pole starts at the timeband bottom, 120.
        /// </summary>
        private static void MoveFlagMilestoneBelowTimeband(Milestone m, MilestoneMap map)
        {
            var timebandRc = RendererV2.GetTimebandRc();
            var flagShape = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);

            float markerHeightBelowTimeband = timebandRc.Top - flagShape.Bottom();
            float y = timebandRc.Bottom + markerHeightBelowTimeband;

            TranslateFlagMilestoneShapes(m, map, flagShape, y, timebandRc.Bottom);
        }

        /// <summary>
        /// The flag and its pole are moved first, because the title and date are then centered
        /// vertically on the flag's new middle.
        /// </summary>
        private static void TranslateFlagMilestoneShapes(Milestone m, MilestoneMap map, Shape flagShape, float top, float poleTop)
        {
            flagShape.Top = top;

            var polePin = PptUtils.GetShapeByNameSafe(map.ConnectorShapeName);
            polePin.Top = poleTop;

            var title = PptUtils.GetShapeByNameSafe(map.TitleShapeName);
            var date = PptUtils.GetShapeByNameSafe(map.DateShapeName);

            // The date height counts only when the date is shown. For example, title 20 and date
            // 10 around a flag middle of 85 give a title top of 70 and a date top of 90.
            float totalHeight = title.Height + (m.ShowDate ? date.Height : 0);
            float titleTop = flagShape.MiddleY() - totalHeight / 2;

            title.Top = titleTop;
            if (date != null)
            {
                // The date is kept directly under the title whenever its shape exists, even when
                // ShowDate is false.
                date.Top = title.Bottom();
            }
        }

        #endregion Position Relative To Timeband

        #region Shape Type

        /// <summary>
        /// There are three paths. If the marker shape is missing, the style is stored and the whole
        /// slide is redrawn. For a Curly target, or in a document with flag milestones, all
        /// milestones are re-rendered. Otherwise only this milestone's marker is swapped in place.
        /// </summary>
        private static void UpdateMilestoneShape(Guid internalId, MilestoneStyle newShapeType)
        {
            PptUtils.GetActiveSlideSafe();
            Milestone milestone = PresentationDom.CurrentDocument.GetMilestoneById(internalId);
            MilestoneMap map = PresentationDom.CurrentDocument.RenderingMap.GetMilestoneMapById(internalId);
            MilestoneStyle oldShapeType = milestone.Style;
            var flag = PptUtils.GetShapeByNameSafe(map.MarkerShapeName);
            if (flag == null)
            {
                using (new WaitCursorManager())
                {
                    // Here the document is saved before the slide is redrawn, so the redraw works
                    // from the stored style; the wait cursor covers the full redraw.
                    milestone.Style = newShapeType;
                    PresentationDom.SaveCurrentDocument();
                    OtlController.RedrawCurrentSlide();
                }
            }
            else
            {
                if (newShapeType == MilestoneStyle.Curly || PresentationDom.CurrentDocument.HasFlagMilestones())
                {
                    milestone.Style = newShapeType;
                    // Clearing the custom title position lets the re-render place the title for
                    // the new style.
                    milestone.TitleTopIsCustom = false;
                    // Re-rendering can replace the shapes, so the selected part is recorded by its
                    // role (connector, date, marker or title) and not by its shape name.
                    MilestoneShapeSelection selected = GetSelectedShapeType(map);
                    OtlController.RerenderMilestones();
                    ReselectShape(map, selected);
                }
                else
                {
                    UpdateMilestoneShapeWithoutFlags(newShapeType, milestone, flag, map, oldShapeType);
                }
                PresentationDom.SaveCurrentDocument();
            }
        }

        private static void UpdateMilestoneShapeWithoutFlags(MilestoneStyle newShapeType, Milestone milestone, Shape currentShape, 
            MilestoneMap map, MilestoneStyle oldShapeType)
        {
            using (new TasksShapesPositionHandlerForMilestoneBoundsChange(milestone))
            {
                // The left edge and horizontal middle are read before the shape is deleted,
                // because they are needed to place the replacement marker.
                float x = currentShape.Left;
                float middleX = currentShape.MiddleX();
                var connectorShape = PptUtils.GetShapeByNameSafe(map.ConnectorShapeName);

                milestone.Style = newShapeType;

                var selectedShape = PptUtils.GetSelectedShape();
                // The selection is also checked before the delete, since afterwards the old marker
                // no longer exists to compare against.
                var shapeWasSelected = selectedShape.Name == map.MarkerShapeName;
                
                currentShape.Delete();

                if (connectorShape != null)
                {
                    // Switching to or from Curly discards the existing connector. Its name is
                    // cleared from the map so the map no longer points to a deleted shape, and
                    // null is passed on to the renderer.
                    if (oldShapeType == MilestoneStyle.Curly || newShapeType == MilestoneStyle.Curly)
                    {
                        connectorShape.Delete();
                        connectorShape = null;
                        map.ConnectorShapeName = null;
                    }
                }

                RendererV2.CreateNonFlagMilestoneShapes(
                    PptUtils.GetActiveSlideSafe(),
                    oldShapeType,
                    x, middleX,
                    milestone, map,
                    connectorShape,
                    PresentationDom.CurrentDocument.Style.TimelineSettings.Has3DEffect);

                // The marker is reselected by the name now stored in the map, after the renderer
                // has run, so the user's selection follows the new marker.
                if (shapeWasSelected)
                {
                    PptUtils.SelectShapeByName(map.MarkerShapeName);
                }
            }
        }

        #endregion Shape Type

        #endregion Apply Changes To Milestone

        #region Apply Changes

        /// <summary>
        /// The selected shape's name is compared with the map's shape names in order: connector,
        /// date, marker, title. The first match wins. It returns None when there is no map, when
        /// the selected name is empty, or when nothing matches.
        /// </summary>
        private static MilestoneShapeSelection GetSelectedShapeType(MilestoneMap map)
        {
            var currentlySelectedShapeId = PptUtils.GetSelectedShape().Name;
            if (map == null || String.IsNullOrEmpty(currentlySelectedShapeId))
            {
                return MilestoneShapeSelection.None;
            }
            else if (!String.IsNullOrEmpty(map.ConnectorShapeName) && map.ConnectorShapeName.Equals(currentlySelectedShapeId))
            {
                return MilestoneShapeSelection.Connector;
            }
            else if (!String.IsNullOrEmpty(map.DateShapeName) && map.DateShapeName.Equals(currentlySelectedShapeId))
            {
                return MilestoneShapeSelection.Date;
            }
            else if (!String.IsNullOrEmpty(map.MarkerShapeName) && map.MarkerShapeName.Equals(currentlySelectedShapeId))
            {
                return MilestoneShapeSelection.Marker;
            }
            else if (!String.IsNullOrEmpty(map.TitleShapeName) && map.TitleShapeName.Equals(currentlySelectedShapeId))
            {
                return MilestoneShapeSelection.Title;
            }

            return MilestoneShapeSelection.None;
        }

        private static void ReselectShape(MilestoneMap map, MilestoneShapeSelection selectedShapeType)
        {
            // The map is fetched again by milestone id because re-rendering may have replaced the
            // map passed in. The old map is only used here for its MilestoneId.
            map = PresentationDom.CurrentDocument.RenderingMap.GetMilestoneMapById(map.MilestoneId);
            // For None, this gives String.Empty, which is then passed to SelectShapeByName.
            var shapeName = GetSelectedShapeName(map, selectedShapeType);
            PptUtils.SelectShapeByName(shapeName);
        }

        private static string GetSelectedShapeName(MilestoneMap map, MilestoneShapeSelection selectedShapeType)
        {
            switch (selectedShapeType)
            {
                case MilestoneShapeSelection.Connector:
                    return map.ConnectorShapeName;
                case MilestoneShapeSelection.Date:
                    return map.DateShapeName;
                case MilestoneShapeSelection.Marker:
                    return map.MarkerShapeName;
                case MilestoneShapeSelection.Title:
                    return map.TitleShapeName;
                default:
                    return String.Empty;
            }
        }

        /// <summary>
        /// The order is: update the model, render, then save. Render actions that read settings
        /// back from the milestone depend on the model being set first. Any exception is logged and
        /// swallowed, so a failed set or render also skips the save.
        /// </summary>
        private static void ApplyPartialUpdate(Guid milestoneId, Action<Milestone> setFieldAction, Action renderAction)
        {
            try
            {
                Milestone milestone = PresentationDom.CurrentDocument.GetMilestoneById(milestoneId);
                setFieldAction(milestone);
                renderAction();
                PresentationDom.SaveCurrentDocument();
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot apply partial update", ex);
            }
        }

        /// <summary>
        /// This path is not wrapped in ApplyPartialUpdate. Here the renderer receives the new size
        /// directly, and an exception from it is not caught here, so it reaches
        /// HandleDataPropertyChanged.
        /// </summary>
        private static void ApplyMilestoneTitleFontSizeChange(Guid internalId, int newFontSize, Action<Milestone, Font2> action)
        {
            RendererV2.ApplyMilestoneTitleFontSizeChange(internalId, newFontSize, action);
            PresentationDom.SaveCurrentDocument();
        }

        private static void SetTitleFontName(Milestone milestone, Font2 font)
        {
            // The name is read from the milestone model, not from the wrapper. So it only reflects
            // the new choice once ApplyPartialUpdate has written the model.
            font.Name = milestone.CustomSettings.TitleFontSettings.FontName;
        }

        private static void SetDateFontName(Milestone milestone, Font2 font)
        {
            font.Name = milestone.CustomSettings.DateFontSettings.FontName;
        }

        private static void ApplyTitleForegroundColor(MilestoneUIWrapper data)
        {
            // The render step colors the title shape with the wrapper's value directly. The shape
            // is found through the map's title shape name.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.TitleFontSettings.ForegroundColor = data.TitleForegroundColor,
                () => RendererV2.ApplyMilestoneComponentChange(data.Data.InternalId,
                    i => i.TitleShapeName,
                    (slide, shape) => RendererV2.SetShapeTextColor(slide, shape, data.TitleForegroundColor)));
        }

        private static void ApplyTitleFontName(MilestoneUIWrapper data)
        {
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.TitleFontSettings.FontName = data.TitleFontName,
                () => RendererV2.ApplyMilestoneTitleFontChange(data.Data.InternalId, SetTitleFontName));
        }

        private static void ApplyTitleFontSizeChange(MilestoneUIWrapper data)
        {
            // The action sets the font size from the model's title font size; the new size itself
            // goes to the renderer as an argument.
            ApplyMilestoneTitleFontSizeChange(data.Data.InternalId, data.TitleFontSize,
                (m, f) => f.Size = (float)m.CustomSettings.TitleFontSettings.FontSize);
        }

        private static void ApplyTitleFontIsBold(MilestoneUIWrapper data)
        {
            // Bold and italic are converted from the model's bool into Office's tri-state value
            // before being applied to the title font.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.TitleFontSettings.IsBold = data.TitleFontIsBold,
                () => RendererV2.ApplyMilestoneTitleFontChange(data.Data.InternalId,
                    (m, f) => f.Bold = PptUtils.ToMsoTriState(m.CustomSettings.TitleFontSettings.IsBold)));
        }

        private static void ApplyTitleFontIsItalic(MilestoneUIWrapper data)
        {
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.TitleFontSettings.IsItalic = data.TitleFontIsItalic,
                () => RendererV2.ApplyMilestoneTitleFontChange(data.Data.InternalId,
                    (m, f) => f.Italic = PptUtils.ToMsoTriState(m.CustomSettings.TitleFontSettings.IsItalic)));
        }

        private static void ApplyTitleFontIsUnderlined(MilestoneUIWrapper data)
        {
            // Underlining is applied as an underline style converted from the bool, not as a
            // tri-state.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.TitleFontSettings.IsUnderlined = data.TitleFontIsUnderlined,
                () => RendererV2.ApplyMilestoneTitleFontChange(data.Data.InternalId,
                    (m, f) => f.UnderlineStyle = PptUtils.ToUnderlineStyle(m.CustomSettings.TitleFontSettings.IsUnderlined)));
        }

        private static void ApplyDateForegroundColor(MilestoneUIWrapper data)
        {
            // This works like ApplyTitleForegroundColor, but it targets the shape named by the
            // map's date shape name.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.DateFontSettings.ForegroundColor = data.DateForegroundColor,
                () => RendererV2.ApplyMilestoneComponentChange(data.Data.InternalId,
                    i => i.DateShapeName,
                    (slide, shape) => RendererV2.SetShapeTextColor(slide, shape, data.DateForegroundColor)));
        }

        private static void ApplyDateFontName(MilestoneUIWrapper data)
        {
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.DateFontSettings.FontName = data.DateFontName,
                () => RendererV2.ApplyMilestoneDateFontChange(data.Data.InternalId, SetDateFontName));
        }

        private static void ApplyDateFontSize(MilestoneUIWrapper data)
        {
            // The date size goes into the model first, and the render action then reads it back
            // from the model, unlike the title size path.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.DateFontSettings.FontSize = data.DateFontSize,
                () => RendererV2.ApplyMilestoneDateFontChange(data.Data.InternalId,
                    (m, f) => f.Size = (float)m.CustomSettings.DateFontSettings.FontSize));
        }

        private static void ApplyDateFontIsBold(MilestoneUIWrapper data)
        {
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.DateFontSettings.IsBold = data.DateFontIsBold,
                () => RendererV2.ApplyMilestoneDateFontChange(data.Data.InternalId,
                    (m, f) => f.Bold = PptUtils.ToMsoTriState(m.CustomSettings.DateFontSettings.IsBold)));
        }

        private static void ApplyDateFontIsItalic(MilestoneUIWrapper data)
        {
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.DateFontSettings.IsItalic = data.DateFontIsItalic,
                () => RendererV2.ApplyMilestoneDateFontChange(data.Data.InternalId,
                    (m, f) => f.Italic = PptUtils.ToMsoTriState(m.CustomSettings.DateFontSettings.IsItalic)));
        }

        private static void ApplyDateFontIsUnderlined(MilestoneUIWrapper data)
        {
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.DateFontSettings.IsUnderlined = data.DateFontIsUnderlined,
                () => RendererV2.ApplyMilestoneDateFontChange(data.Data.InternalId,
                    (m, f) => f.UnderlineStyle = PptUtils.ToUnderlineStyle(m.CustomSettings.DateFontSettings.IsUnderlined)));
        }

        private static void ApplyDateVisibilityChange(MilestoneUIWrapper data)
        {
            // Only ShowDate is changed here; the renderer is left to show or hide the date for
            // this milestone.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.ShowDate = data.DateIsVisible,
                () => RendererV2.ApplyMilestoneDateVisibilityChange(data.Data.InternalId));
        }

        private static void ApplyDateFormatChange(MilestoneUIWrapper data)
        {
            // The wrapper's DateFormat is itself a wrapper, and its Data value is what is stored
            // on the milestone.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.DateFormat = data.DateFormat.Data,
                () => RendererV2.ApplyMilestoneDateFormatChange(data.Data.InternalId));
        }

        private static void ApplyShapeSizeChange(MilestoneUIWrapper data)
        {
            // The model property is QuickShapeSize, the same value the non-flag layout methods
            // switch on.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.QuickShapeSize = data.ShapeSize,
                () => RendererV2.ApplyMilestoneShapeSizeChange(data.Data.InternalId));
        }

        private static void ApplyShapeColorChange(MilestoneUIWrapper data)
        {
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.Color = data.Color,
                () => RendererV2.ApplyMilestoneShapeColorChange(data.Data.InternalId));
        }

        private static void ApplyMilestoneShapeChange(MilestoneUIWrapper data)
        {
            // The shape type change goes through UpdateMilestoneShape, which chooses between
            // redrawing and replacing shapes.
            UpdateMilestoneShape(data.Data.InternalId, data.MilestoneShape);
        }

        private static void ApplyPositionRelativeToTimeband(MilestoneUIWrapper data)
        {
            // The side of the timeband is applied through
            // UpdateMilestonePositionRelativeToTimeband, which also saves the document itself.
            UpdateMilestonePositionRelativeToTimeband(data.Data.InternalId, data.AboveTimeband);
        }

        private static void ApplyConnectorColorChange(MilestoneUIWrapper data)
        {
            // The connector color is stored in the milestone's connector settings before the
            // renderer recolors the connector.
            ApplyPartialUpdate(data.Data.InternalId,
                i => i.CustomSettings.ConnectorSettings.Color = data.ConnectorColor,
                () => RendererV2.ApplyMilestoneConnectorColorChange(data.Data.InternalId));
        }

        #endregion Apply Changes
    }
}

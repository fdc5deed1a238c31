/*
 * Serves the add-in's custom ribbon. Office loads the markup from GetCustomUI, hands the IRibbonUI
 * to Ribbon_Load, and then calls the public methods by the names given in that markup, both to
 * handle clicks and to ask for labels, images, counts and enabled or visible states. Most click
 * handlers commit pending edits through DoAcceptChanges, offer an upgrade for Plus-only choices,
 * change CurrentDocument, then save or redraw through the controller or renderer and record a
 * usage counter. Getters read state only when Office asks, so handlers invalidate the stored
 * ribbon after each change, which requires Ribbon_Load to have run first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Interop;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using System.Windows.Forms;
using Exception = System.Exception;
using RenviRo;
using DataObjects;
using DataObjects.Model;
using Otl.Views.Common;
using OtlLicenseManagement;
using LanlaRo;
using MelneRia.Dom;
using Action = System.Action;

namespace MelneRia
{
  [ComVisible(true)]
  [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
  public partial class Ribbon : IRibbonExtensibility
  {
    #region class members

    /// <summary>
    /// Shared by every instance and keyed by this class's type, so all handlers log under one
    /// logger name; the handlers that catch exceptions log them here before showing a message.
    /// </summary>
    public static log4net.ILog Logger = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Page index handed to WizardPageSelector when the timeline settings wizard opens; the
    /// milestone and interval table handlers pass the literal indexes 1 and 2 to the same selector.
    /// </summary>
    public const int TimelineStylePageIndex = 3;

    /// <summary>
    /// Set true by the power-on click and by DisablePowerOnButton, and cleared by
    /// EnablePowerOnButton; GetPowerOnEnabled returns its negation, so the button greys out once
    /// used until something re-enables it.
    /// </summary>
    private bool _powerOnButtonUsedInThisSession = false;

    /// <summary>
    /// True while a wizard dialog opened by ShowWpfEditWizardDialog or RunwPFTimelineCreationWizard
    /// is in progress; both methods lower it in a finally block, so an exception inside the wizard
    /// can't leave it raised.
    /// </summary>
    public bool InsideWizard = false;

    /// <summary>
    /// Ribbon handle that Office passes to Ribbon_Load. It is null until then, and every Invalidate
    /// or InvalidateControl call in this class goes through it, so no handler that refreshes the
    /// ribbon may run before the load callback.
    /// </summary>
    public IRibbonUI ribbon;

    #endregion

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnChangeTimelineSettings(IRibbonControl control)
    {
      // Commits pending edits through the controller before the clone is taken, so the settings
      // wizard opens on a copy that includes them; the wait cursor is released before the dialog
      // appears.
      using (new WaitCursorManager())
      {
        DoAcceptChanges();
      }

      ShowFrmConfigureTimelineNew();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void ShowFrmConfigureTimelineNew()
    {
      // The wizard edits this copy; the edited document reaches the slide only through
      // OnWizardFinish, and only when the dialog returns true.
      var documentClone = CurrentDocument.DeepClone();
      ShowWpfEditWizardDialog(documentClone, new WizardPageSelector(TimelineStylePageIndex));
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnMilestoneTable_Click(IRibbonControl control)
    {
      // Unlike the settings and intervals handlers, this one catches any failure from accepting,
      // cloning or the wizard and only logs it, with no message shown to the user.
      try
      {
        using (new WaitCursorManager())
        {
          DoAcceptChanges();
        }

        var documentClone = CurrentDocument.DeepClone();
        ShowWpfEditWizardDialog(documentClone, new WizardPageSelector(1));
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnEditIntervalsTable_Click(IRibbonControl control)
    {
      using (new WaitCursorManager())
      {
        DoAcceptChanges();
      }

      var documentClone = CurrentDocument.DeepClone();
      ShowWpfEditWizardDialog(documentClone, new WizardPageSelector(2));
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnDevBtnRunTests(IRibbonControl control)
    {
      try
      {
        // Looks for the UI test assembly in the add-in's base directory; when it is missing an
        // error box names the full path and nothing else runs.
        var directory = System.AppDomain.CurrentDomain.BaseDirectory; 
        var testAssemblyPath = System.IO.Path.Combine(directory, "Otl.IntegrationTests.UI.dll");

        if (!System.IO.File.Exists(testAssemblyPath))
        {
          OtlMessageBox.ErrorMsg("Cannot find tests assembly [" + testAssemblyPath + "]");
          return;
        }

        // Loads the assembly and creates its form by type name through reflection. The result is
        // dynamic, so members such as TestHost and ShowDialog are bound only at run time, and a
        // missing type or member surfaces as an exception that the catch below logs and shows.
        var assembly = Assembly.LoadFrom(testAssemblyPath);
        dynamic otlTest = assembly.CreateInstance("Otl.IntegrationTests.UI.MainForm");
        dynamic thisRibbon = otlTest.TestHost;

        // Gives the test host RenderOtlDocument, so it can render a serialized timeline into a
        // chosen presentation and slide, plus the live application object, and then runs the form
        // modally.
        thisRibbon.RenderAction = new Action<string, int, string>(RenderOtlDocument);
        thisRibbon.PptApplication = Globals.ThisAddIn.Application;

        otlTest.ShowDialog();
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
        OtlMessageBox.ErrorMsg("Cannot run tests:" + exception);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnDevBtnReproduceRenderingPerformanceIssue(IRibbonControl control)
    {
      Logger.Info("Entered OnDevBtnReproduceRenderingPerformanceIssue");

      var slide = PptUtils.GetActiveSlideSafe();

      // One stopwatch is started and stopped around each render-plus-delete cycle and reset after
      // logging, so each log line holds the time of a single cycle rather than a running total.
      var stopwatcher = new System.Diagnostics.Stopwatch();

      // 1000 cycles, each adding 100 text boxes and then deleting every shape on the active slide,
      // so any shapes already on that slide are removed too; StartNewUndoEntry is called after
      // every cycle.
      for (int i = 0; i < 1000; i++)
      {
        stopwatcher.Start();
        GenerateShapesSet(slide);
        DeleteAllShapes(slide);
        stopwatcher.Stop();
        Logger.InfoFormat("Render+delete took {0} ms", stopwatcher.ElapsedMilliseconds);
        stopwatcher.Reset();

        PptUtils.StartNewUndoEntry();

      }

      Logger.Info("Finished OnDevBtnReproduceRenderingPerformanceIssue");
    }

    private static void DeleteAllShapes(Slide slide)
    {
      // Shapes is 1-based and renumbers after each delete, so removing index 1 until Count reaches
      // 0 clears the slide without skipping anything; it removes every shape, not only those the
      // test added.
      while (slide.Shapes.Count > 0)
        slide.Shapes[1].Delete();
    }

    private static void GenerateShapesSet(Slide slide)
    {
      // Adds 100 identical text boxes, each 100 by 100 points, all stacked at position (100, 100).
      var shapesCount = 100;

      for(int i=0;i<shapesCount;i++)
      {
        var shape = slide.Shapes.AddTextbox(
          MsoTextOrientation.msoTextOrientationHorizontal, 100, 100, 100, 100);

        // Tags each box the way timeline shapes are tagged, so the measured cost includes that
        // marking.
        shape.MarkAsOtlShape();

        shape.TextFrame2.TextRange.Text = "Test test test";
        // +mn-lt is the theme's minor (body) Latin font reference, so the text follows the
        // presentation theme instead of a fixed font name.
        shape.TextFrame2.TextRange.Font.Name = "+mn-lt";
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnNewTimeline_Click(IRibbonControl control)
    {
      // The splash stays up while the document is built; RunwPFTimelineCreationWizard hides it
      // when the wizard window activates and closes it in its finally block.
      MelneRia.Controller.OtlController.ShowSplashScreen("Loading timeline wizard...");

      // Theme colours come from the active slide and the body font from the active presentation;
      // both go into the new document and into the wizard, so the defaults match the current
      // theme.
      var themeColors = PptThemeUtils.GetThemeColorsForColorPickerControl(PptUtils.GetActiveSlideSafe());
      var themeFontName = GetThemeFontName();
      // A Standard-type document seeds the wizard; the edition flag and the user's European date
      // setting are fixed into it here.
      var document = OtlDocument.Create(TimeLineType.Standard, themeFontName, themeColors, LicenseManager.IsPlusEdition(), OtlUserSettings.GetUseEuropeanDateFormat());

      RunwPFTimelineCreationWizard(document, themeColors, themeFontName, GetPowerpointMainWindow());
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void ShowWpfEditWizardDialog(OtlDocument document, WizardPageSelector pageSelector)
    {
      // Raised before anything else so it covers the whole wizard session; the finally block
      // lowers it even when building or showing the wizard throws.
      InsideWizard = true;

      try
      {
        Brabetro.Views.TimelineWizard.TransparentWindow wizardForm;
        // Only the construction of the window happens under the wait cursor; the normal cursor is
        // back before the modal dialog takes over.
        using (new WaitCursorManager())
        {
          var themeColors = PptThemeUtils.GetThemeColorsForColorPickerControl(PptUtils.GetActiveSlideSafe());
          wizardForm = new Brabetro.Views.TimelineWizard.TransparentWindow(document, themeColors, isNewTimeline: false);
          wizardForm.SlideHeight = PptUtils.GetMasterSlideHeight();
          wizardForm.ThemeDefaultFont = GetThemeFontName();
          // Moves the wizard to the requested page before it is shown, for example
          // TimelineStylePageIndex for the settings button.
          pageSelector.Apply(wizardForm.ViewModel);
        }

        // The window is shown modally over PowerPoint's main window. A result of true applies the
        // edited document; false or null leaves the slide as it was.
        var result = TrialStatusNotification.ShowWpfDialog(wizardForm, GetPowerpointMainWindow());

        if (result == true)
        {
          using (new WaitCursorManager())
          {
            OnWizardFinish(wizardForm.ViewModel.Document);
          }
          // Panes refresh after rendering and outside the wait-cursor block, so they read the
          // document as OnWizardFinish stored it.
          MelneRia.Controller.OtlController.RefreshTaskPanes(false);
        }
      }
      catch (Exception ex)
      {
        Logger.Error(ex);
        OtlMessageBox.ErrorMsg("Cannot edit timeline:" + ex.Message);
      }
      finally
      {
        InsideWizard = false;

        // Invalidating the whole ribbon makes Office call every getter again, so enabled states
        // and labels catch up with whatever the wizard changed.
        this.ribbon.Invalidate();
      }
    }

    private static string GetThemeFontName()
    {
      // Body font of the active presentation's theme; it becomes the default text font for new and
      // converted timelines and is also handed to the wizard.
      return PptThemeUtils.GetThemeFonts(PptUtils.GetActivePresentationSafe()).BodyFont;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private bool RunwPFTimelineCreationWizard(OtlDocument document, int[,] themeColors, string themeFontName, IntPtr parentHwnd)
    {
      // Stays false unless the dialog returned a value and no exception occurred; this is what the
      // method returns.
      var dialogResult = false;

      try
      {
        Brabetro.Views.TimelineWizard.TransparentWindow wizardForm = null;

        // The flag is raised inside the outer try, so the outer finally, which also closes the
        // splash, runs on every exit, including the early return when the tutorial is declined.
        InsideWizard = true; 

        try
        {
          OtlFontSettings.BeginFontNameInitialization();

          // Timing starts here and stops in ActivationAction, so the logged duration runs from
          // this point until the wizard window is activated.
          var instrumentationObject = new DurationInstrumentation("CreateNewTimeline", "WpfWizard");
          using (new WaitCursorManager())
          {
            // On the first new timeline after an activation that set this flag, the tutorial
            // dialog comes first; declining it cancels creation and the method returns false.
            if (LicenseManager.IsPlusEdition() && OtlUserSettings.GetTimelineCreatedOnPlusActivatedFirst()) 
            {
              if (!NewTimelineClick_FirstPlusTimelineShow(parentHwnd)) 
                return false;
            }

            // The local and wizardForm refer to the same window; wizardForm is needed after the
            // using block, where the dialog is shown.
            var timelineWizard = wizardForm = new Brabetro.Views.TimelineWizard.TransparentWindow(document, themeColors);            
            timelineWizard.SlideHeight = PptUtils.GetMasterSlideHeight();
            timelineWizard.ThemeDefaultFont = themeFontName;
            // Runs when the window activates: it stops the timer and hides the splash, so the
            // splash disappears just as the wizard appears.
            timelineWizard.ActivationAction = delegate { instrumentationObject.StopAndLogTime(); MelneRia.Controller.OtlController.HideSplashScreen(); };
          }

          // Shown over the parent handle passed in, which btnNewTimeline_Click takes from
          // GetPowerpointMainWindow.
          var result = TrialStatusNotification.ShowWpfDialog(wizardForm, parentHwnd);

          // Only a confirmed wizard creates a slide and renders; cancel leaves the presentation
          // untouched.
          if (result == true)
            NewtimelineClick_WizardFinish(wizardForm);

          dialogResult = result.Value;
        }
        catch (Exception ex)
        {
          // Any failure is logged, reported with its message and turned into a false result
          // instead of reaching Office.
          Logger.Error(ex);
          OtlMessageBox.ErrorMsg("Cannot create timeline:" + ex.Message);
          dialogResult = false;
        }
      }
      finally
      {
        // Runs after the inner catch as well as on the early return: it lowers the wizard flag,
        // refreshes every ribbon control and closes the splash in case ActivationAction never ran.
        InsideWizard = false; 
       
        this.ribbon.Invalidate();
        MelneRia.Controller.OtlController.CloseSplashScreen();
      }

      return dialogResult;
    }

    private void NewtimelineClick_WizardFinish(Brabetro.Views.TimelineWizard.TransparentWindow dlg)
    {
      // The new slide is added first because OnWizardFinish renders onto whichever slide is active
      // at that moment.
      MelneRia.Controller.OtlController.AddNewSlide();

      using (new WaitCursorManager())
      {
        // With a template chosen, the document comes from importing the template data and the
        // template title is counted; otherwise the wizard's own document is rendered and its
        // timeline type is counted.
        if (dlg.ViewModel.IsTemplateSelected)
        {
          OnWizardFinish(MelneRia.Controller.OtlController.ImportTimelineDomFromTemplate(dlg.ViewModel.TemplateData));
          // Counters run on a background task so the click path doesn't wait for them; the lambdas
          // capture dlg and read its view model on that task.
          RunActionAsync(() => SetTimelineCreationFromTemplateUsageCounters(dlg.ViewModel.TemplateData.Title));            
        }
        else
        {
          OnWizardFinish(dlg.ViewModel.Document);
          RunActionAsync(() => SetTimelineCreationUsageCounters(dlg.ViewModel.Document.TimeLineType));
        }
      }

      // When the first-timeline setting reports true, it is updated through SetFirstTimelineDate
      // and the controller sends a first-timeline analytics event asynchronously.
      if (OtlUserSettings.GetFirstTimelineDate())
      {
        OtlUserSettings.SetFirstTimelineDate();        
        MelneRia.Controller.OtlController.SendFirstTimelineAnalyticsAsync();
      }
    }

    private bool NewTimelineClick_FirstPlusTimelineShow(IntPtr parentHwnd)
    {
      // Shown modally over the same parent as the wizard; any result other than true counts as not
      // confirmed, and the caller then aborts creation.
      var watchTutorial = new Brabetro.Views.Misc.WatchTutorial();

      var dlgResult = TrialStatusNotification.ShowWpfDialog(watchTutorial, parentHwnd);
      if (dlgResult != true)
        return false;

      // Sets back to 0 the flag that ShowFirstInstallDialogs_ActivationFromCommandLine sets to 1,
      // so the tutorial precedes only the first creation after that activation.
      OtlUserSettings.SetTimelineCreatedOnPlusActivatedFirst(0);

      return true;
    }

    private static void SetTimelineCreationFromTemplateUsageCounters(string templateName)
    {
      // Counts by template title inside the from-template group; it is called from a background
      // task.
      CountersManager.IncrementCounter(templateName, eCountersGroups.create_new_timeline_from_template);
    }

    /// <summary>
    /// Starts the action on the default task scheduler and returns without waiting; a null action
    /// gives a null task instead of an exception. Callers here discard the task, so an exception
    /// inside the action stays on that task and never reaches the ribbon handler.
    /// </summary>
    private static System.Threading.Tasks.Task RunActionAsync(Action action)
    {
      if (action == null)
        return null;

      var task = new System.Threading.Tasks.Task(action);
      task.Start();
      return task;
    }

    private static void SetTimelineCreationUsageCounters(TimeLineType timeLineType)
    {
      // Maps each counted timeline type to its counter in the create-new group; Standard and any
      // other type without a case record nothing. SetUsageCounters keeps the same mapping for the
      // convert group.
      switch (timeLineType)
      {
        case TimeLineType.Metro:
          CountersManager.IncrementCounter(eCounters.tlFlat, eCountersGroups.create_new_timeline_by_category);
          break;
        case TimeLineType.ModernTimelineFlatStyle:
          CountersManager.IncrementCounter(eCounters.tlModernFlat, eCountersGroups.create_new_timeline_by_category);
          break;
        case TimeLineType.ModernTimelineLeafStyle:
          CountersManager.IncrementCounter(eCounters.tlModernLeaf, eCountersGroups.create_new_timeline_by_category);
          break;
        case TimeLineType.Gantt:
          CountersManager.IncrementCounter(eCounters.tlGantt, eCountersGroups.create_new_timeline_by_category);
          break;
        case TimeLineType.Phases:
          CountersManager.IncrementCounter(eCounters.tlPhases, eCountersGroups.create_new_timeline_by_category);
          break;
        case TimeLineType.Intervals:
          CountersManager.IncrementCounter(eCounters.tlIntervals, eCountersGroups.create_new_timeline_by_category);
          break;
      }
    }

    /// <summary>
    /// Test-host callback: finds the open presentation whose FullName equals applicationPath by
    /// exact string comparison, takes the slide by ID, rebuilds the document from its serialized
    /// text, renders it and stores it back on the slide. When no presentation matches, nothing
    /// happens.
    /// </summary>
    private static void RenderOtlDocument(string serializedDom, int slideId, string applicationPath)
    {
      Presentation destinationPresentation = null;
      Slide slide = null;

      Microsoft.Office.Interop.PowerPoint.Presentations presentations = Globals.ThisAddIn.Application.Presentations;

      foreach (Presentation pres in presentations)
        if (pres.FullName == applicationPath)
        {
          destinationPresentation = pres;
          break;
        }

      if (destinationPresentation != null)
      {
        // FindBySlideID looks the slide up by its ID rather than by its position, so reordering
        // slides doesn't change which slide is targeted.
        slide = destinationPresentation.Slides.FindBySlideID(slideId);

        var dom = Dom.PresentationDom.Load(serializedDom);

        var renderer = new RendererV2(slide,dom);
        renderer.RenderTimeline();

        // Saving after rendering keeps the document stored on the slide in step with the shapes
        // just drawn.
        Dom.PresentationDom.SaveDocumentToSlide(slide, dom);
      }
    }

    /// <summary>
    /// Releases a COM wrapper by calling ReleaseComObject until its reference count reaches 0; null
    /// is ignored and any exception, such as one for a non-COM object, is swallowed.
    /// </summary>
    protected static void NAR(object o)
    {
      if (o == null)
        return;
      try
      {
        while (System.Runtime.InteropServices.Marshal.ReleaseComObject(o) > 0) ;
      }
      catch { }
      finally
      {
        o = null;
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void ConvertStyle_Click(IRibbonControl control, string id, int index)
    {
      // Gallery ids are compared in lower case, so any casing in the ribbon markup works both for
      // the special cases below and for RibbonControlIndexToTimelineType.
      id = id.ToLower();
      switch (id)
      {
        // Chronology adds a table to the slide instead of changing the style, and returns before
        // the type lookup, which would throw for this id.
        case "chronology":
          {
            using (new WaitCursorManager())
            {
              DoAcceptChanges();
              CreateChronology(control);
              CountersManager.IncrementCounter(eCounters.convertToChronology, eCountersGroups.convert_timeline_by_category);
            }
            return;
          }

        case "flatorgel":
          {
            using (new WaitCursorManager())
            {
              DoAcceptChanges();
              // Flips the 3D flag; the counter is chosen from the new value, so turning 3D on
              // counts as the 3D conversion and turning it off counts as the flat one.
              CurrentDocument.Style.TimelineSettings.Has3DEffect = !CurrentDocument.Style.TimelineSettings.Has3DEffect;
              CountersManager.IncrementCounter(CurrentDocument.Style.TimelineSettings.Has3DEffect ? eCounters.convertStyleFlat3d : eCounters.convertStyleFlat2d, eCountersGroups.convert_timeline_by_category);
            }
            // Content-changed handling runs after the flag has been flipped and outside the
            // wait-cursor block.
            MelneRia.Controller.OtlController.HandleDocumentContentChanged();
            return;
          }
      }

      // Throws ArgumentException for an id that isn't one of the six style ids.
      var typeFromId = RibbonControlIndexToTimelineType(id);     

      var isPlusEdition = LicenseManager.IsPlusEdition();
      // Only the two modern styles are gated. After the upgrade dialog the license is checked
      // again: if the user isn't Plus now, the conversion is dropped; otherwise the ribbon is
      // refreshed so the Plus markers update, and the conversion continues.
      if (!isPlusEdition && (typeFromId == TimeLineType.ModernTimelineLeafStyle || typeFromId == TimeLineType.ModernTimelineFlatStyle))
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Convert style", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          //Checking if through the "Why Upgrade Dialog" user chose to proceed and upgrade to the Plus edition. 
          //If after completing purchase the license is now of the Plus edition, the task will be completed, 
          //otherwise -  nothong will happen. 
          if(!justUpgraded)
            return;

          this.ribbon.Invalidate();
      }

        // Picking the current type again skips the conversion, but HandleDocumentContentChanged
        // still runs below.
        if (CurrentDocument.TimeLineType != typeFromId)
        {
            using (new WaitCursorManager())
            {
                ChangeTimelineType(id);                
            }
        }

      MelneRia.Controller.OtlController.HandleDocumentContentChanged();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void ChangeTaskShape_Click(IRibbonControl control, string id, int index)
    {
      // Enum.Parse throws for an id that doesn't name a TaskShape member, before any license check
      // or change takes place.
      var newTaskShape = (TaskShape) System.Enum.Parse(typeof (TaskShape), id);

      var isPlusEdition = LicenseManager.IsPlusEdition();

      // Free users may pick only the shapes in FreeTaskShapes; any other shape goes through the
      // upgrade dialog and is applied only if the license is Plus afterwards.
      if (!isPlusEdition && !ImageListResources.FreeTaskShapes.Contains(newTaskShape))
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Change tasks shape", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

          this.ribbon.Invalidate();
      }

      var t = (TaskShape) System.Enum.Parse(typeof (TaskShape), id);
      // The shape is first set on every task in the document model; the controller then saves and
      // redraws the task shapes on the slide.
      ChangeTaskShape(t);
      MelneRia.Controller.OtlController.SaveAndChangeAllTaskShapes();

      // The counter is recorded by shape name on a background task.
      RunActionAsync(() => CountersManager.IncrementCounter(newTaskShape.ToString(), eCountersGroups.tab_change_tasks_shape));
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void ChangeMilestoneStyle_Click(IRibbonControl control, string id, int index)
    {
      // RendererUtils.IsPlusOnly decides which milestone styles need Plus; the rest of the flow
      // mirrors the task-shape handler.
      var newStyle = (MilestoneStyle)System.Enum.Parse(typeof(MilestoneStyle), id);

      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition && RendererUtils.IsPlusOnly(newStyle))
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Change milestones shape", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

        this.ribbon.Invalidate();
      }

      var s = (MilestoneStyle) System.Enum.Parse(typeof (MilestoneStyle), id);
      // The controller restyles every milestone first, then the document is saved and the task
      // panes are refreshed.
      MelneRia.Controller.OtlController.ChangeAllMilestonesStyle(s);

      Dom.PresentationDom.SaveCurrentDocument();
      MelneRia.Controller.OtlController.RefreshTaskPanes(false);

      RunActionAsync(() => CountersManager.IncrementCounter(newStyle.ToString(), eCountersGroups.tab_change_milestones_shape));
    }

    /// <summary>
    /// Takes the HWND of the active PowerPoint window and lets Win32Window resolve the main window
    /// from it. If any step throws, it falls back to the process's main window handle, which can
    /// itself be IntPtr.Zero.
    /// </summary>
    internal static IntPtr GetPowerpointMainWindow()
    {
      IntPtr ptr = IntPtr.Zero;
      try
      {
        var powerpointWindowId = (IntPtr)Globals.ThisAddIn.Application.ActiveWindow.HWND;
        ptr = Win32Window.GetMainWindow(powerpointWindowId);
      }
      catch (Exception)
      {
        ptr = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
      }
      return ptr;
    }

    /// <summary>
    /// Expects an id that is already lower case; the six ids map to timeline types and anything
    /// else throws ArgumentException. ConvertStyle_Click and ChangeTimelineType both rely on this
    /// mapping.
    /// </summary>
    private TimeLineType RibbonControlIndexToTimelineType(string id)
    {

      switch (id)
      {
          case "modern" :
          {
            return TimeLineType.ModernTimelineFlatStyle;
          }
          case "leaf" :
          {
            return TimeLineType.ModernTimelineLeafStyle;
          }
        case "metro":
          {
            return TimeLineType.Metro;
          }

        case "gantt":
          {
            return TimeLineType.Gantt;
          }

        case "phases":
          {
            return TimeLineType.Phases;
          }

        case "intervals":
          {
            return TimeLineType.Intervals;
          }

        default:
          {
            throw new ArgumentException("index");
          }
      }
    }



    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void ChangeTimelineType(string id)
    {
      // The document converts itself to the new type using the theme font and colours, the
      // European date setting, the edition and the slide's background colour; the convert-group
      // counter follows.
      var newTimelineType = RibbonControlIndexToTimelineType(id);
      var themeColors = PptThemeUtils.GetThemeColorsForColorPickerControl(PptUtils.GetActiveSlideSafe());

      CurrentDocument.ChangeTimelineType(newTimelineType, GetThemeFontName(), themeColors, OtlUserSettings.GetUseEuropeanDateFormat(),
        LicenseManager.IsPlusEdition(), PptUtils.GetActiveSlideBackgroundColor());

      SetUsageCounters(newTimelineType);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void OnWizardFinish(OtlDocument doc)
    {

      // The duration object is disposed when the block ends, so the logged time covers both saves,
      // the render and the undo entry.
      using (var timeRenderingInstrumentation = new DurationInstrumentation("FullRendering", "TimelineRendering"))
      {
        
        var slide = PptUtils.GetActiveSlideSafe();

        // Stamps the add-in version only when the document has none, so an edited timeline keeps
        // the version it was first made with.
        if (string.IsNullOrEmpty(doc.OriginalAssemblyVersion))
          doc.OriginalAssemblyVersion = AddinVersion.GetAddinVerString();

        // The document is stored on the slide and made current before rendering, so the renderer
        // works on the same document the slide holds.
        PresentationDom.SaveDocumentToSlideAndSetCurrentSlide(slide, doc);
      
        var renderer = new RendererV2(slide, doc);
        renderer.RenderTimeline();

        // Saved a second time after rendering, so anything the renderer put into the document is
        // stored on the slide too; a new undo entry follows.
        PresentationDom.SaveDocumentToSlideAndSetCurrentSlide(slide, doc);

        PptUtils.StartNewUndoEntry();
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void PrepareActiveSlide()
    {
      // Returns quietly when there is no active slide, no timeline on it or no current document;
      // otherwise it sets milestone overlap handling to DisableAfterRender and enables the
      // add-in's timeline features.
      var activeSlide = PptUtils.GetActiveSlideSafe();
      if (activeSlide == null)
        return;
      if (!PresentationDom.SlideHasTimeline(activeSlide))
        return;

      var doc = CurrentDocument;

      if (doc == null)
          return;

      var hasDocumentBeenModified = false;

      doc.RenderingOptions.MilestonesOverlappingHandlingOptions = MilestonesOverlappingHandlingOptions.DisableAfterRender;

      if(hasDocumentBeenModified)
          MelneRia.Controller.OtlController.HandleDocumentContentChanged();

      Globals.ThisAddIn.EnableDisableTimeline(true);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void CreateChronology(IRibbonControl control)
    {
        // Reads the document straight from the slide rather than from CurrentDocument; with no
        // slide or no timeline it returns silently.
        var slide = PptUtils.GetActiveSlideSafe();
        if(slide == null)
            return;

        var doc = MelneRia.Dom.PresentationDom.GetTimelineDomFromSlide(slide);
        if(doc == null)
            return;

        // A timeline with neither visible milestones nor visible tasks gets an explanation instead
        // of an empty table.
        if (!doc.VisibleMilestones.Any() && !doc.VisibleTasks.Any())
        {
            OtlMessageBox.InfoMsg("Add Milestones or Intervals to your timeline and try again.\n\nChronology table cannot be created because there are no Milestones or Intervals in this timeline. ");
            return;
        }

        // The builder receives the slide's size together with the slide and the document.
        var slideSize = PptUtils.GetSlideSize(slide);
        var chronologyBuilder = new ChronologyBuilder(slide, slideSize, doc);
        chronologyBuilder.CreateChronology();
    }

    /// <summary>
    /// Convert-group twin of SetTimelineCreationUsageCounters; types without a case record nothing.
    /// </summary>
    private void SetUsageCounters(TimeLineType timeLineType)
    {
      switch (timeLineType)
      {
        case TimeLineType.Metro:
          {
            CountersManager.IncrementCounter(eCounters.tlFlat, eCountersGroups.convert_timeline_by_category);
            break;
          }

        case TimeLineType.ModernTimelineFlatStyle:
          {
            CountersManager.IncrementCounter(eCounters.tlModernFlat, eCountersGroups.convert_timeline_by_category);
            break;
          }

        case TimeLineType.ModernTimelineLeafStyle:
          {
            CountersManager.IncrementCounter(eCounters.tlModernLeaf, eCountersGroups.convert_timeline_by_category);
            break;
          }

        case TimeLineType.Gantt:
          {
            CountersManager.IncrementCounter(eCounters.tlGantt, eCountersGroups.convert_timeline_by_category);

            break;
          }

        case TimeLineType.Phases:
          {
            CountersManager.IncrementCounter(eCounters.tlPhases, eCountersGroups.convert_timeline_by_category);

            break;
          }

        case TimeLineType.Intervals:
          {
            CountersManager.IncrementCounter(eCounters.tlIntervals, eCountersGroups.convert_timeline_by_category);
            break;
          }
      }
    }

    /// <summary>
    /// Reads PresentationDom's current document on every access instead of caching it, so it
    /// follows slide changes; it can be null, which the handlers that check for it treat as no
    /// timeline.
    /// </summary>
    public OtlDocument CurrentDocument
    {
      get { return PresentationDom.CurrentDocument; }
    }

    #region "Ribbon (XML) Methods"

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string GetCustomUI(string ribbonId)
    {
      // The markup is an embedded resource looked up by name regardless of case; a missing
      // resource is only logged.
      string ribbonXml = RibbonResourcesHelper.GetResourceTextCaseInsensitive("MelneRia.Ribbon.Ribbon.xml");

      if (ribbonXml == null)
      {
        Logger.Error("CANNOT LOAD RIBBON XML FILE, RIBBON WILL NOT BE DISPLAYED !!!");
      }

      // PowerPoint 2007 accepts only the older custom UI schema, so that host gets a downgraded
      // copy.
      if (PptUtils.GetHostVersion() == HostVersion.Office2007)
      {
        ribbonXml = DowngradeRibbonDefForPowerPoint2007(ribbonXml);
      }

      // The developer tab is stripped on every load, for every host; OnGetDevTabVisible also
      // answers false.
      ribbonXml = RemoveDevTabDef(ribbonXml);

      return ribbonXml;
    }

    private string RemoveDevTabDef(string ribbonXml)
    {
      // Singleline lets the dot cross line breaks. The greedy pattern runs from the dev tab's
      // opening element to the last text ending in tab> after it, so it assumes the dev tab is the
      // last tab in the markup.
      var regexDevTab = new System.Text.RegularExpressions.Regex(@"<tab id=""OtlDevTab"".*tab>", System.Text.RegularExpressions.RegexOptions.Singleline);
      return regexDevTab.Replace(ribbonXml, string.Empty);
    }

    private string DowngradeRibbonDefForPowerPoint2007(string ribbonXml)
    {
      // Removes the whole contextMenus block, which the 2007 schema doesn't define, then swaps the
      // newer custom UI namespace for the 2007 one so Office accepts the rest of the markup.
      var regexContextMenu = new System.Text.RegularExpressions.Regex(@"<contextMenus.*contextMenus>", System.Text.RegularExpressions.RegexOptions.Singleline);
      var replaced = regexContextMenu.Replace(ribbonXml, String.Empty);

      replaced = replaced.Replace("http://schemas.microsoft.com/office/2009/07/customui", "http://schemas.microsoft.com/office/2006/01/customui");

      return replaced;
    }

    #endregion

    #region "GUI events"

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void Ribbon_Load(IRibbonUI ribbonUI)
    {
      // Must come first: every later Invalidate call in this class goes through this field.
      ribbon = ribbonUI;

      // The controller then starts its asynchronous initialization, syncs with the current slide
      // selection and closes the splash once the ribbon is up.
      ribbonUI.Invalidate();
      MelneRia.Controller.OtlController.InitializeAsync();
      MelneRia.Controller.OtlController.HandleSlideSelectionChanged();
      MelneRia.Controller.OtlController.CloseSplashScreen();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int OnGetMilestonesDateFormatCount(IRibbonControl control)
    {
      // Counts the date formats on offer for the milestone default separator and US or
      // international setting; the label, image and screentip getters use the same index into that
      // list.
      var dateFormat = CurrentDocument.Style.DefaultMilestoneSettings.DateFormat;
      var sep = GetDateSeparator(dateFormat);

      return OtlDateFormatManager.GetSupportedDateFormatList(sep, dateFormat.UseInternationalDateFormat).Count;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetMilestoneDateFormatLabel(IRibbonControl control, int index)
    {
      var dateFormat = CurrentDocument.Style.DefaultMilestoneSettings.DateFormat;
      var sep = GetDateSeparator(dateFormat);
      // Each gallery item shows today's date in the format at that index, so the labels change
      // with the system date.
      return OtlDateFormatManager.FormatDate(sep, dateFormat.UseInternationalDateFormat, DateTime.Now, index);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int OnGetMilestoneStyleItemCount(IRibbonControl control)
    {
      return ImageListResources.MilestoneShapeItemsSource.Count;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetMilestoneStyleItemID(IRibbonControl control, int index)
    {
      // Item ids are the enum names of the MilestoneShapeItemsSource values, which
      // ChangeMilestoneStyle_Click parses back with Enum.Parse.
      return ImageListResources.MilestoneShapeItemsSource[index].Value.ToString();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap OnGetMilestoneStyleItemImage(IRibbonControl control, int index)
    {
      // Builds the resource name from the item's value: a value that prints as Abc gives
      // 16x16_abc.png after lower-casing. The dictionary lookup is case-sensitive, and a name it
      // doesn't hold throws KeyNotFoundException.
      var imageResourcePattern = "16X16_{0}.png";
      var rootType = typeof(ImageListResources);
      // Each call re-reads and decodes every bitmap under this prefix, once per gallery item.
      var bitmaps = GetResourceNames(rootType.Assembly, "resources/milestoneshapes/");
      var item = ImageListResources.MilestoneShapeItemsSource[index];

      var imageName = String.Format(imageResourcePattern, item.Value).ToLower();
      // Makes a new bitmap from the dictionary entry, so the image handed to the ribbon is a
      // separate object.
      var bmp = new Bitmap(bitmaps[imageName]);

      // Pads the icon to 22x22 and adds the Plus-only marker where it applies.
      return GetResizedImage(bmp, item.IsPlusEditionOnly, true);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap OnGetConvertTimelineStyleItemImage(IRibbonControl control, int index)
    {
        var imageResourcePattern = "changestyle_{0}.png";
        var rootType = typeof(ImageListResources);
        var bitmaps = GetResourceNames(rootType.Assembly, "resources/buttons/converttimeline/");
        var item = ImageListResources.TimelineConversionShapeItemsSource[index];

        var imageName = String.Format(imageResourcePattern, item.Value).ToLower();
        var bmp = new Bitmap(bitmaps[imageName]);

        //Overlay if not license plus        
        var isPlusEdition = OtlLicenseManagement.LicenseManager.IsPlusEdition() && !OtlLicenseManagement.LicenseManager.IsTrialVersion();
        // Trial users are treated like free users here. For a Plus-only style the _basic variant
        // replaces the image, so changestyle_abc.png becomes changestyle_abc_basic.png, and that
        // name must also exist among the resources.
        if(!isPlusEdition && item.IsPlusEditionOnly)
        {
            imageName = imageName.Replace(".png", "_basic.png");
            bmp = new Bitmap(bitmaps[imageName]);
        }

        return bmp;
    }

    private Bitmap GetResizedImage(Bitmap originalImage, bool isPlusEditionOnly, bool isMilestone)
    {
      // Fixed 22x22 transparent canvas. For free or trial users, a Plus-only item gets the 6x6
      // marker in the top-left corner. The icon is drawn with its corner at (4, 4) for milestones
      // or (6, 6) for tasks, leaving that margin above and to the left.
      var bmp = new Bitmap(22, 22);
      using (var g = Graphics.FromImage(bmp))
      {
        g.Clear(System.Drawing.Color.Transparent);

        var isPlusEdition = OtlLicenseManagement.LicenseManager.IsPlusEdition() && !OtlLicenseManagement.LicenseManager.IsTrialVersion();
        if (!isPlusEdition)
          if (isPlusEditionOnly)
            g.DrawImage(MelneRia.Properties.Resources.RibbonShapes_PlusOnly, 0, 0, 6, 6);

        var offset = isMilestone ? 4 : 6;
        g.DrawImage(originalImage, offset, offset);
      }
      return bmp;
    }

    /// <summary>
    /// Reads the assembly's compiled name.g.resources table and returns every entry whose key
    /// starts with the given prefix, keyed by the rest of the name:
    /// resources/taskshapeimages/abc.ico gives abc.ico. If the table is missing, the stream is null
    /// and the reader constructor throws; two keys that reduce to the same rest make Add throw.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public static Dictionary<string, Bitmap> GetResourceNames(Assembly assembly, string resourceNamePattern)
    {
      // fetches the generated resource file and iterates through the contents
      string name = assembly.GetName().Name + ".g.resources";
      using (var stream = assembly.GetManifestResourceStream(name))
      using (var reader = new System.Resources.ResourceReader(stream))
      {
        var dictEnum = reader.GetEnumerator();
        var bitmaps = new Dictionary<string, Bitmap>();
        while (dictEnum.MoveNext())
        {
          string resourceName = dictEnum.Key as string;
          if (!string.IsNullOrEmpty(resourceName) && resourceName.StartsWith(resourceNamePattern))
          {
            var key = resourceName.Replace(resourceNamePattern, string.Empty);
            // Binary entries come back as unmanaged memory streams, and each one is decoded into
            // its own Bitmap.
            var bmp = new Bitmap((System.IO.UnmanagedMemoryStream)dictEnum.Value);
            bitmaps.Add(key, bmp);
          }
        }
        return bitmaps;
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetMilestoneStyleItemScreentip(IRibbonControl control, int index)
    {
      return "Change Milestone Appearance";
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetConvertTimelineStyleItemScreentip(IRibbonControl control, int index)
    {
      return "Change Timeline Style";
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetMilestoneStyleItemSupertip(IRibbonControl control, int index)
    {
      return ImageListResources.MilestoneShapeItemsSource[index].Value.ToString();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetConvertTimelineStyleItemSupertip(IRibbonControl control, int index)
    {
      return "Change timeline style to " + ImageListResources.TimelineConversionShapeItemsSource[index].Value.ToString();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap OnGetMilestoneDateFormatLabelImage(IRibbonControl control, int index)
    {
      // Free or trial: basic formats get the empty marker image and all other formats get the
      // Plus-only dates marker; a non-trial Plus user gets no image.
      var isPlusEdition = LicenseManager.IsPlusEdition();
      var isTrial = LicenseManager.IsTrialVersion();
      if(!isPlusEdition || isTrial)
      {
        if(IsBasicDateFormat(CurrentDocument.Style.DefaultMilestoneSettings.DateFormat, index))
          return MelneRia.Properties.Resources.PlusOnlyEmpty;

        return MelneRia.Properties.Resources.Dates_PlusOnly;
      }

      return null;
    }

      /// <summary>
      /// A format is basic if the sample at that index passes the European basic test while the
      /// international flag is set, or the US basic test while the US flag is set; with neither
      /// flag set, no format is basic.
      /// </summary>
      private static bool IsBasicDateFormat(LanlaRo.BrabetroDateFormat dateFormat, int index)
      {
          var sample = OtlDateFormatManager.GetFormatByIndex(dateFormat.Separator, dateFormat.UseInternationalDateFormat, index);
          
          if (dateFormat.UseInternationalDateFormat && OtlDateFormatManager.IsBasicFormatEuropean(sample))
              return true;

          if (dateFormat.UseUsDateFormat && OtlDateFormatManager.IsBasicFormatUS(sample))
              return true;

          return false;
      }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetMilestoneDateFormatLabelScreentip(IRibbonControl control, int index)
    {
      var dateFormat = CurrentDocument.Style.DefaultMilestoneSettings.DateFormat;
      var sep = GetDateSeparator(dateFormat);
      // Screentip text comes from the FormatDate overload without a date argument, for the same
      // index as the label.
      return OtlDateFormatManager.FormatDate(sep, dateFormat.UseInternationalDateFormat, index);
    }

    /* Task Date Format */

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int OnGetTasksDateFormatCount(IRibbonControl control)
    {
      var dateFormat = CurrentDocument.Style.DefaultTaskSettings.DateFormat;
      var sep = GetDateSeparator(dateFormat);

      return OtlDateFormatManager.GetSupportedDateFormatList(sep, dateFormat.UseInternationalDateFormat).Count;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int OnGetTaskShapeItemCount(IRibbonControl control)
    {
      return ImageListResources.TaskShapeItemsSource.Count;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetTaskShapeItemID(IRibbonControl control, int index)
    {
      return ImageListResources.TaskShapeItemsSource[index].Value.ToString();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int OnGetConvertTimelineStyleItemCount(IRibbonControl control)
    {
      // Ids are enum-name strings; ConvertStyle_Click lower-cases the id it receives before
      // matching it.
      return ImageListResources.TimelineConversionShapeItemsSource.Count;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetConvertTimelineStyleShapeItemID(IRibbonControl control, int index)
    {
      return ImageListResources.TimelineConversionShapeItemsSource[index].Value.ToString();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap OnGetTaskShapeItemImage(IRibbonControl control, int index)
    {
      // Task icons are .ico resources named by the lower-cased item value, and they are padded
      // with the task offset of 6.
      var imageResourcePattern = "{0}.ico";
      var rootType = typeof(ImageListResources);
      var bitmaps = GetResourceNames(rootType.Assembly, "resources/taskshapeimages/");
      var item = ImageListResources.TaskShapeItemsSource[index];

      var imageName = String.Format(imageResourcePattern, item.Value).ToLower();
      var bmp = new Bitmap(bitmaps[imageName]);

      return GetResizedImage(bmp, item.IsPlusEditionOnly, false);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetTaskShapeItemScreentip(IRibbonControl control, int index)
    {
      return "Change Task Appearance";
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetTaskShapeItemSupertip(IRibbonControl control, int index)
    {
      return ImageListResources.TaskShapeItemsSource[index].Value.ToString();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap OnGetTaskDateFormatLabelImage(IRibbonControl control, int index)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      var isTrial = LicenseManager.IsTrialVersion();
      if (!isPlusEdition || isTrial)
      {
        if (IsBasicDateFormat(CurrentDocument.Style.DefaultTaskSettings.DateFormat, index))
            return MelneRia.Properties.Resources.PlusOnlyEmpty;

        return MelneRia.Properties.Resources.Dates_PlusOnly;
      }

      return null;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetTasksDateFormatLabel(IRibbonControl control, int index)
    {
      var dateFormat = CurrentDocument.Style.DefaultTaskSettings.DateFormat;
      var sep = GetDateSeparator(dateFormat);
      return OtlDateFormatManager.FormatDate(sep, dateFormat.UseInternationalDateFormat, DateTime.Now, index);
    }

    private static char GetDateSeparator(LanlaRo.BrabetroDateFormat settings)
    {
      // A stored separator of (char)0 means none was set, so the separator is derived from the
      // format string instead.
      var sep = settings.Separator;

      if (sep == (char)0)
      {
        sep = OtlDateFormatManager.GetDateSeparatorFromDateFormat(settings.FormatString);
      }

      return sep;
    }
    
      [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap OnGetTasksDateFormatLabelImage(IRibbonControl control, int index)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      var isTrial = LicenseManager.IsTrialVersion();
      if (!isPlusEdition || isTrial) 
      {
        if (IsBasicDateFormat(CurrentDocument.Style.DefaultTaskSettings.DateFormat, index))
            return MelneRia.Properties.Resources.PlusOnlyEmpty;

        return MelneRia.Properties.Resources.Dates_PlusOnly;
      }

      return null;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetTaskDateFormatLabelScreentip(IRibbonControl control, int index)
    {
      var dateFormat = CurrentDocument.Style.DefaultTaskSettings.DateFormat;
      var sep = GetDateSeparator(dateFormat);
      return OtlDateFormatManager.FormatDate(sep, dateFormat.UseInternationalDateFormat, index);
    }

    #endregion

    #region First Run Handling

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void CheckFirstRunAndExecuteFirstRunSequence()
    {
      // Settings are created first so that the first-run flag can be read.
      OtlUserSettings.EnsureUserSettingsExist();

      var firstRun = OtlUserSettings.GetIsFirstRun();
      Logger.InfoFormat("Is first run: {0}", firstRun);
      if (!firstRun)
        return;

      //This method should be called only once. 
      OtlUserSettings.SetIsFirstRun(false);
      // Seeds the European date preference from the current culture; new timelines read it back
      // through GetUseEuropeanDateFormat.
      OtlUserSettings.SetEuropeanDateFormatFromCurrentCulture();
      MelneRia.Controller.OtlController.ActivateOtlTab();

      // An automatic activation command, when present, is tried once and cleared whatever the
      // outcome, so it isn't retried on the next start; the dialogs shown depend on whether
      // activation returned Valid.
      var automaticActivationCmd = Utils.GetAutomaticActivationCmd();
      if(!string.IsNullOrEmpty(automaticActivationCmd))
      {
        using(new WaitCursorManager())
        {
          var status = string.Empty;
          var activationResult = OtlLicenseManagement.LicenseManager.DoActivate(automaticActivationCmd, ref status);

          Utils.ClearAutomaticActivationCmd();

          if (activationResult == ActivationStatus.Valid)
            ShowFirstInstallDialogs_ActivationFromCommandLine();
          else
            ShowFirstInstallDialogs();
        }
      } 
      else
      {
        Logger.Debug("Checking activation status ... ");
        // The activation status is only logged here; ShowFirstInstallDialogs checks the edition
        // itself.
        var activatedResult = OtlLicenseManagement.LicenseManager.IsActivated();
        Logger.DebugFormat("IsActivated:{0}", activatedResult);

        ShowFirstInstallDialogs();
      }
    }

    void ShowFirstInstallDialogs_ActivationFromCommandLine()
    {     
      // Non-trial Plus skips the welcome and activation dialogs and only arms the tutorial for the
      // first new timeline; everyone else sees those dialogs. Both paths then get the
      // post-activation screen and ShowWelcomePPT.
      if (LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion())
        OtlUserSettings.SetTimelineCreatedOnPlusActivatedFirst(1); //activation for Plus - the tutorial is shown when a new timeline is being created
      else
      {
        ShowWelcomeBeforeActivation();
        ShowStandardActivationFirstRunDialog();
      }

      Brabetro.Views.Common.LicensingHelpers.ShowPostActivationWelcomeScreen();

      ShowWelcomePPT();
    }



    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void ShowPurchaseDialog(string activationTrigger, string additionalInfo)
    {
      // Refuses to run for a non-trial Plus license and logs a warning; otherwise the welcome,
      // activation and tutorial steps run in order and the ribbon is refreshed for the new license
      // state.
      if (LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion())
      {
        Logger.Warn("ShowPurchaseDialog called, but the add-in is already licensed.");
        return;
      }

      ShowWelcomeBeforeActivation();
      Brabetro.Views.Common.LicensingHelpers.ShowActivationDialog(activationTrigger, additionalInfo);
      ShowWelcomePPT();
      ribbon.Invalidate();
    }


    private void ShowFirstInstallDialogs()
    {
      // Free or trial users see the welcome and activation dialogs; non-trial Plus skips them.
      if (!LicenseManager.IsPlusEdition() || LicenseManager.IsTrialVersion())
      {
        ShowWelcomeBeforeActivation();
        ShowStandardActivationFirstRunDialog();
      }

      Brabetro.Views.Common.LicensingHelpers.ShowPostActivationWelcomeScreen();

      ShowWelcomePPT();
    }

    private void ShowWelcomePPT()
    {
      var licenseStatus = LicenseManager.GetLicenseStatus();

      // The tutorial opens for the four listed statuses; a registered trial gets nothing, and any
      // status not listed also falls through without action.
      switch (licenseStatus)
      {
        case OtlLicenseStatus.CurrentlyRegisteredToPro:
        case OtlLicenseStatus.CurrentlyRegisteredToFree:
        case OtlLicenseStatus.TrialExpired:
        case OtlLicenseStatus.NotActivated:
          MelneRia.Controller.OtlController.DoOpenTutorial();
          break;
        case OtlLicenseStatus.CurrentlyRegisteredToTrial:
          //do not display
          break;
      }
    }

    private void ShowWelcomeBeforeActivation()
    {
      Brabetro.Views.Welcome.WelcomeBeforeActivation dlg;
        dlg = new Brabetro.Views.Welcome.WelcomeBeforeActivation();

      Win32Window.ShowWpfDialog(dlg);
    }

    private void ShowStandardActivationFirstRunDialog()
    {
      Brabetro.Views.Common.LicensingHelpers.ShowActivationFirstRunDialog("Activation First Run button", "");
    }

    #endregion

    #region Callbacks for loading ribbon icons

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public System.Drawing.Bitmap LoadImage(string imageName)
    {
      // The ribbon markup passes a bare file name; the namespace prefix is added here, and the
      // lookup ignores case.
      return RibbonResourcesHelper.GetResourceBitmapCaseInsensitive("MelneRia.Resources." + imageName);
    }

    #endregion

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnAcceptChanges_Click(IRibbonControl control)
    {
      try
      {
        using (new WaitCursorManager())
        {
          // Passes false to both calls; any failure is logged and shown as a message instead of
          // reaching Office.
          DoAcceptChanges(false);
          MelneRia.Controller.OtlController.HandleDocumentContentChanged(false);

          CountersManager.IncrementCounter(eCounters.buttonApply, eCountersGroups.tab_melneria);
        }
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
        OtlMessageBox.ErrorMsg(exception.Message);
      }
    }

    public void DoAcceptChanges(bool withRefreshTaskPanes = true)
    {
      // The controller commits pending edits, and the whole ribbon is invalidated afterwards so
      // the getters reflect the committed document; many handlers call this before cloning or
      // changing CurrentDocument.
      MelneRia.Controller.OtlController.DoAcceptChanges(withRefreshTaskPanes);
      this.ribbon.Invalidate();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnResetChanges_Click(IRibbonControl control)
    {
      using (new WaitCursorManager())
      {
        MelneRia.Controller.OtlController.ResetChanges();
        MelneRia.Controller.OtlController.HandleDocumentContentChanged();

        CountersManager.IncrementCounter(eCounters.buttonCancel, eCountersGroups.tab_melneria);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnAboutMelneRia_Click(IRibbonControl control)
    {
      CountersManager.IncrementCounter(eCounters.buttonAboutMelneRia, eCountersGroups.tab_help);
      var activeSlide = PptUtils.GetActiveSlideSafe();

      // A trial license counts as not Plus for the About window.
      var aboutWindow = new Brabetro.Views.MISC.About {IsPlusEdition = LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion(),
                                                   Version = AddinVersion.GetAddinVerString(),
                                                   HardwareId = LicenseManager.GetHardwareId()};

      // The process main window owns the dialog and is disabled while the dialog is open, making
      // it modal over PowerPoint; EnsureHandle creates the window handle with that owner before
      // ShowDialog.
      var ptr = Process.GetCurrentProcess().MainWindowHandle;
      var interopHelper = new WindowInteropHelper(aboutWindow) {Owner = ptr};
      Win32Window.EnableWindow(interopHelper.Owner, false);
      interopHelper.EnsureHandle();

      aboutWindow.ShowDialog();

      // The owner is re-enabled after the dialog closes, and the slide that was active is selected
      // again.
      Win32Window.EnableWindow(interopHelper.Owner, true);

      if (activeSlide != null)
        activeSlide.Select();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnProductActivation_Click(IRibbonControl control)
    {
      ExecuteLicensePurchaseWorkflow("Activation Button", "");
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void ExecuteLicensePurchaseWorkflow(string activationTrigger, string additionalInfo)
    {
      // Runs even when the license is already Plus, leaving only a warning in the log; the ribbon
      // is refreshed afterwards so license-dependent controls update.
      bool isPlusEdition = LicenseManager.IsPlusEdition();
      if (isPlusEdition)
        Logger.Warn("The product is already licensed, but the ProductActivation button is visible!");

      Brabetro.Views.Common.LicensingHelpers.ShowActivationDialog(activationTrigger, additionalInfo);

      ShowWelcomePPT();

      ribbon.Invalidate();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetUpgradeButtonVisible(IRibbonControl control)
    {
      // Hidden until activation; after that, shown for free or trial licenses.
      if (!LicenseManager.IsActivated())
        return false;

      return !LicenseManager.IsPlusEdition() || LicenseManager.IsTrialVersion();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnChangeMilestoneDateTimeFormat(IRibbonControl control, string id, int index)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      // Only formats outside the basic set are gated; declining the upgrade leaves the format
      // unchanged.
      if (!isPlusEdition && !IsBasicDateFormat(CurrentDocument.Style.DefaultMilestoneSettings.DateFormat, index))
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Change milestone date format", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

          this.ribbon.Invalidate();
      }

      var settings = CurrentDocument.Style.DefaultMilestoneSettings.DateFormat;
      // The format is chosen by index within the list for the current separator and US or
      // international setting, so the same index yields a different string when those settings
      // differ.
      var formatString = OtlDateFormatManager.GetFormatByIndex(settings.Separator, settings.UseInternationalDateFormat, index);
      CurrentDocument.Style.DefaultMilestoneSettings.DateFormat.FormatString = formatString;
      // Pushes the new default format to every milestone, saves, then refreshes the panes and
      // redraws the milestone dates on the slide.
      CurrentDocument.SetNewDateFormatToMilestones();

      Dom.PresentationDom.SaveCurrentDocument();

      MelneRia.Controller.OtlController.RefreshTaskPanes(false);
      MelneRia.Controller.OtlController.ChangeAllMilestoneDateFormats();

      var usageCounterName = CountersManager.GetDateFormatCounterByString(formatString);
      CountersManager.IncrementCounter(usageCounterName, eCountersGroups.date_format_milestones);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnChangeTaskDateTimeFormat(IRibbonControl control, string id, int index)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition && !IsBasicDateFormat(CurrentDocument.Style.DefaultTaskSettings.DateFormat, index))
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Task date time format change", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

          this.ribbon.Invalidate();
      }

      using (new WaitCursorManager())
      {
        // Same steps as the milestone handler, under a wait cursor: set the default format, apply
        // it to every task, redraw the task dates and record the counter.
        var settings = CurrentDocument.Style.DefaultTaskSettings.DateFormat;
        var formatString = OtlDateFormatManager.GetFormatByIndex(settings.Separator, settings.UseInternationalDateFormat, index);
        CurrentDocument.Style.DefaultTaskSettings.DateFormat.FormatString = formatString;
        CurrentDocument.SetNewDateFormatToTasks();

        MelneRia.Controller.OtlController.ChangeAllTaskDateFormats();

        var usageCounterName = CountersManager.GetDateFormatCounterByString(formatString);
        CountersManager.IncrementCounter(usageCounterName, eCountersGroups.date_format_tasks);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnSetMilestoneDateSeparatorToForwardSlash(IRibbonControl control)
    {
      // The slash separator isn't gated; dash and dot are Plus-only.
      SetDateSeparator(
        CurrentDocument.Style.DefaultMilestoneSettings.DateFormat, 
        '/', 
        "glryChangeMilestoneDateFormat", 
        () => MelneRia.Dom.PresentationDom.CurrentDocument.SetNewDateFormatToMilestones(), 
        MelneRia.Controller.OtlController.ChangeAllMilestoneDateFormats);

      CountersManager.IncrementCounter(eCounters.date_format_forward_slash, eCountersGroups.date_format_milestones);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void SetDateSeparator(LanlaRo.BrabetroDateFormat dateFormat, char newValue, string controlToReloadId, Action persistAction, Action renderAction)
    {
      // SetSeparatorSafe runs between two reads of the format string. persistAction and the
      // gallery refresh always run, but the pane refresh and redraw run only if the string
      // changed; choosing '/' for dd/MM/yyyy, for example, stops after the gallery refresh.
      var oldFormat = dateFormat.FormatString;
      dateFormat.SetSeparatorSafe(newValue);
      persistAction();
      // The gallery is invalidated before the early return, so its labels always show the stored
      // separator.
      ribbon.InvalidateControl(controlToReloadId);
      var newFormat = dateFormat.FormatString;
      if (oldFormat == newFormat)
        return;

      MelneRia.Controller.OtlController.RefreshTaskPanes(false);
      renderAction();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnSetMilestoneDateSeparatorToDash(IRibbonControl control)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition)
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Milestone date separator to dash", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

          this.ribbon.Invalidate();
      }

      SetDateSeparator(
        CurrentDocument.Style.DefaultMilestoneSettings.DateFormat, 
        '-', 
        "glryChangeMilestoneDateFormat", 
        () => MelneRia.Dom.PresentationDom.CurrentDocument.SetNewDateFormatToMilestones(), 
        MelneRia.Controller.OtlController.ChangeAllMilestoneDateFormats);

      CountersManager.IncrementCounter(eCounters.date_format_dash, eCountersGroups.date_format_milestones);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnSetMilestoneDateSeparatorToDot(IRibbonControl control)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition)
      {

          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Milestone date separator to dot", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

          this.ribbon.Invalidate();
      }

      SetDateSeparator(
        CurrentDocument.Style.DefaultMilestoneSettings.DateFormat, 
        '.', 
        "glryChangeMilestoneDateFormat", 
        () => MelneRia.Dom.PresentationDom.CurrentDocument.SetNewDateFormatToMilestones(), 
        MelneRia.Controller.OtlController.ChangeAllMilestoneDateFormats);

      CountersManager.IncrementCounter(eCounters.date_format_dot, eCountersGroups.date_format_milestones);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnSetTaskDateSeparatorToForwardSlash(IRibbonControl control)
    {
      SetDateSeparator(
        CurrentDocument.Style.DefaultTaskSettings.DateFormat, 
        '/', 
        "glryTaskDateFormat", 
        () => MelneRia.Dom.PresentationDom.CurrentDocument.SetNewDateFormatToTasks(), 
        MelneRia.Controller.OtlController.ChangeAllTaskDateFormats);

      CountersManager.IncrementCounter(eCounters.date_format_forward_slash, eCountersGroups.date_format_tasks);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnSetTaskDateSeparatorToDash(IRibbonControl control)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition)
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Task date separator to dash", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

        this.ribbon.Invalidate();
      }

      using(new WaitCursorManager())
      {
        SetDateSeparator(
          CurrentDocument.Style.DefaultTaskSettings.DateFormat, 
          '-', 
          "glryTaskDateFormat", 
          () => MelneRia.Dom.PresentationDom.CurrentDocument.SetNewDateFormatToTasks(), 
          MelneRia.Controller.OtlController.ChangeAllTaskDateFormats);

        CountersManager.IncrementCounter(eCounters.date_format_dash, eCountersGroups.date_format_tasks);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnSetTaskDateSeparatorToDot(IRibbonControl control)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition)
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Task date separator to dot", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

        this.ribbon.Invalidate();
      }

      using(new WaitCursorManager())
      {
        SetDateSeparator(
          CurrentDocument.Style.DefaultTaskSettings.DateFormat, 
          '.', 
          "glryTaskDateFormat", 
          () => MelneRia.Dom.PresentationDom.CurrentDocument.SetNewDateFormatToTasks(), 
          MelneRia.Controller.OtlController.ChangeAllTaskDateFormats);

        CountersManager.IncrementCounter(eCounters.date_format_dot, eCountersGroups.date_format_tasks);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnHideMilestoneDate(IRibbonControl control)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition)
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Hide milestone date", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
            return;

          this.ribbon.Invalidate();
      }

      // Toggles milestone date visibility through the controller and refreshes only this button,
      // so its label getter switches between Hide date and Show date.
      MelneRia.Controller.OtlController.SwitchMilestoneShowDate();
      ribbon.InvalidateControl(control.Id);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetBtnHideMilestoneDateLabel(IRibbonControl control)
    {
      var isVisible = CurrentDocument.Style.DefaultMilestoneSettings.IsDateVisible;
      return isVisible ? "Hide date" : "Show date";
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetHideTaskDateButtonLabel(IRibbonControl control)
    {
      var isVisible = CurrentDocument.Style.DefaultTaskSettings.IsDateVisible;
      if (!isVisible)
        return "Show date";
      else
        return "Hide date";
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]    
    public void btnSendViaEmailAttachment_Click(IRibbonControl control)
    {
      try
      {
        // The counter is recorded before the email is built; the HTML body holds only a footer,
        // and the controller gets true as its fourth argument with attachAsImage false.
        CountersManager.IncrementCounter(eCounters.buttonSendMailAttachment, eCountersGroups.tab_share);
        var emailSubject = "Timeline";
        var emailTo = "";
        var emailText = @"<html>
  <head></head>
  <body style=""font-family: Calibri, Tahoma, Arial, sans-serif;"">
     <p>&nbsp;</p>
     <p style=""padding-top:3em; font-family: 'Segoe UI', Calibri, Tahoma, sans-serif; font-size: 10pt; color:#666666;"">Made with MelneRia<br/>Free Timeline Maker for PowerPoint&trade; |
      <a href=""http://www.melneria.example"" style=""color:#D24726;"">www.melneria.example</a></p>
  </body>
</html>";

        var attachAsImage = false;
        MelneRia.Controller.OtlController.ShareTimelineViaEmail(emailSubject, emailTo, emailText, true, attachAsImage);
      }
      catch (Exception ex)
      {
        PptUtils.ShowEmailErrorWindow(ex);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnCopyTimelineToClipboard_Click(IRibbonControl control)
    {
      try
      {
        var slide = PptUtils.GetActiveSlideSafe();
        if(slide == null)
            return;

        var doc = PresentationDom.GetTimelineDomFromSlide(slide);
        if (doc == null)
        {
          Logger.Warn("No timeline exists in the slide, however the \"Copy to clipboard\" ribbon button is enabled");
          return;
        }

        // Grouped shapes only trigger a notice here; copying goes ahead.
        if (GroupedElementsCheck())
        {
          OtlMessageBox.InfoMsg("Grouped elements cannot be included in the clipboard picture!\n");
        }

        // Every shape named in the rendering map is grouped, so one Copy puts the whole timeline
        // on the clipboard, then ungrouped to restore the slide; a name that isn't on the slide
        // makes Range throw, and the catch reports it.
        var shapesNames = doc.RenderingMap.GetShapesNames();
        var buffer = shapesNames.ToArray();

        var shapesRange = slide.Shapes.Range(buffer);

        var groupShape = shapesRange.Group();
        groupShape.Copy();
        groupShape.Ungroup();

        CountersManager.IncrementCounter(eCounters.buttonCopyToClipboard, eCountersGroups.tab_share);
      }
      catch (Exception ex)
      {
        PptUtils.ShowEmailErrorWindow(ex);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnSendViaEmailSlideImage_Click(IRibbonControl control)
    {
      try
      {
        // The grouped-shape question comes first; answering No stops before the counter is
        // recorded.
        if (SlideHasGroupedElements()) return;

        CountersManager.IncrementCounter(eCounters.buttonSendMail, eCountersGroups.tab_share);
        var emailSubject = "Timeline";
        var emailTo = "";
        // The body refers to the picture by content ID, cid:TimelinePicture.png, so the attached
        // image must carry that ID for it to appear inline.
        var emailText = @"<html>
  <head></head>
  <body style=""font-family: Calibri, Tahoma, Arial, sans-serif;"">
     <p>&nbsp;</p>
     <img src=""cid:TimelinePicture.png"">
     <p style=""padding-top:3em; font-family: 'Segoe UI', Calibri, Tahoma, sans-serif; font-size: 10pt; color:#666666;"">Made with MelneRia<br/>Free Timeline Maker for PowerPoint&trade; |
      <a href=""http://www.melneria.example"" style=""color:#D24726;"">www.melneria.example</a></p>
  </body>
</html>";

        var attachAsImage = true;
        MelneRia.Controller.OtlController.ShareTimelineViaEmail(emailSubject, emailTo, emailText, false, attachAsImage);
      }
      catch (Exception ex)
      {
        PptUtils.ShowEmailErrorWindow(ex);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void ColorControlTest_Click(IRibbonControl control)
    {
      // CommandBars.ExecuteMso opens the built-in More Colors fill dialog by its control id on a
      // visible application object.
      var pptapp = new Microsoft.Office.Interop.PowerPoint.ApplicationClass();
      pptapp.Visible = MsoTriState.msoTrue;
      pptapp.CommandBars.ExecuteMso("ObjectFillMoreColorsDialog");
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnSendViaEmailTimelinSnip_Click(IRibbonControl control)
    {
      try
      {
        CountersManager.IncrementCounter(eCounters.buttonSendMailSnip, eCountersGroups.tab_share);

        // Shape names come from the rendering map when there is one, so only the timeline's own
        // shapes are pictured; otherwise a null list goes to the controller.
        List<string> shapeNames = null;
        if (CurrentDocument != null && CurrentDocument.RenderingMap != null)
          shapeNames = CurrentDocument.RenderingMap.GetShapesNames();

        // Unlike the slide-image handler, this one records its counter before the grouped-shape
        // question.
        if (SlideHasGroupedElements()) return;

        var emailSubject = "Timeline";
        var emailTo = "";
        var emailText = @"<html>
  <head></head>
  <body style=""font-family: Calibri, Tahoma, Arial, sans-serif;"">
     <p>&nbsp;</p>
     <img src=""cid:TimelinePicture.png"">
     <p style=""padding-top:3em; font-family: 'Segoe UI', Calibri, Tahoma, sans-serif; font-size: 10pt; color:#666666;"">Made with MelneRia<br/>Free Timeline Maker for PowerPoint&trade; |
      <a href=""http://www.melneria.example"" style=""color:#D24726;"">www.melneria.example</a></p>
  </body>
</html>";

        var attachAsImage = true;
        MelneRia.Controller.OtlController.ShareTimelineViaEmail(emailSubject, emailTo, emailText, false, attachAsImage, shapeNames);
      }
      catch (Exception ex)
      {
        PptUtils.ShowEmailErrorWindow(ex);
      }
    }

    /// <summary>
    /// Returns true when the caller should stop: the slide has a group shape and the user answered
    /// No. Button1 makes the first button the default.
    /// </summary>
    private static bool SlideHasGroupedElements()
    {
      bool hasCopies = GroupedElementsCheck();

      if (hasCopies)
      {
        var answer = OtlMessageBox.QuestionMsg("Grouped elements cannot be included in the email picture.\nYou may want to send the file as attachement.\n\nDo you want to continue?", MessageBoxDefaultButton.Button1);
        if (answer == DialogResult.No)
          return true;
      }
      return false;
    }

    private static bool GroupedElementsCheck()
    {
      // Stops at the first group shape found on the active slide.
      var slide = PptUtils.GetActiveSlideSafe();

      var hasCopies = false;
      foreach (Microsoft.Office.Interop.PowerPoint.Shape sh in slide.Shapes)
      {
        if (sh.Type == Microsoft.Office.Core.MsoShapeType.msoGroup)
        {
          hasCopies = true;
          break;
        }
      }
      return hasCopies;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnWatchTutorial_Click(IRibbonControl control)
    {
      var tutorial = new Brabetro.Views.Misc.WatchTutorial();

      // Only an OK result marks the tutorial as watched; the ribbon refresh then lets
      // GetWatchTutorialVisible hide the button.
      var result = Win32Window.ShowWpfDialog(tutorial);

      if (result != true)
        return;

      OtlUserSettings.SetIsFirstTutorialWatched(true);
      ribbon.Invalidate();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnActivateMelneRia_Click(IRibbonControl control)
    {
      // Shows the activation dialog, opens the tutorial if the license status calls for it, then
      // refreshes the ribbon for the new state.
      Brabetro.Views.Common.LicensingHelpers.ShowActivationDialog("Activation button", "");
      ShowWelcomePPT();
      ribbon.Invalidate();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleBtnUpgradeTimelineToNewerFormat(IRibbonControl control)
    {
      var slide = PptUtils.GetActiveSlideSafe();
      if (slide == null)
      {
        Logger.Warn("BtnUpgradeTimelineToNewerFormat is enabled, but no active slide!");
        return;
      }

      // No DOM on the slide means a tags-based timeline; usage is tracked only for that kind, and
      // the license isn't validated for this upgrade.
      var doc = PresentationDom.GetTimelineDomFromSlide(slide);
      var isTagsBasedTimeline =  doc == null;

      MelneRia.Controller.OtlController.UpgradeDOM_To_2_1_VersionWithBackup(
        slide: slide, validateLicense: false, trackUsage: isTagsBasedTimeline);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleBtnPowerOnClick(IRibbonControl control)
    {
      // The info message appears only once, because the setting is cleared before the message is
      // shown.
      var showWarning = OtlUserSettings.GetShowEnableRibbonWarning();
      if (showWarning)
      {
        OtlUserSettings.SetShowEnableRibbonWarning(false);
        OtlMessageBox.InfoMsg(MelneRia.Properties.Resources.PowerOnButtonClickInfoMessage);
      }

      MelneRia.Controller.OtlController.HandleSlideSelectionChanged();
      // Marking the button as used makes GetPowerOnEnabled return false; RibbonControlsCheck then
      // lets the add-in update its controls.
      _powerOnButtonUsedInThisSession = true;
      Globals.ThisAddIn.RibbonControlsCheck();

      CountersManager.IncrementCounter(eCounters.btnPowerOn, eCountersGroups.power_on);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleSettingsButtonClicked(IRibbonControl control)
    {
      Logger.Debug("HandleSettingsButtonClicked");
      // Pending edits are committed before the settings window opens; its values are saved only
      // when it returns true, and the counter is recorded either way.
      DoAcceptChanges(true);
      Logger.Debug("Attempting to create FormSettings");
      var frm = new Brabetro.Views.TimelineWizard.SettingsWindow();
      Logger.Debug("SettingsWindow created");

      var dlgRes = Win32Window.ShowWpfDialog(frm);

      if (dlgRes.HasValue && dlgRes.Value)
      {
        frm.SaveSettings();
      }

      CountersManager.IncrementCounter(eCounters.btnTools, eCountersGroups.tab_help);
    }
    
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnFeedback_Click(IRibbonControl control)
    {
      // Each help button opens a known URL in the browser; some record a help-tab counter before
      // opening and some after.
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlFeedbackAndSupport);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnOpenMelneRiaWebsite_Click(IRibbonControl control)
    {
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlWebSite);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnShowYourLove_Click(IRibbonControl control)
    {
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlFwLinkSocialMedia);
      CountersManager.IncrementCounter(eCounters.buttonFollowUs, eCountersGroups.tab_help);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnOpenVideos_Click(IRibbonControl control)
    {
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlFwLinkTutorials);
      CountersManager.IncrementCounter(eCounters.buttonVideos, eCountersGroups.tab_help);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnOpenFAQs_Click(IRibbonControl control)
    {
      CountersManager.IncrementCounter(eCounters.buttonFaqs, eCountersGroups.tab_help);
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlFwLinkFaq);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnOpenReportBug_Click(IRibbonControl control)
    {
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlFwLinkBug);
      CountersManager.IncrementCounter(eCounters.buttonReportBug, eCountersGroups.tab_help);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnOpenTutorial_Click(IRibbonControl control)
    {
      CountersManager.IncrementCounter(eCounters.buttonTutorial, eCountersGroups.tab_help);

      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlFwLinkWebBasedTutorials);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void btnRateMelneRia_Click(IRibbonControl control)
    {
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlRateApplication);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void comboIntervalDate_onAction(IRibbonControl control, string selectedId, int selectedIndex)
    {
      // Without a current document the selection is ignored; ChangeTaskDatePosition checks again
      // after accepting changes.
      if (CurrentDocument == null)
        return;

      using (new WaitCursorManager())
      {
        ChangeTaskDatePosition(selectedIndex);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void ChangeTaskDatePosition(int selectedIndex)
    {
      DoAcceptChanges();
      if (CurrentDocument == null)
        return;

      // Changes go through the wrapper, and its Data is what the connector correction receives
      // afterwards.
      var defTaskSettings = new WizardDialog.Decorators.DefaultTaskSettingsUIWrapper(CurrentDocument.Style.DefaultTaskSettings);

      // The title (text) position is saved before the switch so the connector correction can
      // compare against it, even though this handler changes the date position.
      var oldIntervalTextPosition = defTaskSettings.IntervalTextPosition;
      // The index order 0 to 6 is Left, Split, Right, Inside, Above, Below, Hidden, and it must
      // match comboIntervalDate_getItemLabel and comboIntervalDate_getSelectedItemIndex; an index
      // outside that range changes nothing, but the steps below still run.
      switch (selectedIndex)
      {
        case 0:
          defTaskSettings.IntervalDatePosition = IntervalDatePosition.Left;
          CountersManager.IncrementCounter(eCounters.intervalDateRadioToLeft, eCountersGroups.tab_position_dates_for_intervals);
          break;
        case 1:
          defTaskSettings.IntervalDatePosition = IntervalDatePosition.Split;
          CountersManager.IncrementCounter(eCounters.intervalDateRadioToSplit, eCountersGroups.tab_position_dates_for_intervals);
          break;
        case 2:
          defTaskSettings.IntervalDatePosition = IntervalDatePosition.Right;
          CountersManager.IncrementCounter(eCounters.intervalDateRadioToRight, eCountersGroups.tab_position_dates_for_intervals);
          break;
        case 3:
          defTaskSettings.IntervalDatePosition = IntervalDatePosition.Inside;
          CountersManager.IncrementCounter(eCounters.intervalTitleRadioCenter, eCountersGroups.tab_position_dates_for_intervals);
          break;
        case 4:
          defTaskSettings.IntervalDatePosition = IntervalDatePosition.Above;
          CountersManager.IncrementCounter(eCounters.intervalDateRadioToAbove, eCountersGroups.tab_position_dates_for_intervals);
          break;
        case 5:
          defTaskSettings.IntervalDatePosition = IntervalDatePosition.Below;
          CountersManager.IncrementCounter(eCounters.buttonIntervalDateToBelow, eCountersGroups.tab_position_dates_for_intervals);
          break;
        case 6:
          defTaskSettings.IntervalDatePosition = IntervalDatePosition.Hidden;
          CountersManager.IncrementCounter(eCounters.intervalDateRadioToHidden, eCountersGroups.tab_position_dates_for_intervals);
          break;
      }

      // Connectors are corrected, element positions are reapplied for the slide background and
      // edition, and every task element on the active slide is translated, in that order.
      LanlaRo.OtlDocument.CorrectHorizontalConnectors_WhenTaskTitleChanged(defTaskSettings.Data, oldIntervalTextPosition);
      var isPlusEdition = LicenseManager.IsPlusEdition();
      CurrentDocument.ApplyPositionChangesForTaskElements(CurrentDocument.Style.DefaultTaskSettings, PptUtils.GetActiveSlideBackgroundColor(), isPlusEdition);
      MelneRia.Controller.OtlController.TranslateAllTasksElements(CurrentDocument, PptUtils.GetActiveSlideSafe());

      MelneRia.Controller.OtlController.RefreshTaskPanes();

      // The date, title and hide-date controls are all refreshed so each shows the new settings.
      Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("comboIntervalDate");
      Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("comboIntervalTitle");
      Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("btnHideTaskDate");
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboIntervalDate_getSelectedItemIndex(IRibbonControl control)
    {
      if (CurrentDocument == null) { return 0; }

      // Reverse of the switch in ChangeTaskDatePosition; a value outside the seven throws
      // ArgumentException.
      switch (CurrentDocument.Style.DefaultTaskSettings.IntervalDatePosition)
      {
        case IntervalDatePosition.Left:
          return 0;
        case IntervalDatePosition.Split:
          return 1;
        case IntervalDatePosition.Right:
          return 2;
        case IntervalDatePosition.Inside:
          return 3;
        case IntervalDatePosition.Above:
          return 4;
        case IntervalDatePosition.Below:
          return 5;
        case IntervalDatePosition.Hidden:
          return 6;
        default:
          throw new ArgumentException("IntervalDatePosition");
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string comboIntervalDate_getItemLabel(IRibbonControl control, int index)
    {
      switch (index)
      {
        case 0:
          return "Left";
        case 1:
          return "Split";
        case 2:
          return "Right";
        case 3:
          return "Inside";
        case 4:
          return "Above";
        case 5:
          return "Below";
        case 6:
          return "Hidden";
        default:
          return "Left";
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboIntervalDate_getItemCount(IRibbonControl control)
    {
      // Seven items, adding Hidden at index 6, are offered only while task dates aren't visible;
      // with no slide or no document, six are offered.
      var slide = PptUtils.GetActiveSlideSafe();
      if (slide == null || CurrentDocument == null)
        return 6;

      var isVisible = CurrentDocument.Style.DefaultTaskSettings.IsDateVisible;
      if (!isVisible) 
        return 7;

      return 6;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void comboIntervalPosition_onAction(IRibbonControl control, string selectedId, int selectedIndex)
    {
      using (new WaitCursorManager())
      {
        DoAcceptChanges();
        if (CurrentDocument == null)
          return;

        // Above sets TasksAboveTimeband and below sets TasksBelowTimeband, then the controller
        // moves the tasks to the chosen side; any other id changes nothing, though the control is
        // still refreshed.
        switch (selectedId)
        {
          case "intervalPositionAbove":
            CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband = true;
            CountersManager.IncrementCounter(eCounters.intervalDateRadioToAbove, eCountersGroups.tab_position_groups_for_intervals);

            MelneRia.Controller.OtlController.TranslateTasksPosition_BelowAboveTimeline(CurrentDocument, PptUtils.GetActiveSlideSafe(), true);
            break;
          case "intervalPositionBelow":
            CurrentDocument.Style.DefaultTaskSettings.TasksBelowTimeband = true;
            CountersManager.IncrementCounter(eCounters.buttonIntervalDateToBelow, eCountersGroups.tab_position_groups_for_intervals);

            MelneRia.Controller.OtlController.TranslateTasksPosition_BelowAboveTimeline(CurrentDocument, PptUtils.GetActiveSlideSafe(), false);
            break;
        }

        Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("comboIntervalPosition");
        Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("comboIntervalPosition");
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboIntervalPosition_getItemCount(IRibbonControl control)
    {
      return 2;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string comboIntervalPosition_getItemID(IRibbonControl control, int index)
    {
      return "IntervalPosition" + index;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string comboIntervalPosition_getItemLabel(IRibbonControl control, int index)
    {
      string result = "";
      switch (index)
      {
        case 0:
          result = "Above";
          break;
        case 1:
          result = "Below";
          break;
      }
      return result;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboIntervalPosition_getSelectedItemIndex(IRibbonControl control)
    {
      // Index 0 means above and 1 means below; with no document or a None type, it falls back to
      // 0.
      if (CurrentDocument == null) { return 0; }

      if (CurrentDocument.TimeLineType != TimeLineType.None)
      {
        if (CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband)
          return 0;
        else
          return 1;
      }
      return 0;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void comboIntervalTitle_onAction(IRibbonControl control, string selectedId, int selectedIndex)
    {
      using (new WaitCursorManager())
      {
        DoAcceptChanges();
        if (CurrentDocument == null)
          return;

        var defTaskSettings = new WizardDialog.Decorators.DefaultTaskSettingsUIWrapper(CurrentDocument.Style.DefaultTaskSettings);
        // The previous title position is kept for the connector correction below.
        var oldIntervalTextPosition = defTaskSettings.IntervalTextPosition;

        // Six ids map to text positions; an unknown id throws ArgumentException before any setting
        // is changed.
        switch (selectedId)
        {
          case "intervalTitleFarLeft":
            defTaskSettings.IntervalTextPosition = IntervalTextPosition.Far_Left;
            CountersManager.IncrementCounter(eCounters.intervalTitleRadioFarLeft, eCountersGroups.tab_position_titles_dates_for_intervals);
            break;
          case "intervalTitleLeft":
            defTaskSettings.IntervalTextPosition = IntervalTextPosition.Left;
            CountersManager.IncrementCounter(eCounters.intervalDateRadioToLeft, eCountersGroups.tab_position_titles_dates_for_intervals);
            break;
          case "intervalTitleCenter":
            defTaskSettings.IntervalTextPosition = IntervalTextPosition.Center;
            CountersManager.IncrementCounter(eCounters.intervalTitleRadioCenter, eCountersGroups.tab_position_titles_dates_for_intervals);
            break;
          case "intervalTitleRight":
            defTaskSettings.IntervalTextPosition = IntervalTextPosition.Right;
            CountersManager.IncrementCounter(eCounters.intervalDateRadioToRight, eCountersGroups.tab_position_titles_dates_for_intervals);
            break;
          case "intervalTitleAbove":
            defTaskSettings.IntervalTextPosition = IntervalTextPosition.Above;
            CountersManager.IncrementCounter(eCounters.intervalDateRadioToAbove, eCountersGroups.tab_position_titles_dates_for_intervals);
            break;
          case "intervalTitleBelow":
            defTaskSettings.IntervalTextPosition = IntervalTextPosition.Below;
            CountersManager.IncrementCounter(eCounters.buttonIntervalDateToBelow, eCountersGroups.tab_position_titles_dates_for_intervals);
            break;
          default:
            throw new ArgumentException("selectedId");
        }

        LanlaRo.OtlDocument.CorrectHorizontalConnectors_WhenTaskTitleChanged(defTaskSettings.Data, oldIntervalTextPosition);
        var isPlusEdition = LicenseManager.IsPlusEdition();
        CurrentDocument.ApplyPositionChangesForTaskElements(CurrentDocument.Style.DefaultTaskSettings, PptUtils.GetActiveSlideBackgroundColor(), isPlusEdition);
        MelneRia.Controller.OtlController.TranslateAllTasksElements(CurrentDocument, PptUtils.GetActiveSlideSafe());

        MelneRia.Controller.OtlController.RefreshTaskPanes();

        // PrepareActiveSlide runs last, setting milestone overlap handling and enabling timeline
        // features for the slide.
        PrepareActiveSlide();
        Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("comboIntervalDate");
        Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("comboIntervalTitle");
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboIntervalTitle_getItemCount(IRibbonControl control)
    {
      return 3;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string comboIntervalTitle_getItemID(IRibbonControl control, int index)
    {
      return "IntervalTitle" + index;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string comboIntervalTitle_getItemLabel(IRibbonControl control, int index)
    {
      string result = "";
      switch (index)
      {
        case 0:
          result = "Left";
          break;
        case 1:
          result = "Center";
          break;
        case 2:
          result = "Right";
          break;
      }
      return result;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboIntervalTitle_getSelectedItemIndex(IRibbonControl control)
    {
      if (CurrentDocument == null)
        return 0;

      // While the horizontal connector is visible, the first item is reported whatever text
      // position is stored.
      if (CurrentDocument.Style.DefaultTaskSettings.IsHorizontalConnectorVisible)
        return 0;

      if (CurrentDocument.TimeLineType != TimeLineType.None)
      {
        switch (CurrentDocument.Style.DefaultTaskSettings.IntervalTextPosition)
        {
          case IntervalTextPosition.Far_Left:
            return 0;
          case IntervalTextPosition.Left:
            return 1;
          case IntervalTextPosition.Center:
            return 2;
          case IntervalTextPosition.Right:
            return 3;
          case IntervalTextPosition.Above:
            return 4;
          case IntervalTextPosition.Below:
            return 5;
        }
      }
      return 0;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void comboTimelineVerticalPosition_onAction(IRibbonControl control, string selectedId, int selectedIndex)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition();
      // Only Custom needs Plus. If the user doesn't upgrade, both controls are invalidated so the
      // combo and the custom value show what the document stores, and nothing else changes.
      if (!isPlusEdition && selectedId== "timebandPositionCustom")
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Timeline position custom", parent);
          var justUpgraded = LicenseManager.IsPlusEdition();
          
          if(!justUpgraded)
          {
              ribbon.InvalidateControl("comboTimelineVerticalPosition");
              ribbon.InvalidateControl("timebandPositionCustomValue");
              return;
          }

          this.ribbon.Invalidate();
      }

      using (new WaitCursorManager())
      {
        DoAcceptChanges();

        var slide = PptUtils.GetActiveSlideSafe();        
        if (slide == null) { return; }

        var masterSlideHeight = PptUtils.GetMasterSlideHeight();

        // The old position and task side are captured before the change, so the shapes can be
        // moved by the difference afterwards.
        float oldTimebandPosition = CurrentDocument.TimebandVerticalPosition.AbsolutePosition;
        bool tasksWereAboveTimeband = CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband;

        switch (selectedId)
        {
          case "timebandPositionTop":
            {
              // Top puts tasks below the timeband and Bottom puts them above; Middle keeps the
              // current task side, and Custom only records the quick-position choice.
              CurrentDocument.TimebandVerticalPosition.SetQuickPosition(TimebandPositionDefinition.Top, masterSlideHeight);
              CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband = false;
              CountersManager.IncrementCounter(eCounters.settingsTimelineVerticalPositionRadioTop, eCountersGroups.tab_timeline_vertical_position);
              break;
            }

          case "timebandPositionMiddle":
            {
              CurrentDocument.TimebandVerticalPosition.SetQuickPosition(TimebandPositionDefinition.Middle, masterSlideHeight);
              CountersManager.IncrementCounter(eCounters.settingsTimelineVerticalPositionRadioMiddle, eCountersGroups.tab_timeline_vertical_position);
              break;
            }

          case "timebandPositionBottom":
            {
              CurrentDocument.TimebandVerticalPosition.SetQuickPosition(TimebandPositionDefinition.Bottom, masterSlideHeight);
              CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband = true;
              CountersManager.IncrementCounter(eCounters.settingsTimelineVerticalPositionRadioBottom, eCountersGroups.tab_timeline_vertical_position);
              break;
            }

          case "timebandPositionCustom":
            {
                CurrentDocument.TimebandVerticalPosition.QuickPosition =
                    TimebandPositionDefinition.Custom;
              CountersManager.IncrementCounter(eCounters.settingsTimelineVerticalPositionRadioCustom, eCountersGroups.tab_timeline_vertical_position);
              break;
            }
        }

        float newTimebandPosition = CurrentDocument.TimebandVerticalPosition.AbsolutePosition;

        // Shapes move by the change in absolute position, so moving from 100 to 400 gives a shift
        // of 300; whether the task side flipped is passed along so the tasks can be moved across
        // as well.
        float delta = newTimebandPosition - oldTimebandPosition;

        bool isTasksPositionChanged = (tasksWereAboveTimeband != CurrentDocument.Style.DefaultTaskSettings.TasksAboveTimeband);

        RendererV2.TranslateVerticallyAllTimelineShapes(Dom.PresentationDom.CurrentDocument, slide, delta, isTasksPositionChanged);
        Dom.PresentationDom.SaveCurrentDocument();

        // Refreshes the combo, the custom value box and the interval position combo, since Top and
        // Bottom can change the task side.
        ribbon.InvalidateControl("comboTimelineVerticalPosition");
        ribbon.InvalidateControl("timebandPositionCustomValue");
        ribbon.InvalidateControl("comboIntervalPosition");
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboTimelineVerticalPosition_getItemCount(IRibbonControl control)
    {
      return 3;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string comboTimelineVerticalPosition_getItemID(IRibbonControl control, int index)
    {
      return "VerticalPosition" + index;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string comboTimelineVerticalPosition_getItemLabel(IRibbonControl control, int index)
    {
      string result = "";
      switch (index)
      {
        case 0:
          result = "Top";
          break;
        case 1:
          result = "Middle";
          break;
        case 2:
          result = "Bottom";
          break;
        case 3:
          result = "Custom";
          break;
      }
      return result;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public int comboTimelineVerticalPosition_getSelectedItemIndex(IRibbonControl control)
    {
      if (CurrentDocument == null) { return 0; }
      // The quick-position enum value is used directly as the item index, so its numeric order
      // must match the Top, Middle and Bottom items.
      return (int)CurrentDocument.TimebandVerticalPosition.QuickPosition;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void editTimelineVerticalPosition_EnterData(IRibbonControl control, string newData)
    {
      // Gated for free users; declining refreshes the value box so it shows the stored value
      // again.
      var isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition)
      {
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Timeline position custom");
          var justUpgraded = LicenseManager.IsPlusEdition();

          if(!justUpgraded)
          {
              ribbon.InvalidateControl("timebandPositionCustomValue");
              return;
          }

          this.ribbon.Invalidate();
      }

      var slide = PptUtils.GetActiveSlideSafe();
      if (slide == null) { return; }

      // Accepts only whole numbers from 1 to 99; anything else shows the error message and changes
      // nothing.
      var value = 0;
      var success = int.TryParse(newData, out value);
      if (!success)
      {
        OtlMessageBox.ErrorMsg("Please enter an integral value between 0 and 100");
        return;
      }

      success = (value > 0 && value < 100);
      if (!success)
      {
        OtlMessageBox.ErrorMsg("Please enter an integral value between 0 and 100");
        return;
      }

      using (new WaitCursorManager())
      {
        // The old absolute position is read before DoAcceptChanges and the new one after
        // SetTimebandRelativePosition, where an entry of 35 becomes 0.35 of the master slide
        // height; the shapes then move by the difference.
        var oldPosition = CurrentDocument.TimebandVerticalPosition.AbsolutePosition;
        DoAcceptChanges();

        var relativePosition = value / 100f;
        var slideHeight = PptUtils.GetMasterSlideHeight();
        CurrentDocument.SetTimebandRelativePosition(relativePosition, slideHeight);

        Dom.PresentationDom.SaveCurrentDocument();

        var newAbsolutePosition = CurrentDocument.TimebandVerticalPosition.AbsolutePosition;
        var delta = newAbsolutePosition - oldPosition;
        CurrentDocument.TimebandVerticalPosition.CalcTimebandVerticalPosition(slideHeight);
        RendererV2.TranslateVerticallyAllTimelineShapes(Dom.PresentationDom.CurrentDocument, slide, delta, false);

        Globals.ThisAddIn._ribbon.ribbon.InvalidateControl("comboTimelineVerticalPosition");
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string editTimelineVerticalPosition_GetText(IRibbonControl control)
    {
      var slide = PptUtils.GetActiveSlideSafe();
      if (slide == null) 
        return string.Empty;

      if (CurrentDocument == null) { return string.Empty; }

      var position = CurrentDocument.TimebandVerticalPosition.RelativePosition;
      // The ## format prints the value as a whole number and prints nothing for zero.
      return string.Format(CultureInfo.CurrentCulture, "{0:##}", position);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap editTimelineVerticalPositionImage(IRibbonControl control)
    {
      // Free or trial users see the Plus-only marker next to the custom position box; Plus users
      // get no image.
      var isPlusEdition = LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion();
      if (!isPlusEdition)
        return MelneRia.Properties.Resources.PlusOnly;

      return null;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void ChangeTaskShape(TaskShape taskShape)
    {
      // Sets the shape on each task in the document model only; the caller redraws the slide.
      if (CurrentDocument.Tasks.Count > 0)
      {
        foreach (Task task in CurrentDocument.Tasks)
        {
          task.Shape = taskShape;
        }
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleCheckForUpdatesClick(IRibbonControl control)
    {
      using (new WaitCursorManager())
      {
        CountersManager.IncrementCounter(eCounters.buttonCheckForUpdates, eCountersGroups.tab_help);
        CheckForUpdates.DoManualCheckForUpdatesNoThrow();
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleBtnRegisterClick(IRibbonControl control)
    {
      Utils.StartBrowser(DataObjects.WebSite.KnownUrls.OtlRegister);
      CountersManager.IncrementCounter(eCounters.buttonGetLicenseCode, eCountersGroups.tab_help);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetStyleTasksButtonEnabled(IRibbonControl control)
    {
      // Enabled only in normal view after activation, for a document that is neither an older nor
      // a newer format, isn't a Plus document opened in the free edition and has at least one
      // visible task; the milestone getter checks visible milestones instead.
      if(!PptUtils.IsNormalViewModeSelected())
        return false;

      if (!LicenseManager.IsActivated())
        return false;

      var styleTasksEnabled = CurrentDocument != null && !CurrentDocument.IsOlderVersionFormat() && !Dom.PresentationDom.PlusIsOpenedInFreeEdition(CurrentDocument.Edition)
                              && !CurrentDocument.IsNewerVersionFormat()
                              && CurrentDocument.VisibleTasks != null && CurrentDocument.VisibleTasks.Count > 0;
      return styleTasksEnabled;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetStyleMilestonesButtonEnabled(IRibbonControl control)
    {
      if (!PptUtils.IsNormalViewModeSelected())
        return false;

      if (!LicenseManager.IsActivated())
        return false;

      var styleMilestonesEnabled = CurrentDocument != null && !CurrentDocument.IsOlderVersionFormat() && !Dom.PresentationDom.PlusIsOpenedInFreeEdition(CurrentDocument.Edition)
                                   && !CurrentDocument.IsNewerVersionFormat()
                                   && CurrentDocument.VisibleMilestones != null && CurrentDocument.VisibleMilestones.Count > 0;
      return styleMilestonesEnabled;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetActivatMelneRiaVisible(IRibbonControl control)
    {
      return !LicenseManager.IsActivated();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetWatchTutorialVisible(IRibbonControl control)
    {
      return !OtlUserSettings.IsFirstTutorialWatched();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetPowerOnEnabled(IRibbonControl control)
    {
      return !_powerOnButtonUsedInThisSession;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetNewTimelineEnabled(IRibbonControl control)
    {
      if (!PptUtils.PresentationIsOpen())
        return false;

      var activatedResult = LicenseManager.IsActivated();

      return activatedResult;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetRibbonControlEnabled(IRibbonControl control)
    {
      if (!PptUtils.IsNormalViewModeSelected())
        return false;

      var isLicensed = LicenseManager.IsActivated();
      if (!isLicensed)
        return false;

      var slide = PptUtils.GetActiveSlideSafe();
      if (slide == null)
        return false; //Must be false, otherwise we will start getting NullReferenceException all over the place

      var isTimelinePresent = PresentationDom.SlideHasTimeline(slide);
      return isTimelinePresent;
    }

    /// <summary>Enabled where HandleBtnUpgradeTimelineToNewerFormat has work: a tags-based or older timeline on the active slide.</summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetUpgradeTimelineEnabled(IRibbonControl control)
    {
      // Short-circuits: no active slide is looked up outside normal view or before activation.
      var slide = PptUtils.IsNormalViewModeSelected() && LicenseManager.IsActivated() ? PptUtils.GetActiveSlideSafe() : null;
      if (slide == null)
        return false;

      // The DOM is null for a tags-based timeline; the controller decides the upgrade type from
      // the slide and the DOM together.
      var upgradeType = MelneRia.Controller.OtlController.GetTimelineUpgradeType(slide, PresentationDom.GetTimelineDomFromSlide(slide));
      return upgradeType == MelneRia.Controller.TimelineUpgradeType.TagsBasedTimelineToDom || upgradeType == MelneRia.Controller.TimelineUpgradeType.DomBasedTimelineToNewerDom;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetAboutButtonEnabled(IRibbonControl control)
    {
      // The About, settings and update-check buttons are enabled only after activation.
      return LicenseManager.IsActivated();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetSettingsControlEnabled(IRibbonControl control)
    {
        return LicenseManager.IsActivated();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool GetCheckForUpdatesButtonEnabled(IRibbonControl control)
    {
      return LicenseManager.IsActivated();
    }

    /// <summary>
    /// Clearing the flag lets GetPowerOnEnabled report true again on the next ribbon refresh.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void EnablePowerOnButton()
    {
      _powerOnButtonUsedInThisSession = false;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void DisablePowerOnButton()
    {
      _powerOnButtonUsedInThisSession = true;
    }

    #region Task pane contrext menu

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnBtnCustomizeDialogBoxLaunch(IRibbonControl control)
    {
      using (new WaitCursorManager())
      {
        DoAcceptChanges();
      }

      ShowFrmConfigureTimelineNew();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnBtnShareClick(IRibbonControl control)
    {
      MelneRia.Controller.OtlController.HandleUserRequest_Share();
      CountersManager.IncrementCounter(eCounters.btnShare, eCountersGroups.tab_help);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnBtnUpgradeClick(IRibbonControl control)
    {
      // Shows the purchase dialog with confirmation, then refreshes the ribbon for any license
      // change and records the counter.
      var result = Brabetro.Views.Common.LicensingHelpers.ShowPurchaseDialogWithUserConfirmation("Button upgrade click", "");
      ribbon.Invalidate();
      CountersManager.IncrementCounter(eCounters.btnUpgrade, eCountersGroups.tab_help);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnHideTaskDate(IRibbonControl control)
    {
      bool isPlusEdition = LicenseManager.IsPlusEdition();
      if (!isPlusEdition)
      {
          var parent = GetPowerpointMainWindow();
          Brabetro.Views.Common.LicensingHelpers.ShowWhyUpgradeDialog("Plus only feature", "Hide task date", parent);
          // The edition is read again after the dialog, and that value is what SwitchTaskShowDate
          // receives.
          isPlusEdition = LicenseManager.IsPlusEdition();

          if(!isPlusEdition)
            return;

          ribbon.Invalidate();
      }

      using (new WaitCursorManager())
      {
        // Toggles task date visibility, then refreshes this button's label and the interval date
        // combo, whose item count depends on date visibility.
        MelneRia.Controller.OtlController.SwitchTaskShowDate(PptUtils.GetActiveSlideSafe(), PresentationDom.CurrentDocument, PptUtils.GetActiveSlideBackgroundColor(), isPlusEdition);
        ribbon.InvalidateControl(control.Id);
        ribbon.InvalidateControl("comboIntervalDate");
      }
    }

    #endregion

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap GetBtnNewTimelineIcon(IRibbonControl control)
    {
      // Icon resources are converted to bitmaps for the ribbon.
      return Properties.Resources.NewTimeline.ToBitmap();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap GetBtnUpgradeTimelineIcon(IRibbonControl control)
    {
      return Properties.Resources.UpdateSlide.ToBitmap();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetOtlMainTabLabel(IRibbonControl control)
    {
      // A trial counts as not Plus; there are three labels, for not activated, free and Plus. On
      // Office 2013 the label is upper-cased with the UI culture.
      bool isPlusEdition = LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion();
      bool isActivated = LicenseManager.IsActivated();
      var baseTabLabel = isActivated ? isPlusEdition ? "MelneRia+" : "MelneRia Free" : "MelneRia";
      HostVersion hostVersion = PptUtils.GetHostVersion();

      if (hostVersion == HostVersion.Office2013)
      {
        baseTabLabel = baseTabLabel.ToUpper(CultureInfo.CurrentUICulture);
      }

      return baseTabLabel;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnBtnMilestoneDateSwitchEuropeanAndUsFormats(IRibbonControl control)
    {
      // The milestone and task buttons both end in
      // SwitchMilestonesAndTasksUsOrInternationalDateFormat, so either button switches both
      // formats.
      SwitchMilestoneDateEuropeanAndUsFormats();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void SwitchMilestoneDateEuropeanAndUsFormats()
    {
      SwitchMilestonesAndTasksUsOrInternationalDateFormat();
    }

    private void SwitchMilestonesAndTasksUsOrInternationalDateFormat()
    {
      // Milestones switch first, then tasks; each counter is chosen after its switch, so it
      // records the format just selected, and a single save at the end stores both.
      var dateFormatSettings = CurrentDocument.Style.DefaultMilestoneSettings.DateFormat;
      SwitchEuropeanOrUsDateFormat(dateFormatSettings, new[] { "glryChangeMilestoneDateFormat", "btnMilestoneDateSwitchEuropeanAndUsFormats" }, () =>
      {
        Dom.PresentationDom.CurrentDocument.SetNewDateFormatToMilestones();
        MelneRia.Controller.OtlController.ChangeAllMilestoneDateFormats();
      });

      CountersManager.IncrementCounter(dateFormatSettings.UseInternationalDateFormat ? eCounters.dateFormatToEuropean : eCounters.dateFormatToUs, eCountersGroups.date_format_milestones);

      dateFormatSettings = CurrentDocument.Style.DefaultTaskSettings.DateFormat;
      SwitchEuropeanOrUsDateFormat(dateFormatSettings, new[] { "glryTaskDateFormat", "btnTaskDateSwitchEuropeanAndUsFormats" }, () =>
      {
        Dom.PresentationDom.CurrentDocument.SetNewDateFormatToTasks();
        MelneRia.Controller.OtlController.ChangeAllTaskDateFormats();
      });

      CountersManager.IncrementCounter(dateFormatSettings.UseInternationalDateFormat ? eCounters.dateFormatToEuropean : eCounters.dateFormatToUs, eCountersGroups.date_format_tasks);
      Dom.PresentationDom.SaveCurrentDocument();
    }

    private void SwitchEuropeanOrUsDateFormat(LanlaRo.BrabetroDateFormat settings, string[] controlsNamesToInvalidate, Action handleSafeFormatSelected)
    {
      // The controls are always refreshed; the redraw and pane refresh run only when
      // SwitchBetweenEuropeanAndUsFormatsSafe actually changed the format string.
      var oldFormat = settings.FormatString;

      settings.SwitchBetweenEuropeanAndUsFormatsSafe();

      var newFormat = settings.FormatString;
      var hasChange = newFormat != oldFormat;

      Array.ForEach(controlsNamesToInvalidate, i => this.ribbon.InvalidateControl(i));

      if (hasChange)
      {
        handleSafeFormatSelected();
        MelneRia.Controller.OtlController.RefreshTaskPanes(false);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetBtnMilestoneDateSwitchEuropeanAndUsFormatsLabel(IRibbonControl control)
    {
      var settings = CurrentDocument.Style.DefaultMilestoneSettings.DateFormat;
      var useInternational = settings.UseInternationalDateFormat;

      // The label names the format the button would switch to.
      if (!useInternational) 
        return "Switch to International Date Format";

      return "Switch to US Date Format";
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    private void SwitchTaskDateEuropeanAndUsFormats()
    {
      SwitchMilestonesAndTasksUsOrInternationalDateFormat();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void OnBtnTaskDateSwitchEuropeanAndUsFormats(IRibbonControl control)
    {
      SwitchTaskDateEuropeanAndUsFormats();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public string OnGetBtnTaskDateSwitchEuropeanAndUsFormatsLabel(IRibbonControl control)
    {
      var settings = CurrentDocument.Style.DefaultTaskSettings.DateFormat;
      var useInternational = settings.UseInternationalDateFormat;

      if (!useInternational)
        return "Switch to International Date Format";

      return "Switch to US Date Format";
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap HandleGetBtnHideMilestoneDateImage(IRibbonControl control)
    {
      // Free or trial users see the Plus-only marker on the hide-date buttons; Plus users get no
      // image.
      var isPlusEdition = LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion();
      if (!isPlusEdition)
        return MelneRia.Properties.Resources.PlusOnly;

      return null;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public Bitmap HandleGetBtnHideTaskDateImage(IRibbonControl control)
    {
      var isPlusEdition = LicenseManager.IsPlusEdition() && !LicenseManager.IsTrialVersion();
      if (!isPlusEdition)
        return MelneRia.Properties.Resources.PlusOnly;

      return null;
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleBtnSetTaskPaneVisibilityClicked(IRibbonControl control, bool pressed)
    {
      // Passes false because Office already shows the toggle's new pressed state; the context menu
      // entries pass true so their visibility getters run again.
      SetTaskPaneVisibility(pressed, false);
    }

    private void SetTaskPaneVisibility(bool isVisible, bool withUpdateRibbon = false)
    {
      // When the pane is shown, it is synced with the selected shape: cleared if nothing is
      // selected, otherwise loaded for that shape's name.
      if (isVisible)
        Globals.ThisAddIn.ShowTaskPane();
      else
        Globals.ThisAddIn.HideTaskPane();

      if (withUpdateRibbon)
        ribbon.Invalidate();

      if (isVisible)
      {
        var selectedShape = PptUtils.GetSelectedShape();
        if (selectedShape == null)
          Globals.ThisAddIn.ClearTaskPane();
        else
          MelneRia.Controller.OtlController.HandleShapeSelectionChanged(selectedShape.Name, true);
      }
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool HandleBtnSetTaskPaneVisibilityGetPressed(IRibbonControl control)
    {
      return Globals.ThisAddIn.IsTaskPaneVisible();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleShowTaskPaneContextMenuEntry(IRibbonControl button)
    {
      SetTaskPaneVisibility(true, true);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool HandleGetShowTaskPaneContextMenuEntryVisible(IRibbonControl button)
    {
      // Both menu entries are hidden without a current document; otherwise exactly one of show and
      // hide is visible, depending on the pane's state.
      if (Dom.PresentationDom.CurrentDocument == null)
        return false;

      bool visible = Globals.ThisAddIn.IsTaskPaneVisible();
      return (!visible);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public void HandleHideTaskPaneContextMenuEntry(IRibbonControl button)
    {
      SetTaskPaneVisibility(false, true);
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool HandleGetHideTaskPaneContextMenuEntryVisible(IRibbonControl button)
    {
      if (Dom.PresentationDom.CurrentDocument == null)
        return false;

      return Globals.ThisAddIn.IsTaskPaneVisible();
    }

    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    public bool OnGetDevTabVisible(IRibbonControl control)
    {
      // GetCustomUI also removes the dev tab from the markup.
      return false;
    }
  }
}

using Newtonsoft.Json;

namespace DataObjects
{
    public enum eCounters
    {
        EnableRibbon,

        // Templates
        Metro,
        Gantt,
        Phases,
        Intervals,
        Leaf,
        Modern,

        // Starter data
        Marketing,
        Consulting,
        Building,
        InformationTechnology,
        Training,
        SoftwareDevelopment,
        EventPlanning,
        ProductDevelopment,
        SalesExcellence,
        Historical,
        ChronologyTable,
        FlatToGel,
        GelToFlat,

        //Timeline && Task Pane
        TimeLineAsPicture,
        TimeLineSlideAsPicture,
        PowerPointSlideAsAttachment,
        CopyTimeLineToClipboard,
        EditMilestone,
        EditTask,
        AcceptManualChanges,
        ResetManualChanges,

        StyleChange,
        Flag,
        Triangle,
        Diamond,

        Slash,
        Dash,
        Dot,

        Show,
        Hide,

        Thick,
        Thin,

        ShowVertical,
        HideVertical,

        Above,
        Below,

        FarLeft,
        Left,
        Center,
        Right,

        Split,
        Upper,
        Middle,
        Lower,
        Custom,

        // Help menu
        HelpPowerPointTutorial,
        HelpVideoTutorials,
        HelpFrequentlyAskedQuestions,
        HelpUpdate,
        HelpAbout,

        // Settings menu
        Settings,
        FeedbackShowSomeLove,
        FeedbackRegister,
        GeneralFeedback,
        ReportBug,
        Share,
        Upgrade,

        d_MMM,
        d_MMMM,
        d_M_yy,
        dd_MMMM_yyyy,
        dd_MM_yyyy,
        ddd_d_MM,
        ddd_dd_MMM_yy,
        ddd_yy_MM_dd,
        MMMM_d,
        yy_M_d,
        yyyy_M_d,
        yyyy_MMM,
        yyyy_MM_dd,
        d_MMM_yy,
        d_MMMM_yyyy,
        d_M_yyyy,
        dd_MM,
        ddd_yy_MMM_dd,
        ddd_d_MM_yy,
        ddd_dd_MM_yy,
        MM_dd,
        yy_MMM_dd,
        yy_MM_dd,
        yyyy_MM,
        yyyy_MMM_d,
        d_MMM_yyyy,
        d_M,
        dd_MM_yy,
        ddd_d_MMM_yy,
        ddd_d_MMM,
        ddd_MM_dd,
        MMM_d,
        yy_M,
        yyyy_MMMM_d,
        yyyy_MM_d,
        MMM_yyyy,
        yyyy_MMM_dd,
        ddd_MMM_d,
        dd_MMM_yy,
        M_d_yyyy,
        MMMM_yyyy,
        yyyy,
        ddd_M_d,
        ddd_MMM_d_yy,
        M_d,
        M_yy,
        MM_dd_yy,
        MMM_d_yy,
        MMMM_d_yyyy,
        ddd_M_d_yy,
        ddd_MMM_d_yyyy,
        M_d_yy,
        M_yyyy,
        MM_dd_yyyy,
        MMM_d_yyyy,
        MMMM_dd_yyyy,
        d_MMMyyyy,
        ddd_dd_MM,
        ddd_d_MMM_yyyy,

        SwitchToInternationalFormats,
        SwitchToUSFormats

    }

    public enum eCountersGroups
    {
        Timeline,
        NewTimeLine,
        NewFromTemplate,

        Change,
        Email,
        Style,
        Accept,

        Milestone,
        MilestoneDateFormat,
        ChangeMilestoneMarker,

        Task,
        TaskDateFormat,
        TaskPosition,
        TaskShapeThickness,
        TaskTextPosition,
        TaskDatePosition,
        TaskConnectorsVisibility,

        TimebandPosition,

        Addin,

        TaskPaneGeneral,
        TaskPaneMilestone,
        TaskPaneTask
    }
}

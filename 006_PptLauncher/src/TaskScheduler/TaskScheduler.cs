using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace TaskScheduler
{
    #region Interfaces

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("2FABA4C7-4DA9-4013-9697-20CC3FD40F85"), 
    DefaultMember("TargetServer")]
    public interface ITaskService
    {
        /// <summary>No documentation available from Microsoft.</summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(1)]
        ITaskFolder GetFolder([In][MarshalAs(UnmanagedType.BStr)] string Path);

        /// <summary>No documentation available from Microsoft.</summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(3)]
        ITaskDefinition NewTask([In]uint flags);

        /// <summary>No documentation available from Microsoft.</summary>
        [DispId(4)]
        void Connect([In, Optional, MarshalAs(UnmanagedType.Struct)] object serverName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object user, [In, Optional, MarshalAs(UnmanagedType.Struct)] object domain, [In, Optional, MarshalAs(UnmanagedType.Struct)] object password);
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("8FD4711D-2D02-4C8C-87E3-EFF699DE127E")]
    public interface ITaskSettings
    {
        /// <summary>No documentation available from Microsoft.</summary>
        bool AllowDemandStart
        {
            // A property's getter and setter share one DispId; COM tells them apart as get or put,
            // so both attributes must change together.
            [DispId(3)]
            get;
            [DispId(3)]
            [param: In]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        bool StopIfGoingOnBatteries
        {
            [DispId(7)]
            get;
            [DispId(7)]
            [param: In]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        bool DisallowStartIfOnBatteries
        {
            [DispId(8)]
            get;
            [DispId(8)]
            [param: In]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        bool StartWhenAvailable
        {
            [DispId(10)]
            get;
            [DispId(10)]
            [param: In]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        bool Enabled
        {
            [DispId(14)]
            get;
            [DispId(14)]
            [param: In]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        string DeleteExpiredTaskAfter
        {
            // Passed as a BSTR; Task Scheduler expects a duration string here, not a number.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(15)]
            get;
            [DispId(15)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        bool RunOnlyIfIdle
        {
            [DispId(20)]
            get;
            [DispId(20)]
            [param: In]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        bool WakeToRun
        {
            [DispId(21)]
            get;
            [DispId(21)]
            [param: In]
            set;
        }
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("09941815-EA89-4B5B-89E0-2A773801FAC3")]
    public interface ITrigger
    {
        /// <summary>No documentation available from Microsoft.</summary>
        string StartBoundary
        {
            // Boundaries are date-time text, not DateTime values; the COM side parses the string.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(5)]
            get;
            [DispId(5)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        string EndBoundary
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(6)]
            get;
            [DispId(6)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        bool Enabled
        {
            [DispId(7)]
            get;
            [DispId(7)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// Values must equal the type library's numbers. They are not consecutive, so members cannot be
    /// renumbered or reordered.
    /// </summary>
    [TypeIdentifier("e34cb9f1-c7f7-424c-be29-027dcc09363a", "TaskScheduler._TASK_ACTION_TYPE")]
    public enum _TASK_ACTION_TYPE
    {
        TASK_ACTION_EXEC = 0,
        TASK_ACTION_COM_HANDLER = 5,
        TASK_ACTION_SEND_EMAIL = 6,
        TASK_ACTION_SHOW_MESSAGE = 7
    }

    /// <summary>
    /// No explicit values: LUA is 0 and HIGHEST is 1, so reordering the members changes what is
    /// sent.
    /// </summary>
    [TypeIdentifier("e34cb9f1-c7f7-424c-be29-027dcc09363a", "TaskScheduler._TASK_RUNLEVEL")]
    public enum _TASK_RUNLEVEL
    {
        TASK_RUNLEVEL_LUA,
        TASK_RUNLEVEL_HIGHEST
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    Guid("85DF5081-1B24-4F32-878A-D9D14DF4CB77"), 
    DefaultMember("Item"), 
    TypeIdentifier]
    public interface ITriggerCollection : IEnumerable
    {
        /// <summary>No documentation available from Microsoft.</summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2)]
        ITrigger Create([In]_TASK_TRIGGER_TYPE2 Type);
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("2FABA4C7-4DA9-4013-9697-20CC3FD40F85"), 
    CoClass(typeof(TaskSchedulerClass))]
    public interface TaskScheduler : ITaskService
    {
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    Guid("0F87369F-A4E5-4CFC-BD3E-73E6154572DD"), 
    ClassInterface(ClassInterfaceType.None)]
    public class TaskSchedulerClass
    {
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("F5BC8FC5-536D-4F77-B852-FBC1356FDEB6")]
    public interface ITaskDefinition
    {
        /// <summary>No documentation available from Microsoft.</summary>
        IRegistrationInfo RegistrationInfo
        {
            // Each getter returns a sub-object of this definition; changes made through it are
            // part of the task when it is registered.
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            get;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        ITriggerCollection Triggers
        {
            // Triggers and Actions have getters only; entries are added through the returned
            // collections, not by assigning the properties.
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(2)]
            get;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        ITaskSettings Settings
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(7)]
            get;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        IPrincipal Principal
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(12)]
            get;
        }

        /// <summary>No documentation available from Microsoft.</summary>
        IActionCollection Actions
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(13)]
            get;
        }
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("8CFAC062-A080-4C15-9A88-AA7C2AF80DFC"), 
    DefaultMember("Path")]
    public interface ITaskFolder
    {
        /// <summary>No documentation available from Microsoft.</summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(10)]
        IRegisteredTask RegisterTaskDefinition([In][MarshalAs(UnmanagedType.BStr)] string Path, [In][MarshalAs(UnmanagedType.Interface)] ITaskDefinition pDefinition, [In] int flags, [In][MarshalAs(UnmanagedType.Struct)] object UserId, [In][MarshalAs(UnmanagedType.Struct)] object password, [In] _TASK_LOGON_TYPE LogonType, [In, Optional][MarshalAs(UnmanagedType.Struct)] object sddl);
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("653758FB-7B9A-4F1E-A471-BEEB8E9B834E"), 
    DefaultMember("InstanceGuid")]
    public interface IRunningTask
    {
    }

    /// <summary>No documentation available from Microsoft.</summary>
    [ComImport, 
    TypeIdentifier, 
    Guid("BAE54997-48B1-4CBE-9965-D6BE263EBEA4")]
    public interface IAction
    {
    }

    /// <summary>
    /// The TypeIdentifier scope and name tie this enum to the type library type of that name, so it
    /// counts as the same type as other embedded copies.
    /// </summary>
    [TypeIdentifier("e34cb9f1-c7f7-424c-be29-027dcc09363a", "TaskScheduler._TASK_TRIGGER_TYPE2")]
    public enum _TASK_TRIGGER_TYPE2
    {
        /// <summary>
        /// Only the time trigger is declared; value 1 is what ITriggerCollection.Create receives to
        /// add a time-based trigger.
        /// </summary>
        TASK_TRIGGER_TIME = 1
    }

    [TypeIdentifier("e34cb9f1-c7f7-424c-be29-027dcc09363a", "TaskScheduler._TASK_CREATION")]
    public enum _TASK_CREATION
    {
        /// <summary>
        /// These are flag bits. RegisterTaskDefinition takes them as an int, and 2 | 4 = 6 creates
        /// the task or updates an existing one at the same path.
        /// </summary>
        TASK_CREATE = 2,
        TASK_UPDATE = 4
    }

    [TypeIdentifier("e34cb9f1-c7f7-424c-be29-027dcc09363a", "TaskScheduler._TASK_LOGON_TYPE")]
    public enum _TASK_LOGON_TYPE
    {
        /// <summary>
        /// Logon type 3 runs the task with the token of the user already logged on, so no password
        /// is needed at registration.
        /// </summary>
        TASK_LOGON_INTERACTIVE_TOKEN = 3
    }
    #endregion
}

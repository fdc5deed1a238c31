// Stand-in for Microsoft.VisualStudio.Tools.Applications.Runtime (the VSTO runtime; not rebuilt): the start-up attribute, the calls the host makes to start and stop an add-in, and the cached-data host the generated code asks for.
using System;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class StartupObjectAttribute : Attribute
    {
        public StartupObjectAttribute(int order)
        {
        }
    }

    // The host's side of an add-in's life: it calls these in this order after constructing it, and OnShutdown when it unloads it.
    public partial interface IEntryPoint
    {
        void Initialize();
        void InitializeDataBindings();
        void FinishInitialization();
        void OnShutdown();
    }

    // Data cached in a document; a host that has none offers no such service and DataHost stays null.
    public partial interface ICachedDataProvider
    {
        bool IsCacheInitialized { get; }
        void FillCachedData(object hostItem);
        void StartCaching(object hostItem, string memberName);
        void StopCaching(object hostItem, string memberName);
        bool IsCached(object hostItem, string memberName);
        bool NeedsFill(object hostItem, string memberName);
    }
}

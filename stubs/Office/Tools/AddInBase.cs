// Stand-in for Microsoft.Office.Tools.AddInBase (the VSTO runtime; not rebuilt): the add-in's base class; the host drives it through IEntryPoint and IAddInExtension.
using System;
using Microsoft.Office.Core;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace Microsoft.Office.Tools
{
    // What the host asks an add-in for once it runs: services such as the ribbon (by the service's interface GUID) and the COM automation object.
    public partial interface IAddInExtension
    {
        object RequestService(Guid serviceGuid);
        object RequestComAddInAutomationService();
    }

    public abstract partial class AddInBase : IEntryPoint, IAddInExtension
    {
        private readonly IServiceProvider _hostContext;

        protected AddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier) => _hostContext = serviceProvider;

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected ICachedDataProvider DataHost { get; private set; }

        protected virtual void Initialize() => DataHost = (ICachedDataProvider)_hostContext.GetService(typeof(ICachedDataProvider));

        protected abstract void InitializeDataBindings();

        protected abstract void FinishInitialization();

        protected virtual void OnStartup() => Startup?.Invoke(this, EventArgs.Empty);

        protected virtual void OnShutdown() => Shutdown?.Invoke(this, EventArgs.Empty);

        protected abstract IRibbonExtensibility CreateRibbonExtensibilityObject();

        protected abstract object RequestComAddInAutomationService();

        // The host's object for the host item (for an add-in: its Application), as the host offers it.
        protected T GetHostItem<T>(Type primaryType, string primaryCookie) => (T)_hostContext.GetService(primaryType);

        // Nothing here is initialized in batches.
        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        void IEntryPoint.Initialize() => Initialize();
        void IEntryPoint.InitializeDataBindings() => InitializeDataBindings();
        void IEntryPoint.FinishInitialization() => FinishInitialization();
        void IEntryPoint.OnShutdown() => OnShutdown();

        object IAddInExtension.RequestService(Guid serviceGuid) =>
            serviceGuid == typeof(IRibbonExtensibility).GUID ? CreateRibbonExtensibilityObject() : null;

        object IAddInExtension.RequestComAddInAutomationService() => RequestComAddInAutomationService();
    }
}

// Stand-in for Microsoft.Office.Tools.Factory (the VSTO runtime; not rebuilt): what the host hands the add-in to create its task-pane collection and ribbon objects.
using System;
using Microsoft.Office.Tools.Ribbon;

namespace Microsoft.Office.Tools
{
    public partial interface Factory
    {
        CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent);
        RibbonFactory GetRibbonFactory();
    }

    public sealed partial class MemoryFactory : Factory
    {
        private readonly RibbonFactory _ribbonFactory = new MemoryRibbonFactory();

        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent) =>
            new MemoryCustomTaskPaneCollection();

        public RibbonFactory GetRibbonFactory() => _ribbonFactory;
    }
}

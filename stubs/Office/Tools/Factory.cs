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

    // Also the ribbon factory: the add-in's ribbon is XML, so nothing is made through it.
    public sealed partial class MemoryFactory : Factory, RibbonFactory
    {
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection(IServiceProvider serviceProvider, object hostItemProvider, string primaryCookie, string identifier, object containerComponent) =>
            new MemoryCustomTaskPaneCollection();

        public RibbonFactory GetRibbonFactory() => this;
    }
}

using System;
using System.CodeDom.Compiler;
using System.Diagnostics;

namespace MelneRia
{
    [GeneratedCode("Microsoft.VisualStudio.Tools.Office.ProgrammingModel.dll", "11.0.0.0"), DebuggerNonUserCode]
    internal sealed partial class Globals
    {
        private Globals() { }

        internal static ThisAddIn ThisAddIn
        {
            get { return _ThisAddIn; }

            set
            {
                if ((_ThisAddIn == null))
                {
                    _ThisAddIn = value;
                    return;
                }
                throw new System.NotSupportedException();
            }
        }

        internal static Microsoft.Office.Tools.Factory Factory
        {
            get { return _factory; }

            set
            {
                if ((_factory == null))
                {
                    _factory = value;
                    return;
                }
                throw new System.NotSupportedException();
            }
        }

        internal static ThisRibbonCollection Ribbons
        {
            get
            {
                if ((_ThisRibbonCollection == null))
                {
                    _ThisRibbonCollection = new ThisRibbonCollection(_factory.GetRibbonFactory());
                }
                return _ThisRibbonCollection;
            }
        }
    }
}

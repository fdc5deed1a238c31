/*
 * Finds the host application's ribbon, then searches its accessibility tree depth-first for the
 * first element whose accessible name matches one of three names, and invokes that element's
 * default action.
 */
using System;
using System.Linq;
using System.Windows;
using Accessibility;
using Microsoft.Office.Core;
using Microsoft.Office.Tools.Ribbon;

namespace MelneRia
{
    public static class UiAutomation
    {
        [System.Runtime.InteropServices.DllImport("oleacc.dll")]
        public static extern uint AccessibleChildren(IAccessible paccContainer, int iChildStart, int cChildren, [System.Runtime.InteropServices.Out] object[] rgvarChildren, out int pcObtained);

        public static void ActivateOtlRibbonTab()
        {
            var comRibbon = (Globals.ThisAddIn.Application.CommandBars as CommandBars)["Ribbon"];
            var acRibbon = comRibbon as IAccessible;
            var otlObject = FindAccessibleObject(acRibbon, new[] { "MelneRia", "MelneRia Free", "MelneRia Plus" });
            // Child ID 0 addresses the object itself; when nothing matched, nothing happens.
            if (otlObject != null) otlObject.accDoDefaultAction(0);
        }

        static IAccessible FindAccessibleObject(IAccessible obj, string[] accessibleNames)
        {
            if (obj == null) return null;

            var name = obj.get_accName(0);
            // Comparison ignores case under invariant culture, so "melneria free" matches too.
            if (accessibleNames.Any(i => 0 == string.Compare(name, i, StringComparison.InvariantCultureIgnoreCase)))
                return obj;

            int childCount = obj.accChildCount;
            if (childCount == 0)
                return null;

            object[] children = new object[childCount];

            int numRetrieved;
            uint hResult = AccessibleChildren(obj, 0, childCount, children, out numRetrieved);
            // Failure abandons only this subtree; the caller continues with the remaining
            // siblings.
            if (hResult != 0) return null;

            foreach (var child in children)
            {
                // Children returned as plain child IDs rather than IAccessible become null and are
                // rejected at entry.
                var childAccObject = child as IAccessible;

                var found = FindAccessibleObject(childAccObject, accessibleNames);
                if (found != null) return found;
            }
            return null;
        }
    }
}

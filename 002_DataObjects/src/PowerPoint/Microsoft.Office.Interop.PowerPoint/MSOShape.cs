/*
 * Declares the COM shape interface, which is identified by GUID for type equivalence. A Shape
 * returned by Shapes.AddTextbox can be recoloured through Fill, and Delete removes it.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Diagnostics.CodeAnalysis;
    using Microsoft.Office.Core;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("91493479-5A91-11CF-8700-00AA0060263B")]
    public interface Shape
    {
        
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void Delete();
        
        /// <summary>
        /// Fill has no setter, so fill changes are made through the returned FillFormat object.
        /// </summary>
        Microsoft.Office.Interop.PowerPoint.FillFormat Fill {
            [System.Runtime.InteropServices.DispIdAttribute(107)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
    }
    
}

/*
 * Declares the COM shape-collection interface, which is matched by GUID through type equivalence.
 * It can be walked with foreach through IEnumerable. AddTextbox creates a text box, and its Shape
 * leads on to Fill and ForeColor.
 */
namespace Microsoft.Office.Interop.PowerPoint
{
    using System.Diagnostics.CodeAnalysis;
    using System.Collections;
    using Microsoft.Office.Core;
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("91493475-5A91-11CF-8700-00AA0060263B")]
    [System.Reflection.DefaultMemberAttribute("Item")]
    public interface Shapes : System.Collections.IEnumerable
    {
        
        /// <summary>
        /// Arguments go in as orientation, left, top, width and height, and each is an input-only
        /// value. The new shape comes back as a COM interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        Shape AddTextbox([System.Runtime.InteropServices.InAttribute()] Microsoft.Office.Core.MsoTextOrientation Orientation, [System.Runtime.InteropServices.InAttribute()] float Left, [System.Runtime.InteropServices.InAttribute()] float Top, [System.Runtime.InteropServices.InAttribute()] float Width, [System.Runtime.InteropServices.InAttribute()] float Height);
    }
}

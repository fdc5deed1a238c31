/*
 * Declares the COM fill-format interface, which is bound to the native type by its GUID and
 * matched through type equivalence. It is reached from a shape's Fill and exposes only the
 * foreground colour.
 */
namespace Microsoft.Office.Interop.PowerPoint {
    
    
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("9149347E-5A91-11CF-8700-00AA0060263B")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface FillFormat {
        
        /// <summary>
        /// The getter and setter share dispatch id 101, so reads and writes go to the same COM
        /// property. The value crosses as an interface pointer.
        /// </summary>
        Microsoft.Office.Interop.PowerPoint.ColorFormat ForeColor {
            [System.Runtime.InteropServices.DispIdAttribute(101)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(101)]
            [param: System.Runtime.InteropServices.In()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
    }
    
}

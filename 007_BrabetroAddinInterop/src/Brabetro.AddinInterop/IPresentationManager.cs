/*
 * Dual COM interface with a fixed GUID, so both vtable and IDispatch clients can call it; each
 * method takes JSON text plus document and image paths and returns nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Brabetro.AddinInterop
{
	[ComVisible(true)]
	[Guid("BB9F659C-C86A-46CC-9257-43A2FB3D8BAC")]
	[InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IPresentationManager
	{
		void CreatePresentation(string jsonDocument, string documentFilePath,
			string imageFilePath);

		void AppendTimelineToPresentation(string json, string documentFilePath,
			string imageFilePath, string sourceDocument);
	}
}

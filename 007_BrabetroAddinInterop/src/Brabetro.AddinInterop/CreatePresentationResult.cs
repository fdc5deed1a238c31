/*
 * COM-visible record of one presentation-creation outcome: output file paths, a success flag and
 * any exception.
 */
using System;
using System.Runtime.InteropServices;

namespace Brabetro.AddinInterop
{
	[ComVisible(true)]
	public class CreatePresentationResult
	{
		public string PresentationPath;

		public string ImagePath;

		public bool Success;
		public Exception Error;
	}
}

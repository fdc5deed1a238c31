/*
 * Finds embedded resources of the running assembly by name, ignoring case, and loads them as text
 * or as bitmaps. Each public lookup scans the manifest resource names for the first ordinal
 * case-insensitive match. It returns null when there is no match; otherwise it passes the exact
 * stored name to a private loader that opens the stream. PNG resources are decoded directly, and
 * any other extension is read as an icon and converted.
 */
namespace MelneRia
{
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System;
    using System.Reflection;

    /// <summary>
    /// Helper class to search and load bitmaps from
    /// resources dll
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, Feature = "renaming")]
    class RibbonResourcesHelper
	{
		public static string GetResourceTextCaseInsensitive(string resourceNameCaseInsensitive)
		{
			var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			var names             = executingAssembly.GetManifestResourceNames();
			// The whole name must match, so a partial name finds nothing.
			var result =
				from i in names
				where String.Compare(i, resourceNameCaseInsensitive, StringComparison.OrdinalIgnoreCase) == 0
				select i;
			var resourceName = result.FirstOrDefault();
			if (!string.IsNullOrEmpty(resourceName))
			{
				return GetResourceTextCaseSensitive(resourceName);
			}

			return null;
		}

		/// <summary>
		/// Locate a resource from name. Because Visual Studio has not build time check,
		/// the resource names are very error prone at runtime. So this function is
		/// case insensitive.
		/// </summary>
		public static Bitmap GetResourceBitmapCaseInsensitive(string resourceNameCaseInsensitive)
		{
			var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			var names = executingAssembly.GetManifestResourceNames();
			var result = 
				from i in names
				where String.Compare(i, resourceNameCaseInsensitive, StringComparison.OrdinalIgnoreCase) == 0
				select i;
			var resourceName = result.FirstOrDefault();
			if (!string.IsNullOrEmpty(resourceName))
			{
				return GetResourceBitmapCaseSensitive(resourceName);
			}

			return null;
		}

		/// <summary>
		/// Return an bitmap by its case sensitive name from the resources
		/// </summary>
		private static Bitmap GetResourceBitmapCaseSensitive(string resourceNameCaseSensitive)
		{
			var executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			using (Stream resourceStream = executingAssembly.GetManifestResourceStream(resourceNameCaseSensitive))
			{
				// Callers reach this only with names taken from the manifest list.
				if (resourceStream == null) throw new ArgumentException("Check the resource exists before calling this method");
				var ext = System.IO.Path.GetExtension(resourceNameCaseSensitive);
				if (string.IsNullOrEmpty(ext)) throw new ArgumentException("Images resources names must have an extension");
				ext = ext.ToLower();
				// The extension was lowercased, so "Save.PNG" still takes the PNG path, while
				// "Save.ico" is read as an icon and converted.
				if (ext != ".png") return new Icon(resourceStream).ToBitmap();
				// A Bitmap built on a stream needs that stream kept open, so the copy detaches the
				// result before the stream is disposed.
				using (var streamBitmap = new Bitmap(resourceStream)) return new Bitmap(streamBitmap);
			}
		}

		private static string GetResourceTextCaseSensitive(string resourceNameCaseSensitive)
		{
			var executingAssembly = Assembly.GetExecutingAssembly();
			using (var resourceStream = executingAssembly.GetManifestResourceStream(resourceNameCaseSensitive))
			{
				if (resourceStream == null)
				{
					// Logs and returns null rather than throwing, unlike the bitmap loader.
					Utils.Logger.WarnFormat("Cannot read resource {0}, check name and resource access rights", resourceNameCaseSensitive);
					return null;
				}
				using (var sr = new StreamReader(resourceStream))
				{
					return sr.ReadToEnd();
				}
			}
		}
    }
}

namespace Templates
{
    using System.IO;
    using System.Reflection;

    /// <summary>
    /// Tools for accessing the bundled template gallery data.
    /// </summary>
    public static class TemplateDataManager
    {
        /// <summary>
        /// Returns an <see cref="System.Drawing.Image"/> containing the preview image for a template.
        /// </summary>
        /// <param name="templateFolderName">The name of the folder in the Templates.Content folder.</param>
        /// <param name="isThumbnail">Whether to return a thumbnail image (true) or a standard image (false).</param>
        /// <returns>An <see cref="System.Drawing.Image"/> with the requested preview image.</returns>
        public static System.Drawing.Image GetTemplatePreview(string templateFolderName, bool isThumbnail)
        {
            var type = isThumbnail ? "thumbnail" : "standard";
            // Spaces in the folder name become underscores so the name matches the embedded
            // resource. For example, "Event Planning" with isThumbnail true gives
            // "Templates.Content.Event_Planning.thumbnail.png".
            var path = $"Templates.Content.{templateFolderName.Replace(' ', '_')}.{type}.png";

            var assembly = Assembly.GetExecutingAssembly();

            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    // A missing resource raises ArgumentException instead of returning null.
                    throw new System.ArgumentException("Resource not found");
                }

                using (var source = new System.Drawing.Bitmap(stream))
                {
                    // A Bitmap built from a stream needs that stream for its whole life. The copy
                    // returned here stays usable after the stream is disposed.
                    return new System.Drawing.Bitmap(source);
                }
            }
        }

        /// <summary>
        /// Returns the JSON data for a template.
        /// </summary>
        /// <param name="folderName">The name of the folder in the Templates.Content folder.</param>
        /// <param name="isWide">Whether to return a wide layout (true) or standard layout (false).</param>
        /// <returns>JSON data for the requested template, formatted as a string.</returns>
        public static string ExtractJsonTemplate(string folderName, bool isWide)
        {
            // The naming rule matches the preview lookup: "Event Planning" with isWide true gives
            // "Templates.Content.Event_Planning.wide.json".
            var path = $"Templates.Content.{folderName.Replace(' ', '_')}.{(isWide ? "wide" : "standard")}.json";

            var assembly = Assembly.GetExecutingAssembly();

            using (Stream stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new System.ArgumentException("Resource not found");
                }

                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}

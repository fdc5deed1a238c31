/*
 * Keeps a byte stream inside a PowerPoint slide's tags. It buffers the bytes in memory and saves
 * them to the slide as Base64 text. Writes go only to a MemoryStream. Flush encodes the whole
 * buffer, splits the text into part tags of at most MaxBufferTagLength characters, and records
 * their names, joined with ';', in a master tag. When the buffer is not loaded, Read rebuilds it
 * by joining the part tags in master-tag order and decoding them, then serves bytes from memory.
 * Flush empties the buffer and marks it unloaded, so the next Read reloads from the tags; Cleanup
 * deletes the tags.
 */
namespace RenviRo {
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    using Microsoft.Office.Interop.PowerPoint;

    public class PptStream : System.IO.Stream {
        #region Constructors
        public PptStream(Slide slide) {
            if (slide == null) {
                throw new System.ArgumentNullException("slide");
            }
            _slide = slide;
            _baseStream = new MemoryStream();
            // Loads part names from an existing master tag, so a stream over a slide that already
            // holds data can read it back.
            InitializeBufferTagNames();
        }
        #endregion

        #region Public properties
        /// <summary>
        /// The limit counts characters of Base64 text, not raw bytes.
        /// </summary>
        public const int MaxBufferTagLength = 1000000;

        public override bool CanRead {
            get {
                return this._baseStream.CanRead;
            }
        }

        public override bool CanSeek {
            get {
                return this._baseStream.CanSeek;
            }
        }

        public override bool CanWrite {
            get {
                return this._baseStream.CanWrite;
            }
        }

        public override long Length {
            get {
                return this._baseStream.Length;
            }
        }

        public override long Position {
            get { return this._baseStream.Position; }
            set { this._baseStream.Position = value; }
        }

        /// <summary>
        /// Number of part names as last loaded from the master tag or written by Flush.
        /// </summary>
        public int CreatedTags {
            get { return _bufferTagNames.Count; }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// The memory buffer is disposed only on an explicit Dispose; the slide's tags are left in
        /// place, so data flushed earlier stays on the slide.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && this._baseStream != null) {
                this._baseStream.Dispose();
            }

            _slide = null;
            _bufferTagNames = null;
            _baseStream = null;
            _baseStreamInitialized = false;
            GC.Collect();

            base.Dispose(disposing);
        }

        public override void Flush() {
            // GetWrittenBytes reads from position 0, so the whole buffer is saved whatever the
            // current position. An empty buffer encodes to an empty string and leaves the tags
            // untouched.
            var writtenBytes = GetWrittenBytes();
            var writtenData = GetString(writtenBytes);
            if (!string.IsNullOrEmpty(writtenData)) {
                WriteContentToTags(writtenData);
            }

            ResetBaseStream();
            // Marks the buffer unloaded, so the next Read rebuilds it from the tags just written.
            _baseStreamInitialized = false;
        }
        #endregion

        #region Private helper methods
        private void UpdateMasterTag() {
            // The master value is the part names joined with ';', for example "__part_0;__part_1".
            _slide.Tags.Add(MasterTagName, string.Join(TagNameSeparator.ToString(CultureInfo.InvariantCulture), _bufferTagNames.ToArray()));
        }

        private byte[] GetWrittenBytes() {
            var result = new byte[_baseStream.Length];
            _baseStream.Position = 0;
            _baseStream.Read(result, 0, result.Length);
            return result;
        }

        /// <summary>
        /// For example, 2,500,000 characters become __part_0 and __part_1 with 1,000,000 each and
        /// __part_2 with 500,000; text within the limit goes to __part_0 alone.
        /// </summary>
        private void WriteContentToTags(string content) {
            _bufferTagNames.Clear();
            if (content.Length <= MaxBufferTagLength) {
                AddBufferTagToSlide(content, 0);
                return;
            }

            var chunks = SplitIntoChunks(content, MaxBufferTagLength);
            int tagIndex = 0;
            foreach (var chunk in chunks) {
                AddBufferTagToSlide(chunk, tagIndex);
                tagIndex++;
            }
        }

        private void AddBufferTagToSlide(string content, int index) {
            var tag = string.Format(BufferTagFormat, index);
            _slide.Tags.Add(tag, content);
            _bufferTagNames.Add(tag);
            // The master tag is rewritten after each part, so at any moment it lists the parts
            // stored so far.
            UpdateMasterTag();
        }

        /// <summary>
        /// Each slice takes the smaller of chunkSize and the remaining length, so only the last
        /// slice can be shorter.
        /// </summary>
        private IEnumerable<string> SplitIntoChunks(string text, int chunkSize) {
            int nextCharIndex = 0;
            while (nextCharIndex < text.Length) {
                int lengthToExtract = Math.Min(chunkSize, text.Length - nextCharIndex);
                yield return text.Substring(nextCharIndex, lengthToExtract);
                nextCharIndex += lengthToExtract;
            }
        }
        #endregion

        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            return this._baseStream.Seek(offset, origin);
        }

        public override void SetLength(long value) {
            throw new System.NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            // Part names are reloaded from the master tag on every Read.
            InitializeBufferTagNames();
            return ReadBufferFromTags(buffer, offset, count);
        }

        private void WriteStringToBaseStream(string str) {
            var bytes = Convert.FromBase64String(str);
            this._baseStream.Write(bytes, 0, bytes.Length);
        }

        private static string GetString(byte[] bytes) {
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// On the first Read after construction or Flush, the buffer is rebuilt from the tags.
        /// ResetBaseStream runs first, so bytes written but not flushed are dropped.
        /// </summary>
        private int ReadBufferFromTags(byte[] buffer, int offset, int count) {
            if (!_baseStreamInitialized) {
                InitializeBaseStreamFromTags();
            }

            // Returning 0 tells the caller the stream is at its end.
            if (_baseStream.Length == 0) {
                return 0;
            }

            return this._baseStream.Read(buffer, offset, count);
        }

        private void InitializeBaseStreamFromTags() {
            ResetBaseStream();
            if (_bufferTagNames.Count == 0) {
                return;
            }

            var bufferContent = new StringBuilder();
            // The split falls at arbitrary character positions and only the whole string is valid
            // Base64, so the parts are joined in master order before a single decode.
            foreach (var tagName in _bufferTagNames) {
                var content = _slide.Tags[tagName];
                if (!string.IsNullOrEmpty(content)) {
                    bufferContent.Append(content);
                }
            }

            if (bufferContent.Length > 0) {
                WriteStringToBaseStream(bufferContent.ToString());
                // Rewinds after decoding so reading starts at the first byte.
                this.Seek(0, SeekOrigin.Begin);
            }

            _baseStreamInitialized = true;
        }

        private void ResetBaseStream() {
            this._baseStream.Position = 0;
            this._baseStream.SetLength(0);
        }

        public override void Write(byte[] buffer, int offset, int count) {
            if (buffer == null) {
                throw new System.ArgumentNullException("buffer");
            }

            this._baseStream.Write(buffer, offset, count);
        }

        public void Cleanup() {
            // Reloads names from the master tag so parts written by an earlier stream on the same
            // slide are found and deleted too.
            InitializeBufferTagNames();

            foreach (var tagName in _bufferTagNames) {
                _slide.Tags.Delete(tagName);
            }

            _bufferTagNames.Clear();
            _slide.Tags.Delete(MasterTagName);
            ResetBaseStream();
        }

        #region Private methods
        /// <summary>
        /// Splitting on ';' restores the order in which the parts were written; a missing or empty
        /// master tag gives an empty list.
        /// </summary>
        private void InitializeBufferTagNames() {
            var tagBufferNames = _slide.Tags[MasterTagName];
            _bufferTagNames = new List<string>();
            if (string.IsNullOrEmpty(tagBufferNames)) {
                return;
            }

            _bufferTagNames.AddRange(tagBufferNames.Split(TagNameSeparator));
        }
        #endregion

        #region Private members
        private const string MasterTagName = "__master";
        private const string BufferTagFormat = "__part_{0}";
        private const char TagNameSeparator = ';';

        private bool _baseStreamInitialized = false;
        private List<string> _bufferTagNames;
        private Slide _slide;
        private MemoryStream _baseStream;
        #endregion
    }
}

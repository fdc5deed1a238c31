/*
 * Keeps a text box in place while its font changes. Initialize records the text's bound width and
 * height, the font members change name, size or style, and the offset methods then shift the shape
 * by half the change in text size so the text stays centred where it was. Initialization is lazy
 * and succeeds only for a shape of type msoTextBox found by name; the font members throw
 * InvalidOperationException otherwise.
 */
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.PowerPoint;
using System;
using Presentation = Microsoft.Office.Interop.PowerPoint.Presentation;

namespace MelneRia
{
	public partial class PptTextboxChangeManager
	{
		private readonly Slide _slide;
		private readonly string _shapeName;
		private Shape _shape;
		/// <summary>
		/// Text bounds at Initialize time, the baseline for every offset; they are not refreshed
		/// unless Initialize runs again, so repeated offsets measure from the same original size.
		/// </summary>
		private float _initialShapeWidth;
		private float _initialShapeHeight;
		private bool _initialized;

		public bool ApplyNegativeOffset { get; set; }

		public PptTextboxChangeManager(Slide slide, string shapeName)
		{
			_slide = slide;
			_shapeName = shapeName;
		}

		public bool Initialize()
		{
			_shape = _slide.GetShapeByNameSafe(_shapeName);
			if (_shape != null && _shape.Type == MsoShapeType.msoTextBox)
			{
				_initialShapeWidth = _shape.TextFrame2.TextRange.BoundWidth;
				_initialShapeHeight = _shape.TextFrame2.TextRange.BoundHeight;

				_initialized = true;
			}

			return _initialized;
		}

		public void ApplyOffsetBasedOnWidth()
		{
			// Example: text 100 wide at Initialize and 120 now gives an offset of -10, so Left
			// moves 10 to the left and the centre stays put. Relies on Initialize having run.
			var offset = (_initialShapeWidth - _shape.TextFrame2.TextRange.BoundWidth)/2;
			_shape.Left += offset;
		}

		public void ApplyNegativeOffsetBasedOnWidth()
		{
			var offset = (_initialShapeWidth - _shape.TextFrame2.TextRange.BoundWidth)/2;
			// Same offset as above applied in the opposite direction, for ApplyNegativeOffset.
			_shape.Left -= offset;
		}

		public void OffsetShapePositionBasedOnHeight()
		{
			// Vertical counterpart, keeping the text centred on its original height.
			var offset = (_initialShapeHeight - _shape.TextFrame2.TextRange.BoundHeight)/2;
			_shape.Top += offset;
		}

		public void ApplyHorizontalOffset()
		{
			if (ApplyNegativeOffset) ApplyNegativeOffsetBasedOnWidth();
			else ApplyOffsetBasedOnWidth();
		}

		public void ApplyFontNameChange(string fontName)
		{
			EnsureInitialized();

			var presentation = PptUtils.GetActivePresentationSafe();
			var fonts = PptThemeUtils.GetThemeFonts(presentation);
			// The theme body font is stored as the theme reference +mn-lt rather than by name, so
			// the text follows later theme font changes.
			var fontToSet = fonts.BodyFont == fontName ? "+mn-lt" : fontName; 
			_shape.TextFrame2.TextRange.Font.Name = fontToSet;
		}

		public void ApplyFontSizeChange(int fontSize)
		{
			EnsureInitialized();

			_shape.TextFrame2.TextRange.Font.Size = fontSize;
		}

		private void EnsureInitialized()
		{
			if (_initialized) return;
			// Initialize fails when the named shape is missing or is not a text box.
			if (!Initialize())
				throw new InvalidOperationException("Initialize method was not successfully called");
		}

		public bool IsBold
		{
			get
			{
				EnsureInitialized();

				return _shape.TextFrame2.TextRange.Font.Bold == MsoTriState.msoTrue;
			}
			set
			{
				EnsureInitialized();

				_shape.TextFrame2.TextRange.Font.Bold = (value ? MsoTriState.msoTrue : MsoTriState.msoFalse);
			}
		}

		public bool IsItalic
		{
			get
			{
				EnsureInitialized();

				return _shape.TextFrame2.TextRange.Font.Italic == MsoTriState.msoTrue;
			}
			set
			{
				EnsureInitialized();

				_shape.TextFrame2.TextRange.Font.Italic = (value ? MsoTriState.msoTrue : MsoTriState.msoFalse);
			}
		}

		public bool IsUnderlined
		{
			get
			{
				EnsureInitialized();

				// Only a single underline counts as underlined; other underline styles read as
				// false.
				return _shape.TextFrame2.TextRange.Font.UnderlineStyle == MsoTextUnderlineType.msoUnderlineSingleLine;
			}
			set
			{
				EnsureInitialized();

				_shape.TextFrame2.TextRange.Font.UnderlineStyle = (value ? MsoTextUnderlineType.msoUnderlineSingleLine : MsoTextUnderlineType.msoNoUnderline);
			}
		}
	}
}

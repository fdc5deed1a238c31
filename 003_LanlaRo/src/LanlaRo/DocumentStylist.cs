/*
 * Resets a document's timeband position, thickness and rounding according to its TimeLineType, as
 * an extension method on OtlDocument. ResetDocumentStyle dispatches to one private setter per
 * type, and each setter writes the same three settings. None leaves the document untouched, and an
 * undefined enum value throws ArgumentOutOfRangeException.
 */
using System;
using DataObjects.Model;
using MelneRia;

namespace LanlaRo
{
    public static class DocumentStylist
	{

		/// <summary>
		/// Only these three settings change; fonts, colors and the rest of document.Style stay as
		/// they are. Standard and Leaf get identical values: timeband at top, not thin, not
		/// rounded.
		/// </summary>
		public static void ResetDocumentStyle(this OtlDocument document)
		{
			switch (document.TimeLineType)
			{
				case DataObjects.TimeLineType.Standard:
					SetStandardDocumentStyle(document);
					break;

				case DataObjects.TimeLineType.Leaf:
					SetLeafDocumentStyle(document);
					break;

				case DataObjects.TimeLineType.Modern:
					SetModernDocumentStyle(document);
					break;

				case DataObjects.TimeLineType.Gantt:
					SetGranttDocumentStyle(document);
					break;

				case DataObjects.TimeLineType.Phases:
					SetPhasesDocumentStyle(document);
					break;

				case DataObjects.TimeLineType.Intervals:
					SetIntervalsDocumentStype(document);
					break;

				case DataObjects.TimeLineType.None:
					break;

				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Intervals is the one type that gets a rounded timeband here.
		/// </summary>
		private static void SetIntervalsDocumentStype(OtlDocument document)
		{
			document.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.TimebandAtTop;
			document.Style.TimelineSettings.IsThin = false;
			document.Style.TimelineSettings.TimebandIsRounded = true;
		}

		/// <summary>
		/// Phases and Modern get identical values: timeband in the middle, neither thin nor
		/// rounded.
		/// </summary>
		private static void SetPhasesDocumentStyle(OtlDocument document)
		{
			document.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.TimebandInMiddle;
			document.Style.TimelineSettings.IsThin = false;
			document.Style.TimelineSettings.TimebandIsRounded = false;
		}

		/// <summary>
		/// Gantt is the one type set thin; its rounding is set to false here even though
		/// GanttStyleBuilder's default style turns rounding on.
		/// </summary>
		private static void SetGranttDocumentStyle(OtlDocument document)
		{
			document.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.TimebandInMiddle;
			document.Style.TimelineSettings.IsThin = true;
			document.Style.TimelineSettings.TimebandIsRounded = false;
		}

		private static void SetStandardDocumentStyle(OtlDocument document)
		{
			document.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.TimebandAtTop;
			document.Style.TimelineSettings.IsThin = false;
			document.Style.TimelineSettings.TimebandIsRounded = false;
		}

		private static void SetModernDocumentStyle(OtlDocument document)
		{
			document.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.TimebandInMiddle;
			document.Style.TimelineSettings.IsThin = false;
			document.Style.TimelineSettings.TimebandIsRounded = false;
		}

		private static void SetLeafDocumentStyle(OtlDocument document)
		{
			document.TimebandVerticalPosition.QuickPosition = TimebandPositionDefinition.TimebandAtTop;
			document.Style.TimelineSettings.IsThin = false;
			document.Style.TimelineSettings.TimebandIsRounded = false;
		}

	}
}

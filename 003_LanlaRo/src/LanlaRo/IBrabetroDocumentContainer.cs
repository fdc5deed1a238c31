/*
 * Contract for a holder of a settable OtlDocument, its builder, and a notification when the
 * document changes.
 */
using System;

namespace LanlaRo
{
    public interface IBrabetroDocumentContainer
    {
        OtlDocument Document { get; set; }
        BrabetroDocumentBuilder DocumentBuilder { get; }
        event EventHandler DocumentChanged;
    }
}

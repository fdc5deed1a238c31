using System;

namespace LanlaRo
{
    public interface IBrabetroDocumentContainer
    {
        BrabetroDocument Document { get; set; }
        BrabetroDocumentBuilder DocumentBuilder { get; }
        event EventHandler DocumentChanged;
    }
}

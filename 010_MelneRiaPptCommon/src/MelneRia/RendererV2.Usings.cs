using DataObjects;
using log4net;
using Microsoft.Office.Interop.PowerPoint;
using Newtonsoft.Json;
using Otl.Analytics.Client;
using LanlaRo;
using LanlaRo.Mapping;
using MelneRia.ShapeFormatters;
using ShapeType = Microsoft.Office.Core.MsoShapeType;
using TextFrame2 = Microsoft.Office.Interop.PowerPoint.TextFrame2;

namespace MelneRia
{
    public partial class RendererV2
    {
    }
}

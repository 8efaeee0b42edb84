// A stand-in for Revit's API, used to build and test the add-in without Revit.
using System.Linq;

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeType : MEPCurveType
    {
        public PipeType(Document document, string name)
            : base(document, name)
        {
        }
    }

    public class FlexPipeType : MEPCurveType
    {
        public FlexPipeType(Document document, string name)
            : base(document, name)
        {
        }
    }

    public class FlexPipe : MEPCurve
    {
        public FlexPipe(Document document, FlexPipeType type, Level level, XYZ start, XYZ end)
            : base(document, type, level, start, end)
        {
        }
    }

    public class Pipe : MEPCurve
    {
        public Pipe(Document document, PipeType type, Level level, XYZ start, XYZ end)
            : base(document, type, level, start, end)
        {
        }

        public PipeType PipeType => (PipeType)Document.GetElement(GetTypeId());

        /// <summary>
        /// A pipe from the connector's origin to the end point, connected to that connector.
        /// </summary>
        public static Pipe Create(Document document, ElementId pipeTypeId, ElementId levelId, Connector startConnector, XYZ endPoint)
        {
            var pipe = new Pipe(document, (PipeType)document.GetElement(pipeTypeId), (Level)document.GetElement(levelId), startConnector.Origin, endPoint);
            pipe.ConnectorManager.Connectors.First().ConnectTo(startConnector);
            return pipe;
        }
    }
}

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using System;
using System.Windows;

namespace Alrilin.Tools.RevitPlugin.Actions.SplittPipeActions;

public abstract class SplittPipeActionBase : ActionBase {
  /// <summary>
  /// Shortens the pipe to one piece of at most the chosen length at its end point 2 and returns the
  /// remainder, from end point 1 to the cut, as newPipe. Returns false when the pipe already fits
  /// or has no location curve; each call commits one transaction.
  /// </summary>
  protected bool TrySplittPipe(Document document, Pipe pipe, double maxPipeLengthInMeter, out Pipe newPipe) {
    newPipe = null;

    var pipeDiameterInMillimeter = UnitUtils.ConvertFromInternalUnits(pipe.get_Parameter(BuiltInParameter.RBS_PIPE_DIAMETER_PARAM).AsDouble(), UnitTypeId.Millimeters);

    // Both lengths come back in feet.
    GetPipeLength(pipeDiameterInMillimeter, maxPipeLengthInMeter, out var pipeLength, out var minimumPipeLength);

    var maxPipeLengthInFeet = UnitUtils.ConvertToInternalUnits(maxPipeLengthInMeter, UnitTypeId.Meters);

    // Get the linear component of the MEP Pipe
    if (pipe.Location is not LocationCurve locationCurve) {
      MessageBox.Show($"Pipe location in locationCurve was not found!\r\nCouldn't split pipe with id: {pipe.Id}");
      return false;
    }


    // Get the end points (Start point and End Point) of the line
    var xyz1 = locationCurve.Curve.GetEndPoint(0);
    var xyz2 = locationCurve.Curve.GetEndPoint(1);

    Connector originConnector1 = null, originConnector2 = null, targetConnector1 = null, targetConnector2 = null;
    // Connectors at end point 0 go to the "1" slots, all others to the "2" slots, together with
    // whatever each one is joined to.
    GetConnectors(pipe, xyz1, ref originConnector1, ref originConnector2, ref targetConnector1, ref targetConnector2);

    if (originConnector1 == null || originConnector2 == null)
      throw new NotSupportedException("No connector found.");

    // Straight end-to-end distance in feet, so the split math assumes a straight pipe.
    var length = Math.Sqrt(Math.Pow(xyz2.X - xyz1.X, 2) + Math.Pow(xyz2.Y - xyz1.Y, 2) + Math.Pow(xyz2.Z - xyz1.Z, 2));

    // The check is against the plain maximum, not the fitting-adjusted pipeLength, so the loop
    // stops as soon as the pipe fits.
    if (length <= maxPipeLengthInFeet)
      return false;

    var splitPipeLength = pipeLength;
    var pipeDiff = length - pipeLength;

    // Adjusts the cut when the remainder after a full cut would be shorter than both a full piece
    // and the minimum piece length for this diameter.
    if (pipeDiff < pipeLength && pipeDiff < minimumPipeLength)
      splitPipeLength = maxPipeLengthInFeet - minimumPipeLength;

    // Calculate the unit vector for the pipe
    var unitVectorX = (xyz1.X - xyz2.X) / length;
    var unitVectorY = (xyz1.Y - xyz2.Y) / length;
    var unitVectorZ = (xyz1.Z - xyz2.Z) / length;

    // Calculate the new start point using the unit vector
    var pipe2X = unitVectorX * splitPipeLength + xyz2.X;
    var pipe2Y = unitVectorY * splitPipeLength + xyz2.Y;
    var pipe2Z = unitVectorZ * splitPipeLength + xyz2.Z;

    var xyz = new XYZ(pipe2X, pipe2Y, pipe2Z);

    using Transaction transaction = new(document);
    double pipeLengthInMeter = UnitUtils.ConvertFromInternalUnits(length, UnitTypeId.Meters);

    transaction.Start(GetText("SplittAlrilinPipe", Math.Round(pipeLengthInMeter, 3)));
    // Modify document within a transaction
    newPipe = Pipe.Create(document, pipe.PipeType.Id, pipe.ReferenceLevel.Id, originConnector1, xyz);
    // The original pipe now starts at the cut point, which frees its end point 1 for the new pipe.
    locationCurve.Curve = Line.CreateBound(xyz, xyz2);

    var target = GetConnector(pipe, xyz);
    var aim = GetConnector(newPipe, xyz);

    // The union joins the old and new pipe at the cut point; both must have a connector there or
    // GetConnector throws.
    document.Create.NewUnionFitting(target, aim);

    // In second step connect the new pipe to the target connectors, if they exist
    foreach (Connector connector in newPipe.ConnectorManager.UnusedConnectors) {
      if (targetConnector1 != null && connector.Origin.IsAlmostEqualTo(xyz1)) {
        connector.ConnectTo(targetConnector1);
        continue;
      }

      if (targetConnector2 != null && connector.Origin.IsAlmostEqualTo(xyz2)) {
        connector.ConnectTo(targetConnector2);
        continue;
      }
    }

    transaction.Commit();

    return true;
  }

  /// <summary>
  /// Adds a diameter-specific allowance in meters to the maximum and returns it and the minimum
  /// piece length in feet. Example: 22 mm at 6 m gives 6.0065 m, with a minimum of 0.053 m.
  /// </summary>
  private void GetPipeLength(double pipeDiameterInMillimeter, double maxPipeLengthInMeter, out double pipeLength, out double minimumPipeLength) {
    // Rounds to one decimal and then floors, so 21.96 mm becomes 22 and 22.04 mm also becomes 22.
    var diameter = Math.Floor(Math.Round(pipeDiameterInMillimeter, 1));
    switch (diameter) {
      case 15:
        maxPipeLengthInMeter += 0.006;
        minimumPipeLength = 0.049;
        break;
      case 16:
        maxPipeLengthInMeter += 0.00105;
        minimumPipeLength = 0.0036;
        break;
      case 18:
        maxPipeLengthInMeter += 0.0055;
        minimumPipeLength = 0.049;
        break;
      case 20:
        maxPipeLengthInMeter += 0.00105;
        minimumPipeLength = 0.0036;
        break;
      case 22:
        maxPipeLengthInMeter += 0.0065;
        minimumPipeLength = 0.053;
        break;
      case 25:
      case 32:
        maxPipeLengthInMeter += 0.00125;
        minimumPipeLength = 0.0046;
        break;
      case 28:

        maxPipeLengthInMeter += 0.006;
        minimumPipeLength = 0.058;
        break;
      case 35:
        maxPipeLengthInMeter += 0.006;
        minimumPipeLength = 0.062;
        break;
      case 40:
        maxPipeLengthInMeter += 0.00155;
        minimumPipeLength = 0.0057;
        break;
      case 42:

        maxPipeLengthInMeter += 0.006;
        minimumPipeLength = 0.087;
        break;
      case 50:
        maxPipeLengthInMeter += 0.00195;
        minimumPipeLength = 0.0057;
        break;
      case 54:
        maxPipeLengthInMeter += 0.006;
        minimumPipeLength = 0.105;
        break;
      case 63:
        maxPipeLengthInMeter += 0.00205;
        minimumPipeLength = 0.006;
        break;
      case 64:
        maxPipeLengthInMeter += 0.012;
        minimumPipeLength = 0.101;
        break;
      case 88:
        maxPipeLengthInMeter += 0.0125;
        minimumPipeLength = 0.115;
        break;
      case 76:
        maxPipeLengthInMeter += 0.0125;
        minimumPipeLength = 0.115;
        break;
      case 108:
        maxPipeLengthInMeter += 0.0125;
        minimumPipeLength = 0.135;
        break;
      default:
        // Diameters not listed stop the whole command through this exception.
        throw new NotSupportedException($"Unknown diameter '{pipeDiameterInMillimeter}' (interpreted as '{diameter}')");
    }
    pipeLength = UnitUtils.ConvertToInternalUnits(maxPipeLengthInMeter, UnitTypeId.Meters);
    minimumPipeLength = UnitUtils.ConvertToInternalUnits(minimumPipeLength, UnitTypeId.Meters);
  }

  private static void GetConnectors(Pipe pipe, XYZ xyz1, ref Connector originConnector1, ref Connector originConnector2, ref Connector targetConnector1, ref Connector targetConnector2) {
    foreach (Connector connector in pipe.ConnectorManager.Connectors) {
      if (connector.Origin.IsAlmostEqualTo(xyz1)) {
        originConnector1 = connector;

        if (originConnector1.IsConnected) {
          // Keeps the last Physical or End connector in the same spot; a pipe's own logical
          // references are skipped.
          foreach (Connector connector1 in originConnector1.AllRefs) {
            if (connector1.ConnectorType == ConnectorType.Physical || connector1.ConnectorType == ConnectorType.End) {
              if (connector1.Origin.IsAlmostEqualTo(originConnector1.Origin))
                targetConnector1 = connector1;
            }
          }
        }

        continue;
      }

      originConnector2 = connector;

      if (originConnector2.IsConnected) {
        foreach (Connector connector2 in originConnector2.AllRefs) {
          if (connector2.ConnectorType == ConnectorType.Physical || connector2.ConnectorType == ConnectorType.End) {
            if (connector2.Origin.IsAlmostEqualTo(originConnector2.Origin))
              targetConnector2 = connector2;
          }
        }
      }
    }
  }

  #region HelperMethods
  private Connector GetConnector(Pipe pipe, XYZ xyz) {
    foreach (Connector connector in pipe.ConnectorManager.Connectors) {
      if (connector.Origin.IsAlmostEqualTo(xyz)) {
        return connector;
      }
    }

    throw new NotSupportedException("Could not find a connector to add an union fitting.");
  }
  #endregion
}

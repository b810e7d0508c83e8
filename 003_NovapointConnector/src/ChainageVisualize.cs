using System.Collections.Generic;

using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;

using Distance = Tekla.Structures.Datatype.Distance;

namespace NovapointConnector
{
  /// <summary>
  /// Creates a graphical representation for the checked chainage.
  /// </summary>
  public class ChainageVisualize
  {
    /// <summary>
    /// The size options.
    /// </summary>
    public enum DrawerSize
    {
      SMALL,
      MEDIUM,
      LARGE,
      HUGE
    }

    /// <summary>
    /// Size of the model drawer.
    /// </summary>
    public DrawerSize Size { get; private set; }

    /// <summary>
    /// The height of the line.
    /// </summary>
    private int _height;

    /// <summary>
    /// The thickness of the line.
    /// </summary>
    private int _thickness;

    /// <summary>
    /// The start point.
    /// </summary>
    private Point _startPoint;

    /// <summary>
    /// The chainage number.
    /// </summary>
    private int _chainageNumber;

    /// <summary>
    /// The chainage text.
    /// </summary>
    private string _chainageText;

    /// <summary>
    /// The model drawer.
    /// </summary>
    private GraphicsDrawer _drawer = new GraphicsDrawer();

    /// <summary>
    /// The color of the 3d objects in the model.
    /// </summary>
    private Color _color = new Color(1, 0, 0);

    /// <summary>
    /// The graphic poly line.
    /// </summary>
    private GraphicPolyLine _graphicPolyLine;

    /// <summary>
    /// The c point.
    /// </summary>
    private ControlPoint _cPoint;

    /// <summary>
    /// Is metric.
    /// </summary>
    private bool _metric;

    /// <summary>
    /// Initializes a new instance of the <see cref="ChainageVisualize"/> class.
    /// </summary>
    /// <param name="inputStartPoint">The input start point.</param>
    /// <param name="metric">Is metric.</param>
    /// <param name="inputSize">Size of the input.</param>
    /// <param name="inputChainageNumber">The input chainage number.</param>
    /// <param name="chainageText">The chainage text.</param>
    public ChainageVisualize(Point inputStartPoint, bool metric, DrawerSize inputSize, int inputChainageNumber = 0, string chainageText = null)
    {
      // size type
      this.Size = inputSize;
      this._startPoint = inputStartPoint;
      this._chainageNumber = inputChainageNumber;
      this._chainageText = chainageText;
      this._metric = metric;

      // line measuements
      switch (this.Size)
      {
        // Heights are in model millimetres, since feet input is converted below. A SMALL marker is
        // a 300 mm tall, 1 px wide line.
        case DrawerSize.SMALL:
          this._height = 300;
          this._thickness = 1;
          break;
        case DrawerSize.MEDIUM:
          this._height = 600;
          this._thickness = 2;
          break;
        case DrawerSize.LARGE:
          this._height = 1000;
          this._thickness = 4;
          break;
        case DrawerSize.HUGE:
          this._height = 1500;
          this._thickness = 4;
          break;
      }

      // Feet input is scaled by 304.8 to millimetres, so (10, 0, 0) ft becomes (3048, 0, 0).
      // Height and thickness are never converted.
      if (!metric)
      {
        this._startPoint = new Point(
          new Distance(inputStartPoint.X, Distance.UnitType.Foot).ConvertTo(Distance.UnitType.Millimeter),
          new Distance(inputStartPoint.Y, Distance.UnitType.Foot).ConvertTo(Distance.UnitType.Millimeter),
          new Distance(inputStartPoint.Z, Distance.UnitType.Foot).ConvertTo(Distance.UnitType.Millimeter));
      }

      // The control point stays in the model after Insert, while the drawer graphics are only
      // temporary view graphics.
      this._cPoint = new ControlPoint(this._startPoint);
      this._graphicPolyLine = this.CreateGraphicPolyLine(this._startPoint, this._height, this._thickness);
      this._chainageText = chainageText;
    }

    /// <summary>
    /// Draws the chainage graphic.
    /// </summary>
    public void DrawChainageGraphic()
    {
      // create a text if LARGE or HUGE
      if (this.Size == DrawerSize.LARGE || this.Size == DrawerSize.HUGE)
      {
        // The label sits at the top of the vertical line. SMALL and MEDIUM markers draw no text.
        Point endPoint = new Point(this._startPoint.X, this._startPoint.Y, this._startPoint.Z + this._height);
        // chainageText takes precedence over the number, and the number 0 is printed when neither
        // is given.
        string value = this._chainageText != null ? this._chainageText : this.CreateText(this._chainageNumber);
        this._drawer.DrawText(endPoint, value, this._color);
      }

      this._drawer.DrawPolyLine(this._graphicPolyLine);
      // Each call inserts another control point, so repeated calls leave duplicates in the model.
      this._cPoint.Insert();
    }

    /// <summary>
    /// Creates the graphic poly line.
    /// </summary>
    /// <returns>The graphical poly line.</returns>
    /// <param name="inputStart">The start point ogf the line.</param>
    /// <param name="height">The height.</param>
    /// <param name="thickness">The line thickness.</param>
    private GraphicPolyLine CreateGraphicPolyLine(Point inputStart, int height, int thickness)
    {
      // The marker is a vertical line going upward in global Z from the start point.
      Point endPoint = new Point(inputStart.X, inputStart.Y, inputStart.Z + height);
      PolyLine polyLine = new PolyLine(new List<Point>() { inputStart, endPoint });

      return new GraphicPolyLine()
      {
        Color = _color,
        Type = GraphicPolyLine.LineType.Solid,
        Width = thickness,
        PolyLine = polyLine
      };
    }

    /// <summary>
    /// Creates the chainage text.
    /// </summary>
    /// <returns>The text.</returns>
    /// <param name="inputChainagerNumber">The chainager number.</param>
    private string CreateText(int inputChainagerNumber)
    {
      string text = inputChainagerNumber.ToString();

      return text;
    }
  }
}

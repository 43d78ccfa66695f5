// スタンドイン：CAD ホストの文書・図面・図形（本物のホストではない）
using System.Collections.Generic;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD.Geometry
{
  public struct Point2d
  {
    public double X;
    public double Y;

    public Point2d(double x, double y)
    {
      X = x;
      Y = y;
    }
  }
}

namespace RootPro.RootProCAD
{
  // 図面一枚の文書
  public class Document
  {
    public readonly Drawing CurrentDrawing = new Drawing();
    public readonly SelectionManager SelectionManager = new SelectionManager();
    public readonly UndoManager UndoManager = new UndoManager();
  }

  public class SelectionManager
  {
    public readonly List<SelectedShape> SelectedShapes = new List<SelectedShape>();
  }

  // アンドゥは記録しない
  public class UndoManager
  {
    public void BeginUndoUnit()
    {
    }

    public void EndUndoUnit()
    {
    }
  }

  // 図形とそのレイアウト
  public class SelectedShape
  {
    public readonly Shape Shape;
    public readonly Layout Layout;

    public SelectedShape(Shape shape, Layout layout)
    {
      Shape = shape;
      Layout = layout;
    }
  }

  public class Layout
  {
  }

  public class Drawing
  {
    public readonly ShapeCollection Shapes;
    public readonly Layout[] Layouts = { new Layout() };

    public Drawing()
    {
      Shapes = new ShapeCollection(this);
    }
  }

  public class ShapeCollection : List<Shape>
  {
    private Drawing drawing;

    public ShapeCollection(Drawing drawing)
    {
      this.drawing = drawing;
    }

    public LineShape AddLine(Point2d startPoint, Point2d endPoint)
    {
      LineShape shape = new LineShape();
      shape.StartPoint = startPoint;
      shape.EndPoint = endPoint;
      shape.Drawing = drawing;
      Add(shape);
      return shape;
    }

    public PolylineShape AddPolyline(Point2d[] points)
    {
      PolylineShape shape = new PolylineShape();
      shape.Points = points;
      shape.Drawing = drawing;
      Add(shape);
      return shape;
    }
  }

  // 図形と、その線種・線幅・色・レイヤ
  public abstract class Shape
  {
    public Drawing Drawing;
    public readonly ShapeAttributeCollection Attributes = new ShapeAttributeCollection();
    public string Linetype;
    public double Linewidth;
    public int Color;
    public string Layer;
  }

  public class LineShape : Shape
  {
    public Point2d StartPoint;
    public Point2d EndPoint;
  }

  public class PolylineShape : Shape
  {
    public Point2d[] Points;
  }

  public class ShapeAttribute
  {
    public readonly string Name;
    public readonly string Value;

    public ShapeAttribute(string name, string value)
    {
      Name = name;
      Value = value;
    }
  }

  public class ShapeAttributeCollection : List<ShapeAttribute>
  {
    public void Add(string name, string value)
    {
      Add(new ShapeAttribute(name, value));
    }
  }
}

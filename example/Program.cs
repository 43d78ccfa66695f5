// ホストの役をする例：引数の図形を描き、アドインで順に結合する
using System;
using System.ComponentModel.Design;
using System.Globalization;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using RCAddInShapeJoinCS;

namespace Example
{
  public static class Program
  {
    /// <summary>
    /// Each argument describes one shape as space-separated "x,y" points, so the arguments "0,0
    /// 10,0" and "10,0 10,10 20,10" draw a line and then a polyline. The first shape is selected,
    /// the macro is run, and each later shape is picked in turn as the second parameter.
    /// </summary>
    [STAThread]
    public static void Main(string[] args)
    {
      Document doc = new Document();
      Drawing drawing = doc.CurrentDrawing;
      CommandManager manager = new CommandManager();

      // 引数ごとに図形を描く（2 点は線分、それ以上は連続線）
      for (int i = 0; i < args.Length; i++)
      {
        // RemoveEmptyEntries lets repeated spaces through, and an argument with one point or three
        // or more points becomes a polyline, since only exactly two points make a line.
        string[] texts = args[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        Point2d[] points = new Point2d[texts.Length];
        for (int j = 0; j < texts.Length; j++)
        {
          string[] xy = texts[j].Split(',');
          // A point without a comma throws IndexOutOfRangeException on xy[1]. The invariant
          // culture keeps '.' as the decimal point, so it never clashes with the ',' separator.
          points[j] = new Point2d(double.Parse(xy[0], CultureInfo.InvariantCulture), double.Parse(xy[1], CultureInfo.InvariantCulture));
        }
        Shape shape = points.Length == 2 ? (Shape)drawing.Shapes.AddLine(points[0], points[1]) : drawing.Shapes.AddPolyline(points);
        // The 1-based argument number travels with the shape, so the printed list shows which
        // argument each shape came from.
        shape.Attributes.Add("arg", (i + 1).ToString());
      }
      // The snapshot keeps the original shapes for later picks even after the drawing's list
      // changes.
      Shape[] shapes = drawing.Shapes.ToArray();

      // ホストと同じくアドインを起動する
      ServiceContainer host = new ServiceContainer();
      // The add-in's base class looks these services up by type, so the keys must be exactly
      // Document and CommandManager.
      host.AddService(typeof(Document), doc);
      host.AddService(typeof(CommandManager), manager);
      IEntryPoint entry = new RootProCADApplication();
      // Initialize stores the service provider, and the base class getters use it, so it must run
      // before FinishInitialization.
      entry.Initialize(host);
      entry.FinishInitialization();

      // 最初の図形を選択してマクロを実行する
      doc.SelectionManager.SelectedShapes.Add(new SelectedShape(shapes[0], drawing.Layouts[0]));
      // The macro reads the current selection, so the selection has to be made first; with no
      // arguments, shapes[0] throws.
      manager.ExecuteMacroCommand("線結合");
      Command command = manager.ActiveCommand;

      // 残りの図形を順に図形 2 に指定する
      for (int i = 1; i < shapes.Length; i++)
      {
        ((ShapeParameterItem)command.GetParameterItemByID(1)).SetShape(shapes[i], drawing.Layouts[0], new Point2d());
        // CommandState is what the ParameterChanged handlers left after this pick, for example
        // "pick 2: None".
        Console.WriteLine("pick " + (i + 1) + ": " + command.CommandState);
        foreach (Shape shape in drawing.Shapes)
        {
          // Only LineShape and PolylineShape are handled; any other shape type fails the cast.
          Point2d[] points = shape is LineShape ? new Point2d[] { ((LineShape)shape).StartPoint, ((LineShape)shape).EndPoint } : ((PolylineShape)shape).Points;
          string text = "  " + shape.GetType().Name;
          foreach (Point2d point in points) text += string.Format(CultureInfo.InvariantCulture, " {0},{1}", point.X, point.Y);
          foreach (ShapeAttribute attr in shape.Attributes) text += " " + attr.Name + "=" + attr.Value;
          Console.WriteLine(text);
        }
      }

      // EndCommand clears ActiveCommand and raises End; it dereferences the active command, so one
      // must still be active.
      manager.EndCommand();
      entry.OnShutdown();
    }
  }
}

/*
 * Runs the line-join add-in in-process against the host classes. Each test instance builds its own
 * Document and CommandManager, registers them in a ServiceContainer and starts the add-in as a
 * host would. Helpers draw shapes tagged with a "no" attribute, select them and run the "線結合"
 * macro, then assign shapes to parameter item 1, which raises the command's ParameterChanged so
 * the add-in joins or refuses them. The tests check registration and its removal at shutdown, how
 * the macro fills the parameters, the single polyline built from touching shapes, and the error
 * state for shapes that cannot be joined.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using Xunit;

namespace RCAddInShapeJoinCS.Tests
{
  // ホストの役をしてアドインを動かす
  public class LineJoinTests
  {
    /// <summary>
    /// The add-in's command is looked up in manager.Commands under this key.
    /// </summary>
    private const string CommandName = "RootPro.AddIn.LineJoinCommand";
    private Document doc = new Document();
    private CommandManager manager = new CommandManager();
    private IEntryPoint entry = new RootProCADApplication();
    /// <summary>
    /// Incremented by the timer handler each time it closes a form.
    /// </summary>
    private int closedBoxes;

    /// <summary>
    /// xUnit creates a new instance for every test, so each test starts with a fresh document and a
    /// fresh add-in registration.
    /// </summary>
    public LineJoinTests()
    {
      ServiceContainer host = new ServiceContainer();
      host.AddService(typeof(Document), doc);
      host.AddService(typeof(CommandManager), manager);
      entry.Initialize(host);
      entry.FinishInitialization();
    }

    /// <summary>
    /// Reads coordinates in pairs, so {10,0,10,10} gives (10,0) and (10,10); an odd trailing value
    /// is dropped by the integer division.
    /// </summary>
    private static Point2d[] Points(double[] xy)
    {
      Point2d[] points = new Point2d[xy.Length / 2];
      for (int i = 0; i < points.Length; i++) points[i] = new Point2d(xy[2 * i], xy[2 * i + 1]);
      return points;
    }

    // 2 点は線分、それ以上は連続線
    private Shape Draw(double[] xy, string no)
    {
      Point2d[] points = Points(xy);
      ShapeCollection shapes = doc.CurrentDrawing.Shapes;
      Shape shape = points.Length == 2 ? (Shape)shapes.AddLine(points[0], points[1]) : shapes.AddPolyline(points);
      // The "no" tag lets tests see whose attributes survive a join.
      shape.Attributes.Add("no", no);
      return shape;
    }

    // 図形を選択してマクロを実行する
    private Command RunMacro(params Shape[] shapes)
    {
      // Earlier selections are never cleared, so calling this twice in one test would keep the
      // older shapes selected.
      foreach (Shape shape in shapes) doc.SelectionManager.SelectedShapes.Add(new SelectedShape(shape, doc.CurrentDrawing.Layouts[0]));
      manager.ExecuteMacroCommand("線結合");
      return manager.ActiveCommand;
    }

    private static ShapeParameterItem Item(Command command, int id)
    {
      return (ShapeParameterItem)command.GetParameterItemByID(id);
    }

    // 図形 2 に指定する
    private static void Pick(Command command, Shape shape)
    {
      // The shape's Drawing is set only by ShapeCollection.AddLine or AddPolyline, and the
      // reference point is the origin.
      Item(command, 1).SetShape(shape, shape.Drawing.Layouts[0], new Point2d());
    }

    [Fact]
    public void StartupRegistersMacroAndCommandAndShutdownRemovesThem()
    {
      Command command = manager.Commands[CommandName];
      Assert.Equal("線結合", command.Caption);
      Assert.True(manager.MacroCommands.ContainsKey("線結合"));
      Assert.Equal(2, command.ParameterGroups.Count);
      for (int i = 0; i < 2; i++)
      {
        Assert.Equal("図形 " + (i + 1), command.ParameterGroups[i].Caption);
        // Item(command, i) relies on the item IDs matching the group indexes 0 and 1.
        Assert.Equal(ShapeTypeFilters.Line | ShapeTypeFilters.Polyline, Item(command, i).ShapeTypeFilter);
      }

      entry.OnShutdown();
      Assert.Empty(manager.MacroCommands);
      Assert.Empty(manager.Commands);
    }

    [Fact]
    public void MacroFillsParametersFromSelectionUntilCommandEnds()
    {
      LineShape line = (LineShape)Draw(new double[] { 0, 0, 10, 0 }, "1");
      PolylineShape polyline = (PolylineShape)Draw(new double[] { 10, 0, 10, 10, 20, 10 }, "2");
      // Selecting two shapes fills both parameters at once; the expected reference points are the
      // line's start (0,0) and the polyline's first point (10,0).
      Command command = RunMacro(line, polyline);

      Assert.Same(manager.Commands[CommandName], command);
      Assert.Same(line, Item(command, 0).Shape.Shape);
      Assert.Equal(line.StartPoint, Item(command, 0).ReferencePoint);
      Assert.Same(polyline, Item(command, 1).Shape.Shape);
      Assert.Equal(polyline.Points[0], Item(command, 1).ReferencePoint);

      // 終了後の指定では結合しない
      manager.EndCommand();
      // The pick still raises ParameterChanged on the ended command; a count of 2 shows that
      // nothing was joined.
      Pick(command, polyline);
      Assert.Equal(2, doc.CurrentDrawing.Shapes.Count);
    }

    /// <summary>
    /// The cases cover swapped order and reversed ends. In the third case the line (10,0)-(0,0)
    /// shares (10,0) with the second shape, so the result (0,0),(10,0),(10,10) reverses the first
    /// shape to put the shared point in the middle.
    /// </summary>
    [Theory]
    [InlineData(new double[] { 0, 0, 10, 0 }, new double[] { 10, 0, 10, 10, 20, 10 }, new double[] { 0, 0, 10, 0, 10, 10, 20, 10 })]
    [InlineData(new double[] { 10, 0, 10, 10, 20, 10 }, new double[] { 0, 0, 10, 0 }, new double[] { 0, 0, 10, 0, 10, 10, 20, 10 })]
    [InlineData(new double[] { 10, 0, 0, 0 }, new double[] { 10, 0, 10, 10 }, new double[] { 0, 0, 10, 0, 10, 10 })]
    [InlineData(new double[] { 0, 0, 10, 0 }, new double[] { 10, 10, 10, 0 }, new double[] { 0, 0, 10, 0, 10, 10 })]
    public void JoinsTouchingShapesIntoOnePolylineWithFirstShapesPen(double[] xy0, double[] xy1, double[] expected)
    {
      Shape shape0 = Draw(xy0, "1");
      // The pen is set only on the first shape, so the joined shape must copy it rather than the
      // second shape's defaults.
      shape0.Linetype = "dash";
      shape0.Linewidth = 0.5;
      shape0.Color = 3;
      shape0.Layer = "A";
      Shape shape1 = Draw(xy1, "2");
      Command command = RunMacro(shape0);
      Pick(command, shape1);

      Assert.Equal(CommandState.None, command.CommandState);
      // A single remaining shape shows that both originals were removed.
      PolylineShape joined = (PolylineShape)Assert.Single(doc.CurrentDrawing.Shapes);
      Assert.Equal(Points(expected), joined.Points);
      Assert.Equal("1", Assert.Single(joined.Attributes).Value);
      Assert.Equal(new object[] { "dash", 0.5, 3, "A" }, new object[] { joined.Linetype, joined.Linewidth, joined.Color, joined.Layer });
      // Item 0 now holds the joined polyline and item 1 is empty, ready for the next pick to
      // extend it.
      Assert.Same(joined, Item(command, 0).Shape.Shape);
      Assert.True(Item(command, 1).IsEmpty);

      // 3 つ目の図形で延長する
      Pick(command, doc.CurrentDrawing.Shapes.AddLine(joined.Points[joined.Points.Length - 1], new Point2d(99, 99)));
      // A line from the last point adds one point: the first case's 4 points become 5.
      Assert.Equal(expected.Length / 2 + 1, ((PolylineShape)Assert.Single(doc.CurrentDrawing.Shapes)).Points.Length);
    }

    [Fact]
    public void RefusesSameShapeAndShapesThatDoNotTouch()
    {
      Shape line = Draw(new double[] { 0, 0, 10, 0 }, "1");
      Shape apart = Draw(new double[] { 20, 0, 30, 0 }, "2");
      Command command = RunMacro(line);
      Pick(command, line);
      Assert.Equal(CommandState.Error, command.CommandState);

      // エラーボックスはタイマーで閉じる
      Timer timer = new Timer();
      timer.Interval = 300;
      timer.Tick += new EventHandler(CloseErrorBox);
      timer.Start();
      Pick(command, apart);
      // Stopped right after the pick so that no later tick closes unrelated forms.
      timer.Stop();
      Assert.Equal(1, closedBoxes);
      Assert.Equal(CommandState.Error, command.CommandState);
      // Both shapes remain, in their original order and as the same objects.
      Assert.Equal(new Shape[] { line, apart }, doc.CurrentDrawing.Shapes);
    }

    private void CloseErrorBox(object sender, EventArgs e)
    {
      // A tick with no open form counts nothing.
      if (Application.OpenForms.Count == 0) return;
      Application.OpenForms[0].Close();
      closedBoxes++;
    }
  }
}

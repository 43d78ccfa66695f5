using System;
using System.Windows.Forms;
using System.Collections;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using RootPro.RootProCAD.Geometry;
using Microsoft.VisualStudio.Tools.Applications.Runtime;

namespace RCAddInShapeJoinCS
{
  [System.CodeDom.Compiler.GeneratedCode("Microsoft.VisualStudio.Tools.Applications.ProgrammingModel.dll", "9.0.0.0")]
  public sealed class RootProCADApplication : ApplicationEntryPoint, IEntryPoint
  {
    public event EventHandler Startup;
    public event EventHandler Shutdown;

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private void OnStartup()
    {
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void FinishInitialization()
    {
      base.FinishInitialization();
      this.OnStartup();
      this.InternalStartup();
      if (Startup != null) Startup(this, System.EventArgs.Empty);
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override void OnShutdown()
    {
      if (Shutdown != null) Shutdown(this, System.EventArgs.Empty);
      base.OnShutdown();
    }

    [System.Diagnostics.DebuggerNonUserCode()]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    protected override string PrimaryCookie
    {
      get { return "RootProCADApplication"; }
    }
    #region VSTO 設計者で生成されたコード

    private string LineJoinCommandName = "RootPro.AddIn.LineJoinCommand";
    private double Precision = 0.000001;

    void RootProCADApplication_Startup(object sender, System.EventArgs e)
    {

      // コマンドの登録

      // マクロコマンド登録
      CommandManager.AddMacroCommand("線結合" , new MacroCommandCallback(MacroCommandJoin));

      // コマンド登録
      Command command = CommandManager.AddCommand(LineJoinCommandName, "線結合");

      // パラメータグループ登録
      for (int i = 0; i < 2; i++)
      {
        CommandParameterGroup group = command.ParameterGroups.Add(ParameterItemType.Shape, i, "図形 " + (i + 1));
        ShapeParameterItem item = (ShapeParameterItem)group.CurrentItem;
        item.ShapeTypeFilter = ShapeTypeFilters.Line | ShapeTypeFilters.Polyline;
        item.Description = "線分、又は連続線を指定します。図形は端点で接している必要があります。";
      }

      // コマンド開始時イベント設定
      command.Begin += new CommandBeginEventHandler(command_Begin);

      // コマンド終了時イベント設定
      command.End += new EventHandler(command_End);

    }

    void RootProCADApplication_Shutdown(object sender, System.EventArgs e)
    {
      CommandManager.RemoveMacroCommand(new MacroCommandCallback(MacroCommandJoin));
      CommandManager.RemoveCommand(LineJoinCommandName);
    }

    #region VSTO でデザイナによって生成されたコード - 変更しないでください

    /// <summary>
    /// デザイナサポートに必要なメソッドです - このメソッドの内容を
    /// コード エディタで変更しないでください。
    /// </summary>
    private void InternalStartup()
    {
      this.Startup += new System.EventHandler(RootProCADApplication_Startup);
      this.Shutdown += new System.EventHandler(RootProCADApplication_Shutdown);
    }

    /// <summary>
    /// マクロ登録メソッド
    /// </summary>
    private void MacroCommandJoin()
    {
      // コマンド実行
      CommandManager.ExecuteCommand(LineJoinCommandName);
    }


    private void command_Begin(object sender, CommandBeginEventArgs e)
    {

      Command command = (Command)sender;

      Document doc = ActiveDocument;

      int selShapeCount = doc.SelectionManager.SelectedShapes.Count;
      int paramCount = 0;
     
      // 図形パラメータ設定
      for (int i = 0; i < selShapeCount; i++)
      {
      
        Shape shape = doc.SelectionManager.SelectedShapes[i].Shape;

        if ( shape is LineShape || shape is PolylineShape )
        {
          Point2d refPoint;

          // 末端点取得
          if ( shape is LineShape )
            refPoint = ((LineShape)shape).StartPoint;
          else
            refPoint = ((PolylineShape)shape).Points[0];
          
          // パラメータ設定
          ShapeParameterItem item = (ShapeParameterItem)command.GetParameterItemByID(paramCount);
          item.SetShape(shape, doc.SelectionManager.SelectedShapes[i].Layout, refPoint);
          paramCount++;

          if ( paramCount >= 2 ) break;

        }

      }

      // パラメータ変更イベント設定
      command.ParameterChanged += new CommandParameterChangedEventHandler(command_ParameterChanged);

    }

    private void command_End(object sender, EventArgs e)
    {

      Command command = (Command)sender;

      // パラメータ変更イベント解除
      command.ParameterChanged -= new CommandParameterChangedEventHandler(command_ParameterChanged);

    }

    private void command_ParameterChanged(object sender, CommandParameterChangedEventArgs e)
    {

      Command command = (Command)sender;

      ShapeParameterItem shapeParameterItem0 = (ShapeParameterItem)command.GetParameterItemByID(0);

      if (shapeParameterItem0.IsEmpty) return;

      ShapeParameterItem shapeParameterItem1 = (ShapeParameterItem)command.GetParameterItemByID(1);

      if (shapeParameterItem1.IsEmpty) return;

      Shape shape0 = shapeParameterItem0.Shape.Shape;
      Shape shape1 = shapeParameterItem1.Shape.Shape;

      // 同一図形の場合はエラーとする
      if (shape0 == shape1)
      {
        e.CommandState = CommandState.Error;
        return;

      }

      // 結合
      PolylineShape newShape = LineJoin(shape0, shape1);

      // 同規動作
      if (newShape != null)
      {

        // 新図形のシートを取得
        Drawing newShapeDrawing = newShape.Drawing;

        // パラメータ変更イベント解除
        command.ParameterChanged -= new CommandParameterChangedEventHandler(command_ParameterChanged);

        // 新図形に置き換え
        shapeParameterItem0.SetShape(newShape, newShapeDrawing.Layouts[0], newShape.Points[0]);
        shapeParameterItem1.SetEmpty();

        // パラメータ変更イベント設定
        command.ParameterChanged += new CommandParameterChangedEventHandler(command_ParameterChanged);

      }
      else
      { 
        // エラー
        e.CommandState = CommandState.Error;
      }

    }

    // 線結合実行メソッド
    private PolylineShape LineJoin(Shape shape0, Shape shape1)
    {

      Document doc = ActiveDocument;

      Shape[] shapeList = { shape0, shape1 };
      ArrayList pointArray0 = new ArrayList();
      ArrayList pointArray1 = new ArrayList();
      ArrayList retArray = new ArrayList();

      AddPointArray(shapeList[0], pointArray0);
      AddPointArray(shapeList[1], pointArray1);


      if (IsEqualPoint((Point2d)pointArray0[pointArray0.Count - 1], (Point2d)pointArray1[0] ))
      {
        retArray = pointArray0;
        retArray.RemoveAt(retArray.Count - 1);
        retArray.AddRange(pointArray1);
      }
      else if (IsEqualPoint((Point2d)pointArray1[pointArray1.Count - 1], (Point2d)pointArray0[0] ))
      {
        retArray = pointArray1;
        retArray.RemoveAt(retArray.Count - 1);
        retArray.AddRange(pointArray0);
      }
      else if (IsEqualPoint((Point2d)pointArray0[0], (Point2d)pointArray1[0] ))
      {
        pointArray0.Reverse();
        retArray = pointArray0;
        retArray.RemoveAt(retArray.Count - 1);
        retArray.AddRange(pointArray1);
      }
      else if (IsEqualPoint((Point2d)pointArray0[pointArray0.Count - 1], (Point2d)pointArray1[pointArray1.Count - 1] ))
      {
        pointArray1.Reverse();
        retArray = pointArray0;
        retArray.RemoveAt(retArray.Count - 1);
        retArray.AddRange(pointArray1);
      }
      else
      {
        MessageBox.Show("端点で接していない為、結合できません", null, MessageBoxButtons.OK, MessageBoxIcon.Error);
        return null;
      }

      doc.UndoManager.BeginUndoUnit();

      PolylineShape newShape = shapeList[0].Drawing.Shapes.AddPolyline( (Point2d[])retArray.ToArray(typeof(Point2d)) );

      // 属性複製
      int attrCount = shapeList[0].Attributes.Count;

      for (int i = 0; i < attrCount; i++)
      {
        ShapeAttribute attr = shapeList[0].Attributes[i];
        newShape.Attributes.Add(attr.Name, attr.Value);
      }

      // 図形属性複製
      if (shapeList[0] is LineShape)
      {
        newShape.Linetype = ((LineShape)shapeList[0]).Linetype;
        newShape.Linewidth = ((LineShape)shapeList[0]).Linewidth;
        newShape.Color = ((LineShape)shapeList[0]).Color;
        newShape.Layer = ((LineShape)shapeList[0]).Layer;
      }
      else
      {
        newShape.Linetype = ((PolylineShape)shapeList[0]).Linetype;
        newShape.Linewidth = ((PolylineShape)shapeList[0]).Linewidth;
        newShape.Color = ((PolylineShape)shapeList[0]).Color;
        newShape.Layer = ((PolylineShape)shapeList[0]).Layer;
      }

      // 旧図形削除
      shapeList[0].Drawing.Shapes.Remove(shapeList[0]);
      shapeList[1].Drawing.Shapes.Remove(shapeList[1]);

      doc.UndoManager.EndUndoUnit();

      return newShape;

    }

    // 座標同一判定メソッド
    private bool IsEqualPoint(Point2d point1, Point2d point2)
    {
      return (((Math.Abs(point1.X - point2.X)) < Precision) && ((Math.Abs(point1.Y - point2.Y)) < Precision));
    }

    // 結合対象図形の判定メソッド
    private bool IsEnableJoinShape(Shape shape)
    {
      return (shape is LineShape || shape is PolylineShape);
    }

    // 図形座標取得メソッド
    private bool AddPointArray(Shape shape, ArrayList pointArray)
    {

      if (shape is LineShape)
      {
        LineShape lineShape = (LineShape)shape;
        pointArray.Add(lineShape.StartPoint);
        pointArray.Add(lineShape.EndPoint);
        return true;
      }
      else if (shape is PolylineShape)
      {
        PolylineShape polyLineShape = (PolylineShape)shape;
        Point2d[] pointList = polyLineShape.Points;

        pointArray.AddRange(pointList);
        return true;
      }
      else
        return false;

    }

    #endregion

    #endregion

  }
}

// スタンドイン：CAD ホストのコマンド API（本物のホストではない）
using System;
using System.Collections.Generic;
using RootPro.RootProCAD.Geometry;

namespace RootPro.RootProCAD.Command
{
  public delegate void MacroCommandCallback();
  public delegate void CommandBeginEventHandler(object sender, CommandBeginEventArgs e);
  public delegate void CommandParameterChangedEventHandler(object sender, CommandParameterChangedEventArgs e);

  public enum ParameterItemType { Shape }
  public enum CommandState { None, Error }
  [Flags]
  public enum ShapeTypeFilters { Line = 1, Polyline = 2 }

  public class CommandBeginEventArgs : EventArgs
  {
  }

  public class CommandParameterChangedEventArgs : EventArgs
  {
    public CommandState CommandState;
  }

  public class CommandManager
  {
    public readonly Dictionary<string, MacroCommandCallback> MacroCommands = new Dictionary<string, MacroCommandCallback>();
    public readonly Dictionary<string, Command> Commands = new Dictionary<string, Command>();
    public Command ActiveCommand;

    public void AddMacroCommand(string name, MacroCommandCallback callback)
    {
      MacroCommands.Add(name, callback);
    }

    // 同じメソッドのデリゲートで登録を外す
    public void RemoveMacroCommand(MacroCommandCallback callback)
    {
      foreach (KeyValuePair<string, MacroCommandCallback> pair in MacroCommands)
      {
        if (pair.Value.Equals(callback))
        {
          MacroCommands.Remove(pair.Key);
          return;
        }
      }
    }

    public Command AddCommand(string name, string caption)
    {
      Command command = new Command(caption);
      Commands.Add(name, command);
      return command;
    }

    public void RemoveCommand(string name)
    {
      Commands.Remove(name);
    }

    public void ExecuteMacroCommand(string name)
    {
      MacroCommands[name]();
    }

    public void ExecuteCommand(string name)
    {
      ActiveCommand = Commands[name];
      ActiveCommand.RaiseBegin();
    }

    // 実行中のコマンドを終了する
    public void EndCommand()
    {
      Command command = ActiveCommand;
      ActiveCommand = null;
      command.RaiseEnd();
    }
  }

  public class Command
  {
    public readonly string Caption;
    public readonly CommandParameterGroupCollection ParameterGroups;
    // 最後のパラメータ変更でアドインが残した状態
    public CommandState CommandState;

    public event CommandBeginEventHandler Begin;
    public event EventHandler End;
    public event CommandParameterChangedEventHandler ParameterChanged;

    public Command(string caption)
    {
      Caption = caption;
      ParameterGroups = new CommandParameterGroupCollection(this);
    }

    public ParameterItem GetParameterItemByID(int id)
    {
      foreach (CommandParameterGroup group in ParameterGroups)
      {
        if (group.CurrentItem.ID == id) return group.CurrentItem;
      }
      return null;
    }

    internal void RaiseBegin()
    {
      if (Begin != null) Begin(this, new CommandBeginEventArgs());
    }

    internal void RaiseEnd()
    {
      if (End != null) End(this, EventArgs.Empty);
    }

    internal void RaiseParameterChanged()
    {
      CommandParameterChangedEventArgs e = new CommandParameterChangedEventArgs();
      if (ParameterChanged != null) ParameterChanged(this, e);
      CommandState = e.CommandState;
    }
  }

  public class CommandParameterGroupCollection : List<CommandParameterGroup>
  {
    private Command command;

    public CommandParameterGroupCollection(Command command)
    {
      this.command = command;
    }

    // 図形パラメータのみ
    public CommandParameterGroup Add(ParameterItemType type, int id, string caption)
    {
      CommandParameterGroup group = new CommandParameterGroup(caption, new ShapeParameterItem(command, id));
      Add(group);
      return group;
    }
  }

  public class CommandParameterGroup
  {
    public readonly string Caption;
    public readonly ParameterItem CurrentItem;

    public CommandParameterGroup(string caption, ParameterItem currentItem)
    {
      Caption = caption;
      CurrentItem = currentItem;
    }
  }

  public abstract class ParameterItem
  {
    public readonly int ID;
    protected readonly Command command;

    protected ParameterItem(Command command, int id)
    {
      this.command = command;
      ID = id;
    }
  }

  // 変更はコマンドの ParameterChanged に伝わる
  public class ShapeParameterItem : ParameterItem
  {
    public ShapeTypeFilters ShapeTypeFilter;
    public string Description;
    public SelectedShape Shape;
    public Point2d ReferencePoint;

    public ShapeParameterItem(Command command, int id) : base(command, id)
    {
    }

    public bool IsEmpty
    {
      get { return Shape == null; }
    }

    public void SetShape(Shape shape, Layout layout, Point2d refPoint)
    {
      Shape = new SelectedShape(shape, layout);
      ReferencePoint = refPoint;
      command.RaiseParameterChanged();
    }

    public void SetEmpty()
    {
      Shape = null;
      command.RaiseParameterChanged();
    }
  }
}

// スタンドイン：CAD ホストのアドイン入口と VSTA ランタイム（本物のホストではない）
using System;
using RootPro.RootProCAD.Command;

namespace Microsoft.VisualStudio.Tools.Applications.Runtime
{
  // ホストがアドインを起動・終了する入口
  public interface IEntryPoint
  {
    void Initialize(IServiceProvider hostContext);
    void FinishInitialization();
    void OnShutdown();
  }
}

namespace RootPro.RootProCAD
{
  using Microsoft.VisualStudio.Tools.Applications.Runtime;

  // アドインの基底クラス：ホストのオブジェクトを渡す
  public abstract class ApplicationEntryPoint : IEntryPoint
  {
    private IServiceProvider hostContext;

    protected CommandManager CommandManager
    {
      get { return (CommandManager)hostContext.GetService(typeof(CommandManager)); }
    }

    protected Document ActiveDocument
    {
      get { return (Document)hostContext.GetService(typeof(Document)); }
    }

    protected abstract string PrimaryCookie { get; }

    protected virtual void FinishInitialization()
    {
    }

    protected virtual void OnShutdown()
    {
    }

    void IEntryPoint.Initialize(IServiceProvider hostContext)
    {
      this.hostContext = hostContext;
    }

    void IEntryPoint.FinishInitialization()
    {
      FinishInitialization();
    }

    void IEntryPoint.OnShutdown()
    {
      OnShutdown();
    }
  }
}

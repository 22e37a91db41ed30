/*
 * Duplicates every IInformer call to two targets in fixed order, _pipe1 before _pipe2, with
 * identical arguments. An exception from _pipe1 stops the call before it reaches _pipe2.
 */
using TorriRex.Model;
using Common.Nexus;

namespace Common.Net.RPC {
public sealed class InformerTee: IInformer
{
  private IInformer _pipe1;
  private IInformer _pipe2;
  public InformerTee(IInformer pipe1, IInformer pipe2) 
  {
    _pipe1 = pipe1;
    _pipe2 = pipe2;
  }
  
  public static InformerTee Instantiate(IInformer pipe1, IInformer pipe2)
  {
    return new InformerTee(pipe1, pipe2);
  }

  
  public void GetInfo(int kind, ObjectId id)
  {
    _pipe1.GetInfo(kind, id);
    _pipe2.GetInfo(kind, id);
  }

  public void Profile(int kind, ObjectId id)
  {
    _pipe1.Profile(kind, id);
    _pipe2.Profile(kind, id);
  }


}
}

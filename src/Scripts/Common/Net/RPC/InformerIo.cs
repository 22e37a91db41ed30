/*
 * Empty holder with only a public constructor and no codec methods.
 */
using TorriRex.Model;
using Common.Nexus;

namespace Common.Net.RPC {
public sealed class InformerIo
{
    
 public InformerIo() 
 {
 }
}
}

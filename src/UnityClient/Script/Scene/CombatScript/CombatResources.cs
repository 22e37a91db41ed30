namespace UnityClient
{
   using Common.Geometry;
   using TorriRex.Common.Net;
   using TorriRex.Extensions;
   using TorriRex.Model;
   using TorriRex.Model.Battle;
   using TorriRex.Model.Config;
   using TorriRex.Model.Config.Logic;
   using TorriRex.Models;
   using Unity.GameEngine;
   using Unity.Utils;
   using UnityEngine;
   using ShipId = TorriRex.Model.Config.ShipId;
}

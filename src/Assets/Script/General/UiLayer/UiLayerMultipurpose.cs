namespace Unity.GameEngine
{
   using UnityEngine;
   using Unity.Utils;
}

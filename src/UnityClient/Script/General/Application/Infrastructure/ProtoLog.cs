namespace Unity.Utils
{
   using UnityEngine;
}

namespace Unity.Utils.Animations
{
   using Unity.Utils;
   using UnityEngine;
   using TMPro;
}

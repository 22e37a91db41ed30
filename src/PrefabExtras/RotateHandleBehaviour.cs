namespace Unity.Utils.Animations
{
   using TMPro;
   using UnityEngine;

}

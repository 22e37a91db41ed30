namespace Unity.Utils
{
   using TMPro;
   using UnityEngine;
}

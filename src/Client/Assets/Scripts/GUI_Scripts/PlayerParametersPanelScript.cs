/*
 * Its only behaviour is to write an error message to the Unity log when the component starts.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
public class PlayerParametersPanelScript : MonoBehaviour
{
void Start()
{
    Debug.LogError("code of Sam PlayerParametersPanelScript");
}
}
}

using UnityEngine;

namespace UnityClient.Tutorial
{
	/// <summary> Marks the trigger of a ramp (tramplin): TramplinExplainState counts the player's attempts by entering it. </summary>
	public class TramplinSpeedScript : MonoBehaviour
	{
	}
}

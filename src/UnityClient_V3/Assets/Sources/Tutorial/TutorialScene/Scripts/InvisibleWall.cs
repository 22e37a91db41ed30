/*
 * Trigger zones in the tutorial scene. When the local player's object enters one, it raises one of
 * three static events chosen by its wallType. The events are static, so a subscriber hears every
 * wall of that type. An Undefined wall raises nothing.
 */
using System;
using UnityClient.PlayerScripts;
using UnityEngine;

namespace UnityClient.Tutorial
{
	public class InvisibleWall : MonoBehaviour
	{
		[SerializeField] TutorialWallType wallType;
		public enum TutorialWallType
		{
			Undefined, Wall1, Wall2, Wall3
		}

		public static Action onEnterWall1, onEnterWall2, onEnterWall3;

		void OnTriggerEnter(Collider col)
		{
			// Compares the collider's root transform, so a hit on any child collider of the player
			// counts as the player.
			if (CurrentPlayerController.Instance != null && col.transform.root == CurrentPlayerController.Instance.transform)
			{
				if (wallType == InvisibleWall.TutorialWallType.Wall1)
				{
					if (onEnterWall1 != null)
						onEnterWall1();
				}
				else if (wallType == InvisibleWall.TutorialWallType.Wall2)
				{
					if (onEnterWall2 != null)
						onEnterWall2();
				}
				else if (wallType == InvisibleWall.TutorialWallType.Wall3)
				{
					if (onEnterWall3 != null)
						onEnterWall3();
				}
			}
		}
	}
}

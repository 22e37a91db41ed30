/*
 * Marks the garage as the scene to load and sends a loading-progress event, then animates a
 * loading label forever. Every _labelAnimDelay seconds it adds a dot, and after three dots it
 * resets to the base text. With streamed loading, the base text switches once to the server text
 * when the garage scene becomes loadable.
 */
using System.Collections;
using TorriRex.Model.Config;
using UnityClient.Network;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Managers
{
	internal class StartSceneManager : MonoBehaviour
	{
		[SerializeField] private TMPro.TextMeshPro _loadLabel;

		[SerializeField] private string _loadingSceneText = "Loading";
		[SerializeField] private string _awaitingServerText = "Connecting to server";

		[SerializeField] private float _labelAnimDelay = 0.5f;

		private IEnumerator Start()
		{
			LoadLevelManager.SetSceneToLoad(GameScene.Garage);
			FlurryUtils.SendLoadingProgressEvent("Start scene");

			// Without a label, the coroutine ends after the scene choice and the event.
			if(_loadLabel == null)
				yield break;
			
			int pointsCount = 0;
			string curStr = _loadingSceneText;
			var isStreamedLoading = DevelopManager.StreamedLoading;
			bool textChanged = false;
			
			_loadLabel.text = curStr;
			
			while (true)
			{
				yield return new WaitForSeconds(_labelAnimDelay);
				
				if (!textChanged && isStreamedLoading && Application.CanStreamedLevelBeLoaded(GameSceneUtils.Name(GameScene.Garage, DevelopManager.IsMobile)))
				{
					curStr = _awaitingServerText;
					textChanged = true;
					// Setting three points makes the branch below write the new text at once
					// instead of adding a dot; the normal cycle is "Loading", "Loading.",
					// "Loading..", "Loading...", then "Loading" again.
					pointsCount = 3;
				}

				if (pointsCount >= 3)
				{
					_loadLabel.text = curStr;
					pointsCount = 0;
				}
				else
				{
					_loadLabel.text += ".";
					pointsCount++;
				}
			}
		}
	}
}

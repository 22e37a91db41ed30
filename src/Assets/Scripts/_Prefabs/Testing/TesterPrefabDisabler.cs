/*
 * Lets a button toggle a test prefab: the first press creates and activates a copy, and later
 * presses flip that copy's active state.
 */
using UnityEngine;

namespace WELVALIO.Scripts.Testing
{
    [System.Serializable]
	public class TesterDisabler : MonoBehaviour 
	{
	    public GameObject Prefab;

	    private GameObject _sceneObject;

	    public void DoButton()
	    {
	        // Unity's null check is also true once the instance is destroyed, so a fresh copy is
	        // made then.
	        if (_sceneObject == null)
	        {
	            _sceneObject = Instantiate(Prefab);
	            _sceneObject.SetActive(true);
	        }
	        else
	        {
                _sceneObject.SetActive(!_sceneObject.activeSelf);
	        }
	    }
	}
}

/*
 * Edit-mode helper. Ticking _execute in the Inspector runs Exec on the next editor Update. Exec
 * shifts every child transform, inactive ones included, whose name starts with _targetName by _f
 * along local Y. The flag then clears itself, so each tick applies the shift once. In play mode
 * the component destroys itself in Awake.
 */
using UnityClient.Utility;
using UnityEngine;

namespace Assets.Projects.UnityClient.GUI_Scripts
{
    [ExecuteInEditMode]
    internal class GUIConfigurator : MonoBehaviour
    {
  
        [SerializeField]
        bool _execute;

        [SerializeField]
        string _targetName;

        [SerializeField]
        Vector2 _v2;

        [SerializeField]
        float _f;

        void Awake()
        {
            if(Application.isPlaying)
            {
                Destroy(this);
            }
        }

        void Update()
        {
            if(_execute)
            {
                Exec();
                _execute = false;
            }
        }

        void Exec()
        {

                
                var objs = transform.GetComponentsInChildren<Transform>(true);
            foreach(var obj in objs)
            {
                if(!obj.name.StartsWith(_targetName))
                {
                    continue;
                }
                obj.transform.SetLocalY(obj.localPosition.y + _f);
            }

        }
    }
}

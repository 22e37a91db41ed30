/*
 * Scrolls the renderer's main texture by _scrollSpeed per second and resets each axis to 0 once it
 * reaches 1; x at 0.001 per second wraps after 1000 seconds.
 */
using UnityEngine;

namespace UnityClient.Enviroment
{
    public class CloudsPlaneBehavior : MonoBehaviour
    {
        private Material _mat;

        [SerializeField]
        private Vector2 _scrollSpeed = new Vector2(0.001f, 0.002f);

        private Vector2 _offset = Vector2.zero;
	
        void Start () 
        {
            _mat = GetComponent<Renderer>().material;
            _mat.mainTextureOffset = _offset;
        }
	
        void Update ()
        {
            _offset += _scrollSpeed * Time.deltaTime;
            if (_offset.x >= 1)
            {
                _offset.x = 0;
            }
            if (_offset.y >= 1)
            {
                _offset.y = 0;
            }

            if (_mat)
            {
                _mat.SetTextureOffset("_MainTex", _offset);
            }
        }

        void OnDestroy()
        {
            // Renderer.material made a per-object copy in Start, and destroying it here keeps that
            // copy from outliving the object.
            Destroy(_mat);
        }
    }
}

/*
 * Keeps one radar sprite in step with a world object. Each Update maps the target's world position
 * through a stored world-to-radar matrix into the sprite's local position and turns the sprite
 * from the target's yaw. When the target is gone, the icon destroys its own object. While Blinking
 * is set, it toggles the sprite on and off on a fixed period. The matrix and rotation offset must
 * be supplied through SetIconTransform before positions mean anything.
 */
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityClient.Hud
{
    [RequireComponent(typeof (UISprite))]
    public class RadarIcon : MonoBehaviour, IMapElement
    {
        public float BlinkPeriod = 0.6f;
        
        private Transform _target;
        private UISprite _sprite;
        private bool _disabled;
        private Matrix4x4 _worldToCameraMatrix;
        private float _rotationAddon;

        public void SetTarget(GameObject objectToFollow)
        {
            _target = objectToFollow.transform;
        }

        /// <summary>
        /// Does nothing when there is no game scene or icon manager; otherwise the sprite name and
        /// depth come from the manager's lookup table.
        /// </summary>
        public void SetType(RadarTypeElement type)
        {
            if (Share.GameScene != null  && Share.GameScene.Gui.RadarIconsManager != null)
            {
                string iconName;
                int imageDepth;
                Share.GameScene.Gui.RadarIconsManager.GetIconInfo(type, out iconName, out imageDepth);
                SetIconName(iconName);
                SetImageDepth(imageDepth);
            }
        }

        public void SetIconName(string iconName)
        {
            Sprite.spriteName = iconName;
            Sprite.MakePixelPerfect();
        }

        public void SetImageDepth(int depth)
        {
            Sprite.depth = depth;
        }

        public void SetIconTransform(Matrix4x4 worldToCameraMatrix, float rotationAddon)
        {
            _worldToCameraMatrix = worldToCameraMatrix;
            _rotationAddon = rotationAddon;
        }

        /// <summary>
        /// Example: a target yaw of 90 with an addon of 0 gives a z rotation of 270 - 90 - 0 = 180.
        /// </summary>
        public void Reposition()
        {
            if (_target == null)
            {
                return;
            }

            transform.localPosition = _worldToCameraMatrix.MultiplyPoint3x4(_target.position);
     
            var angles = _target.eulerAngles;
            transform.localEulerAngles = new Vector3(0, 0, 270 - angles.y - _rotationAddon);
        }

        public void ObjectWasDestroyed()
        {
            Destroy(gameObject);
            _target = null;
        }

        public bool Blinking { get; set; }
        
        public bool ActiveSelf
        {
            get { return gameObject.activeSelf; }
            set { gameObject.SetActive(value); }
        }

        /// <summary>
        /// Unity's overloaded null check treats a destroyed target as null, so the icon removes
        /// itself once its object is destroyed.
        /// </summary>
        public void Update()
        {
            if (_target == null)
            {
                ObjectWasDestroyed();
            }
            else
            {
                Reposition();
            }

            if (Blinking)
            {
                // With the default 0.6 s period, the sprite is hidden for the first 0.3 s of each
                // cycle and shown for the next 0.3 s.
                _disabled = Time.time % BlinkPeriod < BlinkPeriod * 0.5f;
                Sprite.enabled = !_disabled;
            }
            else if (_disabled)
            {
                _disabled = false;
                Sprite.enabled = !_disabled;
            }
        }

        /// <summary>
        /// Looked up on first use and cached.
        /// </summary>
        private UISprite Sprite
        {
            get { return _sprite ?? (_sprite = GetComponent<UISprite>()); }
        }
    }
}

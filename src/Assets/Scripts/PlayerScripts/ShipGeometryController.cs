/*
 * Holds the ship model's scene references (gun mount, main colliders, meshes, propellers) and sets
 * them up for the Player that owns them. Start copies the serialized inertia tensor onto the
 * Rigidbody found on this object or a parent. Init assigns layers and collider trigger mode
 * depending on whether the owner is the CurrentPlayerController. Update spins the propellers from
 * the owner's engine power, and SetVisible toggles the visual parts. Init has to run before
 * SetVisible, which reads the stored player and its CurrentPlayerShipGeometry.
 */
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.PlayerScripts;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.PlayerScripts
{
    public class ShipGeometryController : MonoBehaviour
    {
        [SerializeField] private Transform _gunPlace;

        public Transform GunPlace { get { return _gunPlace; } }

        [SerializeField]
        [Tooltip("Основные коллайдеры, покрывающие большую часть геометрии корабля")]
        private Collider[] mainColliders;

        [SerializeField] private Transform[] propellers;
        /// <summary>
        /// Degrees of propeller turn per frame for each unit of engine power; zero switches
        /// propeller spinning off in Update.
        /// </summary>
        [SerializeField] private float propellerSpeedCoef = -50;

        /// <summary>
        /// Written over the Rigidbody's computed inertia tensor in Start.
        /// </summary>
        [SerializeField] private Vector3 inertiaTensor;

        [SerializeField]
        private GameObject[] _meshObjs;

        public GameObject[] MeshObjs { get { return _meshObjs; } }

        [SerializeField]
        private Vector3 _center;

        public Vector3 Center { get { return _center; } }

        [SerializeField] private float _shipSize = 1;

        public float ShipSize
        {
            get { return _shipSize; }
        }

        private Player _player;
        private CurrentPlayerShipGeometry _playerShipGeometry;

        internal Collider[] Colliders
        {
            get
            {
                return mainColliders;
            }
        }

        private void Start()
        {
            // GetComponentInParent searches this object first, then its parents; a missing body is
            // only reported during battle.
            var rb = GetComponentInParent<Rigidbody>();
            if (rb != null)
            {
                rb.inertiaTensor = inertiaTensor;
            }
            else if (Share.IsInBattle())
            {
                Debug.LogError("not found rigidbody in "+name);
            }
        }

        private void Update()
        {
            // Does nothing until Init has set the owner, or while the game is paused with a zero
            // time scale. The angle is applied per frame and is not scaled by delta time.
            if (propellerSpeedCoef != 0 && _player && Time.timeScale > 0)
            {
                float power = _player.EnginePower * propellerSpeedCoef;
                foreach (var propeller in propellers)
                {
                    propeller.Rotate(Vector3.forward, power, Space.Self);
                }
            }
        }

        internal void Init(Player player)
        {
            _player = player;
            _playerShipGeometry = player.GetComponent<CurrentPlayerShipGeometry>();
            var isPlayer = player is CurrentPlayerController;

            // Children get one of two layer masks converted to a layer number, chosen by whether
            // the owner is the local CurrentPlayerController; only direct children are changed,
            // not deeper descendants.
            var playerLayerNum = LayersMasks.GetLayerNum(isPlayer ? 131072 : 32768);

            for (var i = 0; i < this.transform.childCount; i++)
            {
                this.transform.GetChild(i).gameObject.layer = playerLayerNum;
            }

            // The root object always gets the same layer the local player's children use, whoever
            // owns the ship.
            this.transform.root.gameObject.layer = LayersMasks.GetLayerNum(131072);

            var colliderNum = LayersMasks.GetLayerNum(32768);
            foreach (var col in mainColliders)
            {
                if (col == null)
                {
                    continue;
                }

                // Colliders of other players become triggers, while the local ship's stay solid;
                // null entries are skipped, and each remaining collider object is forced active
                // and moved to one shared layer.
                col.isTrigger = !isPlayer;
                col.gameObject.SetActive(true);
                col.gameObject.layer = colliderNum;
            }
        }

        /// <summary>
        /// Relies on Init having run, since it reads _player and, for other players,
        /// _playerShipGeometry.
        /// </summary>
        internal void SetVisible(bool state)
        {
            foreach (var go in MeshObjs)
            {
                if (go != null)
                {
                    go.SetActive(state);
                }
            }

            foreach (var propeller in propellers)
            {
                if (propeller != null)
                {
                    propeller.gameObject.SetActive(state);
                }
            }

            if (_player.WeaponController != null)
            {
                _player.WeaponController.gameObject.SetActive(state);
            }

            // Shadow and HUD are toggled only for ships not owned by the local player.
            if (!(_player is CurrentPlayerController))
            {
                _playerShipGeometry.SetActiveShadow(state);
                _player.SetActiveHud(state);
            }
        }
    }
}

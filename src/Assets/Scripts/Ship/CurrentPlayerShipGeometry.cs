/*
 * Builds the in-game model of the local user's ship. On Awake it reads the current ship id and
 * spawns the prefab under Geometry from the pool: a serialized object for Fisher, otherwise the
 * bundle's in-game ship. It then spawns the matching shadow and makes the shadow follow this
 * transform.
 */
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.Utility;
using UnityClient.Mobs;
using UnityEngine;
using UnityClient;

namespace UnityClient.PlayerScripts
{
	public class CurrentPlayerShipGeometry : MonoBehaviour
	{
		[SerializeField]
		private GameObject _nuboship;
		public GameObject[] Shadows;
		public GameObject Geometry;

		protected ShipId ShipId;
		protected GameObject ShipGeometry;
		private GameObject _shadow;

		protected virtual void Awake()
		{
			ShipId = Share.Client.User.CurrentShipId;
			Init(ShipId);
		}

		protected void Init(ShipId shipId)
		{
			var prefab = (shipId == ShipId.Fisher) ?
				_nuboship : UnityConfigs.Bundles.Ships.GetObj(shipId, BundlesConfig.ShipType.InGame);
			ShipGeometry = ArenaUtils.InitFromPool(prefab.transform, Geometry.transform).gameObject;
			ShipGeometry.transform.parent = Geometry.transform;
			ShipShadow();
		}
		protected void ShipShadow()
		{
			// Shadows is indexed by the ship id's integer value; the shadow keeps its prefab's
			// height but takes the ship's x and z.
			var pos = new Vector3(ShipGeometry.transform.position.x, Shadows[(int)ShipId].transform.position.y, ShipGeometry.transform.position.z);
			_shadow = ArenaUtils.InitFromPool(
					Shadows[(int)ShipId].transform,
					pos,
					Quaternion.identity
			).gameObject;

			var script = _shadow.transform.GetComponent<MobShadowScript>();
			script.SetTarget(base.transform, 0.0f);
		}

		public void SetActiveShadow(bool state)
		{
			// Valid only after Init has created the shadow.
			_shadow.SetActive(state);
		}
	}
}

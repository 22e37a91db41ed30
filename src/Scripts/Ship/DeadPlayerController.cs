/*
 * Shows a destroyed ship's model for a short time. SetDeadShip spawns the model (Fisher uses a
 * serialized object) and records the creation time. Update removes the object once 4.5 s of real
 * time pass, so Time.timeScale does not affect this.
 */
using TorriRex.Model.Config;
using TorriRex.Model.Types;
using UnityClient.Configs;
using UnityClient.Utility;
using UnityEngine;
using UnityClient;

namespace UnityClient.PlayerScripts
{
	public class DeadPlayerController : MonoBehaviour
	{
		[SerializeField]
		private GameObject _nuboship;
		private ShipId shipID;

		private GameObject CurrentGeometry;
		private float CreateTime, TimeToLive = 4.5f;
		private bool created = false;

		void Update()
		{
			if (created && Time.realtimeSinceStartup - CreateTime > TimeToLive)
			{
				Remove();
			}
		}

		void Remove()
		{
			created = false;
			Destroy(this.gameObject);
		}

		public void SetDeadShip(ShipId id)
		{
			shipID = id;
			var prefab = (shipID == ShipId.Fisher) ?
				_nuboship : UnityConfigs.Bundles.Ships.GetObj(shipID, BundlesConfig.ShipType.InGame);
			var gObject = ArenaUtils.InitFromPool(prefab.transform, this.transform);
			gObject.parent = this.transform;
			CurrentGeometry = gObject.gameObject;
			CreateTime = Time.realtimeSinceStartup;
			created = true;
		}
	}
}

/*
 * Exposes a ship id and a camera position, both set in the Inspector, as read-only values.
 */
using TorriRex.Model.Config;
using UnityEngine;
using UnityEngine.UI;

namespace UnityClient.SceneScripts
{
	public class GarageShipGeometryController : MonoBehaviour
	{
		[SerializeField]
		private ShipId _shipId;
		[SerializeField]
		private Vector3 _targetCameraPosition;

		public ShipId shipId { get { return _shipId; } }
		public Vector3 targetCameraPosition { get { return _targetCameraPosition; } }
	}
}

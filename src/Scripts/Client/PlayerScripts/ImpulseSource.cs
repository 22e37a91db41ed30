using UnityEngine;

namespace UnityClient.PlayerScripts
{
    /// <summary>A push on the own ship: PlayerShipMovement adds Direction * Power each update until EndTime (fixed time).</summary>
    public struct ImpulseSource
    {
        public Vector3 Direction;
        public float Power;
        public float EndTime;
    }
}

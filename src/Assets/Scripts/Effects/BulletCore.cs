/*
 * Forwards trigger collisions on this object to the callback set last. With none set, triggers are
 * ignored.
 */
using System;
using UnityEngine;

namespace UnityClient.Weapons
{
    public class BulletCore : MonoBehaviour
    {
        private Action<Collider> checkTrigger;

        void OnTriggerEnter(Collider other)
        {
            if ( checkTrigger != null ) checkTrigger( other );
        }

        public void SetCheckTriggerAction( Action<Collider> action )
        {
            checkTrigger = action;
        }
    }
}

/*
 * Helpers for area weapons: collecting enemy object ids inside a sphere, and turning victim ids
 * into hit records.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Nexus;
using TorriRex.Model.Battle;
using UnityClient.Controllers;
using UnityClient.Utility;
using UnityEngine;

namespace UnityClient.Weapons
{
    static class WeaponUtils
    {
        internal static ObjectId[] EnemiesInArea(Vector3 center, float rad)
        {
            // Only colliders on physics layer 15 are tested. The HashSet below keeps one id per
            // object even when several of its colliders overlap the sphere.
            var colls = Physics.OverlapSphere(center, rad, 1 << 15);
            if (colls.Length == 0)
            {
                return null;
            }

            var aVictims = new HashSet<ObjectId>();
            foreach (var coll in colls)
            {
                var obj = coll.transform.GetComponentInParent<GamePlayObject>();
                if (obj && TeamUtils.IsEnemyForPlayer(obj.Team))
                {
                    aVictims.Add(obj.Id);
                }
            }

            // Returns null, never an empty array, when nothing at all or no enemy is found.
            return aVictims.Count > 0 ? aVictims.ToArray() : null;
        }

        internal static IEnumerable<HitInfo> CalcHits(ObjectId[] victims)
        {
            return victims == null
                ? null
                : victims.Select(id => new HitInfo()
                {
                    Victim = id,
                });
        }
    }
}

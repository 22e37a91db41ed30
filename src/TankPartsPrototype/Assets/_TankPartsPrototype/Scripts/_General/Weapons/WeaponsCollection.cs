/*
 * Inspector table mapping weapon types to model prefabs. Lookups are a linear scan in which the
 * first entry of a type wins.
 */
using System;
using TorriRex.Model.Types;
using UnityEngine;

namespace UnityClient.Weapons
{
    class WeaponsCollection : MonoBehaviour
    {
        [Serializable]
        class WeaponModelTemplate
        {
            [SerializeField]
            WeaponType _type;
            [SerializeField]
            GameObject _model;

            public WeaponType type { get { return _type; } }
            public GameObject model { get { return _model; } }
        }

        [SerializeField]
        WeaponModelTemplate[] templates;

        public bool HaveModel(WeaponType type)
        {
            foreach (var template in templates)
            {
                if (template.type == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// An unknown type logs an error and falls back to the first template's model, or to null
        /// when the table is empty. Call HaveModel first to tell a real match from the fallback.
        /// </summary>
        public GameObject GetModel(WeaponType type)
        {
            foreach (var template in templates)
            {
                if (template.type == type)
                {
                    return template.model;
                }
            }

            Debug.LogError("not found model of Type " + type);
            if (templates.Length > 0)
            {
                return templates[0].model;
            }
            return null;
        }
    }
}

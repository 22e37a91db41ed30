/*
 * Holds inspector data for linking one source sprite to several target sprites on an ability
 * panel: connector and node templates, a fork distance, an angle, and entries that each pair a
 * sprite with an NGUI anchor side and a position along it. It runs in edit mode as well as play
 * mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    /// <summary>
    /// ability panel ribbon connector linker needed to use many types and large quantity of ability connectors 
    /// </summary>
    [ExecuteInEditMode]
    class ConnectorLinker : MonoBehaviour
    {
        [SerializeField] private GameObject connectorTemplate;
        [SerializeField] private GameObject nodeTemplate;

        [SerializeField] private ConnectionEntry sourceEntry;
        [SerializeField] private float sourceForkDist;
        [SerializeField] private float angle;
        [SerializeField] private List<ConnectionEntry> targetEntries;

        [SerializeField] private bool rebuildNow;

        enum Side { Top, Left, Bottom, Right }

        [Serializable]
        private class ConnectionEntry
        {
            [SerializeField] private UISprite _sprite;
            [SerializeField] private UIAnchor.Side _side;
            [SerializeField, Range(-0.5f, 0.5f)] private float _sidePos;

            public UISprite sprite { get { return _sprite; } }

            public UIAnchor.Side side { get { return _side; } }

            public float sidePos { get { return _sidePos; } }

            /// <summary>
            /// Value comparison: two entries match only when they reference the same sprite, use
            /// the same side and hold an identical sidePos float.
            /// </summary>
            public bool IsEquals(ConnectionEntry other)
            {
                return _sprite == other._sprite && _side == other._side && _sidePos == other._sidePos;
            }
        }
    }
}

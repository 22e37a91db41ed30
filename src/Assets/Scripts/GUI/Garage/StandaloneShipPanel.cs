/*
 * Ship panel variant that adds a tooltip reference to ShipPanelBase.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    internal class StandaloneShipPanel : ShipPanelBase
    {
        [SerializeField] private TooltipController _tooltip;
    }
}

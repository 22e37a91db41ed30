/*
 * Builds a scrollable grid of ship elements by cloning a template under the grid, with owned ships
 * first and then ships the user can buy. ResetPanel destroys any previous elements and rebuilds
 * the list, then refreshes each element and repositions the grid. Start first shifts the scroll
 * view and restricts it to bounds, then runs the first build. GetShipElement finds a built element
 * by ship id.
 */
using System.Collections.Generic;
using System.Linq;
using TorriRex.Model.Boat;
using TorriRex.Model.Config;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage {
    using TMPro;
    using UnityClient;
    

    public class ShipsPanel : MonoBehaviour {
        [SerializeField] private ShipElement shipElementTemplate;
        [SerializeField] private UIGrid grid;
        [SerializeField] private float leftGridXPos = -750f;
        [SerializeField] private float dragStrength = 5.0f;

        private List<ShipElement> shipElements;
        /// <summary>
        /// Width ResetDragFinishPos uses to work out how many cells fit in view.
        /// </summary>
        private float panelWidth = 1130;
        /// <summary>
        /// Owned ship count taken at the last ResetPanel.
        /// </summary>
        private int shipsAvailable;

        private void Start() {
            // Moves the scroll view 1000 units left, then snaps it back inside the content bounds
            // at once.
            grid.GetComponent<UIScrollView>().MoveAbsolute(Vector3.right * -1000);
            grid.GetComponent<UIScrollView>().RestrictWithinBounds(true);
            ResetPanel();
        }

        /// <summary>
        /// The clone gets a zero position and unit scale under the grid and a prefixed name. It is
        /// appended to shipElements, so list order is build order.
        /// </summary>
        private ShipElement AddShipElement(ShipId shipId) {
            GameObject shipElementObj = Instantiate(shipElementTemplate.gameObject);
            shipElementObj.transform.parent = grid.transform;
            shipElementObj.transform.localPosition = Vector3.zero;
            shipElementObj.transform.localScale = Vector3.one;
            shipElementObj.name = "x_xx_" + shipElementObj.name;
            
            ShipElement shipElement = shipElementObj.GetComponent<ShipElement>();
            shipElement.SetShipId(shipId);
            
            shipElements.Add(shipElement);
            return shipElement;
        }

        /// <summary>
        /// Nothing happens unless the element count plus one reaches the number of cells that fit.
        /// With cellWidth 150, 9 elements give 10, against about 7.5 cells that fit. If 2 owned ids
        /// are below the current ship, maxPos = -750 - 3*150 + 565 = -635 and minPos = -750 -
        /// 11*150 - 1130 = -3530. Clamping to [-3530, -750] gives -750, and the grid springs there.
        /// </summary>
        private void ResetDragFinishPos() {
            int num = shipElements.Count + 1;
            float numInPanel = panelWidth / grid.cellWidth;

            if(num >= numInPanel) {
                int availableNum = Share.Client.User.Ships.Ids().Count(shipId => shipId < Share.Client.User.CurrentShipId);
                
                float maxPos = leftGridXPos - (availableNum + 1) * grid.cellWidth + panelWidth/2;
                float minPos = leftGridXPos - (num + 1)*grid.cellWidth
                                            - panelWidth;
                maxPos = Mathf.Clamp(maxPos, minPos, leftGridXPos);

                SpringPanel.Begin(
                    grid.gameObject,
                    new Vector3(maxPos, 0, 0),
                    dragStrength
                );
            }
        }

        /// <summary>
        /// Every element is updated before Reposition so the grid lays out current content, then
        /// the scroll view is eased back within bounds.
        /// </summary>
        private void UpdatePanel() {
            foreach(ShipElement shipElement in shipElements) {
                shipElement.UpdateElement();
            }

            grid.Reposition();
            grid.GetComponent<UIScrollView>().RestrictWithinBounds(false);
        }

        /// <summary>
        /// Old elements are destroyed first so repeated calls do not stack duplicates. Owned ships
        /// are added before ships available to buy, so they lead the grid.
        /// </summary>
        public void ResetPanel()
        {
            if (shipElements != null)
            {
                foreach (ShipElement shipElement in shipElements)
                {
                    shipElement.DestroyThis();
                }
            }

            shipElements = new List<ShipElement>();
            
            var ownedShips = Share.Client.User.Ships.Ids();
            foreach(ShipId shipId in ownedShips) {
                AddShipElement(shipId);
            }
            shipsAvailable = Share.Client.User.Ships.Count();
            foreach(ShipId shipId in Share.Client.User.Ships.GetAvailableToBuyShips()) {
                AddShipElement(shipId);
            }
            GetComponentInParent<UIPanel>().Refresh();
            UpdatePanel();
        }

        /// <summary>
        /// Linear search in build order that returns the first match, or null when no element has
        /// that id.
        /// </summary>
        public ShipElement GetShipElement(ShipId shipId) {
            foreach(ShipElement x in shipElements)
            {
                if (x.shipId == shipId)
                {
                    return x;
                }
            }
            return null;
        }
    }
}

/*
 * Button handler that resets the client's user for the current social id, or for an empty id when
 * no social network is present. It then refreshes the garage ship and GUI if a garage scene
 * exists.
 */
using System;
using UnityClient.Social;
using UnityEngine;

namespace UnityClient.test
{
    class ResetUser : MonoBehaviour
    {
        void OnClick()
        {
            string socId;

            socId = Share.Socnet != null ? Share.Socnet.MySocialId : String.Empty;

            Share.Client.Garage.ResetClient(socId);
            if (Share.GarageScene)
            {
                Share.GarageScene.UpdateShip();
                Share.GarageScene.UpdateGUI();
            }
        }
    }
}

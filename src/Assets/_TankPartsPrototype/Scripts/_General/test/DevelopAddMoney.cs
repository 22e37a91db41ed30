/*
 * Button handler that asks DevelopClass to add money, with no arguments.
 */
using TorriRex.Model.Users;
using UnityClient.Network;
using UnityEngine;

namespace UnityClient.test
{
    class DevelopAddMoney : MonoBehaviour
    {
        void OnClick()
        {
            DevelopClass.AddMoney();
        }
    }
}

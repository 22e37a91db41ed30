/*
 * Declares a progress slider and two recharge timing fields for a weapon recharge display; none of
 * its methods contain statements.
 */
using UnityEngine;
using TorriRex.Model;
using Logic.Weapons;
using TorriRex.Model.Config;
using UnityClient.Extensions;
using UnityClient.Managers;
using UnityClient.Configs;
using UnityClient.GUI_Scripts.InGameGUI;

namespace UnityClient.GUI_Scripts
{
public class PanelWeaponRechargeScript : MonoBehaviour
{
public UISlider ProgressBar;
private float TimeToRecharge;
private float StartReCharging;

void Start()
{
}

void LateUpdate()
{
}

public void ActivateRecharge(float timeToRecharge)
{
}

private void DeActivateRecharge()
{
}
}
}

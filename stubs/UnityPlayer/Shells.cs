// Stand-in for the Unity player's own part (the host), the weapons' pieces of a battle map beyond the cannon's: the
// shells of the rocket launcher, the laser and the grenade launcher (ShellManager) and the prefabs they come from, and
// the standalone controls' icons of the battle GUI. Blank objects carrying the game's components; no art.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class Player
    {
        // The map's shells beside the cannon's (ShellManager, one grade each): the rocket (RocketScript, its shell a mesh)
        // and the burst it leaves; the laser's beam (Laser1Controller) with its colours; the grenade (BombController: a
        // body drawn by its mesh renderer, thrown by its rigidbody, bursting on the sky's surface) and its burst
        // (BombBurstController). The launcher and the grenade spawn those two by name: the effects pool's prefab lists them.
        static void Shells(Component manager)
        {
            var shells = Inspector.Get(manager, "_shells");
            var rocket = Meshes(Prefab("Rocket", "UnityClient.Weapons.RocketScript"), "shellController").gameObject;
            Inspector.Set(shells, "rockets", OneGrade("RocketShellElement", rocket, Resources.Load<GameObject>("RocketBurst")));
            var laser = OneGrade("LaserShellElement", Blank("Laser", "UnityClient.Weapons.Laser1Controller"), null);
            Inspector.Set(laser.GetValue(0), "secondaryColor", Color.white);
            Inspector.Set(laser.GetValue(0), "_effectColor", Color.white);
            Inspector.Set(shells, "lasers", laser);

            var grenade = Prefab("Grenade", "UnityClient.Weapons.BombController");
            if (grenade.GetComponent<Rigidbody>() == null)
            {
                grenade.gameObject.AddComponent<MeshFilter>().mesh = new Mesh();
                grenade.gameObject.AddComponent<MeshRenderer>().material = new Material((Shader)null);
                grenade.gameObject.AddComponent<SphereCollider>().isTrigger = true;
                grenade.gameObject.AddComponent<Rigidbody>();
            }
            var burst = Blank("GrenadeBurst", "UnityClient.Weapons.BombBurstController");
            // the grenade's sound and its burst's (the UnityConfig prefab's bomb burst template), a blank clip each
            var audio = Inspector.Get(Prefab("UnityConfig", "UnityClient.Configs.UnityConfigs"), "_audioConfig");
            foreach (var sound in new[] { Inspector.Get(grenade, "audioSource"), Inspector.Get(audio, "_bombBurstAudioTemplate") })
                Inspector.Set(Inspector.Get(sound, "clipEntry"), "_clip", new AudioClip { name = ((Component)sound).name });
            Inspector.Set(shells, "bombs", OneGrade("LauncherShellElement", grenade.gameObject, burst));
            var pooled = (List<Transform>)Inspector.Get(Inspector.Get(manager, "_effectsPool"), "_perPrefabPoolOptions");
            foreach (var prefab in new[] { grenade.transform, burst.transform })
                if (!pooled.Contains(prefab)) pooled.Add(prefab);
        }

        // A one-grade shell list: its prefab, white, and its burst where the element has one.
        static Array OneGrade(string elementType, GameObject prefab, GameObject burst)
        {
            var element = Activator.CreateInstance(Game.GetType("UnityClient.Weapons." + elementType, true));
            Inspector.Set(element, "prefab", prefab);
            Inspector.Set(element, "color", Color.white);
            if (burst != null) Inspector.Set(element, "burstPrefab", burst);
            var elements = Array.CreateInstance(element.GetType(), 1);
            elements.SetValue(element, 0);
            return elements;
        }

        // The battle GUI's keyboard-and-mouse controls (shown where the build is not a mobile one): an icon for each
        // ability a ship can order (5, as the garage's ship summary shows them) and one for each of a ship's two weapons.
        static void StandaloneControls(Component gui)
        {
            var controls = Add(Child(gui.gameObject, "_standaloneControls"), "UnityClient.GUI_Scripts.InGameGUI.StandaloneSceneControls");
            Inspector.Set(controls, "_abilityIcons", Parts(controls.gameObject, "UnityClient.GUI_Scripts.InGameGUI.SceneAbilityIcon", 5));
            Inspector.Set(controls, "_weaponIcons", Parts(controls.gameObject, "UnityClient.GUI_Scripts.InGameGUI.StandaloneWeaponIcon", 2));
            Inspector.Set(gui, "_standaloneControls", controls);
        }
    }
}

// Stand-in for the Unity player's own part (the host), the ships' models: the fake bundles that DevelopManager's
// inspector holds (a blank model of each ship but the Fisher, for the garage and for battle, as the bundles give it),
// the Fisher's garage model that the garage scene holds itself (the Fisher is not bundled: in battle its model is the
// ships' _nuboship), and the other ships' geometry creator with its model's place and the ships' shadows. No art.
using System;
using System.Linq;
using System.Reflection;
using TorriRex.Model.Config;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class Player
    {
        const string GarageShip = "UnityClient.SceneScripts.GarageShipGeometryController";

        // A ship's model as its bundle holds it: the garage's carries GarageShipGeometryController naming its ship; the
        // battle's is blank (the ship's prefab holds its geometry controller and gun place).
        static GameObject ShipModel(ShipId ship, bool garage)
        {
            if (!garage) return Resources.Load<GameObject>("Ships/InGame/" + ship);
            var model = Prefab("Ships/Garage/" + ship, GarageShip);
            Inspector.Set(model, "_shipId", ship);
            return model.gameObject;
        }

        // DevelopManager's fake bundles (_fakeBundles): its ship data holds an entry for each bundled ship, in the garage
        // and in battle (BundleShipId), with that model.
        static void FakeBundles(Component dev)
        {
            var fake = Add(Child(dev.gameObject, "_fakeBundles"), "UnityClient.Configs.FakeBundlesConfig");
            Inspector.Set(dev, "_fakeBundles", fake);
            var data = Activator.CreateInstance(fake.GetType().GetField("_shipData", BindingFlags.Instance | BindingFlags.NonPublic).FieldType);
            var entryType = Game.GetType("UnityClient.Configs.FakeBundlesConfig+FakeShipEntry", true);
            var idType = Game.GetType("UnityClient.Configs.BundlesConfig+BundleShipId", true);
            var ships = Enum.GetValues(typeof(ShipId)).Cast<ShipId>().Where(ship => ship != ShipId.None && ship != ShipId.Fisher);
            var entries = ships.SelectMany(ship => new[] { true, false }.Select(garage =>
            {
                var id = Activator.CreateInstance(idType);
                Inspector.Set(id, "Id", ship);
                Inspector.Set(id, "Type", garage ? "Garage" : "InGame");
                var entry = Activator.CreateInstance(entryType, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { id, "" }, null);
                Inspector.Set(entry, "_obj", ShipModel(ship, garage));
                return entry;
            })).ToArray();
            var array = Array.CreateInstance(entryType, entries.Length);
            Array.Copy(entries, array, entries.Length);
            Inspector.Set(data, "Entries", array);
            Inspector.Set(fake, "_shipData", data);
        }

        // The garage's own ship model (the manager's start geometries): the Fisher's, under the ships' root.
        static void CompleteGarageShips(GameObject root)
        {
            var garage = root.GetComponent(Game.GetType("UnityClient.Managers.GarageSceneManager", true));
            if (garage == null) return;
            var fisher = Add(Child(((Transform)Inspector.Get(garage, "_shipsRoot")).gameObject, "Fisher"), GarageShip);
            Inspector.Set(fisher, "_shipId", ShipId.Fisher);
            var start = Array.CreateInstance(fisher.GetType(), 1);
            start.SetValue(fisher, 0);
            Inspector.Set(garage, "_startShipGeometries", start);
        }

        // Another player's prefab: its geometry creator (AnotherPlayerShipGeometry) puts the ship's model under the ship's
        // geometry, the Fisher's being its _nuboship, and a shadow of that ship (Shadows, by ShipId) below it.
        static void ShipGeometryCreator(Component ship)
        {
            var creator = Add(ship.gameObject, "UnityClient.PlayerScripts.AnotherPlayerShipGeometry");
            Inspector.Set(creator, "Geometry", ship.gameObject.GetComponentInChildren(Game.GetType("UnityClient.PlayerScripts.ShipGeometryController", true), true).gameObject);
            Inspector.Set(creator, "_nuboship", ShipModel(ShipId.Fisher, false));
            Inspector.Set(creator, "Shadows", Enum.GetValues(typeof(ShipId)).Cast<ShipId>()
                .Select(id => Blank("Ships/Shadows/" + id + "Shadow", "UnityClient.Mobs.MobShadowScript")).ToArray());
        }
    }
}

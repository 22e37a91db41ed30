// Stand-in for the Unity player's own part (the host), the tutorial's pieces of its scenes: the tutorial map
// (TutorialScene) as its Unity scene holds it beyond a battle map, and the layouts of the scenario avatar that the
// tutorial's states talk through in the garage and on the map. Blank objects at plain places; no art.
//
// The map is the server's tutorial map (its spawn points and bonuses, GameServerStandIn.MapsConfig) laid out as a
// course from spawn point 0 along -x: the first invisible wall, the targets to the side, the second wall, the heal
// and double-damage bonuses, the ramp and the third wall, the helicopters ahead; the boss's place between spawn point
// 3 (where the boss fight starts) and the centre, the pointer and the cannonball's prefabs of the boss fight.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace UnityPlayer
{
    public static partial class Player
    {
        // x of the course's walls (the map is crossed from x = 60 toward -x)
        static readonly float[] WallsX = { 50f, 30f, 0f };
        static readonly Vector3[] TargetPlaces = { new Vector3(42f, 0f, 10f), new Vector3(42f, 0f, -10f), new Vector3(38f, 0f, 14f) };
        static readonly Vector3[] HelicopterPlaces = { new Vector3(10f, 7f, 0f), new Vector3(-10f, 7f, 0f), new Vector3(-35f, 7f, 0f) };
        static readonly Vector3 BossPlace = new Vector3(-20f, 7f, 20f);

        // The tutorial map's own pieces: TutorialSceneManager's places and stuff (tutorialObjs), the A* host, the
        // effects pool that holds the stuff's prefabs, the invisible walls and the ramp, the curves it pauses by.
        static void BuildTutorialScene(GameObject root, Component manager)
        {
            var astar = Child(root, "A*");
            astar.AddComponent<AstarPath>().enabled = false;

            var objects = Activator.CreateInstance(manager.GetType().GetField("tutorialObjs", BindingFlags.Instance | BindingFlags.NonPublic).FieldType, true);
            Inspector.Set(manager, "tutorialObjs", objects);
            // the effects pool that the map's stuff is spawned from: a root object of the scene of its own, up before the
            // manager's Awake spawns from it (GameSceneManager instantiates a pool only when the scene has none)
            var pool = new GameObject("TutorialPool").AddComponent<PathologicalGames.SpawnPool>();
            var kinds = new[]
            {
                ("Target", Target()), ("TargetShadow", Blank("TutorialTargetShadow", "UnityClient.Mobs.MobShadowScript")),
                ("HelicopterGunner", Helicopter("TutorialHelicopterGunner", "Helicopter1", "SingleBullet", Bullet().gameObject)),
                ("HelicopterRocket", Helicopter("TutorialHelicopterRocket", "Helicopter3", "Rocket", Rocket())),
                ("HelicopterShadow", Blank("TutorialHelicopterShadow", "UnityClient.Mobs.MobShadowScript")),
                ("Piranha", Boss()), ("PiranhaShadow", Blank("TutorialPiranhaShadow", "UnityClient.Mobs.MobShadowScript")),
                ("DeadPiranha", Resources.Load<GameObject>("TutorialDeadPiranha")),
            };
            var stuff = Array.CreateInstance(objects.GetType().GetField("_instances", BindingFlags.Instance | BindingFlags.NonPublic).FieldType.GetElementType(), kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                var entry = Activator.CreateInstance(stuff.GetType().GetElementType(), true);
                Inspector.Set(entry, "_type", kinds[i].Item1);
                Inspector.Set(entry, "_obj", kinds[i].Item2);
                stuff.SetValue(entry, i);
                pool.prefabs[kinds[i].Item2.name] = kinds[i].Item2.transform;
            }
            Inspector.Set(objects, "_instances", stuff);
            Inspector.Set(Inspector.Get(manager, "_shells"), "rockets", OneGrade("RocketShellElement", Rocket(), null));

            Inspector.Set(objects, "_attackTargetPlaces", TargetPlaces.Select((p, i) => PlaceAt(root, "AttackTargetPlace" + i, p)).ToArray());
            Inspector.Set(objects, "_helicopterPlaces", HelicopterPlaces.Select((p, i) => PlaceAt(root, "HelicopterPlace" + i, p)).ToArray());
            Inspector.Set(objects, "_bossPlace", PlaceAt(root, "BossPlace", BossPlace));
            Inspector.Set(objects, "_moveTargets", WallsX.Select((x, i) => PlaceAt(root, "MoveTarget" + i, new Vector3(x, 0f, 0f)).gameObject).ToArray());
            for (int i = 0; i < WallsX.Length; i++)
            {
                var wall = PlaceAt(root, "InvisibleWall" + (i + 1), new Vector3(WallsX[i], 0f, 0f)).gameObject;
                var box = wall.AddComponent<BoxCollider>();
                box.size = new Vector3(2f, 40f, 400f);
                box.isTrigger = true;
                Inspector.Set(Add(wall, "UnityClient.Tutorial.InvisibleWall"), "wallType", "Wall" + (i + 1));
            }

            // the bonuses that emerge: the map's heal and double-damage bonuses, hidden until their states
            var bonuses = (Array)Inspector.Get(Inspector.Get(manager, "_serviceManager"), "_bonuses");
            foreach (var (field, type) in new[] { ("_healBonus", "Health"), ("_ddBonus", "Damage") })
            {
                var bonus = bonuses.Cast<Component>().First(b => Inspector.Get(b, "_bonusType").ToString() == type);
                Emerge(bonus.gameObject);
                bonus.gameObject.SetActive(false);
                Inspector.Set(objects, field, bonus);
            }
            var ramp = PlaceAt(root, "Tramplin", new Vector3(WallsX[2] + 8f, 0f, 0f)).gameObject;
            Emerge(ramp);
            var rampTrigger = Child(ramp, "TramplinSpeed");
            rampTrigger.AddComponent<BoxCollider>().isTrigger = true;
            Add(rampTrigger, "UnityClient.Tutorial.TramplinSpeedScript");
            Inspector.Set(objects, "_tramplinObj", ramp);

            // the pointer that the boss fight sets at the cannonball's icon, swinging by its tween
            var pointer = Child(root, "Pointer");
            pointer.AddComponent<TweenPosition>();
            pointer.SetActive(false);
            Inspector.Set(objects, "_pointer", pointer);

            foreach (var hud in new[] { "_targetHUD", "_helicopterHUD", "_piraniaHUD" })
                Inspector.Set(objects, hud, Hud("Tutorial" + hud));

            // the time scale's way down to the pause and back (its length in keys is the seconds it takes)
            Inspector.Set(manager, "_emergeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Inspector.Set(manager, "_pauseCurve", AnimationCurve.Linear(0f, 1f, 1f, 0f));
            Inspector.Set(manager, "_unpauseCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
        }

        static Transform PlaceAt(GameObject root, string name, Vector3 position)
        {
            var place = Child(root, name).transform;
            place.position = position;
            return place;
        }

        // An object that rises from below to where it stands when its state calls it (EmergeController).
        static void Emerge(GameObject target)
        {
            var emerge = Add(target, "UnityClient.Controllers.EmergeController");
            Inspector.Set(emerge, "desiredPos", target.transform.position);
            Inspector.Set(emerge, "hidingPos", target.transform.position + Vector3.down * 10f);
            Inspector.Set(emerge, "timeEmergency", 1f);
        }

        static GameObject Blank(string path, string typeName) => Prefab(path, typeName).gameObject;

        // The rocket that the helicopters and the boss fire (its shell a mesh).
        static GameObject Rocket() => Meshes(Prefab("TutorialRocket", "UnityClient.Weapons.TutorialRocket"), "shellController").gameObject;

        // The cannonball that the boss fight teaches (the battle's ability prefabs, UnityInstancesConfig): its shell flies
        // as a body with its shadow below, its burst deals the damage around it.
        static void Cannonball()
        {
            var entry = Inspector.Get(Inspector.Get(Instances(), "_abilities"), "_cannonball");
            Inspector.Set(entry, "_shell", Shell("TutorialCannonball", "Cannonball",
                ("CannonBallShadow", Blank("TutorialCannonballShadow", "UnityClient.Mobs.MobShadowScript"))));
            Inspector.Set(entry, "_burst", Blank("TutorialCannonballBurst", BurstScript)); // Abilities.cs
        }

        // A HUD prefab that follows its object and shows its damage.
        static Component Hud(string path)
        {
            var hud = Prefab(path, "UnityClient.GUI_Scripts.InGameGUI.HudController");
            if (hud.GetComponent<HUDText>() != null) return hud;
            hud.gameObject.AddComponent<UIFollowTarget>();
            hud.gameObject.AddComponent<HUDText>();
            return hud;
        }

        // A bot's prefab: its body (collider, rigidbody) and, for a flying one, its path seeker.
        static Component Bot(string path, string typeName, bool flies = true)
        {
            var bot = Prefab(path, typeName);
            if (bot.GetComponent<Rigidbody>() != null) return bot;
            bot.gameObject.AddComponent<BoxCollider>().size = new Vector3(4f, 2f, 4f);
            bot.gameObject.AddComponent<Rigidbody>().useGravity = false;
            if (flies) bot.gameObject.AddComponent<Seeker>();
            return bot;
        }

        static GameObject Target() => Bot("TutorialTarget", "UnityClient.Bots.TutorialTarget", false).gameObject;

        static GameObject Helicopter(string path, string kind, string attack, GameObject shell)
        {
            var helicopter = Bot(path, "UnityClient.Tutorial.TutorialHelicopter1");
            Inspector.Set(helicopter, "helicopterType", kind);
            Inspector.Set(helicopter, "attackType", attack);
            Inspector.Set(helicopter, "Bullet", shell);
            return helicopter.gameObject;
        }

        static GameObject Boss()
        {
            var boss = Bot("TutorialPiranha", "UnityClient.Tutorial.TutorialBoss");
            Inspector.Set(boss, "attackType", "Rocket");
            Inspector.Set(boss, "Bullet", Rocket());
            Inspector.Set(boss, "FirePoints", new[] { boss.transform });
            return boss.gameObject;
        }

        // The scenario avatars (ScenarioAvatar: the garage's and the map's) get a layout for each place they stand
        // (AvatarPosition): the avatar shown and its confirm button on, less where it moves aside of the joystick. The
        // map's avatar is closed until a state shows it.
        static void CompleteTutorialScene(GameObject root)
        {
            var positions = Game.GetType("UnityClient.Tutorial.AvatarPosition", true);
            foreach (var avatar in root.GetComponentsInChildren(Game.GetType("UnityClient.Tutorial.ScenarioAvatar", true), true))
            {
                var entries = Array.CreateInstance(avatar.GetType().GetNestedType("MoveEntry", BindingFlags.NonPublic), Enum.GetValues(positions).Length);
                for (int i = 0; i < entries.Length; i++)
                {
                    var entry = Activator.CreateInstance(entries.GetType().GetElementType(), true);
                    var position = Enum.ToObject(positions, i);
                    Inspector.Set(entry, "_position", position);
                    Inspector.Set(entry, "_avatarActiveState", true);
                    Inspector.Set(entry, "_confirmButtonActiveState", position.ToString() != "MovedJoystick");
                    entries.SetValue(entry, i);
                }
                Inspector.Set(avatar, "moveEntries", entries);
            }
            var manager = root.GetComponent(Game.GetType("UnityClient.Managers.TutorialSceneManager", true));
            if (manager != null) Close(Inspector.Get(manager, "tutorialObjs"), "_scenarioAvatar");
        }
    }
}

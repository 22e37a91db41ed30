using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using TorriRex.Model.Config;
using Unity.Localization;
using UnityClient;
using UnityClient.Configs;
using UnityClient.Managers;
using UnityClient.Social;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The settings, the social networks, store and analytics, and the admin commands from the start to the garage, through the game's
    // own panels and managers; the graphics helpers on objects the test makes, run by the player loop.
    [Collection("PlayerLoop")]
    public class ClientHelpersTests : IDisposable
    {
        static readonly Assembly Game = typeof(Share).Assembly;
        readonly List<string> _log = new List<string>();
        GameServerStandIn.GameServer _server;

        public ClientHelpersTests()
        {
            PlayerLoop.Reset();
            // Subscribed before any boot, so Logged counts the lines the boot writes; each test
            // starts from an empty log.
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            // The developer buttons exist only in a test build; the flag goes back off for the
            // later tests of the collection.
            UnityPlayer.Player.TestBuild = false;
            // Only a test that booted has a player and a server to stop; the player shuts down
            // before its server does.
            if (_server != null)
            {
                UnityPlayer.Player.Shutdown();
                _server.Stop();
            }
            PlayerLoop.Reset();
        }

        /// <summary>
        /// The list is locked both where lines are added and where they are counted.
        /// </summary>
        void OnLog(string line, string stack, LogType type) { lock (_log) _log.Add(line); }
        /// <summary>
        /// Counts every logged line that contains the text, so a line written twice counts two.
        /// </summary>
        int Logged(string text) { lock (_log) return _log.Count(l => l.Contains(text)); }


        // the game's internal members, as its scenes reach them
        static object Get(object target, string name)
        {
            var type = target as Type ?? target.GetType();
            var self = target is Type ? null : target;
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
            // A Type as the target reaches its static members with no instance. Base types are
            // walked by hand because a NonPublic lookup does not find private members declared on
            // a base class. At each level a property wins over a field of the same name, and a
            // name found nowhere throws MissingMemberException.
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, all);
                if (p != null) return p.GetValue(self);
                var f = t.GetField(name, all);
                if (f != null) return f.GetValue(self);
            }
            throw new MissingMemberException(type.Name, name);
        }

        static object Call(object target, string name, params object[] args)
        {
            var type = target as Type ?? target.GetType();
            // Takes the first method whose name and parameter count match and whose parameters
            // each accept the argument given, where a null matches any type. Private methods of
            // base types are not searched, and no match throws from First.
            var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .First(m => m.Name == name && m.GetParameters().Length == args.Length
                            && m.GetParameters().Select(p => p.ParameterType).Zip(args, (p, a) => a == null || p.IsInstanceOfType(a)).All(ok => ok));
            return method.Invoke(target is Type ? null : target, args);
        }

        /// <summary>
        /// Null until the game manager exists; the type itself must exist, or the lookup throws.
        /// </summary>
        static UnityEngine.Object GameManagerInstance => (UnityEngine.Object)Get(Game.GetType("UnityClient.Managers.GameManager", true), "Instance");

        void Boot()
        {
            _server = TestGame.StartServer();
            // The resources folder is set before the player starts and boots.
            Resources.RootPath = TestPaths.ResourcesFolder();
            UnityPlayer.Player.StartServer();
            UnityPlayer.Player.Boot();
        }

        GarageSceneManager RunToGarage()
        {
            // the client is one per process (Share): after an earlier boot in this process the loading scene signs in
            // again and may open the garage before the new sign-in has entered
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<GarageSceneManager>() != null && Logged("Enter with user:") > 0, 30);
            return UnityEngine.Object.FindObjectOfType<GarageSceneManager>();
        }

        GarageSceneManager StartToGarage()
        {
            Boot();
            return RunToGarage();
        }

        // The settings
        [Fact]
        public void SettingsSoundMusicLanguageFullScreenAndCursor()
        {
            Boot();
            try
            {
                // before the garage opens: full screen and back to the window the game sets, the screen ratio follows
                TestGame.RunUntil(() => GameManagerInstance != null && Get(GameManagerInstance, "FullscreenManager") != null);
                var fullScreen = Get(GameManagerInstance, "FullscreenManager");
                var settings = Game.GetType("UnityClient.Configs.ArenaSettings", true);
                // The window is set 1000 wide first, so leaving full screen comes back to a ratio
                // of exactly 1.
                Screen.SetResolution(1000, 625, false);
                Call(fullScreen, "ChangeFullscreenState");
                Assert.True(Screen.fullScreen);
                Assert.Equal(Screen.currentResolution.width, Screen.width);
                // On a display 1920 wide, full screen gives a ratio of 1920 / 1000 = 1.92; back in
                // the 1000 wide window it is 1.
                Assert.Equal(Screen.currentResolution.width / 1000f, (float)Get(settings, "ScreenWidthRatio"));
                Call(fullScreen, "ChangeFullscreenState");
                Assert.False(Screen.fullScreen);
                Assert.Equal(1f, (float)Get(settings, "ScreenWidthRatio"));

                var garage = RunToGarage();
                // the garage's settings panel shows the saved volumes and its sliders change them
                var panel = (Component)Get(Get(garage, "Gui"), "SettingsPanel");
                Call(panel, "Close");
                Share.Sound.SetSoundValue(0.25f);
                Call(panel, "Open");
                Assert.True(panel.gameObject.activeSelf);
                Assert.Equal(0.25f, ((UISlider)Get(Get(panel, "soundSlider"), "slider")).value);
                // a touch sets a slider's value at the finger (its bar: 100 units, a pixel each on this screen 1000 wide)
                TestGame.Type("touch soundSlider/slider 30 0", "lift soundSlider/slider", "touch musicSlider/slider -40 0", "lift musicSlider/slider");
                // The bar's centre is a half. 30 pixels right of it gives 0.5 + 0.3 = 0.8 and 40
                // pixels left gives 0.5 - 0.4 = 0.1, each checked to three decimals.
                Assert.Equal(0.8f, Share.Sound.GetAudioValue(MainSoundManager.AudioType.Sound), 3);
                Assert.Equal(0.1f, Share.Sound.GetAudioValue(MainSoundManager.AudioType.Music), 3);
                Assert.Equal(0.8f, PlayerPrefs.GetFloat("SoundValue"), 3);
                Assert.Equal(0.1f, PlayerPrefs.GetFloat("MusicValue"), 3);
                var hd = (Component)Get(panel, "hdGraphicToggle"); // its state is the graphics mode, a click flips and saves it
                // The expected mode is the opposite of the current one, so the test holds whatever
                // mode earlier runs saved.
                var expected = (GraphicsMode)Get(settings, "GraphicsMode") == GraphicsMode.Hd ? GraphicsMode.Sd : GraphicsMode.Hd;
                UICamera.Click(hd.gameObject);
                Assert.Equal(expected, (GraphicsMode)Get(settings, "GraphicsMode"));
                Assert.Equal((int)expected, PlayerPrefs.GetInt("GraphicsHD"));
                Call(panel, "Close");
                Assert.False(panel.gameObject.activeSelf);

                // the language file of src/Resources/lang fills the labels that name a key
                Assert.Equal("en", Lang.Instance.Language);
                var ok = new GameObject("ok");
                var label = ok.AddComponent<UILabel>();
                var localized = ok.AddComponent<UnityClient.Other_Scripts.UiLangNGUI>();
                localized.Key = "Common.OK";
                var missing = new GameObject("missing").AddComponent<UILabel>();
                missing.gameObject.AddComponent<UnityClient.Other_Scripts.UiLangNGUI>().Key = "Common.NoSuchKey";
                // One frame lets the new label components fill their text; a key the language file
                // lacks shows as the key in brackets.
                PlayerLoop.RunFrame();
                Assert.Equal("OK", label.text);
                Assert.Equal("[Common.NoSuchKey]", missing.text);

                // the mobile build keeps the third-person camera and frees the cursor in the garage
                Cursor.visible = false;
                Cursor.lockState = CursorLockMode.Locked;
                Call(settings, "SetCameraMode", true); // the tactic toggle
                Assert.Equal(CameraMode.ThirdPerson, (CameraMode)Get(settings, "CameraMode"));
                Assert.Equal((int)CameraMode.ThirdPerson, PlayerPrefs.GetInt("CameraType"));
                Assert.True(Cursor.visible);
                Assert.Equal(CursorLockMode.None, Cursor.lockState);
            }
            finally
            {
                // Back to a 1280 by 720 window for the tests after this one, even when an
                // assertion fails.
                Screen.SetResolution(1280, 720, false);
            }
        }

        // The social networks, the store and analytics
        [Fact]
        public void NoSocialNetworkIsReadyTheStoreRefusesAndAnalyticsLogs()
        {
            StartToGarage();
            var user = Share.Client.User;
            var gold = user.Wallet[TorriRex.Model.Types.Currency.Gold];

            // the client signed in on its development path: no social network
            Assert.Null(Share.Socnet);
            Assert.True(Share.Client.Active);

            // a social network made as a web build makes it stays not ready: no page answers its calls
            var vk = new VkontakteManager();
            int friends = 0, bought = 0, refused = 0;
            vk.GetMyFriends(users => friends++);
            vk.GetFriendsInApp(users => friends++);
            vk.BuyLot(SocialBuyLot.AndroidGold1, () => bought++, () => refused++);
            // Ten frames give any queued callback the chance to run, and none comes.
            for (int i = 0; i < 10; i++) PlayerLoop.RunFrame();
            Assert.False(vk.Ready);
            Assert.Null(vk.MySocialId);
            Assert.Equal(0, friends + bought + refused);

            // the store never initialized: nothing to buy, no gold
            Assert.Equal(1, Logged("Store initialized failed, error PurchasingUnavailable"));
            Assert.False(StoreManager.IsInitialized());
            StoreManager.BuyProduct(SocialUtils.StringId(SocialBuyLot.AndroidGold1));
            Assert.Equal(1, Logged("BuyProduct fail: not initialized"));
            Assert.Null(StoreManager.ProductInfo(SocialUtils.StringId(SocialBuyLot.AndroidGold1)));
            for (int i = 0; i < 10; i++) PlayerLoop.RunFrame();
            Assert.Equal(gold, Share.Client.User.Wallet[TorriRex.Model.Types.Currency.Gold]);

            // analytics: the loading screen and sign-in events
            Assert.Equal(1, Logged("flurry event: LoadingScreen Name=Start scene"));
            Assert.Equal(1, Logged("flurry event: Auth AuthState=Success"));
        }

        // The test build's developer buttons in the garage's test panel: add exp (to the ship of the upgrade panel)
        // and money through AdminService, reset the user through the garage service
        [Fact]
        public void TheDeveloperButtonsAddExpAndResetTheUser()
        {
            // Set before the boot, so the garage is built with the test panel.
            UnityPlayer.Player.TestBuild = true;
            StartToGarage();
            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(); // the gui's first update fills the ship summary
            var shipId = Share.Client.User.CurrentShipId;
            // The server's own user, read again below while the server changes it.
            var held = _server.FindUser(Share.Client.User.Id);
            var exp = Share.Client.User.Ships[shipId].Exp;
            var money = Share.Client.User.Wallet.Money;
            int answers = 0;
            Share.Client.Garage.UserUpdated += () => answers++;

            // The upgrade button opens the upgrade panel, which picks the ship that gets the exp;
            // the back button closes it before the money button is clicked.
            TestGame.Type("click _upgradeButton", "click DevelopAddExp", "click _backButton", "click DevelopAddMoney");
            // The exp rises on the client before any answer arrives.
            Assert.True(Share.Client.User.Ships[shipId].Exp > exp);
            // One answer for each of the two admin calls.
            TestGame.RunUntil(() => answers >= 2); // the server's user after each
            Assert.Equal(held.Ships[shipId].Exp, Share.Client.User.Ships[shipId].Exp);
            Assert.NotEqual(money, held.Wallet.Money);

            // the reset button: the default user again, on both sides
            TestGame.Type("click ResetUser");
            // The reset shows on the client at once, and the server follows.
            Assert.Equal(exp, Share.Client.User.Ships[shipId].Exp);
            Assert.Equal(money, Share.Client.User.Wallet.Money);
            TestGame.RunUntil(() => held.Ships[shipId].Exp == exp && held.Wallet.Money.Equals(money));
            Assert.Equal(held.Ships.Ids(), Share.Client.User.Ships.Ids());
        }

        class FollowingCamera : Unity.GameEngine.ICameraController
        {
            public Camera CameraRaw { get; set; }
            public Transform CameraTransform => CameraRaw.transform;
            /// <summary>
            /// Moves the camera only across the ground and ignores zoom and rotation, so its height
            /// never changes.
            /// </summary>
            public bool UserMoveCamera(float worldDx, float worldDz, float zoomDelta, float rotateAroundY, float rotateAroundX)
            {
                CameraTransform.position += new Vector3(worldDx, 0, worldDz);
                return true;
            }
        }

        static Vector3 GroundUnder(Camera camera, Vector2 screen)
        {
            Vector3 point;
            // The plane faces up through the point 0, 1, 0, so the ground is at height 1; a ray
            // that misses it fails the test.
            Assert.True(Unity.GameEngine.CameraUtils.ScreenToPlane(camera, screen, new Plane(Vector3.up, Vector3.up), out point));
            return point;
        }

        // The graphics helpers on objects they are given, run by the player loop
        [Fact]
        public void GraphicsHelpersBuildMeshesAndMoveTransforms()
        {
            // a sprite mesh: a quad of the given size, turned by its rotation, in its colour
            var sprite = new GameObject("sprite").AddComponent<MeshGenerate.Sprite.CreateSpriteMesh>();
            sprite.Mode = MeshGenerate.Sprite.SpriteMesh.SpriteMode.Quad4;
            sprite.Size = 2;
            sprite.Rotation = 45;
            sprite.Color = Color.red;
            sprite.CreateMesh();
            var quad = sprite.GetComponent<MeshFilter>().sharedMesh;
            Assert.Equal(4, quad.vertexCount);
            // Two triangles take six indices over the four corners.
            Assert.Equal(new[] { 0, 1, 2, 3 }, quad.triangles.Distinct().OrderBy(i => i)); // two triangles over the four corners
            Assert.Equal(6, quad.triangles.Length);
            // A quad of size 2 turned by 45 degrees puts its corners on the axes, each the square
            // root of 2 from the centre, so its width is 2 × 1.414, about 2.83.
            Assert.All(quad.uv2, o => Assert.Equal(Mathf.Sqrt(2), o.magnitude, 4));
            Assert.All(quad.uv2, o => Assert.Equal(0f, Mathf.Min(Mathf.Abs(o.x), Mathf.Abs(o.y)), 4));
            Assert.All(quad.colors, c => Assert.Equal(Color.red, c));
            Assert.Equal(2 * Mathf.Sqrt(2), quad.bounds.size.x, 4);
            sprite.Mode = MeshGenerate.Sprite.SpriteMesh.SpriteMode.Octagon8;
            sprite.CreateMesh();
            Assert.Equal(8, sprite.GetComponent<MeshFilter>().sharedMesh.vertexCount);
            // Eight corners take six triangles, which is 18 indices.
            Assert.Equal(18, sprite.GetComponent<MeshFilter>().sharedMesh.triangles.Length);

            // a line render segment: the mesh lies on the line and its normals follow it
            var line = new GameObject("line").AddComponent<MeshGenerate.LineRender.SingleSegmentLineRender>();
            line.EndPosition = new Vector3(0, 2, 0);
            line.SpecialValueGraph = AnimationCurve.Linear(0, 0, 1, 1);
            line.GenerateColorsMode = MeshGenerate.LineRender.MeshGenerator.ColorsMode.ConstantColor;
            line.GenerateMesh();
            var segment = line.GetComponent<MeshFilter>().sharedMesh;
            Assert.True(segment.vertexCount >= 4);
            Assert.All(segment.vertices, v => Assert.True(v.x == 0 && v.z == 0 && v.y >= 0 && v.y <= 2));
            Assert.Contains(segment.vertices, v => v.y == 2);
            Assert.All(segment.normals, n => Assert.Equal(0f, Vector3.Cross(n, Vector3.up).magnitude, 4));

            // a rotator turns its object about its axis at a steady speed, twice as fast at twice the extra speed
            var turning = new GameObject("rotator");
            // Kept inactive while the fields are set, so Awake sees them.
            turning.SetActive(false); // set as the inspector does, before Awake
            var rotator = turning.AddComponent<Unity.Utils.Animations.RotateAroundAxis>();
            rotator.RandomStartAngle = false;
            rotator.SpeedRpm = 0.1f;
            rotator.ExtraSpeedRpm = 0.2f;
            turning.SetActive(true);
            for (int i = 0; i < 10; i++) PlayerLoop.RunFrame();
            var turned = Quaternion.Angle(Quaternion.identity, rotator.transform.rotation);
            Assert.True(turned > 0f);
            rotator.ExtraSpeed = true;
            for (int i = 0; i < 10; i++) PlayerLoop.RunFrame();
            // Ten frames at 0.1 rpm turn by the first angle; ten more at the extra 0.2 rpm turn
            // twice as far, 3 × that angle in all. This holds only while the whole turn stays
            // under 180 degrees.
            Assert.Equal(3 * turned, Quaternion.Angle(Quaternion.identity, rotator.transform.rotation), 2);
            // The object's up stays world up, so it turns about the vertical axis only.
            Assert.Equal(0f, Vector3.Cross(rotator.transform.up, Vector3.up).magnitude, 4);

            // the touch camera mover keeps the ground point under a dragged finger
            var camera = new GameObject("camera").AddComponent<Camera>();
            camera.transform.position = new Vector3(0, 21, 0);
            camera.transform.rotation = Quaternion.Euler(60, 0, 0);
            var mover = new Unity.GameEngine.TouchCameraMover(new FollowingCamera { CameraRaw = camera });
            var from = new Vector2(Screen.width / 2f, Screen.height / 2f);
            var to = from + new Vector2(120, -80);
            var grabbed = GroundUnder(camera, from);
            Assert.True(mover.OnTouch(new Unity.GameEngine.Touch { Finger = 0, Position = from, Phase = TouchPhase.Began }));
            Assert.True(mover.OnTouch(new Unity.GameEngine.Touch { Finger = 0, Position = to, Phase = TouchPhase.Moved }));
            // The height is unchanged, since the controller only moves across the ground.
            Assert.Equal(21f, camera.transform.position.y);
            Assert.True((GroundUnder(camera, to) - grabbed).magnitude < 1e-3f, "the ground slipped under the finger");
        }
    }
}

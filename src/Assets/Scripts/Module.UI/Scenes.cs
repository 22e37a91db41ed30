/*
 * Keeps a stack of scenes whose last element is the active top: Push adds a scene or moves it to
 * the top, Pop removes the top, and PopTill unwinds down to a given scene. Each change goes
 * through Switch, which deactivates the old top, activates the new one and shows, hides or
 * recaptures the background screenshot. Update drives the top scene alone.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Unity.GameEngine
{
    public class Scenes
    {
        public ISceneBackground BackScreenshot;
        readonly List<SceneBase> _scenes = new List<SceneBase>();

        public Scenes()
        {
        }

        public SceneBase TopScene
        {
            get
            {
                var count = _scenes.Count;
                return count > 0 ? _scenes[count - 1] : null;
            }
        }

        public void Update()
        {
            var scene = TopScene;
            if (scene != null)
                scene.Update();
        }

        /// <summary>
        /// For example, with stack A,B,C,D, PopTill(B,false) moves min to 1 and then 2, so D and C
        /// are removed and B is activated; withIt true removes B too. With false on the scene that
        /// is already top, nothing changes.
        /// </summary>
        public void PopTill(SceneBase scene, bool withIt)
        {
            var max = _scenes.Count - 1;
            var min = max;
            while ( min >= 0 && _scenes[min] != scene)
                --min;
            if (min < 0)
            {
                Debug.LogErrorFormat("Attemps to pop til scene that not in stack: {0}", scene);
                return;
            }

            if (!withIt)
                ++min;

            if (max < min)
                return;

            for (var i = max; i >= min; --i)
            {
                var s = _scenes[i];
                _scenes.RemoveAt(i);
                s.Active = false;
                s.ExitSceneStack();
            }
            // No old top is passed because the removed scenes are already inactive, and false
            // skips any screenshot capture.
            Switch(null, TopScene, false);
        }

        public void Pop(SceneBase scene)
        {
            var currTop = TopScene;
            if (currTop == scene)
            {
                _scenes.RemoveAt(_scenes.Count - 1);
                // The new top is activated before the removed scene's exit hook runs.
                Switch(currTop, TopScene, false);
                scene.ExitSceneStack();
            }
            else
            {
                Debug.LogErrorFormat("Pop of scene that not top: {0}", scene);
            }
        }

        public void Push(SceneBase scene)
        {
            var currTop = TopScene;
            if (scene != currTop)
            {
                var index = _scenes.IndexOf(scene);
                if (index < 0)
                {
                    // Only newly added scenes get the close callback; a scene moved up keeps the
                    // one it has, and both paths call EnterSceneStack again.
                    scene.DoCloseAction = DoCloseAction;
                    _scenes.Add(scene);
                }
                else
                {
                    _scenes.RemoveAt(index);
                    _scenes.Add(scene);
                }

                scene.EnterSceneStack();
                Switch(currTop, scene, true);
            }
        }

        void DoCloseAction(SceneBase scene)
        {
            if (TopScene == scene)
                Pop(scene);
        }

        void Switch(SceneBase oldTop, SceneBase newTop, bool addingNewTop)
        {
            if (newTop != null && BackScreenshot != null)
            {
                if (newTop.BackingStyle == BackingSceneMode.Transparent)
                {
                    // A screenshot is captured only when pushing over a Generate-style top;
                    // returning to a transparent scene reuses the last capture.
                    if (addingNewTop && oldTop != null && oldTop.BackingStyle == BackingSceneMode.Generate)
                        BackScreenshot.CaptureScreenshot();
                    BackScreenshot.Active = true;
                }
                else
                {
                    BackScreenshot.Active = false;
                }
            }

            if (oldTop != null)
                oldTop.Active = false;

            if (newTop != null)
                newTop.Active = true;
        }
    }
}

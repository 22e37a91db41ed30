/*
 * Base for states that wait for a scene to load. Reason compares the active scene's name with
 * loadingSceneName on each check and, on a match, fires the subclass's transition to nextState.
 * Subclasses call InitTransitions in their constructors, so the abstract properties are read at
 * construction and must not depend on other state.
 */
using TorriRex.Extensions;
using UnityEngine.SceneManagement;

namespace UnityClient.Tutorial.States
{
    abstract class LoadSceneState : TutorialStateBase
    {
        protected LoadSceneState() { }

        protected override void InitTransitions()
        {
            base.InitTransitions();
            AddTransition(transition, nextState);
        }

        public override Transition Reason()
        {
            return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == loadingSceneName
                ? transition
                : Transition.NullTransition;
        }

        /// <summary>
        /// Empty, so waiting for the load does nothing per frame.
        /// </summary>
        public override void Act(float dt)
        {
        }

        protected abstract string loadingSceneName { get; }
        protected abstract Transition transition { get; }
        protected abstract StateID nextState { get; }
    }
}

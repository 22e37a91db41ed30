/*
 * Base for UI layer components that belong to a scene. The Active property shows or hides the
 * object and runs an optional Animator show or hide animation, while internal wrappers expose the
 * protected lifecycle and back-button hooks within the assembly.
 */
using UnityEngine;

namespace Unity.GameEngine
{
    /// <summary>
    /// Contains overridable Callback functions, invoked at various stages from creation to destruction of the UILayer.
    /// </summary>
    public abstract class UiLayerBase : MonoBehaviour
    {
        protected bool DisableOnAnimationEnd;

        public SceneBase Scene { get; protected set; }

        public virtual bool Active
        {
            get { return gameObject.activeSelf; }
            set
            {
                // Compares against activeSelf, which stays true while a hide animation plays, so
                // setting false again during it runs AnimationOnDisable again.
                if (value == gameObject.activeSelf)
                    return;

                if (!value)
                {
                    DisableOnAnimationEnd = false;
                    AnimationOnDisable();
                    // If AnimationOnDisable started a hide animation, the object stays active
                    // until SetDisabledOnAnimationEnd is called.
                    if (!DisableOnAnimationEnd)
                        ChangeActive(false);
                }
                else
                {
                    // Activation comes first because AnimationOnEnable does nothing while the
                    // object is inactive in the hierarchy.
                    ChangeActive(true);
                    AnimationOnEnable();
                }
            }
        }

        protected virtual void AnimationOnEnable()
        {
            var anim = this.GetComponent<Animator>();
            if (anim == null || !gameObject.activeInHierarchy || !anim.isActiveAndEnabled)
                return;

            anim.fireEvents = false;
            anim.SetBool("isHidden", false);
        }


        protected virtual void AnimationOnDisable()
        {
            var anim = GetComponent<Animator> ();
            if (anim == null || !gameObject.activeInHierarchy || !anim.isActiveAndEnabled)
                return;
            // Animation events fire only while hiding; the flag tells the Active setter to leave
            // the object active for now.
            anim.fireEvents = true;
            anim.SetBool("isHidden", true);
            DisableOnAnimationEnd = true;
        }

        public virtual void OnSceneActivated()
        {
            Active = true;
        }

        protected virtual void ActiveChanged(bool value)
        {
        }

        protected virtual void OnAddedToScene()
        {
        }

        protected virtual void OnExitSceneStack()
        {
        }

        internal void ExitSceneStack()
        {
            OnExitSceneStack();
        }

        protected virtual void OnEnterSceneStack()
        {
        }

        internal void EnterSceneStack()
        {
            OnEnterSceneStack();
        }

        internal void AddedToScene(SceneBase scene)
        {
            Scene = scene;
            OnAddedToScene();
        }

        internal void OnBackButtonPressed()
        {
            BackButtonPressed();
        }

        protected virtual void BackButtonPressed()
        {
            // Requires AddedToScene to have set Scene.
            Scene.Close();
        }

     
        public void SetDisabledOnAnimationEnd()
        {
            ChangeActive(false);
            DisableOnAnimationEnd = false;
        }
        
        /// <summary>
        /// Every activation change passes through here, so ActiveChanged sees both immediate
        /// deactivation and deactivation after the animation.
        /// </summary>
        void ChangeActive(bool value)
        {
            gameObject.SetActive(value);
            ActiveChanged(value);
        }
    }
}

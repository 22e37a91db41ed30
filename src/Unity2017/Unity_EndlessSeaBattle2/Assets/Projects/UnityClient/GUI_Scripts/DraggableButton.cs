/*
 * Forwards NGUI input events as Unity messages. NGUI calls OnHover, OnPress, OnClick and
 * OnDoubleClick. The event that matches trigger calls Send, which uses SendMessage to call
 * functionName on target (or on this object), or on every active transform under it. This button's
 * GameObject is passed as the message argument. If dragPanelColliderObj is set, its
 * UIDragScrollView is looked up once in Start.
 */
using UnityEngine;

namespace UnityClient.GUI_Scripts
{
    public class DraggableButton : MonoBehaviour
    {
        public GameObject target;
        public string functionName;
        public Trigger trigger;
        public bool includeChildren;
        public GameObject dragPanelColliderObj;

        private bool mStarted;
        private bool mHighlighted;

        private UIDragScrollView dragScrollView;

        // Use this for initialization
        private void Start()
        {
            mStarted = true;

            if (dragPanelColliderObj != null)
            {
                dragScrollView = dragPanelColliderObj.GetComponent<UIDragScrollView>();
            }
        }

        private void OnEnable()
        {
            // A button that was highlighted before being disabled rechecks its hover state when
            // re-enabled, so OnMouseOut and OnMouseOver triggers fire if the pointer moved
            // meanwhile.
            if (mStarted && mHighlighted)
            {
                OnHover(UICamera.IsHighlighted(gameObject));
            }
        }

        private void OnHover(bool isOver)
        {
            if (enabled)
            {
                // && binds tighter than ||, so this fires on entering the button for OnMouseOver
                // and on leaving it for OnMouseOut.
                if (isOver && trigger == Trigger.OnMouseOver || !isOver && trigger == Trigger.OnMouseOut)
                {
                    Send();
                }
                mHighlighted = isOver;
            }
        }

        private void OnPress(bool isPressed)
        {
            if (enabled)
            {
                if (isPressed && trigger == Trigger.OnPress ||
                !isPressed && trigger == Trigger.OnRelease)
                {
                    Send();
                }
                else if (dragScrollView != null)
                {
                    // Reached only when this press does not match the trigger and a
                    // UIDragScrollView was found in Start.
                    Debug.LogError("obsolete");
                }
            }
        }

        private void OnDrag(Vector2 delta)
        {
        }

        private void OnScroll(float delta)
        {

        }

        private void OnClick()
        {
            if (enabled && trigger == Trigger.OnClick)
            {
                Send();
                TurnDragOff(false);
            }
        }

        private void OnRelease()
        {
        }

        private void OnDoubleClick()
        {
            if (enabled && trigger == Trigger.OnDoubleClick)
            {
                Send();
            }
        }

        public void TurnDragOff(bool state)
        {
        }

        private void Send()
        {
            if (!string.IsNullOrEmpty(functionName))
            {


                // If the method name equals the trigger name, for example "OnClick", sending it to
                // this object would call the handler again and recurse without end.
                if(functionName == trigger.ToString() )
                {                
                    Debug.LogError("wrong function name, those name provide infinity cycle");
                    return;
                }


                // A missing target is replaced with this object and kept for later sends.
                if (target == null) target = gameObject;

                if (includeChildren)
                {
                    // GetComponentsInChildren includes target itself and, by default, only active
                    // children, so every active object in the hierarchy gets the message once.
                    var transforms = target.GetComponentsInChildren<Transform>();

                    for (int i = 0, imax = transforms.Length; i < imax; ++i)
                    {
                        var t = transforms[i];
                        t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
                    }
                }
                else
                {
                    target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
                }
            }
        }
    }
}

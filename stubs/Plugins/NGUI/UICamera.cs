// Stand-in for NGUI's UICamera: the UI event camera and its shared input state (hovered object, last hit,
// input focus). Events are Unity messages sent to the object under the pointer: Click() is the whole click
// (hover, press, release, "OnClick") that the player's typed clicks and the tests use. Touches: the first UI camera's
// Update sends OnPress(true) to the object under a finger that went down this frame, and OnPress(false) when it is
// lifted, then OnClick if the finger did not move. NGUI finds that object by a raycast through the widgets' colliders;
// nothing is drawn here, so whoever puts the finger down names it (SetTouchedObject); the touched point on that object's
// plane is the last hit's point, as the raycast's would be. The camera that sends a touch's events is the current one.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> list = new List<UICamera>();
    static readonly Dictionary<int, GameObject> touchedObjects = new Dictionary<int, GameObject>();
    static readonly HashSet<int> movedFingers = new HashSet<int>();

    public static GameObject hoveredObject;
    public static RaycastHit lastHit;
    public static Camera currentCamera;

    public static Camera mainCamera
    {
        get
        {
            foreach (var c in list)
            {
                var cam = c.GetComponent<Camera>();
                if (cam != null) return cam;
            }
            return null;
        }
    }

    public static bool isOverUI
    {
        get { return hoveredObject != null; }
    }

    public static bool inputHasFocus
    {
        get { return UIInput.selection != null; }
    }

    public static bool IsHighlighted(GameObject go)
    {
        return go != null && hoveredObject == go;
    }

    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy)
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    public static void Click(GameObject go)
    {
        if (currentCamera == null) currentCamera = mainCamera;
        if (hoveredObject != go)
        {
            Notify(hoveredObject, "OnHover", false);
            hoveredObject = go;
            Notify(go, "OnHover", true);
        }
        Notify(go, "OnPress", true);
        Notify(go, "OnPress", false);
        Notify(go, "OnClick", null);
    }

    public static void SetTouchedObject(int fingerId, GameObject go)
    {
        touchedObjects[fingerId] = go;
        movedFingers.Remove(fingerId);
    }

    void Update()
    {
        if (list[0] != this) return;
        foreach (var touch in Input.touches)
        {
            if (!touchedObjects.TryGetValue(touch.fingerId, out var go)) continue;
            currentCamera = GetComponent<Camera>();
            var ray = GetComponent<Camera>().ScreenPointToRay(touch.position);
            if (new Plane(go.transform.forward, go.transform.position).Raycast(ray, out var enter))
                lastHit = new RaycastHit { point = ray.GetPoint(enter) };
            if (touch.phase == TouchPhase.Began)
            {
                hoveredObject = go;
                Notify(go, "OnPress", true);
            }
            else if (touch.phase == TouchPhase.Moved)
                movedFingers.Add(touch.fingerId);
            else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
            {
                touchedObjects.Remove(touch.fingerId);
                if (hoveredObject == go) hoveredObject = null;
                Notify(go, "OnPress", false);
                if (!movedFingers.Remove(touch.fingerId)) Notify(go, "OnClick", null);
            }
        }
    }

    void OnEnable()
    {
        list.Add(this);
    }

    void OnDisable()
    {
        list.Remove(this);
    }
}

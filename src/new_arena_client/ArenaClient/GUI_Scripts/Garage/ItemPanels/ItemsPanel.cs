using System;
using UnityClient.Managers;
using UnityEngine;

namespace UnityClient.GUI_Scripts.Garage
{
    /// <summary>
    /// Base for panels that place one entry created from a template at each place. T is a value
    /// type such as an enum that lists the entry kinds.
    /// </summary>
    class ItemsPanel<T, E> : MonoBehaviour
        where T : struct, IConvertible
        where E : MonoBehaviour
    {
        [SerializeField] private Transform _entriesRoot;                                   //root transform for all upgrade elements
        [SerializeField] private Transform[] _places;                                      //places to locate upgrade element on
        [SerializeField] protected T[] _entryTypes;                                        //types of current upgrades
        [SerializeField] private E _template;                                      //single upgrade element
        [SerializeField] private UIButton _closeButton;                                    //button to close current panel

        protected E[] _entries;                                       //all upgrade elements

        //awake is just initialization
        protected virtual void Awake()
        {
            // A length mismatch is only logged and Awake goes on.
            if (_places.Length != _entryTypes.Length)
            {
                Utility.MonoBehaviourUtils.LogError(this, "different lengths of places for items and items, {0} places, {1} items", _places.Length, _entryTypes.Length);
            }

            // Entries are created from the template under _entriesRoot, one for each place.
            _entries = GUIUtils.InitObjs<E>(_template, _entriesRoot, _places);

            GUIUtils.SetOnClickAction(_closeButton, () => { GUIUtils.SetActive(false, this); });
        }

        //called when we enable this script, that is when we open panel
        protected virtual void OnEnable()
        {
            UpdatePanel();
            // Needs a UIPanel on this object or a parent. It is refreshed after the entries are
            // updated.
            GetComponentInParent<UIPanel>().Refresh();
        }

        protected virtual void OnDisable()
        {

        }

        public void Open()
        {
            GUIUtils.SetActive(true, this);
        }

        public void Close()
        {
            GUIUtils.SetActive(false, this);
        }

        public virtual void UpdatePanel()
        {
        }
    }
}

/*
 * Shows a 3D model inside a UI RectTransform. SetModel parents the model under Root, fits it to
 * the rectangle and tilts it, and a Helper component added to Root reports size changes so the
 * model is refitted. Hide deactivates the root and the model; Reinit reactivates the root and
 * destroys the model.
 */
using Unity.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Unity.GameEngine
{
    public class UiGameObject : IUiCacheable
    {
        RectTransform _root;
        protected Bounds _modelBounds;
        Vector2 _rootSize;

        internal class Helper : UIBehaviour
        {
            internal UiGameObject Owner;

            protected override void OnRectTransformDimensionsChange()
            {
                var rt = base.GetComponent<RectTransform>();
                if (rt != null)
                    Owner.UpdateSize(rt.rect.size);
            }
        }

        public GameObject Model { get; protected set; }

        public RectTransform Root
        {
            get { return _root; }
            // Setting Root passes its current size to SizeChanged and adds another Helper on every
            // assignment.
            set
            {
                _root = value;
                _rootSize = _root.rect.size;
                SizeChanged(_rootSize);
                _root.gameObject.AddComponent<Helper>().Owner = this;
            }
        }

        /// <summary>
        /// Root must be set before a non-null model is passed. The old model is destroyed first,
        /// bounds default to UiUtils.PrepareForInscription, and the base SizeChanged reuses those
        /// same bounds on every refit.
        /// </summary>
        public virtual void SetModel(GameObject obj, Bounds? bounds = null)
        {
            if (Model != null)
                Object.Destroy(Model);
            Model = obj;
            if (Model != null)
            {
                _modelBounds = bounds ?? UiUtils.PrepareForInscription(Model);
                Model.transform.SetParent(Root, false);
                UiUtils.InscribeInParent(Model, _modelBounds);
                Model.transform.localRotation = Quaternion.Euler(-20, 45, -20);
            }
        }

        protected virtual void SizeChanged(Vector2 newSize)
        {
            if (Model != null)
                UiUtils.InscribeInParent(Model, _modelBounds);
        }

        internal void UpdateSize(Vector2 newSize)
        {
            // Filters out repeated callbacks that carry an unchanged size.
            if (_rootSize != newSize)
            {
                _rootSize = newSize;
                SizeChanged(newSize);
            }
        }

        public void Hide()
        {
            Root.gameObject.SetActive(false);
            if (Model != null)
                Model.SetActive(false);
        }

        public virtual void Reinit()
        {
            Root.gameObject.SetActive(true);
            SetModel(null);
        }
    }
}

/*
 * Generic ordered list of components with type-filtered lookup, addition and removal. Lookups test
 * each stored item with an 'as' cast, so a query for an interface or base type matches every item
 * that implements it. Removal can call Destroy on items implementing IDestroyableComponent: Remove
 * takes the item out of the list first, while RemoveAllOf destroys each match before removing it.
 */
using System.Collections.Generic;

namespace Unity.Utils
{
    public class Container<TComponent>
    {
        private readonly List<TComponent> _components = new List<TComponent>();

        public bool IsEmpty { get { return _components.Count == 0; } }

        public TObject Add<TObject>(TObject component) where TObject : TComponent
        {
            _components.Add(component);
            return component;
        }

        /// <summary>
        /// Null is skipped rather than stored, so the result of a lookup that may fail can be
        /// passed straight in; the argument is returned either way.
        /// </summary>
        public TObject CheckedAdd<TObject>(TObject component) where TObject : TComponent
        {
            if (component != null) _components.Add(component);
            return component;
        }

        /// <summary>
        /// Returns the first match in insertion order, or null when nothing matches, including on
        /// an empty container.
        /// </summary>
        public TObject Get<TObject>() where TObject : class
        {
            for (var i = 0; i < _components.Count; i++)
            {
                var tempAs = _components[i] as TObject;
                if (tempAs != null) return tempAs;
            }
            return null;
        }

        public IEnumerable<TObject> AllOf<TObject>() where TObject : class
        {
            for (var i = 0; i < _components.Count; i++)
            {
                var temp = _components[i] as TObject;
                if (temp != null) yield return temp;
            }
        }

        public void Remove<TObject>(TObject obj, bool destroy) where TObject : TComponent
        {
            _components.Remove(obj);
            if (destroy)
            {
                var destroyable = obj as IDestroyableComponent;
                if (destroyable != null) destroyable.Destroy();
            }
        }

        public void RemoveAllOf<TObject>(bool destroy) where TObject : class
        {
            // Walks backwards so that RemoveAt does not shift the indexes still to be visited.
            for (var i = _components.Count; i-- > 0;)
            {
                if (_components[i] is TObject)
                {
                    if (destroy)
                    {
                        var destroyable = _components[i] as IDestroyableComponent;
                        if (destroyable != null) destroyable.Destroy();
                    }
                    _components.RemoveAt(i);
                }
            }
        }
    }
}

/*
 * Extension that flattens a sequence of IComponent containers into one lazy stream of every item
 * castable to TObject, in container order and then in each container's insertion order.
 */
using System.Collections.Generic;
using Unity;
using UnityEngine;

namespace Unity.Utils
{
    public static class ComponentUtils
    {
        public static IEnumerable<TObject> AllOf<TObject>(this IEnumerable<Container<IComponent>> list) where TObject : class
        {
            foreach (var container in list)
            {
                foreach (var obj in container.AllOf<TObject>())
                {
                    yield return obj;
                }
            }
        }
    }
}

/*
 * Same lazy flattening as the IComponent-only extension, but generic over the container's
 * component type; TObject must be a class deriving from TComponent.
 */
using System.Collections.Generic;

namespace Unity.Utils
{
    public static class ContainerUtils
    {
        public static IEnumerable<TObject> AllOf<TObject, TComponent>(this IEnumerable<Container<TComponent>> list) where TObject : class, TComponent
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

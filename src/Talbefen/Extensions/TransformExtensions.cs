/*
 * Finds a descendant of a transform by name, or by a path of names such as "A/B" where each name
 * is searched for below the one before it; the generic form returns a component on it.
 */
namespace Talbefen.Extensions
{
    using UnityEngine;

    public static class TransformExtensions
    {
        public static Transform SearchForNamedChild(this Transform parent, string nameOrPath)
        {
            foreach (string name in nameOrPath.Split('/'))
            {
                parent = SearchDescendants(parent, name);

                if (parent == null)
                    break;
            }

            return parent;
        }

        public static T SearchForNamedChild<T>(this Transform parent, string nameOrPath)
        {
            return parent.SearchForNamedChild(nameOrPath).GetComponent<T>();
        }

        private static Transform SearchDescendants(Transform parent, string name)
        {
            for (int i = 0; i < parent.childCount; i++)
            {
                Transform child = parent.GetChild(i);
                Transform found = child.name == name ? child : SearchDescendants(child, name);

                if (found != null)
                    return found;
            }

            return null;
        }
    }
}

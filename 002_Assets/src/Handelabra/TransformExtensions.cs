/*
 * Destroys every child of a transform.
 */
using UnityEngine;

namespace Handelabra
{
    public static class TransformExtensions
    {
        public static void DestroyAllChildren(this Transform t)
        {
            while (t.childCount > 0) {
                var iTransform = t.GetChild(0);
                // Destroy waits until the end of the frame; unparenting first lowers childCount
                // right away, so the loop ends and GetChild(0) moves on to the next child.
                iTransform.SetParent(null);
                GameObject.Destroy(iTransform.gameObject);
            }
        }
    }
}

using UnityEngine;

namespace Handelabra
{
    public static class CameraExtensions
    {
        /// <summary>
        /// The screen rectangle covered by a RectTransform, as this camera renders it.
        /// </summary>
        public static Rect RectTransformToScreenSpace(this Camera camera, RectTransform rt)
        {
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            // Corner 0 is bottom-left and corner 2 is top-right, so width and height come out
            // positive for an unrotated rect.
            Vector2 min = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
            Vector2 max = RectTransformUtility.WorldToScreenPoint(camera, corners[2]);
            return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }
    }
}

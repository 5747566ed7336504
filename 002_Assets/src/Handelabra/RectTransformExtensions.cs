/*
 * Moves a RectTransform so that its screen rectangle fits on screen, shifting it by the amount
 * each edge overflows, once on each axis.
 */
using UnityEngine;

namespace Handelabra
{
    public static class RectTransformExtensions
    {
        public static void MoveOnScreen(this RectTransform rt)
        {
            Vector3 pos = rt.position;

            Vector3[] corners = new Vector3[4];
            // Corners come back as bottom-left, top-left, top-right and bottom-right, so index 0
            // holds the minimum x and y and index 2 the maximum.
            rt.GetWorldCorners(corners);

            Vector3[] screenCorners = new Vector3[4];
            for (int i = 0; i < 4; i++) {
                // A null camera converts world points as on an overlay canvas, where the world
                // position is the screen position.
                screenCorners[i] = RectTransformUtility.WorldToScreenPoint(null, corners[i]);
            }

            if (screenCorners[0].x < 0) {
                // If the left edge is at x = -30, pos.x grows by 30. The right edge is checked
                // only when the left one fits.
                pos.x -= screenCorners[0].x;
            } else if (screenCorners[2].x > Screen.width) {
                pos.x -= screenCorners[2].x - Screen.width;
            }

            if (screenCorners[0].y < 0) {
                pos.y -= screenCorners[0].y;
            } else if (screenCorners[2].y > Screen.height) {
                pos.y -= screenCorners[2].y - Screen.height;
            }

            rt.position = pos;
        }
    }
}

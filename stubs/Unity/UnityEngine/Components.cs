// Stand-in for UnityEngine's assets and built-in components: Sprite, Texture2D, RenderTexture, Material, TextAsset, AnimationCurve, Camera, Canvas, CanvasGroup, Renderer, Animator.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
        }

        /// <summary>
        /// Always returns false and leaves the texture as it was. Unity decodes PNG or JPG bytes
        /// into the texture and returns true.
        /// </summary>
        public bool LoadImage(byte[] data) => false;
    }

    public class RenderTexture : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Material(Material source)
        {
            color = source.color;
        }

        public Color color { get; set; } = Color.white;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        readonly List<Keyframe> keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys.AddRange(keys);
        }

        /// <summary>
        /// Adds a duplicate when a key already has this time and returns the first match's index.
        /// Unity adds nothing in that case and returns -1.
        /// </summary>
        public int AddKey(float time, float value)
        {
            keys.Add(new Keyframe(time, value));
            keys.Sort((a, b) => a.time.CompareTo(b.time));
            return keys.FindIndex(k => k.time == time);
        }

        public void SmoothTangents(int index, float weight)
        {
        }

        // Linear interpolation between keys.
        public float Evaluate(float time)
        {
            if (keys.Count == 0)
            {
                return 0f;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Count; i++)
            {
                if (time <= keys[i].time)
                {
                    Keyframe a = keys[i - 1];
                    Keyframe b = keys[i];
                    return b.time == a.time ? b.value : Mathf.Lerp(a.value, b.value, (time - a.time) / (b.time - a.time));
                }
            }
            return keys.Last().value;
        }
    }

    public class Camera : Behaviour
    {
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Rect pixelRect { get; set; } = new Rect(0, 0, Screen.width, Screen.height);
        public RenderTexture targetTexture { get; set; }

        /// <summary>
        /// Both this method and ScreenToWorldPoint return the point unchanged, so world and screen
        /// coordinates are the same here. Unity projects through the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position) => position;
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
        public Ray ScreenPointToRay(Vector3 position) => new Ray();

        public void Render()
        {
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    public class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public Camera worldCamera { get; set; }
        public RenderMode renderMode { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = screenPoint;
            return true;
        }
    }
}

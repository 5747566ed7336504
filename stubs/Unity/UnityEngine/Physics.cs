// Stand-in for UnityEngine's physics and web download: Rigidbody, Collider, Physics (no collider is ever hit), RaycastHit, WWW and WWWForm (the request, http or file, is performed when the WWW is made).
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }

        /// <summary>
        /// Both force methods and AddTorque do nothing, so the body never moves. Unity applies the
        /// force in the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
        {
            AddForce(new Vector3(x, y, z), mode);
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
        }
    }

    public struct RaycastHit
    {
        public Transform transform { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class WWWForm
    {
        internal readonly MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value)
        {
            content.Add(new StringContent(value), fieldName);
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName)
        {
            content.Add(new ByteArrayContent(contents), fieldName, fileName);
        }
    }

    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient();

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(new Uri(url).LocalPath);
                }
                else
                {
                    HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = form?.content };
                    using (HttpResponseMessage response = client.Send(request))
                    {
                        bytes = response.Content.ReadAsByteArrayAsync().Result;
                        error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public bool isDone => true;
        public string error { get; }
        public int bytesDownloaded => bytes.Length;
        public byte[] bytes { get; } = new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => false;
    }
}

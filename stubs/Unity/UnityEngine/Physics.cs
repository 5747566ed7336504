// Stand-in for UnityEngine's physics and web download: Rigidbody, Collider, Physics (no collider is ever hit), RaycastHit, WWW (no network: fails at once).
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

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
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            this.url = url;
        }

        public string url { get; }
        public bool isDone => true;
        public string error => "No network in this build";
        public int bytesDownloaded => 0;
        public byte[] bytes => new byte[0];
        public string text => "";
        public override bool keepWaiting => false;
    }
}

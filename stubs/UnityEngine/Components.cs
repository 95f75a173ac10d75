// Stand-in for Unity's camera, audio, particle, renderer, mesh and animator components: plain holders, nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public RenderTexture targetTexture;
        public int cullingMask = -1;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            if (local.z == 0) return new Vector3(0.5f, 0.5f, 0);
            return new Vector3(0.5f + local.x / (local.z * h * aspect) / 2, 0.5f + local.y / (local.z * h) / 2, local.z);
        }
    }

    public class AudioListener : Behaviour { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        float level = 1;
        public float volume { get { return level; } set { level = Mathf.Clamp01(value); } }
        public float pitch = 1;
        public AudioClip lastClip;
        public int plays;

        public void PlayOneShot(AudioClip clip) { lastClip = clip; plays++; }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10;
        public int particleCount;

        public void Emit(int count) { particleCount += count; }
    }

    public class Material : Object
    {
        public void SetTexture(string propertyName, Object texture) { }
    }

    public class RenderTexture : Object
    {
        public int width, height, depth;
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
    }

    public class Sprite : Object { }

    public class TextAsset : Object
    {
        public string text;
        public override string ToString() { return text; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] positions = new Vector3[0];

        public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
        public void SetWidth(float start, float end) { }
    }

    public class Projector : Behaviour
    {
        public Material material;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int vertexCount { get { return vertices.Length; } }
        public void RecalculateNormals() { }

        internal static Mesh Cube()
        {
            var m = new Mesh { name = "Cube" };
            var v = new List<Vector3>();
            for (int i = 0; i < 8; i++) v.Add(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f));
            m.vertices = v.ToArray();
            return m;
        }
    }

    public class MeshFilter : Component
    {
        Mesh own;

        /// <summary>The filter's own copy of its mesh; with no mesh set, a unit cube stands in as placeholder art.</summary>
        public Mesh mesh
        {
            get
            {
                if (own == null)
                {
                    own = Mesh.Cube();
                }
                return own;
            }
        }
    }

    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }

    public class Animator : Behaviour
    {
        public readonly Dictionary<AvatarIKGoal, Vector3> ikPositions = new Dictionary<AvatarIKGoal, Vector3>();
        public readonly Dictionary<AvatarIKGoal, float> ikPositionWeights = new Dictionary<AvatarIKGoal, float>();
        public readonly Dictionary<AvatarIKGoal, float> ikRotationWeights = new Dictionary<AvatarIKGoal, float>();

        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) { ikPositions[goal] = position; }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float weight) { ikPositionWeights[goal] = weight; }
        public void SetIKRotationWeight(AvatarIKGoal goal, float weight) { ikRotationWeights[goal] = weight; }
    }
}

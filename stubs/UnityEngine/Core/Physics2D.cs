// Stand-in for Unity's 2D physics queries: point overlaps on box colliders, with layer masks and depth (z).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;

        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public virtual bool OverlapPoint(Vector2 point)
        {
            // A plain collider never reports a hit in this stub, whereas in Unity each collider
            // shape tests the point against its own geometry.
            return false;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);
        public Vector2 offset = Vector2.zero;

        // As in Unity, a box added beside a sprite takes the sprite's size.
        internal override void OnAdded()
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null && sr.sprite != null)
            {
                // Only the size is copied here; Unity also sets the offset to the sprite's bounds
                // centre, so a sprite with an off-centre pivot gets a shifted box in Unity but one
                // centred on the pivot here.
                size = sr.sprite.bounds.size;
            }
        }

        // The box follows the transform's position, rotation and scale.
        public override bool OverlapPoint(Vector2 point)
        {
            Vector3 p = point;
            p.z = transform.position.z;
            Vector3 local = transform.InverseTransformPoint(p);
            return Mathf.Abs(local.x - offset.x) <= size.x / 2f && Mathf.Abs(local.y - offset.y) <= size.y / 2f;
        }

        public override Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.TransformPoint(offset), Vector3.zero);
                Vector3 min = b.center, max = b.center;
                for (int i = 0; i < 4; i++)
                {
                    Vector3 c = transform.TransformPoint(new Vector3(offset.x + (i % 2 == 0 ? -1 : 1) * size.x / 2f, offset.y + (i < 2 ? -1 : 1) * size.y / 2f, 0f));
                    min = new Vector3(Mathf.Min(min.x, c.x), Mathf.Min(min.y, c.y), min.z);
                    max = new Vector3(Mathf.Max(max.x, c.x), Mathf.Max(max.y, c.y), max.z);
                }
                b.SetMinMax(min, max);
                return b;
            }
        }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = -5;

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            Collider2D[] all = OverlapPointAll(point, layerMask, minDepth, maxDepth);
            return all.Length > 0 ? all[0] : null;
        }

        // Sorted by increasing z: the topmost collider first.
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers, float minDepth = float.NegativeInfinity, float maxDepth = float.PositiveInfinity)
        {
            List<Collider2D> hits = new List<Collider2D>();
            foreach (GameObject go in EngineHost.AllObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                float z = go.transform.position.z;
                if (z < minDepth || z > maxDepth)
                {
                    continue;
                }
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                {
                    if (c.enabled && c.OverlapPoint(point))
                    {
                        hits.Add(c);
                    }
                }
            }
            return hits.OrderBy(c => c.transform.position.z).ToArray();
        }
    }
}

// Stand-in for the Unity engine, which is not rebuilt: only the members this project calls.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        protected static readonly List<GameObject> scene = new List<GameObject>();

        public virtual string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // Only a GameObject can be copied here, unlike Unity, which also instantiates
            // components and assets.
            GameObject copy = (original as GameObject).Clone(null);
            copy.name = original.name + "(Clone)";
            return copy as T;
        }

        public static void DestroyImmediate(Object obj)
        {
            GameObject gameObject = (GameObject)obj;
            foreach (Transform destroyed in gameObject.GetComponentsInChildren<Transform>(true))
            {
                scene.Remove(destroyed.gameObject);
            }
        }

        public static T FindObjectOfType<T>() where T : Object => scene.SelectMany(gameObject => gameObject.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool active = true;

        public GameObject()
        {
            AddComponent<Transform>();
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Itself, then each child's subtree; inactive objects only if asked for.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            IEnumerable<T> found = components.OfType<T>().Where(component => includeInactive || activeInHierarchy);
            foreach (Transform child in transform.children)
            {
                found = found.Concat(child.gameObject.GetComponentsInChildren<T>(includeInactive));
            }
            return found.ToArray();
        }

        internal GameObject Clone(Transform parent)
        {
            GameObject copy = new GameObject { name = name, active = active };
            copy.components.Clear();
            foreach (Component component in components)
            {
                component.CopyTo(copy);
            }
            copy.transform.parent = parent;
            foreach (Transform child in transform.children)
            {
                child.gameObject.Clone(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void CopyTo(GameObject target)
        {
            // Copied fields keep pointing at the original's objects, so a copied renderer's bones
            // stay on the source skeleton; Unity remaps references within the copied hierarchy.
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = target;
            target.components.Add(copy);
        }
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale;

        internal IEnumerable<Transform> children => scene.Select(gameObject => gameObject.transform).Where(child => child.parent == this).ToArray();

        /// <summary>
        /// The local position is kept as it is; Unity's SetParent keeps the world position by
        /// default.
        /// </summary>
        public void SetParent(Transform value) => parent = value;

        /// <summary>
        /// Only a direct child's exact name matches here; Unity also takes a slash-separated path.
        /// </summary>
        public Transform Find(string childName) => children.FirstOrDefault(child => child.name == childName);
    }

    public class MonoBehaviour : Component
    {
    }

    public class SkinnedMeshRenderer : Component
    {
        public Transform[] bones;
        public Transform rootBone;
        public Material[] materials;
        public Mesh sharedMesh;
    }

    public class Mesh : Object
    {
    }

    public class Material : Object
    {
    }

    public class Animator : Component
    {
        public void Rebind()
        {
        }
    }

    public struct Vector3
    {
        public static readonly Vector3 zero = new Vector3();
        public static readonly Vector3 one = new Vector3 { x = 1, y = 1, z = 1 };
        public float x;
        public float y;
        public float z;
    }
}

namespace UnityEngine.UI
{
}

// Stands in for the Unity engine: the old shortcut properties to an object's renderer, collider, light, camera and text.
namespace UnityEngine
{
	public sealed partial class GameObject
	{
		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Light light
		{
			get { return GetComponent<Light>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}
	}

	public partial class Component
	{
		public Renderer renderer
		{
			get { return GetComponent<Renderer>(); }
		}

		public Collider collider
		{
			get { return GetComponent<Collider>(); }
		}

		public Camera camera
		{
			get { return GetComponent<Camera>(); }
		}

		// The old name of the object's active state.
		public bool active
		{
			get { return gameObject.active; }
			set { gameObject.active = value; }
		}

		public GUIText guiText
		{
			get { return GetComponent<GUIText>(); }
		}
	}
}

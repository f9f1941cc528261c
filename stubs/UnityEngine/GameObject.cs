// Stand-in for Unity's GameObject: AddComponent calls Awake at once and hands the component to the frame loop.
namespace UnityEngine
{
	public class GameObject : Object
	{
		public GameObject(string name)
		{
			this.name = name;
		}

		public T AddComponent<T>() where T : MonoBehaviour, new()
		{
			T component = new T();
			component.gameObject = this;
			Player.behaviours.Add(component);
			component.Send("Awake");
			return component;
		}
	}
}

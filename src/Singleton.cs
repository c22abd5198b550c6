/// <summary>
/// Holds one shared T per type argument, created when Instance is first read, through a nested
/// class's static field.
/// </summary>
public class Singleton<T> where T : class, new()
{
	private Singleton()
	{
	}

	public static T Instance
	{
		get { return SingletonCreator.instance; }
	}

	private class SingletonCreator
	{
		internal static readonly T instance = new T();

		static SingletonCreator()
		{
		}
	}
}

// Stand-in for the common base shared by the Android and iOS native plug-ins: the generic
// component singleton (SA.Common.Pattern.Singleton<T>) and the plain result/error models
// (SA.Common.Models).
using UnityEngine;

namespace SA.Common.Pattern
{
	// Instance finds the component in the scene or creates a GameObject with it; the object is kept
	// across level loads. IsDestroyed is true once a created instance has been destroyed (until a
	// new one is made).
	public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		static T s_instance;
		static bool s_destroyed;

		public static T Instance
		{
			get
			{
				if ((UnityEngine.Object)s_instance == null)
				{
					s_instance = (T)FindObjectOfType(typeof(T));
					if ((UnityEngine.Object)s_instance == null)
						s_instance = new GameObject(typeof(T).Name).AddComponent<T>();
					s_destroyed = false;
				}
				return s_instance;
			}
		}

		public static bool HasInstance { get { return (UnityEngine.Object)s_instance != null; } }

		public static bool IsDestroyed { get { return s_destroyed; } }

		protected virtual void Awake()
		{
			DontDestroyOnLoad(gameObject);
			if ((UnityEngine.Object)s_instance == null) s_instance = this as T;
		}

		protected virtual void OnDestroy()
		{
			if (ReferenceEquals(s_instance, this))
			{
				s_instance = null;
				s_destroyed = true;
			}
		}
	}
}

namespace SA.Common.Models
{
	public class Error
	{
		public int Code { get; private set; }
		public string Message { get; private set; }

		public Error(int code, string message) { Code = code; Message = message; }
	}

	public class Result
	{
		public Error Error { get; private set; }
		public bool IsSucceeded { get { return Error == null; } }

		public Result() { }
		public Result(Error error) { Error = error; }
	}
}

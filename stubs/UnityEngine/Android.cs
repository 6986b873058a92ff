// Stand-in for Unity's Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJavaProxy): no Java VM
// is here. A static call goes to the Java-side stand-ins that registered in Native (a platform SDK's, see
// stubs/Plugins/Sdk); other calls reach nothing and return the type's default (a Java object comes back
// as a fresh stand-in object, so chained calls reach nothing too). runOnUiThread runs its runnable at once.
using System;
using System.Reflection;

namespace UnityEngine
{
	public delegate void AndroidJavaRunnable();

	public class AndroidJavaObject
	{
		// The Java side: (method name, arguments) -> result, or null where it has no such method.
		public static Func<string, object[], object> Native;

		public AndroidJavaObject(string className, params object[] args) { }

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable run) run();
		}
		public T Call<T>(string methodName, params object[] args) { return Nothing<T>(methodName); }
		public void CallStatic(string methodName, params object[] args) { CallStatic<object>(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args)
		{
			object result = Native == null ? null : Native(methodName, args);
			return result is T t ? t : Nothing<T>(methodName);
		}
		public T GetStatic<T>(string fieldName) { return Nothing<T>(fieldName); }

		static T Nothing<T>(string name)
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	// A C# object that Java code calls through the named interface: Invoke runs its method of that name.
	public class AndroidJavaProxy
	{
		public readonly string javaInterface;

		public AndroidJavaProxy(string javaInterface) { this.javaInterface = javaInterface; }

		public virtual AndroidJavaObject Invoke(string methodName, object[] args)
		{
			MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m != null) m.Invoke(this, args);
			return null;
		}
	}
}

// Stands in for the Unity engine: AndroidJavaObject, handing calls to the stand-in class of that Java name (stubs/Android).
using System;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		readonly object m_instance;

		public AndroidJavaObject(string className, params object[] args)
		{
			// Off Android there is no Java VM, and the engine throws, as Unity does on a desktop or in the editor.
			if (Application.platform != RuntimePlatform.Android) throw new Exception("JNI: no Java VM on " + Application.platform + " for " + className);
			// Finds a .NET class of that name in the loaded assemblies, unlike Unity, which looks
			// up a Java class through JNI.
			Type type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(className)).FirstOrDefault(t => t != null);
			if (type == null) throw new Exception("java.lang.ClassNotFoundException: " + className);
			m_instance = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, args ?? new object[0], null);
		}
		AndroidJavaObject(object instance) { m_instance = instance; }

		public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Convert<ReturnType>(Invoke(methodName, args)); }

		public FieldType Get<FieldType>(string fieldName)
		{
			Type t = m_instance.GetType();
			FieldInfo f = t.GetField(fieldName, Flags);
			object v = f != null ? f.GetValue(m_instance) : t.GetProperty(fieldName, Flags).GetValue(m_instance);
			return Convert<FieldType>(v);
		}

		object Invoke(string methodName, object[] args)
		{
			args = args ?? new object[0];
			MethodInfo m = m_instance.GetType().GetMethods(Flags).First(x => x.Name == methodName && x.GetParameters().Length == args.Length);
			return m.Invoke(m_instance, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		static T Convert<T>(object v)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return v == null ? default(T) : (T)(object)new AndroidJavaObject(v);
			return (T)v;
		}

		/// <summary>
		/// Releases nothing here; Unity's Dispose frees the Java reference.
		/// </summary>
		public void Dispose() { }
	}
}

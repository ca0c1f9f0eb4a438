// Stand-in for Unity's Android Java bridge (AndroidJavaObject, AndroidJavaClass): it answers as a
// device without the asked-for app. The current activity and its package manager are there, but
// getLaunchIntentForPackage finds no app and returns null; any other call, field or class a
// caller asks for is missing and throws AndroidJavaException, as Java's lookup errors do.
using System;

namespace UnityEngine
{
	public class AndroidJavaException : Exception
	{
		public AndroidJavaException(string message) : base(message) { }
	}

	public class AndroidJavaObject
	{
		public string className { get; private set; }
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }

		public T Call<T>(string methodName, params object[] args)
		{
			if(className == "android.app.Activity" && methodName == "getPackageManager") return Answer<T>(new AndroidJavaObject("android.content.pm.PackageManager"), methodName);
			if(className == "android.content.pm.PackageManager" && methodName == "getLaunchIntentForPackage") return default(T);	// no such app installed
			throw new AndroidJavaException("java.lang.NoSuchMethodError: " + className + "." + methodName);
		}

		public T GetStatic<T>(string fieldName)
		{
			if(className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return Answer<T>(new AndroidJavaObject("android.app.Activity"), fieldName);
			throw new AndroidJavaException("java.lang.NoSuchFieldError: " + className + "." + fieldName);
		}

		static T Answer<T>(AndroidJavaObject value, string name)
		{
			if(value is T) return (T)(object)value;
			throw new AndroidJavaException("java.lang.ClassCastException: " + name + " is a " + value.className);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

// Part of the engine stand-in: stands in for Unity's Android JNI bridge (AndroidJavaObject/AndroidJavaClass)
// as a device that answers exactly the calls the game makes: display metrics and a device id.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string cls;
		readonly Dictionary<string, object> fields = new Dictionary<string, object>();

		public AndroidJavaObject(string className, params object[] args) { cls = className; }
		public void Dispose() { }

		public T GetStatic<T>(string fieldName) =>
			fieldName == "currentActivity" ? (T)(object)new AndroidJavaObject("android.app.Activity") : Fail<T>("GetStatic " + fieldName);

		public T Get<T>(string fieldName) => fields.TryGetValue(fieldName, out var v) ? (T)v : Fail<T>("Get " + fieldName);

		public T Call<T>(string methodName, params object[] args) =>
			methodName == "getWindowManager" ? (T)(object)new AndroidJavaObject("android.view.WindowManager")
			: methodName == "getDefaultDisplay" ? (T)(object)new AndroidJavaObject("android.view.Display")
			: Fail<T>("Call " + methodName);

		public void Call(string methodName, params object[] args)
		{
			if (methodName == "getMetrics" && args.Length == 1 && args[0] is AndroidJavaObject m)
			{
				m.fields["densityDpi"] = Engine.DensityDpi;
				m.fields["scaledDensity"] = Engine.ScaledDensity;
			}
			else Fail<object>("Call " + methodName);
		}

		// The game's own Java plugin: <maker>.tools.SystemInfo.GetUniqueDeviceId().
		public T CallStatic<T>(string methodName, params object[] args) =>
			methodName == "GetUniqueDeviceId" ? (T)(object)Engine.DeviceId : Fail<T>("CallStatic " + methodName);

		T Fail<T>(string what)
		{
			Debug.LogError("AndroidJavaObject " + cls + ": " + what + " is not answered by the device stand-in");
			return default;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

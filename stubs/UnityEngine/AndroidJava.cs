// Stand-in for the Unity engine's Java bridge (AndroidJavaClass, AndroidJavaObject): there is no
// Java here, so calls do nothing and answer empty.
namespace UnityEngine
{
    public class AndroidJavaObject
    {
        public AndroidJavaObject() { }
        public void Call(string method, params object[] args) { }
        public T Call<T>(string method, params object[] args) => Empty<T>();
        public T GetStatic<T>(string field) => Empty<T>();
        static T Empty<T>() => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default(T);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}

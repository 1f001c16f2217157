// Stand-in for the phone's Java SDK as Unity reaches it: AndroidJavaObject and AndroidJavaClass. There
// is no Java VM here; each call goes to a small C# class in PhoneSdk standing for the Java class named
// (see Phone.cs and JavaClasses.cs), is recorded in PhoneSdk.Phone.Log and printed as "[phone] ...".
using System;
using System.Globalization;
using PhoneSdk;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        internal readonly JavaSide side;

        public AndroidJavaObject(string className, params object[] args)
        {
            side = Phone.NewObject(className, args ?? new object[0]);
        }

        internal AndroidJavaObject(JavaSide side) { this.side = side; }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) => Cast<ReturnType>(Invoke(methodName, args));
        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) => Cast<ReturnType>(Invoke(methodName, args));

        public FieldType GetStatic<FieldType>(string fieldName) => Cast<FieldType>(Read(fieldName));
        public FieldType Get<FieldType>(string fieldName) => Cast<FieldType>(Read(fieldName));
        public void SetStatic<FieldType>(string fieldName, FieldType val) { Write(fieldName, val); }
        public void Set<FieldType>(string fieldName, FieldType val) { Write(fieldName, val); }

        public void Dispose() { }

        object Invoke(string method, object[] args)
        {
            args = args ?? new object[0];
            Phone.Record(side.ClassName, method, args);
            return side.Call(method, args);
        }

        object Read(string field)
        {
            Phone.Record(side.ClassName, field, new object[0]);
            return side.Get(field);
        }

        void Write(string field, object value)
        {
            Phone.Record(side.ClassName, field, new object[] { "=", value });
            side.Set(field, value);
        }

        static T Cast<T>(object o)
        {
            if (o == null) return default(T);
            if (o is T t) return t;
            return (T)Convert.ChangeType(o, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(Phone.ClassFor(className)) { }
    }
}

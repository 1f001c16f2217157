// Stand-in for Unity's ExposedReference<T> and IExposedPropertyTable (Timeline's scene references).
using System;

namespace UnityEngine
{
    public interface IExposedPropertyTable
    {
        Object GetReferenceValue(PropertyName id, out bool idValid);
    }

    [Serializable]
    public struct PropertyName
    {
        /// <summary>
        /// This keeps the string, unlike Unity, which keeps only an integer id made from it.
        /// </summary>
        public string name;
        public PropertyName(string name) { this.name = name; }
        public override string ToString() => name;
    }

    [Serializable]
    public struct ExposedReference<T> where T : Object
    {
        public PropertyName exposedName;
        public Object defaultValue;

        public T Resolve(IExposedPropertyTable resolver)
        {
            if (resolver != null)
            {
                Object o = resolver.GetReferenceValue(exposedName, out bool valid);
                if (valid) return o as T;
            }
            return defaultValue as T;
        }
    }
}

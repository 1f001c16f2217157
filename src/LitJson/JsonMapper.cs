/*
 * Delegates for custom JSON export and import, both typed and object-based, plus the metadata kept
 * for each mapped field or property.
 */
using System;
using System.Reflection;

namespace LitJson {
public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

struct PropertyMetadata {
    public MemberInfo Info;
    public bool       IsField;
    public Type       Type;
}

public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
delegate void ExporterFunc(object obj, JsonWriter writer);
delegate object ImporterFunc(object input);
}

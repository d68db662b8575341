/*
 * ObjectToStringSerialize walks the public instance fields of T into a JsonObject keyed by field
 * name, and Deserialize reads the same keys back into a new T. Each value goes through ToNode or
 * FromNode, which recurse into arrays and write enums as names. For the five obscured types they
 * convert to or from the plain type with its implicit operator, so System.Text.Json only ever sees
 * ints, longs, floats, bools and strings.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Writes an object's public fields to JSON and back: obscured values as their plain values,
/// enums by name, arrays element by element.
/// </summary>
public static class Serializer
{
    static Type PlainType(Type type)
    {
        if (type == typeof(ObscuredInt)) return typeof(int);
        if (type == typeof(ObscuredLong)) return typeof(long);
        if (type == typeof(ObscuredFloat)) return typeof(float);
        if (type == typeof(ObscuredBool)) return typeof(bool);
        if (type == typeof(ObscuredString)) return typeof(string);
        return type;
    }

    static object Convert(object value, Type from, Type to)
    {
        // Looks for op_Implicit on both types with exactly these return and parameter types. If
        // neither type declares one, First throws InvalidOperationException.
        MethodInfo cast = from.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(to.GetMethods(BindingFlags.Public | BindingFlags.Static))
            .First(m => m.Name == "op_Implicit" && m.ReturnType == to && m.GetParameters()[0].ParameterType == from);
        return cast.Invoke(null, new[] { value });
    }

    static JsonNode ToNode(object value, Type type)
    {
        if (value == null)
            return null;
        if (type.IsArray)
        {
            JsonArray array = new JsonArray();
            foreach (object item in (Array)value)
                array.Add(ToNode(item, type.GetElementType()));
            return array;
        }
        // An enum is written as its name, so a value Red becomes "Red". It is read back with
        // Enum.Parse, which is case-sensitive and throws on an unknown name.
        if (type.IsEnum)
            return JsonValue.Create(value.ToString());
        Type plain = PlainType(type);
        if (plain != type)
            value = Convert(value, type, plain);
        return JsonSerializer.SerializeToNode(value, plain);
    }

    static object FromNode(JsonNode node, Type type)
    {
        if (node == null)
            return null;
        if (type.IsArray)
        {
            JsonArray items = node.AsArray();
            Array array = Array.CreateInstance(type.GetElementType(), items.Count);
            for (int i = 0; i < items.Count; i++)
                array.SetValue(FromNode(items[i], type.GetElementType()), i);
            return array;
        }
        if (type.IsEnum)
            return Enum.Parse(type, node.GetValue<string>());
        Type plain = PlainType(type);
        object value = node.Deserialize(plain);
        return plain == type ? value : Convert(value, plain, type);
    }

    public static string ObjectToStringSerialize<T>(T target)
    {
        JsonObject json = new JsonObject();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            json[field.Name] = ToNode(field.GetValue(target), field.FieldType);
        return json.ToJsonString();
    }

    public static T Deserialize<T>(string data) where T : new()
    {
        JsonObject json = JsonNode.Parse(data).AsObject();
        T target = new T();
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            // Keys missing from the JSON leave the field at whatever new T() gave it, and keys
            // with no matching field are ignored.
            if (json.ContainsKey(field.Name))
                field.SetValue(target, FromNode(json[field.Name], field.FieldType));
        }
        return target;
    }
}

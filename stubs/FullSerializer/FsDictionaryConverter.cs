// Stand-in for the FullSerializer JSON library: its dictionary form. String or enum keys make a
// JSON object; other keys a list of {"Key": .., "Value": ..} pairs. Reading takes either form and
// adds to the dictionary already there.
using System;
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace FullSerializer
{
  internal sealed class FsDictionaryConverter : JsonConverter
  {
    public override bool CanConvert(Type objectType)
    {
      return typeof(IDictionary).IsAssignableFrom(objectType) && objectType.IsGenericType &&
        objectType.GetGenericArguments().Length == 2;
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
      Type[] types = value.GetType().GetGenericArguments();
      bool named = types[0] == typeof(string) || types[0].IsEnum;
      if (named)
        writer.WriteStartObject();
      else
        writer.WriteStartArray();
      foreach (DictionaryEntry entry in (IDictionary)value)
      {
        if (named)
        {
          writer.WritePropertyName(entry.Key.ToString());
        }
        else
        {
          writer.WriteStartObject();
          writer.WritePropertyName("Key");
          serializer.Serialize(writer, entry.Key, types[0]);
          writer.WritePropertyName("Value");
        }
        serializer.Serialize(writer, entry.Value, types[1]);
        if (!named)
          writer.WriteEndObject();
      }
      if (named)
        writer.WriteEndObject();
      else
        writer.WriteEndArray();
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      if (reader.TokenType == JsonToken.Null)
        return null;
      if (reader.TokenType != JsonToken.StartObject && reader.TokenType != JsonToken.StartArray)
        throw new JsonSerializationException("Expected a JSON object or array for " + objectType + ".");
      Type[] types = objectType.GetGenericArguments();
      var dictionary = (IDictionary)(existingValue ?? Activator.CreateInstance(objectType));
      bool pairs = reader.TokenType == JsonToken.StartArray;
      while (reader.Read() && reader.TokenType != JsonToken.EndArray && reader.TokenType != JsonToken.EndObject)
      {
        if (pairs)
        {
          object key = null;
          object value = null;
          while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
          {
            string name = (string)reader.Value;
            reader.Read();
            if (name == "Key")
              key = serializer.Deserialize(reader, types[0]);
            else if (name == "Value")
              value = serializer.Deserialize(reader, types[1]);
            else
              reader.Skip();
          }
          dictionary[key] = value;
        }
        else
        {
          string name = (string)reader.Value;
          reader.Read();
          // "$id" and the like are not keys.
          if (name.StartsWith("$"))
            reader.Skip();
          else
            dictionary[new JValue(name).ToObject(types[0], serializer)] = serializer.Deserialize(reader, types[1]);
        }
      }
      return dictionary;
    }
  }
}

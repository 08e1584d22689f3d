using System;
using System.Collections.Generic;
using System.IO;
using Core;
using Core.Serialization;
using FullSerializer;
using Xunit;

namespace Tests.Core
{
  public class SerializerTests
  {
    /// <summary>
    /// Enum keys are written by name, as in "Green":2.
    /// </summary>
    public enum Color { Red, Green }

    public abstract class Shape
    {
      public string Name;
    }

    public class Box : Shape
    {
      public Index2D Size { get; set; }
    }

    public class Room : Shape
    {
      public Shape Item;
      /// <summary>
      /// Same and Item point at one box, and loading must keep them one shared instance.
      /// </summary>
      public Shape Same;
      public Dictionary<Color, int> ByColor = new Dictionary<Color, int>();
      public Dictionary<int, Shape> ByNumber = new Dictionary<int, Shape>();
      /// <summary>
      /// A private setter still round-trips.
      /// </summary>
      public DateTime When { get; private set; }
      public Duration Wait { get; set; }
      /// <summary>
      /// fsProperty makes this private field saved.
      /// </summary>
      [fsProperty]
      private int m_secret;
      [fsIgnore]
      public int Ignored { get; set; }
      // Hand-written: never run while saving.
      public int Computed
      {
        get { throw new InvalidOperationException(); }
      }

      public int Secret
      {
        get { return m_secret; }
        set { m_secret = value; }
      }

      public void SetWhen(DateTime when)
      {
        When = when;
      }
    }

    public class Seeded
    {
      public List<int> Seeds = new List<int> { 1, 2, 3 };
      public Dictionary<string, int> Map = new Dictionary<string, int> { { "a", 1 } };
      public int Kept = 7;
      /// <summary>
      /// Built has no parameterless constructor, and its only constructor throws. Loading must
      /// therefore create it without running a constructor.
      /// </summary>
      public Built Part;
    }

    public class Built
    {
      public int X;

      public Built(int x)
      {
        throw new InvalidOperationException();
      }
    }

    [Fact]
    public void RoundTripThroughFileAndString()
    {
      var box = new Box { Name = "box", Size = new Index2D(1, 2) };
      var room = new Room { Name = "room", Item = box, Same = box, Secret = 5, Ignored = 9,
        Wait = TimeSpan.FromSeconds(3) };
      room.SetWhen(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc));
      room.ByColor[Color.Green] = 2;
      room.ByNumber[4] = box;
      string path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "room.json");

      Serializer.SaveToFile<Shape>(path, room);
      string json = Serializer.Serialize<Shape>(room, true);

      Assert.Contains("\"$type\":\"Tests.Core.SerializerTests+Room\"", json);
      Assert.Contains("\"Green\":2", json);
      // A dictionary with enum keys is written as an object, while one with int keys is written as
      // Key/Value entries.
      Assert.Contains("\"Key\":4", json);
      Assert.DoesNotContain("Ignored", json);
      foreach (Shape loaded in new[] { Serializer.LoadFromFile<Shape>(path), Serializer.Deserialize<Shape>(json) })
      {
        var copy = Assert.IsType<Room>(loaded);
        var copyBox = Assert.IsType<Box>(copy.Item);
        Assert.Equal(new Index2D(1, 2), copyBox.Size);
        Assert.Same(copyBox, copy.Same);
        Assert.Same(copyBox, copy.ByNumber[4]);
        Assert.Equal(2, copy.ByColor[Color.Green]);
        Assert.Equal(room.When, copy.When);
        // The DateTimeKind is kept, not only the ticks.
        Assert.Equal(DateTimeKind.Utc, copy.When.Kind);
        Assert.Equal(3000, copy.Wait.Total);
        Assert.Equal(5, copy.Secret);
        // The ignored property comes back as its default, 0.
        Assert.Equal(0, copy.Ignored);
      }
    }

    [Fact]
    public void DeserializeFillsConstructorDefaults()
    {
      var seeded = Serializer.Deserialize<Seeded>(
        "{\"Seeds\":[4,5,6],\"Map\":{\"b\":2},\"Part\":{\"X\":3}}");

      // Lists are replaced, but dictionaries are merged into the constructor's contents: {"a":1}
      // plus {"b":2} gives 2 entries. A field missing from the text keeps its default of 7.
      Assert.Equal(new[] { 4, 5, 6 }, seeded.Seeds);
      Assert.Equal(2, seeded.Map.Count);
      Assert.Equal(7, seeded.Kept);
      Assert.Equal(3, seeded.Part.X);
    }

    [Fact]
    public void DeserializeAcceptsBothDictionaryFormsAndLateType()
    {
      var room = Serializer.Deserialize<Room>(
        "{\"ByNumber\":{\"4\":{\"Name\":\"b\",\"$type\":\"Tests.Core.SerializerTests+Box\"}}," +
        "\"ByColor\":[{\"Key\":\"Red\",\"Value\":1}]}");

      Assert.Equal("b", Assert.IsType<Box>(room.ByNumber[4]).Name);
      Assert.Equal(1, room.ByColor[Color.Red]);
    }

    [Fact]
    public void DeserializeGivesDefaultOnBadText()
    {
      // Bad text gives the default: null for classes and 0 for int. The same holds for an unknown
      // $type and for the wrong JSON shape.
      Assert.Null(Serializer.Deserialize<Room>("not json"));
      Assert.Equal(0, Serializer.Deserialize<int>(""));
      Assert.Null(Serializer.Deserialize<Shape>("{\"$type\":\"Tests.Core.Missing\"}"));
      Assert.Null(Serializer.Deserialize<Room>("[1]"));
    }
  }
}

/*
 * Turns Facebook JSON response strings into User objects, ID lists and URLs. Each public parser
 * deserializes with MiniJSON and then reads fields through GetObjectFromJson, which walks a
 * dot-separated key path through nested Dictionary or Hashtable values. Shapes that don't match
 * yield empty lists, null, string.Empty or nulls in User fields.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class FBResponseParser
{
  public FBResponseParser ()
  {
  }
  
  /// <summary>
  /// Each path segment steps into the current map. A missing key leaves the current object
  /// unchanged, so the walk can return a parent, or even the root. For example, "a.b" on {"x":1}
  /// returns the whole map. Reaching a non-map value before the path ends, as with "a.b" on
  /// {"a":5}, logs a warning and returns null. A root that isn't a map also returns null.
  /// </summary>
  public static object GetObjectFromJson (string path, object objectData)
  {
    if (objectData is System.Collections.Generic.Dictionary<string, object> || objectData is Hashtable) {
      // Segments are split on '.', so keys that contain dots can't be reached.
      string[] path_array = path.Split ('.');
      object current_object = objectData;
      foreach (string key in path_array) {
        if (current_object is System.Collections.Generic.Dictionary<string, object>) {
          
          System.Collections.Generic.Dictionary<string, object> dict_obj = current_object as System.Collections.Generic.Dictionary<string, object>;
          if (dict_obj.ContainsKey (key)) {
            current_object = dict_obj [key];
          }
        } else if (current_object is Hashtable) {
          Hashtable dict_obj = current_object as Hashtable;
          if (dict_obj.ContainsKey (key)) {
            current_object = dict_obj [key];
          }
        } else {
          Debug.LogWarning ("error in json path");
          Debug.LogWarning (path);
          return null;
        }
      }
      return current_object;
    } else {
      Debug.Log ("object format parse facebook!");
    }
    return null;
  }
  /// <summary>
  /// Reads the "data" array and builds a User from each element's id and "name". The whole "name"
  /// value goes into FirstName. A missing "data" array gives an empty list.
  /// </summary>
  public static List<User> GetUsersFromJson(string json) {
    List<User> list = new List<User>();
    object obj = Facebook.MiniJSON.Json.Deserialize(json);

    object arrayObj = GetObjectFromJson ("data", obj);

    IList data;
    // Both list types are accepted, so the loop works through the common IList interface.
    if(arrayObj is List<object>) {
      data = arrayObj as List<object>;
    } else if(arrayObj is ArrayList) {
      data = arrayObj as ArrayList;
    } else {
      Debug.Log("is not array list");
      return list;
    }
      
    for(int i = 0; i < data.Count; ++i) {
      User user = new User();
      // Convert.ToString turns a null lookup into an empty string rather than null.
      user.Id = Convert.ToString(GetObjectFromJson ("id", data[i]));
      user.FirstName = Convert.ToString(GetObjectFromJson ("name", data[i]));
      list.Add(user);
    }
    return list;
  }
  
  /// <summary>
  /// Returns null unless "data" resolves to a Dictionary. When the root has no "data" key, the walk
  /// returns the root itself, so the fields are then read from the top level.
  /// </summary>
  public static User GetMeFromJson (string json)
  {
    object obj = Facebook.MiniJSON.Json.Deserialize (json);
    
    object objData = GetObjectFromJson ("data", obj);
    
    
    if (objData is Dictionary<string, object>) {
      // Through the non-generic IDictionary indexer, a missing key reads as null, which
      // Convert.ToString makes an empty string.
      IDictionary data = objData as Dictionary<string, object>;
      User user = new User () { 
        Id = Convert.ToString (data ["id"]),
        FirstName = Convert.ToString (data ["first_name"]),
        LastName = Convert.ToString (data ["last_name"])
      };
      return user;
    }
    return null;
  }
  
  /// <summary>
  /// Reads data.url. When "data" is not a map, the result is string.Empty instead of null.
  /// </summary>
  public static string GetUrlFromJson (string json)
  {
    object obj = Facebook.MiniJSON.Json.Deserialize (json);
    
    object objData = GetObjectFromJson ("data", obj);
    
    
    if (objData is Dictionary<string, object>) {
      IDictionary data = objData as Dictionary<string, object>;
      return Convert.ToString(data ["url"]);
    }
    return string.Empty;
  }
  
  /// <summary>
  /// Element 0 of the result is always the current user, followed by any entries under
  /// friends.data. Fields that are absent or not strings become null through 'as string'.
  /// </summary>
  public static List<User> ParseMeAndFriends (string json)
  {
    object obj = Facebook.MiniJSON.Json.Deserialize (json);
    List<User> users = new List<User> ();

    User you = new User ();
    you.Id = GetObjectFromJson ("id", obj) as string;
    you.FirstName = GetObjectFromJson ("first_name", obj) as string;
    you.LastName = GetObjectFromJson ("last_name", obj) as string;
    you.Gender = GetObjectFromJson ("gender", obj) as string;
    you.Email = GetObjectFromJson ("email", obj) as string;

    string birthday = GetObjectFromJson ("birthday", obj) as string;
    if (birthday != null) {
      // Expects month/day/year order. A birthday such as "01/15" has no second slash, fails the
      // match and leaves Age empty.
      Match match = Regex.Match(birthday, @"(?<month>[0-9]*)/(?<day>[0-9]*)/(?<year>[0-9]*)");
      if (match.Success) {
        int year = int.Parse (match.Groups ["year"].Value);
        int month = int.Parse (match.Groups ["month"].Value);
        int day = int.Parse (match.Groups ["day"].Value);
        System.DateTime birthdayDate = new System.DateTime (year, month, day);
        // Age is whole elapsed days divided by 365 and truncated. For example, 9000 days gives
        // "24".
        you.Age = ((System.DateTime.Now - birthdayDate).Days / 365).ToString ();
      } else {
        you.Age = string.Empty;
      }
    } else {
      you.Age = string.Empty;
    }
    // With no picture the walk stops early and can return a parent object, which reads as no URL.
    you.AvatarUrl = GetObjectFromJson ("picture.data.url", obj) as string;

    users.Add (you);

    // Friends are added only when friends.data is a List<object>. Otherwise only the current user
    // is returned.
    List<object> friends = GetObjectFromJson ("friends.data", obj) as List<object>;
    if (friends != null) {
      foreach (object friend in friends) {
        User user = new User ();
        user.Id = (string)GetObjectFromJson ("id", friend);
        user.FirstName = GetObjectFromJson ("first_name", friend) as string;
        user.LastName = GetObjectFromJson ("last_name", friend) as string;
        user.Gender = GetObjectFromJson ("gender", friend) as string;
        user.AvatarUrl = GetObjectFromJson ("picture.data.url", friend) as string;

        users.Add (user);
      }
    }


    return users;
  }

  public static List<string> ParseFriendIds (string json)
  {
    List<string> friends = new List<string> ();
    object obj = Facebook.MiniJSON.Json.Deserialize (json);
    // The ?? fallback turns a missing or non-list "data" into an empty result instead of a null
    // loop.
    List<object> list = GetObjectFromJson ("data", obj) as List<object> ?? new List<object> ();
    foreach (object friendObj in list) {
      string id = (string)GetObjectFromJson ("id", friendObj);
      friends.Add (id);
    }
    return friends;
  }

  public static List<User> ParseInvitableFriends (string json)
  {
    List<User> friends = new List<User> ();
    object obj = Facebook.MiniJSON.Json.Deserialize (json);

    // Reads invitable_friends.data. A missing or non-list value yields an empty list.
    List<object> list = GetObjectFromJson ("invitable_friends.data", obj) as List<object> ?? new List<object> ();
    foreach (object friendObj in list) {
      User user = new User ();
      user.Id = (string)GetObjectFromJson ("id", friendObj);
      user.FirstName = GetObjectFromJson ("first_name", friendObj) as string;
      user.LastName = GetObjectFromJson ("last_name", friendObj) as string;
      user.AvatarUrl = GetObjectFromJson ("picture.data.url", friendObj) as string;

      friends.Add (user);
    }

    return friends;
  }
}

/*
 * Base for every balance config: an id (-1 until assigned), a display name defaulting to the
 * concrete type name, and a guid string. Balance creates and copies configs through Create and
 * Duplicate, which set the new id.
 */
using System;
using Core.Serialization;

namespace UserData.Settings
{
	public abstract class Config
	{
		[ShowInInspector(true)]
		public int Id
		{
			get;
			set;
		}

		[ShowInInspector]
		public string Name
		{
			get;
			set;
		}

		public string Guid
		{
			get;
			set;
		}

		protected Config()
		{
			Id = -1;
			Name = GetType().Name;
			Guid = "";
		}

	    internal static T Create<T>(int id) where T : Config, new()
	    {
	        T config = new T();
	        config.Id = id;
	        return config;
	    }

		/// <summary>
		/// Duplicate relies on the type's own Clone, then overwrites only the id.
		/// </summary>
		internal static T Duplicate<T>(T from, int id) where T : Config, ICloneable, new()
		{
			T config = (T)from.Clone();
			config.Id = id;
			return config;
		}

		public override string ToString()
		{
			return "Type=" + GetType().Name + "; Name=" + Name + "; Id=" + Id;
		}
	}
}

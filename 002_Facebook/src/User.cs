using System;
using Core.Utility;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// A person of the social network: the player or a friend, as the network's Graph answers name
/// them.
/// </summary>
public class User
{
	private Texture2D m_avatar;

	public string Id { get; set; }

	public string FirstName { get; set; }

	public string LastName { get; set; }

	public string Gender { get; set; }

	public string Email { get; set; }

	public string Age { get; set; }

	public string AvatarUrl { get; set; }

	public string FullName
	{
		get { return FirstName + " " + LastName; }
	}

	/// <summary>
	/// Asks the network for the user's picture once and keeps it; later requests are answered from
	/// the kept texture. A failed request calls nothing back, so the caller keeps its default.
	/// </summary>
	public void AvatarRequest(Action<Texture2D> callback)
	{
		if (m_avatar != null)
		{
			callback.SafeInvoke(m_avatar);
			return;
		}

		FB.API(Id + "/picture?type=square&width=128&height=128", HttpMethod.GET, result =>
		{
			if (result.Error == null && result.Texture != null)
			{
				m_avatar = result.Texture;
				callback.SafeInvoke(m_avatar);
			}
		});
	}
}

using Core.Types;

/// <summary>
/// One game item received from a friend through the server: a gift, a request or a message.
/// </summary>
public class SocialItem
{
	public int Id { get; set; }

	public string From { get; set; }

	public string Message { get; set; }

	public SocialItemType Type { get; set; }

	public string UserName { get; set; }

	public PlatformType Platform { get; set; }
}

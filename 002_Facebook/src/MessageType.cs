/// <summary>
/// Message variant of a friend row on the start window. Rows of real friends use withStars plus
/// the friend's star count.
/// </summary>
public enum MessageType
{
    first,
    withStars
}

/// <summary>
/// Subclass of ResultScreen that adds no members of its own.
/// </summary>
public class ResultScreenFair : ResultScreen
{ }

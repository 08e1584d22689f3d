/// <summary>
/// The window shown when the fair event is won.
/// </summary>
public class FairVictoryWindow : Interface.Part
{
}

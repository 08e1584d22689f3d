using UserData.Progress;

/// <summary>
/// The cake stand: the visitors it called wait with a cake bubble until they are served.
/// </summary>
public class CakeDeviceRenderer : ItemRenderer
{
    /// <summary>
    /// The visitor got the cake, so the stand lets it go and may call the next one.
    /// </summary>
    public void RemoveBubble(VisitorRenderer visitor)
    {
        ((CakeDevice)Item).Click(visitor.Visitor);
    }
}

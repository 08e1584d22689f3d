/// <summary>
/// Sorting orders of a jewel sprite, cast to int for JewelRenderer.SetRenderOder. Magnetism is the
/// order a jewel rests at; BehindMagnetism draws one swapped jewel under the other while they cross.
/// The shadow takes the order below each, so the two pairs never interleave.
/// </summary>
public enum SortOrder
{
    BehindMagnetism = 2,
    Magnetism = 4
}

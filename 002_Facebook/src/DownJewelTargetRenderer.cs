/// <summary>
/// Declares no members; all of its behaviour comes from SpecJewelRenderer.
/// </summary>
public class DownJewelTargetRenderer : SpecJewelRenderer {
}

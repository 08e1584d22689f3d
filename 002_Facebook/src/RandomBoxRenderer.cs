/// <summary>
/// Declares no members; layer handling comes from SpecJewelLayeredRenderer.
/// </summary>
public class RandomBoxRenderer : SpecJewelLayeredRenderer {

}

/*
 * Empty JewelRenderer subclass that serves as the common base of RocketRenderer,
 * SpecJewelLayeredRenderer and UnderJellyRenderer.
 */
using UnityEngine;

public class SpecJewelRenderer : JewelRenderer
{
}

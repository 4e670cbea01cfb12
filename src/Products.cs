/// <summary>
/// Four consumable kinds: two seed types, fertilizer and water.
/// </summary>
public enum Products
{
    Seeds,
    Seeds2,
    Fertilizer,
    Water
}

/// <summary>
/// Crop kinds; Wheat is the only one defined.
/// </summary>
public enum Agriculture
{
    Wheat
}

/// <summary>
/// An empty class with no members or behaviour.
/// </summary>
public class TerrainFieldAnalizer
{
}

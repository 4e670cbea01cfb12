/// <summary>
/// Six vehicle kinds: four tractor and two harvester variants.
/// </summary>
public enum CarType
{
    Traktor,
    Harvester,
    Harvester_2,
    Traktor_2,
    Traktor_3,
    Traktor_4
}

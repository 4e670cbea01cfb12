/// <summary>
/// Implement kinds that fields require next and that player trailers are typed by.
/// </summary>
public enum TraktorInstrumentType
{
    Plow,
    Seeder,
    Sprinkler,
    Fertilizer,
    Harvester,
    Bandit750_Container,
    E8041_Container,
    Euroboss_Container,
    Rapid_Sprinkler,
    ZGB_Seeder
}

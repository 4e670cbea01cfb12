/// <summary>
/// Twelve kinds of car station or event, such as Garage or Shop.
/// </summary>
public enum CarEvents
{
    Refilling,
    Repairing,
    Garage,
    Shop,
    Home,
    Train,
    Bakery,
    Grainary,
    CantBuyField,
    WaterStan,
    BioGAZO,
    Forest
}

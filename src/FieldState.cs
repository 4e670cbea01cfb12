/// <summary>
/// Seven field states, listed from Raw to ReadyToBeHarvested.
/// </summary>
public enum FieldState
{
    Raw,
    Plowed,
    Seeded,
    Wet,
    Fertilized,
    PlantGrowing,
    ReadyToBeHarvested
}

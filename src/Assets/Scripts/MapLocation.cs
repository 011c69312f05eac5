/// <summary>
/// Holds only MapLocationType; Count comes last, so its value 3 counts the three names before it.
/// </summary>
public class MapLocation
{
    public enum MapLocationType
    {
        Shore,
        Houseyard,
        Akihabara,
        Count
    }
}

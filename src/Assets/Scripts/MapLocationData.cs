using System;
using System.Collections.Generic;

[Serializable]
public class MapLocationData
{
    // levels of the characters on this location, boxes are negative
    public List<int> charactersList = new List<int>();
}

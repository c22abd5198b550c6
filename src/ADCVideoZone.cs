using UnityEngine;

/// <summary>
/// Simple container class to keep zone id with type 
/// </summary>
public class ADCVideoZone
{
    /// <summary>
    /// Type of ADC Zone
    /// </summary>
    public ADCVideoZoneType zoneType;
    /// <summary>
    /// Id of ADC Zone
    /// </summary>
    public string zoneId = string.Empty;

    /// <summary>
    /// Constructor of ADC Zone
    /// </summary>
    public ADCVideoZone(string newZoneId, ADCVideoZoneType newVideoZoneType)
    {
        // Stores the id and type exactly as given, with no check for a null or empty id.
        zoneId = newZoneId;
        zoneType = newVideoZoneType;
    }
}

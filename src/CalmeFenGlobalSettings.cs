/*
 * Holds a static remote key prefix and process-wide music and sound-effect switches.
 */
using UnityEngine;

public class CalmeFenGlobalSettings
{
    public static readonly string RemotePrefix = "CalmeFen_";

    public static bool EnableMusic = true;
    public static bool EnableSFX = true;
}

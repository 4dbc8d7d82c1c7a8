/*
 * Declares the precipitation kinds and a wind volume contract: an altitude band with speed and
 * heading, a read-only velocity vector, and a cloud containment test.
 */
using UnityEngine;

namespace BlueSkies
{
    public enum PRECIPITATION_TYPE
    {
        NONE,
        RAIN,
        SNOW,
        SLEET
    };

    public interface IWindVolume
    {
        ulong UID { get; }
        float MinAltitude { get; set; }
        float MaxAltitude { get; set; }
        float WindSpeed { get; set; }    // KPH
        float WindDirection { get; set; } // degrees
        Vector3 VelocityVector { get; }
        bool contains(ICloud cloud);
    }
}

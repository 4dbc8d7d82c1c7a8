/* Stand-in: the sun, moon and light model shared by the native stand-ins of the sky renderer
   (stubs/SilverLiningInt and stubs/BlueSkies). Low-precision formulas; it draws nothing. */
#ifndef SKYMODEL_H
#define SKYMODEL_H

typedef struct {
    int year, month, day, hour, minute;
    double seconds;
    double zone;                /* hours east of GMT (PST is -8) */
    int dst;                    /* daylight saving in effect: local clock is one hour ahead */
    double latitude, longitude; /* degrees, north and east positive */
    double altitude;            /* metres */
} SkyWhenWhere;

/* Julian date (UT) of the local time given. */
double sky_julian_date(const SkyWhenWhere *w);

/* Right ascension and declination in radians, and distance (sun: AU, moon: Earth radii). */
void sky_sun_equatorial(const SkyWhenWhere *w, double *ra, double *dec, double *distance);
void sky_moon_equatorial(const SkyWhenWhere *w, double *ra, double *dec, double *distance);

/* Unit directions in the observer's horizon frame: x east, y up, z north. */
void sky_sun_direction(const SkyWhenWhere *w, double dir[3]);
void sky_moon_direction(const SkyWhenWhere *w, double dir[3]);
/* Unit direction of a body in the equatorial frame (x vernal equinox, y 90 degrees east, z north pole). */
void sky_equatorial_vector(double ra, double dec, double v[3]);
/* Unit direction in the Earth-fixed geographic frame (x lat 0 lon 0, y lat 0 lon 90 E, z north pole). */
void sky_geographic_vector(const SkyWhenWhere *w, double ra, double dec, double v[3]);

/* Age of the moon in whole days since the new moon, 0 to 29, at noon of the given date. */
int sky_moon_day(int year, int month, int day);

/* Colours (0 to 1) from the heights of the bodies (y of their unit directions): day, twilight and night differ. */
void sky_sun_color(double sunHeight, double turbidity, float rgb[3]);
void sky_moon_color(double moonHeight, int moonDay, float rgb[3]);
void sky_ambient_color(double sunHeight, double moonHeight, int moonDay, float rgb[3]);
/* sun: its horizon direction; yaw: bearing of the view in degrees (0 north, 90 east), pitch: degrees above the horizon. */
void sky_horizon_color(const double sun[3], double moonHeight, double yaw, double pitch, float rgb[3]);

#endif

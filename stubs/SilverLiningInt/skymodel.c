/* Stand-in: the sun, moon and light model of the sky renderer, shared by stubs/SilverLiningInt and stubs/BlueSkies. */
#include <math.h>
#include "skymodel.h"

#define SKY_PI 3.14159265358979323846
#define RAD(d) ((d) * SKY_PI / 180.0)
#define SYNODIC_MONTH 29.530588853
#define NEW_MOON_JD 2451550.1	/* 2000 January 6, 14:24 UT */

static double julian_day(int year, int month, int day, double hours)
{
	int a, b;

	if (month <= 2)
	{
		year -= 1;
		month += 12;
	}
	a = year / 100;
	b = 2 - a + a / 4;
	return floor(365.25 * (year + 4716)) + floor(30.6001 * (month + 1)) + day + b - 1524.5 + hours / 24.0;
}

double sky_julian_date(const SkyWhenWhere *w)
{
	double hours = w->hour + w->minute / 60.0 + w->seconds / 3600.0 - w->zone - (w->dst ? 1.0 : 0.0);

	return julian_day(w->year, w->month, w->day, hours);
}

static double obliquity(double n)
{
	return RAD(23.439 - 0.0000004 * n);
}

static void ecliptic_to_equatorial(double lambda, double beta, double eps, double *ra, double *dec)
{
	*ra = atan2(cos(eps) * cos(beta) * sin(lambda) - sin(eps) * sin(beta), cos(beta) * cos(lambda));
	*dec = asin(sin(eps) * cos(beta) * sin(lambda) + cos(eps) * sin(beta));
}

void sky_sun_equatorial(const SkyWhenWhere *w, double *ra, double *dec, double *distance)
{
	double n = sky_julian_date(w) - 2451545.0;
	double l = 280.460 + 0.9856474 * n;
	double g = RAD(357.528 + 0.9856003 * n);
	double lambda = RAD(l + 1.915 * sin(g) + 0.020 * sin(2 * g));

	ecliptic_to_equatorial(lambda, 0.0, obliquity(n), ra, dec);
	*distance = 1.00014 - 0.01671 * cos(g) - 0.00014 * cos(2 * g);
}

void sky_moon_equatorial(const SkyWhenWhere *w, double *ra, double *dec, double *distance)
{
	double n = sky_julian_date(w) - 2451545.0;
	double t = n / 36525.0;
	double lambda = 218.32 + 481267.881 * t
		+ 6.29 * sin(RAD(135.0 + 477198.87 * t)) - 1.27 * sin(RAD(259.3 - 413335.36 * t))
		+ 0.66 * sin(RAD(235.7 + 890534.22 * t)) + 0.21 * sin(RAD(269.9 + 954397.74 * t))
		- 0.19 * sin(RAD(357.5 + 35999.05 * t)) - 0.11 * sin(RAD(186.5 + 966404.03 * t));
	double beta = 5.13 * sin(RAD(93.3 + 483202.02 * t)) + 0.28 * sin(RAD(228.2 + 960400.89 * t))
		- 0.28 * sin(RAD(318.3 + 6003.15 * t)) - 0.17 * sin(RAD(217.6 - 407332.21 * t));
	double parallax = 0.9508 + 0.0518 * cos(RAD(135.0 + 477198.87 * t)) + 0.0095 * cos(RAD(259.3 - 413335.36 * t))
		+ 0.0078 * cos(RAD(235.7 + 890534.22 * t)) + 0.0028 * cos(RAD(269.9 + 954397.74 * t));

	ecliptic_to_equatorial(RAD(lambda), RAD(beta), obliquity(n), ra, dec);
	*distance = 1.0 / sin(RAD(parallax));
}

/* Greenwich mean sidereal time in radians. */
static double sidereal_greenwich(const SkyWhenWhere *w)
{
	return RAD(fmod(280.46061837 + 360.98564736629 * (sky_julian_date(w) - 2451545.0), 360.0));
}

static void horizon_direction(const SkyWhenWhere *w, double ra, double dec, double dir[3])
{
	double lat = RAD(w->latitude);
	double h = sidereal_greenwich(w) + RAD(w->longitude) - ra;
	double alt = asin(sin(lat) * sin(dec) + cos(lat) * cos(dec) * cos(h));
	double az = atan2(-sin(h) * cos(dec), cos(lat) * sin(dec) - sin(lat) * cos(dec) * cos(h));

	dir[0] = cos(alt) * sin(az);
	dir[1] = sin(alt);
	dir[2] = cos(alt) * cos(az);
}

void sky_sun_direction(const SkyWhenWhere *w, double dir[3])
{
	double ra, dec, distance;

	sky_sun_equatorial(w, &ra, &dec, &distance);
	horizon_direction(w, ra, dec, dir);
}

void sky_moon_direction(const SkyWhenWhere *w, double dir[3])
{
	double ra, dec, distance;

	sky_moon_equatorial(w, &ra, &dec, &distance);
	horizon_direction(w, ra, dec, dir);
}

void sky_equatorial_vector(double ra, double dec, double v[3])
{
	v[0] = cos(dec) * cos(ra);
	v[1] = cos(dec) * sin(ra);
	v[2] = sin(dec);
}

void sky_geographic_vector(const SkyWhenWhere *w, double ra, double dec, double v[3])
{
	sky_equatorial_vector(ra - sidereal_greenwich(w), dec, v);
}

/* Bearing in degrees (0 north, 90 east) of a horizon direction. */
static double azimuth(const double dir[3])
{
	double az = atan2(dir[0], dir[2]) * 180.0 / SKY_PI;

	return az < 0 ? az + 360.0 : az;
}

int sky_moon_day(int year, int month, int day)
{
	double age = fmod(julian_day(year, month, day, 12.0) - NEW_MOON_JD, SYNODIC_MONTH);

	if (age < 0)
	{
		age += SYNODIC_MONTH;
	}
	return (int)age;
}

static double clamp01(double x)
{
	return x < 0 ? 0 : (x > 1 ? 1 : x);
}

/* Fraction of the moon's disc lit on a moon day. */
static double moon_lit(int moonDay)
{
	return (1.0 - cos(2.0 * SKY_PI * moonDay / SYNODIC_MONTH)) / 2.0;
}

/* Light through the air: relative air mass for a height (sine of the elevation), red reddens least. */
static void transmit(double height, double turbidity, double rgb[3])
{
	static const double k[3] = { 0.02, 0.05, 0.12 };
	double h = height < 0 ? 0 : height, e = asin(h) * 180.0 / SKY_PI;
	double mass = 1.0 / (h + 0.50572 * pow(e + 6.07995, -1.6364));
	int i;

	for (i = 0; i < 3; i++)
	{
		rgb[i] = exp(-mass * k[i] * turbidity / 2.0);
	}
}

void sky_sun_color(double sunHeight, double turbidity, float rgb[3])
{
	double t[3];
	double fade = clamp01(1.0 + sunHeight / 0.1);
	int i;

	transmit(sunHeight, turbidity, t);
	for (i = 0; i < 3; i++)
	{
		rgb[i] = (float)(t[i] * fade);
	}
}

void sky_moon_color(double moonHeight, int moonDay, float rgb[3])
{
	static const double grey[3] = { 0.55, 0.6, 0.7 };
	double t[3];
	double scale = moon_lit(moonDay) * clamp01(1.0 + moonHeight / 0.05);
	int i;

	transmit(moonHeight, 2.0, t);
	for (i = 0; i < 3; i++)
	{
		rgb[i] = (float)(grey[i] * t[i] * scale);
	}
}

void sky_ambient_color(double sunHeight, double moonHeight, int moonDay, float rgb[3])
{
	static const double day[3] = { 0.45, 0.55, 0.7 };
	static const double dusk[3] = { 0.35, 0.2, 0.2 };
	static const double night[3] = { 0.01, 0.015, 0.03 };
	static const double moon[3] = { 0.05, 0.06, 0.08 };
	double d = clamp01(sunHeight / 0.3);
	double twilight = clamp01(1.0 + sunHeight / 0.2) * (1.0 - clamp01(sunHeight / 0.2));
	double m = moon_lit(moonDay) * clamp01(moonHeight / 0.3) * (1.0 - d);
	int i;

	for (i = 0; i < 3; i++)
	{
		rgb[i] = (float)(night[i] + day[i] * d + dusk[i] * twilight * 0.5 + moon[i] * m);
	}
}

void sky_horizon_color(const double sun[3], double moonHeight, double yaw, double pitch, float rgb[3])
{
	static const double day[3] = { 0.7, 0.8, 0.9 };
	static const double zenith[3] = { 0.3, 0.45, 0.8 };
	static const double glow[3] = { 0.8, 0.35, 0.1 };
	static const double night[3] = { 0.02, 0.03, 0.06 };
	double d = clamp01((sun[1] + 0.1) / 0.4);
	double up = clamp01(sin(RAD(pitch)));
	double toward = exp(-fabs(remainder(yaw - azimuth(sun), 360.0)) / 60.0);
	double g = toward * (1.0 - up) * clamp01(1.0 + sun[1] / 0.15) * (1.0 - clamp01(sun[1] / 0.25));
	double m = clamp01(moonHeight / 0.3) * 0.05;
	int i;

	for (i = 0; i < 3; i++)
	{
		double sky = day[i] + (zenith[i] - day[i]) * up;

		rgb[i] = (float)clamp01(night[i] + m + sky * d + glow[i] * g);
	}
}

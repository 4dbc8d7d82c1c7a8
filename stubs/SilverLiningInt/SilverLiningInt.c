/* Stand-in: the native sky renderer's atmosphere and conditions that SilverLiningCLR calls; it computes from what is set and draws nothing. */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <time.h>
#include <sys/stat.h>
#include "SilverLiningInt.h"

#define E_NOERROR 0
#define E_RESOURCES_PATH_INVALID 1

static char *copy_text(const char *s)
{
	return strdup(s ? s : "");
}

static double now_seconds(void)
{
	struct timespec ts;

	clock_gettime(CLOCK_MONOTONIC, &ts);
	return ts.tv_sec + ts.tv_nsec / 1e9;
}

static double dot(const double a[3], const double b[3])
{
	return a[0] * b[0] + a[1] * b[1] + a[2] * b[2];
}

/* Unit axes of the world: east (right vector), south and up. */
static void axes(const Atmosphere *atm, double east[3], double south[3], double up[3])
{
	double lr = sqrt(dot(atm->right, atm->right)), lu = sqrt(dot(atm->up, atm->up));
	int i;

	for (i = 0; i < 3; i++)
	{
		east[i] = atm->right[i] / lr;
		up[i] = atm->up[i] / lu;
	}
	/* right-handed: east x up points south; left-handed: north */
	south[0] = east[1] * up[2] - east[2] * up[1];
	south[1] = east[2] * up[0] - east[0] * up[2];
	south[2] = east[0] * up[1] - east[1] * up[0];
	if (!atm->rightHanded)
	{
		for (i = 0; i < 3; i++)
		{
			south[i] = -south[i];
		}
	}
}

void atm_world_to_local(const Atmosphere *atm, const double p[3], double *east, double *south, double *altitude)
{
	double e[3], s[3], u[3];

	axes(atm, e, s, u);
	*east = dot(p, e) * atm->unitScale;
	*south = dot(p, s) * atm->unitScale;
	*altitude = dot(p, u) * atm->unitScale;
}

void atm_local_to_world(const Atmosphere *atm, double east, double south, double altitude, double p[3])
{
	double e[3], s[3], u[3];
	int i;

	axes(atm, e, s, u);
	for (i = 0; i < 3; i++)
	{
		p[i] = (e[i] * east + s[i] * south + u[i] * altitude) / atm->unitScale;
	}
}

void atm_observer(const Atmosphere *atm, double p[3])
{
	/* the camera matrix is the view matrix, column-major: position = -R^T t */
	const double *m = atm->camera;
	int j;

	for (j = 0; j < 3; j++)
	{
		p[j] = -(m[j * 4] * m[12] + m[j * 4 + 1] * m[13] + m[j * 4 + 2] * m[14]);
	}
}

static void put3(const double v[3], float *x, float *y, float *z)
{
	*x = (float)v[0];
	*y = (float)v[1];
	*z = (float)v[2];
}

/* A horizon-frame direction (x east, y up, z north) in world axes. */
static void horizon_to_world(const Atmosphere *atm, const double d[3], float *x, float *y, float *z)
{
	double e[3], s[3], u[3], w[3];
	int i;

	axes(atm, e, s, u);
	for (i = 0; i < 3; i++)
	{
		w[i] = e[i] * d[0] + u[i] * d[1] - s[i] * d[2];
	}
	put3(w, x, y, z);
}

static void update_lighting(Atmosphere *atm)
{
	Conditions *c = &atm->conditions;
	int i;

	sky_sun_color(atm->sunDir[1], c->turbidity, atm->sunColor);
	sky_moon_color(atm->moonDir[1], atm->moonDay, atm->moonColor);
	sky_ambient_color(atm->sunDir[1], atm->moonDir[1], atm->moonDay, atm->ambientColor);
	for (i = 0; i < 3; i++)
	{
		/* light pollution in W/m2 brightens the night sky */
		atm->ambientColor[i] = fminf(1.0f, atm->ambientColor[i] + (float)(c->lightPollution * 0.01));
	}
}

/* Sun and moon from the time, place and observer set, then the light they give. */
static void update_ephemeris(Atmosphere *atm)
{
	SkyWhenWhere *w = &atm->conditions.when;
	double distance, p[3], e, s;

	atm_observer(atm, p);
	atm_world_to_local(atm, p, &e, &s, &w->altitude);
	sky_sun_equatorial(w, &atm->sunRa, &atm->sunDec, &distance);
	sky_moon_equatorial(w, &atm->moonRa, &atm->moonDec, &distance);
	sky_sun_direction(w, atm->sunDir);
	sky_moon_direction(w, atm->moonDir);
	atm->moonDay = sky_moon_day(w->year, w->month, w->day);
	update_lighting(atm);
}

static bool sun_is_up(const Atmosphere *atm)
{
	return atm->sunDir[1] >= 0 || atm->sunDir[1] > atm->moonDir[1];
}

static void color_out(const float rgb[3], double scale, float *r, float *g, float *b)
{
	*r = (float)(rgb[0] * scale);
	*g = (float)(rgb[1] * scale);
	*b = (float)(rgb[2] * scale);
}

void *CreateAtmosphere(const char *company, const char *licence)
{
	Atmosphere *atm = calloc(1, sizeof(Atmosphere));
	Conditions *c = &atm->conditions;
	time_t t = time(NULL);
	struct tm utc;

	atm->company = copy_text(company);
	atm->licence = copy_text(licence);
	gmtime_r(&t, &utc);
	c->atm = atm;
	c->when.year = utc.tm_year + 1900;
	c->when.month = utc.tm_mon + 1;
	c->when.day = utc.tm_mday;
	c->when.hour = utc.tm_hour;
	c->when.minute = utc.tm_min;
	c->when.seconds = utc.tm_sec;
	c->visibility = 30000.0;
	c->turbidity = 2.2;
	c->nextWind = 1;
	c->nextLayer = 1;
	atm->rightHanded = true;
	atm->gamma = 1.8;
	atm->unitScale = 1.0;
	atm->up[1] = 1.0;
	atm->right[0] = 1.0;
	atm->farDepth = 1.0f;
	atm->camera[0] = atm->camera[5] = atm->camera[10] = atm->camera[15] = 1.0;
	atm->projection[0] = atm->projection[5] = atm->projection[10] = atm->projection[15] = 1.0;
	update_ephemeris(atm);
	return atm;
}

void DeleteAtmosphere(Atmosphere *atm)
{
	int i;

	for (i = 0; i < atm->createdCount; i++)
	{
		layer_free(atm->created[i]);
	}
	free(atm->created);
	free(atm->company);
	free(atm->licence);
	free(atm);
}

int InitializeAtmosphere(Atmosphere *atm, int renderer, const char *resourceDirectoryPath, int rightHanded, void *env)
{
	struct stat st;

	(void)env;
	if (resourceDirectoryPath == NULL || stat(resourceDirectoryPath, &st) != 0 || !S_ISDIR(st.st_mode))
	{
		return E_RESOURCES_PATH_INVALID;
	}
	atm->renderer = renderer;
	atm->rightHanded = rightHanded != 0;
	update_ephemeris(atm);
	return E_NOERROR;
}

void GetSunPosition(Atmosphere *atm, float *x, float *y, float *z)
{
	horizon_to_world(atm, atm->sunDir, x, y, z);
}

void GetMoonPosition(Atmosphere *atm, float *x, float *y, float *z)
{
	horizon_to_world(atm, atm->moonDir, x, y, z);
}

void GetSunOrMoonPosition(Atmosphere *atm, float *x, float *y, float *z)
{
	horizon_to_world(atm, sun_is_up(atm) ? atm->sunDir : atm->moonDir, x, y, z);
}

void GetSunPositionGeographic(Atmosphere *atm, float *x, float *y, float *z)
{
	double v[3];

	sky_geographic_vector(&atm->conditions.when, atm->sunRa, atm->sunDec, v);
	put3(v, x, y, z);
}

void GetMoonPositionGeographic(Atmosphere *atm, float *x, float *y, float *z)
{
	double v[3];

	sky_geographic_vector(&atm->conditions.when, atm->moonRa, atm->moonDec, v);
	put3(v, x, y, z);
}

void GetSunOrMoonPositionGeographic(Atmosphere *atm, float *x, float *y, float *z)
{
	if (sun_is_up(atm))
	{
		GetSunPositionGeographic(atm, x, y, z);
	}
	else
	{
		GetMoonPositionGeographic(atm, x, y, z);
	}
}

void GetSunPositionEquatorial(Atmosphere *atm, float *x, float *y, float *z)
{
	double v[3];

	sky_equatorial_vector(atm->sunRa, atm->sunDec, v);
	put3(v, x, y, z);
}

void GetMoonPositionEquatorial(Atmosphere *atm, float *x, float *y, float *z)
{
	double v[3];

	sky_equatorial_vector(atm->moonRa, atm->moonDec, v);
	put3(v, x, y, z);
}

void GetSunOrMoonPositionEquatorial(Atmosphere *atm, float *x, float *y, float *z)
{
	if (sun_is_up(atm))
	{
		GetSunPositionEquatorial(atm, x, y, z);
	}
	else
	{
		GetMoonPositionEquatorial(atm, x, y, z);
	}
}

/* With HDR on, sun and moon light come in kilolux instead of display colours. */
void GetSunColor(Atmosphere *atm, float *r, float *g, float *b)
{
	color_out(atm->sunColor, atm->hdr ? 100.0 : 1.0, r, g, b);
}

void GetMoonColor(Atmosphere *atm, float *r, float *g, float *b)
{
	color_out(atm->moonColor, atm->hdr ? 0.0004 : 1.0, r, g, b);
}

void GetSunOrMoonColor(Atmosphere *atm, float *r, float *g, float *b)
{
	if (sun_is_up(atm))
	{
		GetSunColor(atm, r, g, b);
	}
	else
	{
		GetMoonColor(atm, r, g, b);
	}
}

void GetAmbientColor(Atmosphere *atm, float *r, float *g, float *b)
{
	color_out(atm->ambientColor, 1.0, r, g, b);
}

void GetHorizonColor(Atmosphere *atm, float yaw, float pitch, float *r, float *g, float *b)
{
	float rgb[3];
	double haze = fmin(1.0, atm->hazeDensity);
	int i;

	sky_horizon_color(atm->sunDir, atm->moonDir[1], yaw, pitch, rgb);
	for (i = 0; i < 3; i++)
	{
		rgb[i] = (float)(rgb[i] * (1.0 - haze) + atm->hazeColor[i] * haze);
	}
	color_out(rgb, 1.0, r, g, b);
}

void GetFogSettings(Atmosphere *atm, float *density, float *r, float *g, float *b)
{
	Conditions *c = &atm->conditions;

	*density = c->fog ? (float)c->fogDensity : 0.0f;
	put3(c->fogColor, r, g, b);
}

bool GetFogEnabled(Atmosphere *atm)
{
	return atm->conditions.fog;
}

void SetCameraMatrix(Atmosphere *atm, const double *m)
{
	memcpy(atm->camera, m, sizeof(atm->camera));
}

void SetProjectionMatrix(Atmosphere *atm, const double *m)
{
	memcpy(atm->projection, m, sizeof(atm->projection));
}

/* Draws nothing: counts the frame, moves the clouds with their winds and brings the sky up to date. */
void DrawSky(Atmosphere *atm, int drawSky, int clearDepth)
{
	Conditions *c = &atm->conditions;
	double t = now_seconds();
	int i;

	(void)drawSky;
	(void)clearDepth;
	if (atm->deviceLost)
	{
		return;
	}
	if (atm->frames == 0)
	{
		atm->firstFrame = t;
	}
	else
	{
		for (i = 0; i < c->layerCount; i++)
		{
			layer_drift(c->layers[i], t - atm->lastFrame);
		}
	}
	atm->lastFrame = t;
	atm->frames++;
	update_ephemeris(atm);
}

void DrawObjects(Atmosphere *atm)
{
	(void)atm;
}

double GetFramerate(Atmosphere *atm)
{
	if (atm->frames < 2 || atm->lastFrame <= atm->firstFrame)
	{
		return 0.0;
	}
	return (atm->frames - 1) / (atm->lastFrame - atm->firstFrame);
}

void SetHaze(Atmosphere *atm, float r, float g, float b, double depth, double density)
{
	atm->hazeColor[0] = r;
	atm->hazeColor[1] = g;
	atm->hazeColor[2] = b;
	atm->hazeDepth = depth;
	atm->hazeDensity = density;
}

void SetGamma(Atmosphere *atm, double gamma)
{
	atm->gamma = gamma;
}

double GetGamma(Atmosphere *atm)
{
	return atm->gamma;
}

void ForceLightingRecompute(Atmosphere *atm)
{
	update_lighting(atm);
}

void UpdateEphemeris(Atmosphere *atm)
{
	update_ephemeris(atm);
}

void SetUpVector(Atmosphere *atm, double x, double y, double z)
{
	atm->up[0] = x;
	atm->up[1] = y;
	atm->up[2] = z;
}

void SetRightVector(Atmosphere *atm, double x, double y, double z)
{
	atm->right[0] = x;
	atm->right[1] = y;
	atm->right[2] = z;
}

void SetInfraRedMode(Atmosphere *atm, bool infra)
{
	atm->infraRed = infra;
}

bool GetInfraRedMode(Atmosphere *atm)
{
	return atm->infraRed;
}

void DisableFarCulling(Atmosphere *atm, bool disable)
{
	atm->farCullingDisabled = disable;
}

bool GetFarCullingDisabled(Atmosphere *atm)
{
	return atm->farCullingDisabled;
}

void EnableLensFlare(Atmosphere *atm, bool enable)
{
	atm->lensFlare = enable;
}

bool GetLensFlareEnabled(Atmosphere *atm)
{
	return atm->lensFlare;
}

/* Share of the sun hidden by the clouds of the layers on the line from the observer to the sun. */
float GetSunOcclusion(Atmosphere *atm)
{
	Conditions *c = &atm->conditions;
	double p[3], e, s, a, d[3], clear = 1.0;
	int i;

	if (atm->sunDir[1] <= 0)
	{
		return 0.0f;
	}
	atm_observer(atm, p);
	atm_world_to_local(atm, p, &e, &s, &a);
	/* sun direction in east, south, up */
	d[0] = atm->sunDir[0];
	d[1] = -atm->sunDir[2];
	d[2] = atm->sunDir[1];
	for (i = 0; i < c->layerCount; i++)
	{
		CloudLayer *lay = c->layers[i];
		double mid = lay->altitude + lay->thickness / 2, k = (mid - a) / d[2];

		if (lay->enabled && k >= 0 && layer_cloud_at(lay, e + d[0] * k, s + d[1] * k, mid))
		{
			clear *= 1.0 - fmin(1.0, lay->alpha);
		}
	}
	return (float)(1.0 - clear);
}

void D3D9DeviceLost(Atmosphere *atm)
{
	atm->deviceLost = true;
}

void D3D9DeviceReset(Atmosphere *atm)
{
	atm->deviceLost = false;
}

void SetDepthRange(Atmosphere *atm, float nearDepth, float farDepth)
{
	atm->nearDepth = nearDepth;
	atm->farDepth = farDepth;
}

void EnableHDR(Atmosphere *atm, bool enable)
{
	atm->hdr = enable;
}

bool GetHDREnabled(Atmosphere *atm)
{
	return atm->hdr;
}

void SetWorldUnits(Atmosphere *atm, double meters)
{
	atm->unitScale = meters;
}

double GetUnitScale(Atmosphere *atm)
{
	return atm->unitScale;
}

/* Conditions */

Conditions *GetAtmosphereConditions(Atmosphere *atm)
{
	return &atm->conditions;
}

int AtmConditionsAddCloudLayer(Conditions *c, CloudLayer *lay)
{
	if (lay == NULL || c->layerCount == MAX_LAYERS)
	{
		return 0;
	}
	c->layers[c->layerCount] = lay;
	c->layerHandles[c->layerCount] = c->nextLayer;
	c->layerCount++;
	return c->nextLayer++;
}

bool AtmConditionsRemoveCloudLayer(Conditions *c, int handle)
{
	int i;

	for (i = 0; i < c->layerCount; i++)
	{
		if (c->layerHandles[i] == handle)
		{
			c->layerCount--;
			c->layers[i] = c->layers[c->layerCount];
			c->layerHandles[i] = c->layerHandles[c->layerCount];
			return true;
		}
	}
	return false;
}

int AtmConditionsSetWindVolume(Conditions *c, double minAlt, double maxAlt, double speed, double direction)
{
	WindVolume *w;

	if (c->windCount == MAX_WINDS)
	{
		return 0;
	}
	w = &c->winds[c->windCount++];
	w->handle = c->nextWind++;
	w->minAltitude = minAlt;
	w->maxAltitude = maxAlt;
	w->speed = speed;
	w->direction = direction;
	return w->handle;
}

bool AtmConditionsRemoveWindVolume(Conditions *c, int handle)
{
	int i;

	for (i = 0; i < c->windCount; i++)
	{
		if (c->winds[i].handle == handle)
		{
			c->winds[i] = c->winds[--c->windCount];
			return true;
		}
	}
	return false;
}

/* The wind of the volume that holds the altitude; none: calm. */
void AtmConditionsGetWind(Conditions *c, double *velocity, double *heading, double altitude)
{
	int i;

	*velocity = 0.0;
	*heading = 0.0;
	for (i = 0; i < c->windCount; i++)
	{
		if (altitude >= c->winds[i].minAltitude && altitude <= c->winds[i].maxAltitude)
		{
			*velocity = c->winds[i].speed;
			*heading = c->winds[i].direction;
			return;
		}
	}
}

double AtmConditionsGetVisibility(Conditions *c)
{
	return c->visibility;
}

void AtmConditionsSetVisibility(Conditions *c, double vis)
{
	c->visibility = vis;
}

void AtmConditionsSetLocation(Conditions *c, double lat, double lon)
{
	c->when.latitude = lat;
	c->when.longitude = lon;
}

void AtmConditionsSetTime(Conditions *c, int year, int month, int day, int hour, int minute, double seconds, int dst, double zone)
{
	c->when.year = year;
	c->when.month = month;
	c->when.day = day;
	c->when.hour = hour;
	c->when.minute = minute;
	c->when.seconds = seconds;
	c->when.dst = dst != 0;
	c->when.zone = zone;
}

void AtmConditionsSetTurbidity(Conditions *c, double turb)
{
	c->turbidity = turb;
}

double AtmConditionsGetTurbidity(Conditions *c)
{
	return c->turbidity;
}

void AtmConditionsSetFog(Conditions *c, double density, double r, double g, double b)
{
	c->fog = true;
	c->fogDensity = density;
	c->fogColor[0] = r;
	c->fogColor[1] = g;
	c->fogColor[2] = b;
}

void AtmConditionsClearFog(Conditions *c)
{
	c->fog = false;
}

void AtmConditionsSetLightPollution(Conditions *c, double wm2)
{
	c->lightPollution = wm2;
}

double AtmConditionsGetLightPollution(Conditions *c)
{
	return c->lightPollution;
}

void AtmConditionsSetPrecipWind(Conditions *c, double windX, double windZ)
{
	c->precipWindEast = windX;
	c->precipWindSouth = windZ;
}

void AtmConditionsGetPrecipWind(Conditions *c, double *windX, double *windZ)
{
	*windX = c->precipWindEast;
	*windZ = c->precipWindSouth;
}

/* Stand-in for the native sky API (libBlueSkies, the SDK_* calls of BlueSkies/src/SilverLining.cs): holds what is set, computes what is asked, draws nothing. */
#include <math.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "skymodel.h"

#define PI 3.14159265358979323846
#define MAX_TYPE 7		/* cloud types 0 to 6 */
#define MAX_PUFFS 1000		/* per cloud: the spacing grows past the puff size beyond this */
#define MAX_CHILDREN 100	/* per layer: the child clouds grow beyond this */

typedef struct
{
	uint64_t id, layer;	/* layer 0: a cloud of its own */
	unsigned type, puffSize;
	float dimensions[3], origin[3];
	int count;
	float *puffs;		/* count x, y, z offsets from the origin (x, z about it, y up from it) */
} Cloud;

typedef struct
{
	uint64_t id;
	unsigned type, puffSize;
	float coverage;
	int infinite;
	float dimensions[3], origin[3];
} Layer;

typedef struct
{
	int id;
	double minAltitude, maxAltitude, speed, direction;
} Wind;

typedef struct
{
	double sun[3], moon[3];
	float sunColor[3], moonColor[3], ambient[3];
	int moonDay;
	double turbidity;
} Light;

static SkyWhenWhere when = { 2000, 6, 21, 12, 0, 0.0, 0.0, 0, 0.0, 0.0, 0.0 };
static float haze[5];		/* r, g, b, depth, density */
static char lastError[256];
static uint64_t lastId;
static Cloud *clouds;
static int cloudCount;
static Layer *layers;
static int layerCount;
static Wind *winds;
static int windCount;
static Light light;
static int lightStale = 1;

static void setError(const char *format, uint64_t id)
{
	snprintf(lastError, sizeof lastError, format, (unsigned long long)id);
}

static double clamp(double x, double lo, double hi)
{
	return x < lo ? lo : (x > hi ? hi : x);
}

/* Brings the sun, moon and light up to date with the time, place and haze set. */
static void refresh(void)
{
	if (!lightStale)
	{
		return;
	}
	sky_sun_direction(&when, light.sun);
	sky_moon_direction(&when, light.moon);
	light.moonDay = sky_moon_day(when.year, when.month, when.day);
	/* Haze makes the air turbid: clear air 2.2, dense haze up to 10. */
	light.turbidity = clamp(2.2 + 8.0 * haze[4], 2.2, 10.0);
	sky_sun_color(light.sun[1], light.turbidity, light.sunColor);
	sky_moon_color(light.moon[1], light.moonDay, light.moonColor);
	sky_ambient_color(light.sun[1], light.moon[1], light.moonDay, light.ambient);
	lightStale = 0;
}

void SDK_GetLastError(char *str, int length)
{
	if (str != NULL && length > 0)
	{
		snprintf(str, length, "%s", lastError);
	}
}

int SDK_InitializeSilverLining(const char *userName, const char *licenseKey, const char *agileLicenseName,
	const char *resourcePath, int rightHanded)
{
	snprintf(lastError, sizeof lastError, "Licence refused for user '%s': this stand-in accepts no licence key.",
		userName != NULL ? userName : "");
	return 0;
}

void SDK_ShutdownSilverLining(void)
{
	int i;

	for (i = 0; i < cloudCount; i++)
	{
		free(clouds[i].puffs);
	}
	free(clouds);
	free(layers);
	free(winds);
	clouds = NULL;
	layers = NULL;
	winds = NULL;
	cloudCount = layerCount = windCount = 0;
}

/* Once a frame after the time and place: the light follows them (the voxels are lit from it when asked). */
void SDK_Update(float lightingRefreshRate)
{
	refresh();
}

uint64_t SDK_GetNewUID(void)
{
	return ++lastId;
}

unsigned SDK_GetSizeOfManagedClouds(void)
{
	unsigned n = 0;
	int i;

	for (i = 0; i < cloudCount; i++)
	{
		n += clouds[i].layer == 0;
	}
	return n;
}

unsigned SDK_GetSizeOfManagedLayers(void)
{
	return (unsigned)layerCount;
}

static int validDescriptor(unsigned type, unsigned puffSize)
{
	if (type >= MAX_TYPE)
	{
		setError("Cloud type %llu is not a known type (0 to 6).", type);
		return 0;
	}
	if (puffSize == 0)
	{
		snprintf(lastError, sizeof lastError, "Puff size 0 is refused: a cloud needs puffs of some size.");
		return 0;
	}
	return 1;
}

/* 0 to 1 from a seed, the same sequence for the same seed. */
static double nextRandom(uint64_t *seed)
{
	*seed = *seed * 6364136223846793005ULL + 1442695040888963407ULL;
	return (double)(*seed >> 11) / 9007199254740992.0;
}

/* Puffs on a grid at the puff size through the dimensions, jittered: a dome on a flat base, stratus (4) and cirrus (5) fill their box. */
static void makePuffs(Cloud *c)
{
	double spacing = c->puffSize;
	int n[3], i, j, k, count;
	uint64_t seed = c->id;

	for (;;)
	{
		for (i = 0; i < 3; i++)
		{
			n[i] = (int)(fabs(c->dimensions[i]) / spacing);
			n[i] = n[i] < 1 ? 1 : n[i];
		}
		if ((double)n[0] * n[1] * n[2] <= MAX_PUFFS)
		{
			break;
		}
		spacing *= 1.25;
	}
	c->puffs = malloc(sizeof(float) * 3 * n[0] * n[1] * n[2]);
	count = 0;
	for (i = 0; i < n[0]; i++)
	{
		for (j = 0; j < n[1]; j++)
		{
			for (k = 0; k < n[2]; k++)
			{
				double u = (i + 0.5) / n[0] * 2.0 - 1.0, v = (j + 0.5) / n[1], w = (k + 0.5) / n[2] * 2.0 - 1.0;
				float *p;

				if (c->type != 4 && c->type != 5 && u * u + v * v + w * w > 1.0)
				{
					continue;
				}
				p = c->puffs + 3 * count++;
				p[0] = (float)((u + (nextRandom(&seed) - 0.5) / n[0]) * c->dimensions[0] / 2.0);
				p[1] = (float)((v + (nextRandom(&seed) - 0.5) / n[1] / 2.0) * c->dimensions[1]);
				p[2] = (float)((w + (nextRandom(&seed) - 0.5) / n[2]) * c->dimensions[2] / 2.0);
			}
		}
	}
	c->count = count;
}

static Cloud *newCloud(uint64_t layer, unsigned type, unsigned puffSize, const float dimensions[3], const float origin[3])
{
	Cloud *c;

	clouds = realloc(clouds, sizeof(Cloud) * (cloudCount + 1));
	c = clouds + cloudCount++;
	c->id = ++lastId;
	c->layer = layer;
	c->type = type;
	c->puffSize = puffSize;
	memcpy(c->dimensions, dimensions, sizeof c->dimensions);
	memcpy(c->origin, origin, sizeof c->origin);
	makePuffs(c);
	return c;
}

uint64_t SDK_AddCloud(unsigned type, unsigned puffSize, float dimensX, float dimensY, float dimensZ,
	float originX, float originY, float originZ)
{
	float dimensions[3] = { dimensX, dimensY, dimensZ }, origin[3] = { originX, originY, originZ };

	if (!validDescriptor(type, puffSize))
	{
		return 0;
	}
	return newCloud(0, type, puffSize, dimensions, origin)->id;
}

/* Child clouds as wide as about twice the layer's thickness, enough of them to cover its coverage of the area. */
uint64_t SDK_AddCloudLayer(unsigned type, unsigned puffSize, float coverage, int infinite,
	float dimensX, float dimensY, float dimensZ, float originX, float originY, float originZ)
{
	Layer *l;
	double area = fabs(dimensX * dimensZ), width, cover = clamp(coverage, 0.0, 1.0);
	int n, i;
	uint64_t seed;

	if (!validDescriptor(type, puffSize))
	{
		return 0;
	}
	layers = realloc(layers, sizeof(Layer) * (layerCount + 1));
	l = layers + layerCount++;
	l->id = ++lastId;
	l->type = type;
	l->puffSize = puffSize;
	l->coverage = coverage;
	l->infinite = infinite;
	l->dimensions[0] = dimensX;
	l->dimensions[1] = dimensY;
	l->dimensions[2] = dimensZ;
	l->origin[0] = originX;
	l->origin[1] = originY;
	l->origin[2] = originZ;

	width = fmax(2.0 * fabs(dimensY), 4.0 * puffSize);
	width = fmax(width, sqrt(cover * area / MAX_CHILDREN));
	width = fmax(fmin(width, fmin(fabs(dimensX), fabs(dimensZ))), puffSize);
	n = (int)floor(cover * area / (width * width) + 0.5);
	seed = l->id;
	for (i = 0; i < n && i < MAX_CHILDREN; i++)
	{
		float dimensions[3] = { (float)width, dimensY, (float)width }, origin[3] = { originX, originY, originZ };

		origin[0] += (float)((nextRandom(&seed) - 0.5) * fmax(fabs(dimensX) - width, 0.0));
		origin[2] += (float)((nextRandom(&seed) - 0.5) * fmax(fabs(dimensZ) - width, 0.0));
		newCloud(l->id, type, puffSize, dimensions, origin);
	}
	return l->id;
}

static Cloud *findCloud(uint64_t id)
{
	int i;

	for (i = 0; i < cloudCount; i++)
	{
		if (clouds[i].id == id)
		{
			return clouds + i;
		}
	}
	setError("No cloud with id %llu.", id);
	return NULL;
}

static Layer *findLayer(uint64_t id)
{
	int i;

	for (i = 0; i < layerCount; i++)
	{
		if (layers[i].id == id)
		{
			return layers + i;
		}
	}
	setError("No cloud layer with id %llu.", id);
	return NULL;
}

static void dropCloud(Cloud *c)
{
	free(c->puffs);
	memmove(c, c + 1, sizeof(Cloud) * (clouds + --cloudCount - c));
}

int SDK_RemoveCloud(uint64_t id)
{
	Cloud *c = findCloud(id);

	if (c == NULL)
	{
		return 0;
	}
	dropCloud(c);
	return 1;
}

int SDK_RemoveCloudLayer(uint64_t id)
{
	Layer *l = findLayer(id);
	int i;

	if (l == NULL)
	{
		return 0;
	}
	for (i = cloudCount - 1; i >= 0; i--)
	{
		if (clouds[i].layer == id)
		{
			dropCloud(clouds + i);
		}
	}
	memmove(l, l + 1, sizeof(Layer) * (layers + --layerCount - l));
	return 1;
}

unsigned SDK_GetLayerCloudsCount(uint64_t id)
{
	unsigned n = 0;
	int i;

	for (i = 0; i < cloudCount; i++)
	{
		n += clouds[i].layer == id;
	}
	return id != 0 ? n : 0;
}

/* 32-bit ids, as SilverLining.getChildClouds reads them. */
int SDK_GetLayerCloudIDs(uint64_t id, int32_t **buffer, int *bufferSize)
{
	int i, n = 0;

	*buffer = NULL;
	*bufferSize = 0;
	if (findLayer(id) == NULL)
	{
		return 0;
	}
	*buffer = malloc(sizeof(int32_t) * (SDK_GetLayerCloudsCount(id) + 1));
	for (i = 0; i < cloudCount; i++)
	{
		if (clouds[i].layer == id)
		{
			(*buffer)[n++] = (int32_t)clouds[i].id;
		}
	}
	*bufferSize = n;
	return 1;
}

/* World positions of the puffs, 3 floats each. */
int SDK_GetCloudSpatialPoints(uint64_t id, float **buffer, int *bufferSize)
{
	Cloud *c = findCloud(id);
	int i, j;

	*buffer = NULL;
	*bufferSize = 0;
	if (c == NULL)
	{
		return 0;
	}
	*buffer = malloc(sizeof(float) * 3 * c->count);
	for (i = 0; i < c->count; i++)
	{
		for (j = 0; j < 3; j++)
		{
			(*buffer)[3 * i + j] = c->puffs[3 * i + j] + c->origin[j];
		}
	}
	*bufferSize = 3 * c->count;
	return 1;
}

/* One voxel per puff: x, y, z from the origin, r, g, b, a. The sun (or the moon while the sun is down) lights the side facing it
   and the top; the ambient light fills the rest; the core is denser than the edge. */
int SDK_GetCloudVoxelData(uint64_t id, float **buffer, int *bufferSize)
{
	Cloud *c = findCloud(id);
	const double *toLight;
	const float *lightColor;
	int i, j;

	*buffer = NULL;
	*bufferSize = 0;
	if (c == NULL)
	{
		return 0;
	}
	refresh();
	toLight = light.sun[1] > 0 ? light.sun : light.moon;
	lightColor = light.sun[1] > 0 ? light.sunColor : light.moonColor;
	*buffer = malloc(sizeof(float) * 7 * c->count);
	for (i = 0; i < c->count; i++)
	{
		const float *p = c->puffs + 3 * i;
		float *v = *buffer + 7 * i;
		double n[3], r = 0, facing = 0, height;

		for (j = 0; j < 3; j++)
		{
			n[j] = c->dimensions[j] != 0 ? p[j] / (j == 1 ? c->dimensions[j] : c->dimensions[j] / 2.0) : 0.0;
			r += n[j] * n[j];
		}
		r = sqrt(r);
		for (j = 0; j < 3; j++)
		{
			facing += r > 0 ? n[j] / r * toLight[j] : 0.0;
		}
		height = clamp(n[1], 0.0, 1.0);
		for (j = 0; j < 3; j++)
		{
			v[j] = p[j];
			v[3 + j] = (float)clamp(light.ambient[j] + lightColor[j] * 0.25 * (1.0 + facing) * (0.5 + 0.5 * height), 0.0, 1.0);
		}
		v[6] = (float)(1.0 - 0.5 * clamp(r, 0.0, 1.0));
	}
	*bufferSize = 7 * c->count;
	return 1;
}

int SDK_GetCloudDescriptor(uint64_t id, unsigned *type, unsigned *puffSize, float *dimensX, float *dimensY, float *dimensZ,
	float *originX, float *originY, float *originZ)
{
	static const Cloud none;
	const Cloud *c = findCloud(id);

	if (c == NULL)
	{
		c = &none;
	}
	*type = c->type;
	*puffSize = c->puffSize;
	*dimensX = c->dimensions[0];
	*dimensY = c->dimensions[1];
	*dimensZ = c->dimensions[2];
	*originX = c->origin[0];
	*originY = c->origin[1];
	*originZ = c->origin[2];
	return c != &none;
}

int SDK_GetCloudLayerDescriptor(uint64_t id, unsigned *type, unsigned *puffSize, float *coverage, int *infinite,
	float *dimensX, float *dimensY, float *dimensZ, float *originX, float *originY, float *originZ)
{
	static const Layer none;
	const Layer *l = findLayer(id);

	if (l == NULL)
	{
		l = &none;
	}
	*type = l->type;
	*puffSize = l->puffSize;
	*coverage = l->coverage;
	*infinite = l->infinite;
	*dimensX = l->dimensions[0];
	*dimensY = l->dimensions[1];
	*dimensZ = l->dimensions[2];
	*originX = l->origin[0];
	*originY = l->origin[1];
	*originZ = l->origin[2];
	return l != &none;
}

static int giveDirection(const double *d, float *x, float *y, float *z)
{
	*x = (float)d[0];
	*y = (float)d[1];
	*z = (float)d[2];
	return 1;
}

static int giveColor(const float *rgb, float *r, float *g, float *b)
{
	*r = rgb[0];
	*g = rgb[1];
	*b = rgb[2];
	return 1;
}

int SDK_GetSunDirection(float *x, float *y, float *z)
{
	refresh();
	return giveDirection(light.sun, x, y, z);
}

int SDK_GetMoonDirection(float *x, float *y, float *z)
{
	refresh();
	return giveDirection(light.moon, x, y, z);
}

int SDK_GetMoonDay(int year, int month, int day)
{
	if (month < 1 || month > 12 || day < 1 || day > 31)
	{
		snprintf(lastError, sizeof lastError, "No moon day for the date %d-%d-%d.", year, month, day);
		return -1;
	}
	return sky_moon_day(year, month, day);
}

int SDK_GetSunColor(float *r, float *g, float *b)
{
	refresh();
	return giveColor(light.sunColor, r, g, b);
}

int SDK_GetMoonColor(float *r, float *g, float *b)
{
	refresh();
	return giveColor(light.moonColor, r, g, b);
}

int SDK_GetAmbientColor(float *r, float *g, float *b)
{
	refresh();
	return giveColor(light.ambient, r, g, b);
}

int SDK_GetHorizonColor(float yaw, float pitch, float *r, float *g, float *b)
{
	float rgb[3];

	refresh();
	sky_horizon_color(light.sun, light.moon[1], yaw, pitch, rgb);
	return giveColor(rgb, r, g, b);
}

void SDK_SetTime(int year, int month, int day, int hour, int minute, double seconds, double zone, int daylightSavings)
{
	when.year = year;
	when.month = month;
	when.day = day;
	when.hour = hour;
	when.minute = minute;
	when.seconds = seconds;
	when.zone = zone;
	when.dst = daylightSavings != 0;
	lightStale = 1;
}

int SDK_AddWind(double minAltitude, double maxAltitude, double windSpeed, double degreesFromNorth)
{
	Wind *w;

	winds = realloc(winds, sizeof(Wind) * (windCount + 1));
	w = winds + windCount++;
	w->id = (int)++lastId;
	w->minAltitude = minAltitude;
	w->maxAltitude = maxAltitude;
	w->speed = windSpeed;
	w->direction = degreesFromNorth;
	return w->id;
}

int SDK_RemoveWind(int windId)
{
	int i;

	for (i = 0; i < windCount; i++)
	{
		if (winds[i].id == windId)
		{
			memmove(winds + i, winds + i + 1, sizeof(Wind) * (--windCount - i));
			return 1;
		}
	}
	setError("No wind with id %llu.", (uint64_t)windId);
	return 0;
}

void SDK_RemoveAllWind(void)
{
	windCount = 0;
}

void SDK_SetPosition(double lat, double lon, double alt)
{
	when.latitude = lat;
	when.longitude = lon;
	when.altitude = alt;
	lightStale = 1;
}

int SDK_SetHaze(float r, float g, float b, float depth, float density)
{
	haze[0] = r;
	haze[1] = g;
	haze[2] = b;
	haze[3] = depth;
	haze[4] = density;
	lightStale = 1;
	return 1;
}

/* Perez coefficients A to E of the clear sky for a turbidity (Preetham, Shirley and Smits 1999): luminance Y, chromaticities x and y. */
static void perez(char channel, double t, double c[5])
{
	static const double k[3][5][2] = {
		{ { 0.1787, -1.4630 }, { -0.3554, 0.4275 }, { -0.0227, 5.3251 }, { 0.1206, -2.5771 }, { -0.0670, 0.3703 } },
		{ { -0.0193, -0.2592 }, { -0.0665, 0.0008 }, { -0.0004, 0.2125 }, { -0.0641, -0.8989 }, { -0.0033, 0.0452 } },
		{ { -0.0167, -0.2608 }, { -0.0950, 0.0092 }, { -0.0079, 0.2102 }, { -0.0441, -1.6537 }, { -0.0109, 0.0529 } }
	};
	int row = channel == 'Y' ? 0 : (channel == 'x' ? 1 : 2), i;

	for (i = 0; i < 5; i++)
	{
		c[i] = k[row][i][0] * t + k[row][i][1];
	}
}

/* The Perez distribution at the zenith, where the angle to the sun is the sun's zenith angle. */
static double perezAtZenith(const double c[5], double sunZenith)
{
	return (1.0 + c[0] * exp(c[1])) * (1.0 + c[2] * exp(c[3] * sunZenith) + c[4] * cos(sunZenith) * cos(sunZenith));
}

/* Zenith chromaticity x, y and luminance Y (kcd/m2) for a turbidity and sun zenith angle (Preetham et al.). */
static void zenith(double t, double s, double xyY[3])
{
	double s2 = s * s, s3 = s2 * s, chi = (4.0 / 9.0 - t / 120.0) * (PI - 2.0 * s);

	xyY[0] = t * t * (0.00166 * s3 - 0.00375 * s2 + 0.00209 * s)
		+ t * (-0.02903 * s3 + 0.06377 * s2 - 0.03202 * s + 0.00394)
		+ (0.11693 * s3 - 0.21196 * s2 + 0.06052 * s + 0.25886);
	xyY[1] = t * t * (0.00275 * s3 - 0.00610 * s2 + 0.00317 * s)
		+ t * (-0.04214 * s3 + 0.08970 * s2 - 0.04153 * s + 0.00516)
		+ (0.15346 * s3 - 0.26756 * s2 + 0.06670 * s + 0.26688);
	xyY[2] = (4.0453 * t - 4.9710) * tan(chi) - 0.2155 * t + 2.4192;
}

/* The named uniforms: 4 floats (16 for a matrix, column by column); 0 for a name not known. */
static int uniform(const char *name, float v[16])
{
	static const float xyzToRgb[16] = {
		3.240479f, -1.53715f, -0.498535f, 0, -0.969256f, 1.875992f, 0.041556f, 0, 0.055648f, -0.204043f, 1.057311f, 0, 0, 0, 0, 1
	};
	double t, s, c[5], z[3], day, cover = 0, adaptation;
	int i;

	if (strcmp(name, "XYZtoRGB") == 0)
	{
		memcpy(v, xyzToRgb, sizeof xyzToRgb);
		return 16;
	}
	refresh();
	t = light.turbidity;
	s = acos(clamp(light.sun[1], 0.0, 1.0));
	zenith(t, s, z);
	day = clamp((light.sun[1] + 0.1) / 0.2, 0.0, 1.0);
	for (i = 0; i < layerCount; i++)
	{
		cover = fmax(cover, clamp(layers[i].coverage, 0.0, 1.0));
	}
	memset(v, 0, sizeof(float) * 4);
	if (strcmp(name, "sunPos") == 0)
	{
		for (i = 0; i < 3; i++)
		{
			v[i] = (float)light.sun[i];
		}
	}
	else if (name[0] != 0 && strchr("xyY", name[0]) != NULL && (strcmp(name + 1, "PerezABC") == 0 || strcmp(name + 1, "PerezDE") == 0))
	{
		int first = name[6] == 'A' ? 0 : 3;

		perez(name[0], t, c);
		for (i = first; i < 5 && i < first + 3; i++)
		{
			v[i - first] = (float)c[i];
		}
	}
	else if (strcmp(name, "sunPerez") == 0)
	{
		for (i = 0; i < 3; i++)
		{
			perez("xyY"[i], t, c);
			v[i] = (float)perezAtZenith(c, s);
		}
	}
	else if (strcmp(name, "zenithPerez") == 0)
	{
		for (i = 0; i < 3; i++)
		{
			v[i] = (float)z[i];
		}
	}
	else if (strcmp(name, "luminanceScales") == 0)
	{
		/* The day sky fades out through twilight; the moon's light by night; the zenith luminance. */
		v[0] = (float)day;
		v[1] = fmaxf(light.moonColor[0], fmaxf(light.moonColor[1], light.moonColor[2]));
		v[2] = (float)(z[2] * day);
	}
	else if (strcmp(name, "kAndLdmax") == 0)
	{
		/* Ward's scale factor from the adaptation luminance (cd/m2) to a 100 cd/m2 display. */
		adaptation = z[2] * 1000.0 * day + 0.01;
		v[0] = (float)(pow((1.219 + pow(50.0, 0.4)) / (1.219 + pow(adaptation, 0.4)), 2.5) / 100.0);
		v[1] = 100.0f;
		v[2] = (float)adaptation;
	}
	else if (strcmp(name, "overcast") == 0)
	{
		v[0] = (float)cover;
	}
	else if (strcmp(name, "fog") == 0)
	{
		memcpy(v, haze, sizeof(float) * 3);
		v[3] = haze[4];
	}
	else if (strcmp(name, "HosekRadiances") == 0)
	{
		/* Zenith X, Y, Z over the distribution at the zenith, so that radiance = distribution x this. */
		perez('Y', t, c);
		v[0] = (float)(z[0] / z[1] * z[2] / perezAtZenith(c, s));
		v[1] = (float)(z[2] / perezAtZenith(c, s));
		v[2] = (float)((1.0 - z[0] - z[1]) / z[1] * z[2] / perezAtZenith(c, s));
	}
	else if (name[0] != 0 && strchr("XYZ", name[0]) != NULL && strncmp(name + 1, "Hosek", 5) == 0
		&& (strcmp(name + 6, "ABC") == 0 || strcmp(name + 6, "DEF") == 0 || strcmp(name + 6, "GHI") == 0))
	{
		/* The Hosek form reduced to the Perez luminance distribution, one shape for X, Y and Z:
		   A, B as Perez; C 1; D, E, F Perez C, D, E; G, H, I 0 (no circumsolar or zenith extra). */
		perez('Y', t, c);
		if (name[6] == 'A')
		{
			v[0] = (float)c[0];
			v[1] = (float)c[1];
			v[2] = 1.0f;
		}
		else if (name[6] == 'D')
		{
			v[0] = (float)c[2];
			v[1] = (float)c[3];
			v[2] = (float)c[4];
		}
	}
	else
	{
		return 0;
	}
	return 4;
}

/* Hands back the first n floats of a uniform in a malloc'ed buffer; a matrix only to the matrix call. */
static int giveUniform(const char *name, float **value, int n)
{
	float v[16];
	int size = name != NULL ? uniform(name, v) : 0;

	*value = NULL;
	if (size == 0 || (size == 16) != (n == 16))
	{
		snprintf(lastError, sizeof lastError, "No uniform '%s' of %d floats.", name != NULL ? name : "", n);
		return 0;
	}
	*value = malloc(sizeof(float) * n);
	memcpy(*value, v, sizeof(float) * n);
	return 1;
}

int SDK_GetUniformFloat(const char *name, float **value)
{
	return giveUniform(name, value, 1);
}

int SDK_GetUniformVector3(const char *name, float **value)
{
	return giveUniform(name, value, 3);
}

int SDK_GetUniformVector4(const char *name, float **value)
{
	return giveUniform(name, value, 4);
}

int SDK_GetUniformMatrix4x4(const char *name, float **value)
{
	return giveUniform(name, value, 16);
}

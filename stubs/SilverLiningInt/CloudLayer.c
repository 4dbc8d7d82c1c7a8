/* Stand-in: the native sky renderer's cloud layers and lightning listeners that SilverLiningCLR calls; it draws nothing. */
#include <stdlib.h>
#include <math.h>
#include "SilverLiningInt.h"

#define CUMULONIMBUS_CAPPILATUS 6
#define PRECIPITATION_NONE 0

/* Per cloud type (CloudLayerCLR.CloudTypes): cloud size, default base altitude and thickness, whether it casts shadow maps. */
static const struct
{
	double cellSize, altitude, thickness;
	bool shadowMaps;
} types[] =
{
	{ 500, 6000, 500, false },		/* cirrocumulus */
	{ 5000, 8000, 500, false },		/* cirrus fibratus */
	{ 5000, 1000, 500, false },		/* stratus */
	{ 500, 1500, 1000, true },		/* cumulus mediocris */
	{ 1000, 1500, 2000, true },		/* cumulus congestus */
	{ 1000, 1500, 2000, true },		/* cumulus congestus, high resolution */
	{ 5000, 1000, 8000, true },		/* cumulonimbus */
	{ 2000, 1500, 1000, false },	/* stratocumulus */
	{ 2000, 1500, 1000, true },		/* stratocumulus of particles */
	{ 1500, 1500, 4000, true },		/* towering cumulus */
	{ 5000, 0, 300, false }			/* sandstorm */
};

#define TYPE_COUNT (int)(sizeof(types) / sizeof(types[0]))

static double random01(unsigned *seed)
{
	*seed = *seed * 1103515245u + 12345u;
	return ((*seed >> 8) & 0xffffff) / 16777216.0;
}

CloudLayer *CreateCloudLayer(int layerType, Atmosphere *atm)
{
	CloudLayer *lay = calloc(1, sizeof(CloudLayer));
	int t = layerType >= 0 && layerType < TYPE_COUNT ? layerType : 0;

	lay->atm = atm;
	lay->type = layerType;
	lay->enabled = true;
	lay->width = 20000;
	lay->length = 20000;
	lay->altitude = types[t].altitude;
	lay->thickness = types[t].thickness;
	lay->cellSize = types[t].cellSize;
	lay->density = 0.5;
	lay->alpha = 1.0;
	lay->seed = 7919u * (unsigned)(atm->createdCount + 1);
	atm->created = realloc(atm->created, (atm->createdCount + 1) * sizeof(CloudLayer *));
	atm->created[atm->createdCount++] = lay;
	return lay;
}

void layer_free(CloudLayer *lay)
{
	free(lay->tops);
	free(lay);
}

void layer_drift(CloudLayer *lay, double seconds)
{
	lay->driftEast += lay->windEast * seconds;
	lay->driftSouth += lay->windSouth * seconds;
}

/* The west and north edges of the layer's area, where the wind has carried it. */
static double layer_west(const CloudLayer *lay)
{
	return lay->east + lay->driftEast - lay->width / 2;
}

static double layer_north(const CloudLayer *lay)
{
	return lay->south + lay->driftSouth - lay->length / 2;
}

/* The cell under east, south, or -1 outside the layer's area (an infinite or wrapping layer repeats it). */
static int cell_at(const CloudLayer *lay, double east, double south)
{
	double de = east - layer_west(lay), ds = south - layer_north(lay);
	int c, r;

	if (lay->tops == NULL)
	{
		return -1;
	}
	if (lay->infinite || lay->wrapping)
	{
		de -= floor(de / lay->width) * lay->width;
		ds -= floor(ds / lay->length) * lay->length;
	}
	if (de < 0 || de >= lay->width || ds < 0 || ds >= lay->length)
	{
		return -1;
	}
	c = (int)(de / lay->cellSize);
	r = (int)(ds / lay->cellSize);
	return (r < lay->rows ? r : lay->rows - 1) * lay->columns + (c < lay->columns ? c : lay->columns - 1);
}

bool layer_cloud_at(const CloudLayer *lay, double east, double south, double altitude)
{
	int cell = cell_at(lay, east, south);

	return cell >= 0 && lay->tops[cell] > 0 && altitude >= lay->altitude && altitude <= lay->tops[cell];
}

/* Fills the share of the area's cells that the density asks for with clouds of random heights. */
void SeedCloudLayer(CloudLayer *lay, Atmosphere *atm)
{
	int n, i, filled, *order;

	(void)atm;
	lay->columns = (int)ceil(lay->width / lay->cellSize);
	lay->rows = (int)ceil(lay->length / lay->cellSize);
	n = lay->columns * lay->rows;
	free(lay->tops);
	lay->tops = calloc(n, sizeof(double));
	order = malloc(n * sizeof(int));
	for (i = 0; i < n; i++)
	{
		order[i] = i;
	}
	filled = (int)lround(fmin(1.0, fmax(0.0, lay->density)) * n);
	for (i = 0; i < filled; i++)
	{
		int j = i + (int)(random01(&lay->seed) * (n - i)), k = order[j];

		order[j] = order[i];
		lay->tops[k] = lay->altitude + lay->thickness * (0.6 + 0.4 * random01(&lay->seed));
	}
	free(order);
	lay->driftEast = 0;
	lay->driftSouth = 0;
}

bool IsInsideCloud(CloudLayer *lay, double x, double y, double z)
{
	double p[3] = { x, y, z }, e, s, a;

	atm_world_to_local(lay->atm, p, &e, &s, &a);
	return layer_cloud_at(lay, e, s, a);
}

void CloudLayerSetPrecipitation(CloudLayer *lay, int type, double intensity, double nearClip, double farClip)
{
	lay->precipitation = type;
	lay->intensity = intensity;
	lay->nearClip = nearClip;
	lay->farClip = farClip;
}

/* Precipitation falls below the base of the layer's clouds. */
bool CloudLayerHasPrecipitation(CloudLayer *lay, double x, double y, double z)
{
	double p[3] = { x, y, z }, e, s, a;

	if (lay->precipitation == PRECIPITATION_NONE || lay->intensity <= 0)
	{
		return false;
	}
	atm_world_to_local(lay->atm, p, &e, &s, &a);
	return a < lay->altitude && layer_cloud_at(lay, e, s, lay->altitude);
}

bool CloudLayerSupportsShadowMaps(CloudLayer *lay)
{
	return lay->type >= 0 && lay->type < TYPE_COUNT && types[lay->type].shadowMaps;
}

void CloudLayerGenerateShadowMaps(CloudLayer *lay, bool gen)
{
	lay->shadowMaps = gen && CloudLayerSupportsShadowMaps(lay);
}

/* Fills m (4x4, column-major) with the world to shadow map texture matrix: a point is carried toward the sun to the layer's base,
   u and v run across the layer's width and length, w up through its thickness. */
bool CloudLayerBindShadowMap(CloudLayer *lay, int stage, double *m)
{
	Atmosphere *atm = lay->atm;
	double o[3], e[3], s[3], u[3], k = atm->unitScale;
	double se = 0, ss = 0, west = layer_west(lay), north = layer_north(lay);
	int i;

	if (!lay->shadowMaps || stage < 0)
	{
		return false;
	}
	if (atm->sunDir[1] > 0.01)
	{
		se = atm->sunDir[0] / atm->sunDir[1];
		ss = -atm->sunDir[2] / atm->sunDir[1];
	}
	atm_local_to_world(atm, 0, 0, 0, o);
	atm_local_to_world(atm, 1, 0, 0, e);
	atm_local_to_world(atm, 0, 1, 0, s);
	atm_local_to_world(atm, 0, 0, 1, u);
	for (i = 0; i < 3; i++)
	{
		/* local axes as unit world vectors, scaled to metres per world unit */
		double ei = (e[i] - o[i]) * k * k, si = (s[i] - o[i]) * k * k, ui = (u[i] - o[i]) * k * k;

		m[i * 4] = (ei - se * ui) / lay->width;
		m[i * 4 + 1] = (si - ss * ui) / lay->length;
		m[i * 4 + 2] = ui / lay->thickness;
		m[i * 4 + 3] = 0;
	}
	m[12] = (se * lay->altitude - west) / lay->width;
	m[13] = (ss * lay->altitude - north) / lay->length;
	m[14] = -lay->altitude / lay->thickness;
	m[15] = 1;
	return true;
}

bool CloudLayerForceLightning(CloudLayer *lay)
{
	int n = lay->columns * lay->rows, start, i;

	if (lay->type != CUMULONIMBUS_CAPPILATUS || lay->tops == NULL)
	{
		return false;
	}
	start = (int)(random01(&lay->seed) * n);
	for (i = 0; i < n; i++)
	{
		int cell = (start + i) % n;

		if (lay->tops[cell] > 0)
		{
			double east = layer_west(lay) + (cell % lay->columns + 0.5) * lay->cellSize;
			double south = layer_north(lay) + (cell / lay->columns + 0.5) * lay->cellSize;
			double p[3];

			if (lay->listener != NULL)
			{
				atm_local_to_world(lay->atm, east, south, lay->altitude, p);
				lay->listener->pending = 1;
				lay->listener->x = p[0];
				lay->listener->y = p[1];
				lay->listener->z = p[2];
			}
			return true;
		}
	}
	return false;
}

LightningListener *CreateLightningListener(void)
{
	return calloc(1, sizeof(LightningListener));
}

void DeleteLightningListener(LightningListener *listener)
{
	free(listener);
}

void AddLightningListener(CloudLayer *lay, LightningListener *listener)
{
	lay->listener = listener;
}

/* Reports a strike once. */
bool PollLightning(LightningListener *listener, double *x, double *y, double *z)
{
	if (!listener->pending)
	{
		return false;
	}
	listener->pending = 0;
	*x = listener->x;
	*y = listener->y;
	*z = listener->z;
	return true;
}

void CloudLayerSetEnabled(CloudLayer *lay, bool enabled)
{
	lay->enabled = enabled;
}

bool CloudLayerGetEnabled(CloudLayer *lay)
{
	return lay->enabled;
}

void CloudLayerSetBaseWidth(CloudLayer *lay, double meters)
{
	lay->width = meters;
}

double CloudLayerGetBaseWidth(CloudLayer *lay)
{
	return lay->width;
}

void CloudLayerSetBaseLength(CloudLayer *lay, double meters)
{
	lay->length = meters;
}

double CloudLayerGetBaseLength(CloudLayer *lay)
{
	return lay->length;
}

void CloudLayerSetBaseAltitude(CloudLayer *lay, double meters)
{
	lay->altitude = meters;
}

double CloudLayerGetBaseAltitude(CloudLayer *lay)
{
	return lay->altitude;
}

void CloudLayerSetThickness(CloudLayer *lay, double meters)
{
	lay->thickness = meters;
}

double CloudLayerGetThickness(CloudLayer *lay)
{
	return lay->thickness;
}

void CloudLayerSetDensity(CloudLayer *lay, double coverage)
{
	lay->density = coverage;
}

double CloudLayerGetDensity(CloudLayer *lay)
{
	return lay->density;
}

void SetCloudLayerPosition(CloudLayer *lay, double east, double south)
{
	lay->east = east;
	lay->south = south;
}

void GetCloudLayerPosition(CloudLayer *lay, double *east, double *south)
{
	*east = lay->east;
	*south = lay->south;
}

void CloudLayerSetIsInfinite(CloudLayer *lay, bool infinite)
{
	lay->infinite = infinite;
}

bool CloudLayerGetIsInfinite(CloudLayer *lay)
{
	return lay->infinite;
}

void SetCloudLayerWind(CloudLayer *lay, double east, double south)
{
	lay->windEast = east;
	lay->windSouth = south;
}

void GetCloudLayerWind(CloudLayer *lay, double *east, double *south)
{
	*east = lay->windEast;
	*south = lay->windSouth;
}

void CloudLayerSetWrapping(CloudLayer *lay, bool enabled)
{
	lay->wrapping = enabled;
}

bool CloudLayerGetWrapping(CloudLayer *lay)
{
	return lay->wrapping;
}

void CloudLayerSetFadeToEdges(CloudLayer *lay, bool enabled)
{
	lay->fadeToEdges = enabled;
}

bool CloudLayerGetFadeToEdges(CloudLayer *lay)
{
	return lay->fadeToEdges;
}

void CloudLayerSetAlpha(CloudLayer *lay, double alpha)
{
	lay->alpha = alpha;
}

double CloudLayerGetAlpha(CloudLayer *lay)
{
	return lay->alpha;
}

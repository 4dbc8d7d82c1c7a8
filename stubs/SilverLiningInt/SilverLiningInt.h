/* Stand-in: state of the native sky renderer that SilverLiningCLR loads as SilverLiningInt.dll; it draws nothing. */
#ifndef SILVERLININGINT_H
#define SILVERLININGINT_H

#include <stdbool.h>
#include "skymodel.h"

#define MAX_WINDS 32
#define MAX_LAYERS 32

typedef struct
{
	int pending;
	double x, y, z;
} LightningListener;

typedef struct Atmosphere Atmosphere;

typedef struct
{
	Atmosphere *atm;
	int type;
	bool enabled, infinite, wrapping, fadeToEdges, shadowMaps;
	double width, length, altitude, thickness, density, alpha;
	double east, south, windEast, windSouth;
	double driftEast, driftSouth;	/* how far the wind has carried the clouds */
	int precipitation;
	double intensity, nearClip, farClip;
	double cellSize;		/* one cloud per cell of the layer's area */
	double *tops;			/* altitude of each cell's cloud top, 0: no cloud */
	int columns, rows;
	unsigned seed;
	LightningListener *listener;
} CloudLayer;

typedef struct
{
	int handle;
	double minAltitude, maxAltitude, speed, direction;
} WindVolume;

typedef struct
{
	Atmosphere *atm;
	SkyWhenWhere when;
	double visibility, turbidity, lightPollution;
	bool fog;
	double fogDensity, fogColor[3];
	double precipWindEast, precipWindSouth;
	WindVolume winds[MAX_WINDS];
	int windCount, nextWind;
	CloudLayer *layers[MAX_LAYERS];
	int layerHandles[MAX_LAYERS];
	int layerCount, nextLayer;
} Conditions;

struct Atmosphere
{
	char *company, *licence;
	Conditions conditions;
	int renderer;
	bool rightHanded, deviceLost;
	double sunDir[3], moonDir[3];		/* horizon frame: x east, y up, z north */
	double sunRa, sunDec, moonRa, moonDec;
	int moonDay;
	float sunColor[3], moonColor[3], ambientColor[3];
	double hazeColor[3], hazeDepth, hazeDensity;
	double gamma, unitScale;
	bool infraRed, farCullingDisabled, lensFlare, hdr;
	double up[3], right[3];
	float nearDepth, farDepth;
	double camera[16], projection[16];
	long frames;
	double firstFrame, lastFrame;
	CloudLayer **created;
	int createdCount;
};

/* Observer position in world units, from the camera matrix. */
void atm_observer(const Atmosphere *atm, double p[3]);
/* World point to east, south and altitude (metres) along the up and right vectors. */
void atm_world_to_local(const Atmosphere *atm, const double p[3], double *east, double *south, double *altitude);
void atm_local_to_world(const Atmosphere *atm, double east, double south, double altitude, double p[3]);
/* Whether a layer holds a cloud at east, south and altitude (metres). */
bool layer_cloud_at(const CloudLayer *lay, double east, double south, double altitude);
void layer_drift(CloudLayer *lay, double seconds);
void layer_free(CloudLayer *lay);

#endif

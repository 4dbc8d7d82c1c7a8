/*
 * Reads and writes a binary voxel file: a header string, a global puff size, a voxel count, then
 * fixed 28-byte records. Import checks each chunk in file order on one reader and stops at the
 * first mismatch. Export counts the entries with a non-negative texture index, writes the chunks
 * and adds up the byte counts each writer returns. It succeeds only when that sum equals the file
 * length on disk.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class VoxelFileParser {


	// File format (strings carry a 1 byte length prefix):
	// Header Chunk:
	//	0		- Length prefix
	//	1-7 	- SLCloud
	//	Total: 8 bytes
	//
	// PuffSize Chunk:
	//	0		- Length prefix
	//	1-8		- PuffSize
	//	9-16	- Global Puff Size
	//	Total: 17 bytes
	//
	// Voxel Chunk:
	//	0		- Length prefix
	//	1-6 	- Voxels
	//	7-14	- Num Voxels
	//
	//	TotalChunkSize:  15 bytes
	//
	// Voxels:
	//	0-3		- Pos X
	//	4-7		- Pos Y
	//	8-11	- Pos Z
	//	12-15	- Scale X
	//	16-19	- Scale Y
	//	20-23	- Scale Z
	//	24-27	- Texture Index
	//
	//	Total Chunk Size: 28 bytes
	//
    private const string _HEADER_ID = "SLCloud";
    private const string _PUFF_SIZE_ID = "PuffSize";
    private const string _VOXEL_ID = "Voxels";

    // Right now just have 1 texture per voxel, layer the overlay on top

	public VoxelFileParser() {
	}

	~VoxelFileParser() {
	}

	/// <summary>
	/// All out values are set to null or zero first, so any failed import hands back empty results
	/// rather than partial lists.
	/// </summary>
	public bool importFromFile(string filePath, out IList<Vector3> voxelPositions,
    						   out IList<Vector3> voxelScales, out IList<int> textureAtlasIndices, out long globalPuffSize) {
		bool success = false;

		voxelPositions = null;
		voxelScales = null;
		textureAtlasIndices = null;
		globalPuffSize = 0;

		// A truncated file throws EndOfStreamException, which is caught below; other IO exceptions
		// are not caught here.
		if(filePath.Length > 0 && File.Exists(filePath)) {
			FileStream fileStream = File.Open(filePath, FileMode.Open);

			using( BinaryReader reader = new BinaryReader(fileStream) ) {

				try {
					// Short-circuit evaluation skips the later chunks once one fails. The extra
					// check rejects a negative puff size, which readPuffSize accepts because it
					// only tests for nonzero.
					if( readHeader(reader) && 
						readPuffSize(reader, out globalPuffSize) && globalPuffSize > 0) {
	    				success = readVoxelChunk(reader, out voxelPositions, out voxelScales, out textureAtlasIndices);
	    			}
    			}
    			catch(EndOfStreamException e) {
    				Debug.Log ("File is not formatted to standards: " + e);
    			}
				reader.Close ();
			}
		}

		return success;
	}

	public bool exportToFile(string filePath, IDictionary<GameObject, int> voxels, long globalPuffSize) {
		bool success = false;

		int totalBytesWritten = 0;

		if (voxels != null && voxels.Count > 0 && globalPuffSize != 0 && filePath.Length > 0) {

			// The count is written before the records, so it is computed up front. It must use the
			// same textureIndex >= 0 filter as writeVoxels or the stored count will not match the
			// records.
			long numStoredVoxels = 0;
			foreach( int textureIndex in voxels.Values ) {
				if(textureIndex >= 0) {
					numStoredVoxels++;
				}
			}

			FileStream fileStream = File.Open(filePath, FileMode.Create);

			using (BinaryWriter writer = new BinaryWriter(fileStream)) {
				totalBytesWritten += writeHeader(writer);
				totalBytesWritten += writePuffSize(writer, globalPuffSize);
				totalBytesWritten += writeVoxelChunk(writer, numStoredVoxels);
				totalBytesWritten += writeVoxels(writer, voxels);
				writer.Close ();
			}

			if( File.Exists(filePath) ) {
				FileInfo info = new FileInfo(filePath);
				// For example, two stored voxels give 8 + 17 + 15 + 2 * 28 = 96 bytes. Any
				// mismatch between the estimates and the actual bytes makes this return false.
				success = info.Length == totalBytesWritten;
			}
		}

		return success;
	}

	private bool readHeader(BinaryReader reader) {
		bool success = false;
		if(reader != null) {
			string headerID = reader.ReadString();
			success = headerID == _HEADER_ID;
		}
		return success;
	}

	private bool readPuffSize(BinaryReader reader, out long puffSize) {
		bool success = false;
    	puffSize = 0;
		if(reader != null) {
    		string puffID = reader.ReadString();
    		if( puffID == _PUFF_SIZE_ID ) {
    			puffSize = reader.ReadInt64();
    		}
		}
		// A wrong chunk ID leaves puffSize at 0, so success depends on this single test.
		success = puffSize != 0;
		return success;
	}

	private bool readVoxelChunk(BinaryReader reader, 
							out IList<Vector3> voxelPositions,
						   out IList<Vector3> voxelScales,
						   out IList<int> textureAtlasIndices) {
		bool success = false;

		voxelPositions = null;
		voxelScales = null;
		textureAtlasIndices = null;
		if(reader != null) {
			string voxelID = reader.ReadString();

			if( voxelID == _VOXEL_ID ) {
				// A count of zero or less makes readVoxels return false, which fails the whole
				// import.
				long numVoxels = reader.ReadInt64();

				success = readVoxels(reader, out voxelPositions, out voxelScales, out textureAtlasIndices, numVoxels);
			}
		}
		return success;
	}

	private bool readVoxels(BinaryReader reader, out IList<Vector3> voxelPositions,
						   out IList<Vector3> voxelScales,
						   out IList<int> textureAtlasIndices, long numVoxels) {
		bool success = false;
		voxelPositions = null;
		voxelScales = null;
		textureAtlasIndices = null;
		if(numVoxels > 0 ) {
			voxelPositions = new List<Vector3>();
			voxelScales = new List<Vector3>();
			textureAtlasIndices = new List<int>();
			for( long voxIndex = 0; voxIndex < numVoxels; voxIndex++ ) {

				// Values are stored as Int32 and widened to float, so imported positions and
				// scales are always whole numbers.
				float posX 	= reader.ReadInt32();
				float posY 	= reader.ReadInt32();
				float posZ 	= reader.ReadInt32();
				float scaleX = reader.ReadInt32();
				float scaleY = reader.ReadInt32();
				float scaleZ = reader.ReadInt32();
				// Subtracting 1 undoes the +1 applied in writeVoxels.
				int 	textureID = reader.ReadInt32() - 1;

				voxelPositions.Add(new Vector3(posX, posY, posZ));
				voxelScales.Add(new Vector3(scaleX, scaleY, scaleZ));
				textureAtlasIndices.Add(textureID);
			}
			success = true;
		}
		return success;
	}

	private int writeHeader(BinaryWriter writer) {
		int bytesWritten = 0;
		if(writer != null) {
			writer.Write(_HEADER_ID);
			// BinaryWriter gives strings a 7-bit-encoded length prefix, which is one byte for
			// strings this short. The constants are ASCII, so Length equals the byte count: 7 + 1
			// = 8.
			bytesWritten += _HEADER_ID.Length + 1;
		}
		return bytesWritten;
	}

	private int writePuffSize(BinaryWriter writer, long puffSize) {
		int bytesWritten = 0;
		if(writer != null) {
			writer.Write(_PUFF_SIZE_ID);
			writer.Write(puffSize);
			bytesWritten += _PUFF_SIZE_ID.Length + 8 + 1;
		}
		return bytesWritten;
	}

	private int writeVoxelChunk(BinaryWriter writer, long numVoxels) {
		int bytesWritten = 0;
		if(writer != null) {
			writer.Write(_VOXEL_ID);
			// Num Voxels
			writer.Write(numVoxels);
			bytesWritten += _VOXEL_ID.Length + 8 + 1;
		}
		return bytesWritten;
	}

	private int writeVoxels(BinaryWriter writer, IDictionary<GameObject, int> voxels) {
		int bytesWritten = 0;
		if(writer != null) {
			foreach( GameObject voxel in voxels.Keys ) {
				Vector3 voxelPos = voxel.transform.position;
				Vector3 voxelScale = voxel.transform.localScale;
				int textureIndex = -1;
				// The key comes from Keys, so TryGetValue always finds it and overwrites the -1
				// default.
				voxels.TryGetValue(voxel, out textureIndex);

				// Only voxels with a texture index are stored
				if(textureIndex >= 0) {
					// The casts truncate toward zero, so a position of 2.7 is stored as 2 and -1.5
					// as -1.
					writer.Write((int)voxelPos.x);
					writer.Write((int)voxelPos.y);
					writer.Write((int)voxelPos.z);
					writer.Write((int)voxelScale.x);
					writer.Write((int)voxelScale.y);
					writer.Write((int)voxelScale.z);
					writer.Write(textureIndex + 1); // We want to shift down when we read (+/- shift -1 for end of materials)
					// Seven Int32 values at 4 bytes each make 28 bytes.
					bytesWritten += 28;
				}
			}
		}
		return bytesWritten;
	}
}

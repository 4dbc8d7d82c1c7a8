/*
 * Exercises the voxel editor's rules through its public handlers and the shared helpers imported
 * from JobTests: erasing, face-brush hilighting and layering, drag and select-all selection, and
 * export/import round trips. Each test builds a fresh scene, picks a mode and brush, aims the
 * cursor at a cell and drives mouse frames before checking voxel positions, counts, hilights or
 * atlas indices. Selection tests apply an atlas index afterwards to prove which voxels the
 * selection holds. File tests write to a temporary path and delete it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Start;
using UnityEngine;
using Xunit;
using static Tests.VoxelEditor.JobTests;

namespace Tests.VoxelEditor
{
	/// <summary>
	/// The rules the editing and file jobs rest on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void EraseRemovesTheCubeUnderTheMouseButNeverTheLast()
		{
			Scene scene = Editor(2, 1, 1);
			scene.VoxelCubeManager.onEraseEdit();
			Aim(Cell(1, 0, 0));
			Click(scene);
			Assert.Equal(Cell(0, 0, 0), Voxels(scene).Keys.Single().transform.position);

			// Clicking the one remaining cube must leave it in place and still rendered.
			Aim(Cell(0, 0, 0));
			Click(scene);
			Assert.Equal(1, scene.VoxelCubeManager.getNumberOfVoxels());
			Assert.True(Voxels(scene).Keys.Single().GetComponent<Renderer>().enabled);

			// a sweep with the button held erases down to the last cube, not past it
			scene = Editor(2, 1, 1);
			scene.VoxelCubeManager.onEraseEdit();
			Aim(Cell(0, 0, 0));
			// Pressing on the first cell and sweeping onto the second erases the first; the second
			// survives as the last cube.
			Mouse(scene, true, true);
			Aim(Cell(1, 0, 0));
			Mouse(scene, true);
			Mouse(scene, false, false, true);
			Mouse(scene, false);
			Assert.Equal(1, scene.VoxelCubeManager.getNumberOfVoxels());
			Assert.Equal(Cell(1, 0, 0), Voxels(scene).Keys.Single().transform.position);
			Assert.True(Voxels(scene).Keys.Single().GetComponent<Renderer>().enabled);
		}

		[Fact]
		public void FaceBrushHilightsTheFreeFaceLayerAndAddsALayerOnIt()
		{
			Scene scene = Editor(3, 2, 2);
			scene.VoxelCubeManager.onAddEdit();
			scene.VoxelCubeManager.onFaceBrush();
			Aim(Cell(2, 1, 0));
			Mouse(scene, false);
			// In the 3 by 2 by 2 cloud the layer at z 0 holds 3 times 2, so six cubes.
			HashSet<GameObject> front = new HashSet<GameObject>(Voxels(scene).Keys.Where(v => v.transform.position.z == 0));
			Assert.Equal(front, Hilighted(scene));

			Click(scene);
			// The click adds one cube in front of each of the six hilighted ones, so 12 plus 6
			// gives 18, all at z minus one puff.
			Assert.Equal(18, scene.VoxelCubeManager.getNumberOfVoxels());
			Assert.Equal(6, Voxels(scene).Keys.Count(v => v.transform.position.z == -JobTests.Puff));
			// Moving the cursor off the face must return the old hilight to white.
			Aim(Cell(0, 0, 1));
			Mouse(scene, false);
			Assert.All(front, v => Assert.Equal(Color.white, v.GetComponent<Renderer>().material.color));
		}

		[Fact]
		public void DragSelectsTheRectangleBetweenPressAndRelease()
		{
			Scene scene = Editor(3, 2, 2);
			scene.VoxelCubeManager.onSelectEdit();
			scene.VoxelCubeManager.onDragBrush();
			Aim(Cell(0, 0, 0));
			Mouse(scene, false);
			Mouse(scene, true, true);
			Aim(Cell(1, 1, 0));
			Mouse(scene, true);
			Mouse(scene, false, false, true);
			// The cursor goes to the screen origin before the last frame, so the hilight checked
			// afterwards comes from the drag selection.
			Input.mousePosition = Vector3.zero;
			Mouse(scene, false);

			Vector3[] cells = { Cell(0, 0, 0), Cell(1, 0, 0), Cell(0, 1, 0), Cell(1, 1, 0) };
			Assert.Equal(new HashSet<GameObject>(cells.Select(c => VoxelAt(scene, c))), Hilighted(scene));
			// Only the four selected voxels take index 7.
			scene.VoxelCubeManager.updateTextureAtlasIndices(7);
			Assert.Equal(4, Voxels(scene).Values.Count(i => i == 7));
		}

		[Fact]
		public void SelectAllGathersEveryVoxel()
		{
			Scene scene = Editor(3, 2, 2);
			scene.VoxelCubeManager.onSelectAllEdit();
			Aim(Cell(0, 1, 0));
			Mouse(scene, false);
			Click(scene);
			Input.mousePosition = Vector3.zero;
			Mouse(scene, false);

			// Select all covers the whole 3 by 2 by 2 cloud, twelve voxels.
			Assert.Equal(12, Hilighted(scene).Count);
			scene.VoxelCubeManager.updateTextureAtlasIndices(4);
			Assert.All(Voxels(scene).Values, i => Assert.Equal(4, i));
		}

		[Fact]
		public void ExportLeavesOutVoxelsWithoutATexture()
		{
			Scene scene = Editor(2, 1, 1);
			scene.VoxelCubeManager.onSelectEdit();
			Aim(Cell(1, 0, 0));
			Click(scene);
			// Index minus one leaves the selected voxel without a texture, so the export omits it
			// and the reimport holds only the cube at the origin.
			scene.VoxelCubeManager.updateTextureAtlasIndices(-1);
			string path = Path.GetTempFileName();
			try
			{
				Assert.True(scene.VoxelCubeManager.onExport(path));
				Assert.Equal(8 + 17 + 15 + 28, new FileInfo(path).Length);
				Assert.True(scene.VoxelCubeManager.onImport(path));
				Assert.Equal(Cell(0, 0, 0), Voxels(scene).Keys.Single().transform.position);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Theory]
		[InlineData("missing")]
		[InlineData("empty")]
		[InlineData("truncated")]
		[InlineData("foreign")]
		[InlineData("no puff size")]
		public void ImportRefusesABadFileAndKeepsTheCloud(string kind)
		{
			Scene scene = Editor(3, 2, 2);
			string path = Path.GetTempFileName();
			try
			{
				Assert.True(scene.VoxelCubeManager.onExport(path));
				byte[] file = File.ReadAllBytes(path);
				switch (kind)
				{
					case "missing": File.Delete(path); break;
					case "empty": File.WriteAllBytes(path, new byte[0]); break;
					// Dropping the last ten bytes cuts the file short.
					case "truncated": File.WriteAllBytes(path, file.Take(file.Length - 10).ToArray()); break;
					case "foreign": File.WriteAllText(path, "P6 640 480 255 not a cloud file"); break;
					// The no puff size case zeroes eight bytes starting at offset 17.
					default: Array.Clear(file, 17, 8); File.WriteAllBytes(path, file); break;
				}
				string[] before = Content(scene);
				// Changed after the snapshot, so the last assertion shows a refused import leaves
				// the puff size untouched.
				scene.VoxelCubeManager.GlobalPuffSize = 300;

				Assert.False(scene.VoxelCubeManager.onImport(path));
				Assert.Equal(before, Content(scene));
				Assert.Equal(300, scene.VoxelCubeManager.GlobalPuffSize);
			}
			finally
			{
				File.Delete(path);
			}
		}
	}
}

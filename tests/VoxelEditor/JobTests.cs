/*
 * Drives the voxel editor from the start's scene the way its UI and mouse would, for jobs C1 to
 * C9. Editor resets the static Input state, loads and steps the scene, optionally builds a New
 * grid and allows editing. Voxels reads the manager's private GameObject-to-texture-index map by
 * reflection, and Aim, Mouse and Click turn a cube's position into mouse positions and button
 * frames. Positions are multiples of the puff size, with Cell scaling grid coordinates by 400.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Start;
using UnityEngine;
using Xunit;

namespace Tests.VoxelEditor
{
	/// <summary>
	/// One test per job C1 to C9, through the start's scene, driven as the editor's UI and mouse would.
	/// </summary>
	public class JobTests
	{
		/// <summary>
		/// The puff size the grid uses unless a test sets GlobalPuffSize, so Cell(1, 0, 0) is at x
		/// 400.
		/// </summary>
		internal const float Puff = 400.0f;

		/// <summary>
		/// A scene with the editor started, the mouse at rest, and a New grid when asked.
		/// </summary>
		internal static Scene Editor(int length = 0, int width = 0, int depth = 0)
		{
			// Input is static and outlives a scene, so buttons and axes from an earlier test would
			// leak into this one without these resets.
			Input.mousePosition = Vector3.zero;
			Input.SetMouseButton(0, false, false, false);
			Input.SetMouseButton(1, false, false, false);
			Input.SetAxis("Mouse X", 0.0f);
			Input.SetAxis("Mouse Y", 0.0f);
			Scene scene = Scene.Load();
			// One frame runs the editor's start before onNew is called.
			scene.Step(1);
			if (length > 0)
			{
				Assert.True(scene.VoxelCubeManager.onNew(length, width, depth));
			}
			scene.VoxelCubeManager.IsAllowEdit = true;
			return scene;
		}

		internal static IDictionary<GameObject, int> Voxels(Scene scene)
		{
			// A renamed field makes GetField return null and the cast below fail.
			FieldInfo field = typeof(VoxelCubeManager).GetField("_voxelCubes", BindingFlags.Instance | BindingFlags.NonPublic);
			return (IDictionary<GameObject, int>)field.GetValue(scene.VoxelCubeManager);
		}

		internal static GameObject VoxelAt(Scene scene, Vector3 position)
		{
			// Single demands exactly one voxel at exactly that position, so float drift or a
			// duplicate throws.
			return Voxels(scene).Keys.Single(v => v.transform.position == position);
		}

		internal static Vector3 Cell(float x, float y, float z)
		{
			return new Vector3(x, y, z) * Puff;
		}

		/// <summary>
		/// Puts the mouse over the front (-z) face of the voxel at that position.
		/// </summary>
		internal static void Aim(Vector3 position, float size = Puff)
		{
			Camera camera = Camera.main;
			// Stepping half a cube toward -z gives the centre of the front face, so the mouse ray
			// meets that cube's face first.
			Vector3 viewport = camera.WorldToViewportPoint(position - new Vector3(0, 0, size * 0.5f));
			Input.mousePosition = new Vector3(viewport.x * camera.pixelWidth, viewport.y * camera.pixelHeight, 0);
		}

		/// <summary>
		/// One frame with the left button in that state.
		/// </summary>
		internal static void Mouse(Scene scene, bool held, bool down = false, bool up = false)
		{
			Input.SetMouseButton(0, held, down, up);
			scene.Step(1);
		}

		internal static void Click(Scene scene)
		{
			// A click takes three frames: button down, button up, then a rest frame with the
			// button released.
			Mouse(scene, true, true);
			Mouse(scene, false, false, true);
			Mouse(scene, false);
		}

		internal static HashSet<GameObject> Hilighted(Scene scene)
		{
			// Cyan is the colour the editor gives highlighted cubes.
			return new HashSet<GameObject>(Voxels(scene).Keys.Where(v => v.GetComponent<Renderer>().material.color == Color.cyan));
		}

		[Fact]
		public void C1_StartFindsItsPartsAndInitializesOnlyWithAll()
		{
			Scene scene = Editor(1, 1, 1);
			Assert.Same(scene.VoxelCubeManager, scene.CameraManager.VoxelCubeManager);
			Assert.True(scene.VoxelCubeManager.isAbleToUpdateCamera());

			scene = Scene.Load();
			// Without the UI object the editor still makes grids, but it refuses camera updates
			// and export.
			scene.VoxelCubeManager._uiManagerObject = null;
			scene.Step(1);
			scene.VoxelCubeManager.IsAllowEdit = true;
			Assert.True(scene.VoxelCubeManager.onNew(1, 1, 1));
			Assert.False(scene.VoxelCubeManager.isAbleToUpdateCamera());
			Assert.False(scene.VoxelCubeManager.onExport(Path.Combine(Path.GetTempPath(), "never-written.cloud")));
		}

		[Fact]
		public void C2_NewBuildsTheGridAndMovesTheCameraToIt()
		{
			Scene scene = Editor(2, 1, 1);
			// A cube is selected first so that New can be shown to clear the texture selection.
			Aim(Cell(0, 0, 0));
			scene.VoxelCubeManager.onSelectEdit();
			Click(scene);
			Assert.NotEmpty(scene.UIManager.TextureSelection);

			Assert.True(scene.VoxelCubeManager.onNew(3, 2, 2));
			// A 3 by 2 by 2 grid holds 12 voxels.
			Assert.Equal(12, scene.VoxelCubeManager.getNumberOfVoxels());
			foreach (GameObject voxel in Voxels(scene).Keys)
			{
				Vector3 cell = voxel.transform.position / Puff;
				Assert.Equal(cell, new Vector3(Mathf.Round(cell.x), Mathf.Round(cell.y), Mathf.Round(cell.z)));
				Assert.Equal(Vector3.one * Puff, voxel.transform.localScale);
				Vector3 seen = Camera.main.WorldToViewportPoint(voxel.transform.position);
				Assert.InRange(seen.x, 0.0f, 1.0f);
				Assert.InRange(seen.y, 0.0f, 1.0f);
				Assert.True(seen.z > 0.0f);
			}
			// The camera targets the grid's centre: ((3 - 1) / 2, (2 - 1) / 2, (2 - 1) / 2) cells,
			// which is Cell(1, 0.5, 0.5).
			Assert.Equal(Cell(1, 0.5f, 0.5f), scene.CameraManager._target.transform.position);
			Assert.Empty(scene.UIManager.TextureSelection);
		}

		/// <summary>
		/// Cell, scale and texture index of each voxel, in a fixed order.
		/// </summary>
		internal static string[] Content(Scene scene)
		{
			// Sorting the strings makes the comparison independent of dictionary order.
			return Voxels(scene).Select(v => v.Key.transform.position + " " + v.Key.transform.localScale + " " + v.Value).OrderBy(t => t).ToArray();
		}

		[Fact]
		public void C3_C4_ExportThenImportRestoresTheCloud()
		{
			Scene scene = Editor();
			scene.VoxelCubeManager.GlobalPuffSize = 250;
			scene.VoxelCubeManager.TextureAtlasIndex = 2;
			scene.VoxelCubeManager.onNew(3, 2, 2);
			scene.VoxelCubeManager.onSelectEdit();
			// With puff size 250, x 250 is cell (1, 0, 0), and that cube is selected and given
			// texture 6.
			Aim(new Vector3(250, 0, 0), 250);
			Click(scene);
			scene.VoxelCubeManager.updateTextureAtlasIndices(6);
			string[] saved = Content(scene);
			string path = Path.GetTempFileName();
			try
			{
				Assert.True(scene.VoxelCubeManager.onExport(path));
				// 12 voxels at 28 bytes each plus 40 bytes make 376 bytes.
				Assert.Equal(8 + 17 + 15 + 12 * 28, new FileInfo(path).Length);

				scene.VoxelCubeManager.GlobalPuffSize = 400;
				scene.VoxelCubeManager.onNew(1, 1, 1);
				Assert.True(scene.VoxelCubeManager.onImport(path));
				// The import restores puff size 250 even though 400 was set before it.
				Assert.Equal(250, scene.VoxelCubeManager.GlobalPuffSize);
				Assert.Equal(saved, Content(scene));
				Assert.Contains(6, Voxels(scene).Values);
				// Cell (1, 0.5, 0.5) at puff size 250 is (250, 125, 125).
				Assert.Equal(new Vector3(250, 125, 125), scene.CameraManager._target.transform.position);
			}
			finally
			{
				File.Delete(path);
			}
		}
	
		[Fact]
		public void C5_PointBrushAddsACubeOnTheFaceUnderTheMouse()
		{
			Scene scene = Editor(3, 2, 2);
			scene.VoxelCubeManager.TextureAtlasIndex = 3;
			scene.VoxelCubeManager.onAddEdit();
			scene.VoxelCubeManager.onPointBrush();
			Aim(Cell(1, 1, 0));
			// A frame with no button highlights only the cube under the mouse.
			Mouse(scene, false);
			Assert.Equal(new[] { VoxelAt(scene, Cell(1, 1, 0)) }, Hilighted(scene));

			Click(scene);
			Assert.Equal(13, scene.VoxelCubeManager.getNumberOfVoxels());
			// Clicking the -z face of cell (1, 1, 0) adds cell (1, 1, -1), with the current
			// texture 3 and full puff scale.
			GameObject added = VoxelAt(scene, Cell(1, 1, -1));
			Assert.Equal(3, Voxels(scene)[added]);
			Assert.Equal(Vector3.one * Puff, added.transform.localScale);
		}

		[Fact]
		public void C6_TextureIndicesChangeOnlyOnTheSelection()
		{
			Scene scene = Editor(3, 2, 2);
			scene.VoxelCubeManager.onSelectEdit();
			Aim(Cell(2, 0, 0));
			Click(scene);
			// Only the selected cube takes index 5, and every other cube keeps 0.
			scene.VoxelCubeManager.updateTextureAtlasIndices(5);
			Mouse(scene, false);

			GameObject selected = VoxelAt(scene, Cell(2, 0, 0));
			Assert.All(Voxels(scene), v => Assert.Equal(v.Key == selected ? 5 : 0, v.Value));
			Assert.Equal(new[] { 5 }, scene.UIManager.TextureSelection);
		}

		[Fact]
		public void C7_PreviewShowsTheOuterVoxelsAsClouds()
		{
			Scene scene = Editor(3, 3, 3);
			global::BlueSkies.ICloudManager clouds = scene.Manager.CloudManager;
			uint before = clouds.getSizeOfManagedClouds();

			// Preview drops the hidden middle cube (1, 1, 1), leaving 26 of 27. It hides every
			// cube and adds 26 clouds under CumulusClouds.
			scene.VoxelCubeManager.onPreview(true);
			scene.Step(2);
			Assert.True(scene.PreviewManager.IsRunning);
			Assert.Equal(26, scene.VoxelCubeManager.getNumberOfVoxels());
			Assert.DoesNotContain(Voxels(scene).Keys, v => v.transform.position == Cell(1, 1, 1));
			Assert.All(Voxels(scene).Keys, v => Assert.False(v.GetComponent<Renderer>().enabled));
			Assert.Equal(before + 26, clouds.getSizeOfManagedClouds());
			Assert.Equal(26, scene.CumulusClouds.transform.childCount);

			// Stopping removes the clouds at once, but the middle cube and the renderers return
			// only after the mouse-up frame.
			scene.VoxelCubeManager.onPreview(false);
			Assert.False(scene.PreviewManager.IsRunning);
			Assert.Equal(before, clouds.getSizeOfManagedClouds());
			Mouse(scene, false, false, true);
			Assert.Equal(27, scene.VoxelCubeManager.getNumberOfVoxels());
			Assert.All(Voxels(scene).Keys, v => Assert.True(v.GetComponent<Renderer>().enabled));
		}

		[Fact]
		public void C8_NewPuffSizeRescalesTheVoxels()
		{
			Scene scene = Editor(3, 2, 2);
			// At puff size 100, cell (2, 1, 1) sits at (200, 100, 100) and the target at (100, 50,
			// 50).
			scene.VoxelCubeManager.regenerateVoxelsWithNewPuffSize(100);

			Assert.Equal(100, scene.VoxelCubeManager.GlobalPuffSize);
			Assert.Equal(12, Voxels(scene).Keys.Count(v => v.transform.localScale == Vector3.one * 100));
			Assert.NotNull(VoxelAt(scene, new Vector3(200, 100, 100)));
			Assert.Equal(new Vector3(100, 50, 50), scene.CameraManager._target.transform.position);
		}

		[Fact]
		public void C9_CameraTurnsOnlyWhileNoWindowIsOpen()
		{
			Scene scene = Editor(3, 2, 2);
			int length, width, depth;
			scene.VoxelCubeManager.getCurrentLWD(out length, out width, out depth);
			Assert.Equal(new[] { 3, 2, 2 }, new[] { length, width, depth });

			// An active window named NewCloudWindow blocks camera turns, so holding the right
			// button with Mouse X at 4 leaves the camera where it was.
			GameObject window = new GameObject("NewCloudWindow");
			scene.UIManager._windows = new[] { window };
			Transform camera = scene.MainCamera.transform;
			Vector3 target = scene.CameraManager._target.transform.position;
			Vector3 start = camera.position;
			Input.SetMouseButton(1, true, false, false);
			Input.SetAxis("Mouse X", 4.0f);
			scene.Step(1);
			Assert.False(scene.VoxelCubeManager.isAbleToUpdateCamera());
			Assert.Equal(start, camera.position);

			// With the window hidden the camera orbits, keeping its distance to the target within
			// 0.1 and still facing it.
			window.SetActive(false);
			scene.Step(1);
			Assert.True(scene.VoxelCubeManager.isAbleToUpdateCamera());
			Assert.NotEqual(start, camera.position);
			Assert.Equal(Vector3.Distance(start, target), Vector3.Distance(camera.position, target), 0.1f);
			Assert.InRange(Vector3.Distance(target, camera.position + camera.forward * Vector3.Distance(camera.position, target)), 0.0f, 0.1f);
		}
	}
}

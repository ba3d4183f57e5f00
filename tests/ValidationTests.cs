/*
 * Tests for scene and asset checks. Mesh and missing-script validation throw ValidationException
 * with a message and the object checked. Texture scaling is checked for size, filter mode and the
 * render target it leaves.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ValidationTests : EngineTest
	{
		/// <summary>
		/// Makes an empty object as a child of parent.
		/// </summary>
		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		[Fact]
		public void CheckMissingMeshesNamesEveryEmptyOrMissingMesh()
		{
			GameObject model = new GameObject("Car");
			Child(model, "Body").AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[3] };
			Child(model, "Wheel").AddComponent<MeshFilter>();
			GameObject skin = Child(model, "Driver");
			skin.AddComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh();
			skin.SetActive(false);
			// Body has vertices, so it passes. Wheel has no mesh and Driver's mesh is empty, so
			// they count as 2. Driver counts even though it is inactive.
			ValidationException e = Assert.Throws<ValidationException>(() => ValidationUtility.CheckMissingMeshes(model));
			Assert.Contains("Missing meshes: 2 on model: Car", e.Message);
			Assert.Contains("Wheel, Driver, ", e.Message);
			Assert.Same(model, e.sourceObject);

			// Once Wheel is gone and Driver's mesh has a vertex, the check passes without
			// throwing.
			Object.DestroyImmediate(model.transform.Find("Wheel").gameObject);
			skin.GetComponent<SkinnedMeshRenderer>().sharedMesh = new Mesh { vertices = new Vector3[1] };
			ValidationUtility.CheckMissingMeshes(model);
		}

		[Fact]
		public void CheckMissingMonobehvaioursListsEachObjectOnce()
		{
			GameObject root = new GameObject("Level");
			GameObject lamp = Child(Child(root, "Street"), "Lamp");
			EngineHost.AddMissingScript(lamp);
			EngineHost.AddMissingScript(lamp);
			EngineHost.AddMissingScript(root);
			// Lamp has two missing scripts and Level has one, but the count is 2. Each object is
			// listed once, with a three-digit index.
			ValidationException e = Assert.Throws<ValidationException>(() => ValidationUtility.CheckMissingMonobehvaiours(root));
			Assert.Equal("Found 2 missing components in GameObject: Level All missing: 000.Level\n 001.Lamp\n", e.Message);
			Assert.Same(root, e.sourceObject);
			// A hierarchy with no missing scripts passes.
			ValidationUtility.CheckMissingMonobehvaiours(Child(new GameObject("Clean"), "Leaf").transform.parent.gameObject);
		}

		[Fact]
		public void TextureScalerGivesTheAskedSize()
		{
			Texture2D source = new Texture2D(4, 4);
			source.SetPixel(1, 1, Color.white);
			// Returns a new 8x2 texture and leaves the source at 4x4, but the source's filter mode
			// becomes Point. No render texture is left active.
			Texture2D scaled = TextureScaler.scaled(source, 8, 2, FilterMode.Point);
			Assert.Equal(8, scaled.width);
			Assert.Equal(2, scaled.height);
			Assert.Equal(FilterMode.Point, source.filterMode);
			Assert.Equal(4, source.width);
			Assert.True(RenderTexture.active == null);

			// Resizes the source in place to 3x5. When no filter mode is given, the result is
			// Bilinear.
			TextureScaler.scale(source, 3, 5);
			Assert.Equal(3, source.width);
			Assert.Equal(5, source.height);
			Assert.Equal(FilterMode.Bilinear, source.filterMode);
			Assert.True(RenderTexture.active == null);
		}
	}
}

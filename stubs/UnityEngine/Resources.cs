// Stand-in for the Unity engine: Resources.Load from the Resources folder beside the assemblies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	/// <summary>
	/// Loads path.prefab as a GameObject asset (outside the scene), path.mat as a Material,
	/// path.png as a Texture and path.shader as a Shader; each file is read once and the same
	/// object is returned again while it lives.
	/// </summary>
	public static class Resources
	{
		private static readonly string[] _extensions = { ".prefab", ".mat", ".png", ".shader" };
		private static readonly Dictionary<string, Object> _loaded = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string extension in _extensions)
			{
				string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + extension);
				if (File.Exists(file))
				{
					Object asset;
					if (!_loaded.TryGetValue(file, out asset) || asset == null)
					{
						asset = read(file, extension);
						_loaded[file] = asset;
					}
					if (systemTypeInstance.IsInstanceOfType(asset))
					{
						return asset;
					}
				}
			}
			return null;
		}

		private static Object read(string file, string extension)
		{
			string name = Path.GetFileNameWithoutExtension(file);
			switch (extension)
			{
				case ".prefab":
					return readPrefab(File.ReadAllText(file));
				case ".mat":
					return readMaterial(name, File.ReadAllText(file));
				case ".png":
					return readTexture(name, File.ReadAllBytes(file));
				default:
					Match shader = Regex.Match(File.ReadAllText(file), "Shader\\s+\"([^\"]*)\"");
					return new Shader(shader.Success ? shader.Groups[1].Value : name);
			}
		}

		/// <summary>
		/// Unity's YAML: one document per object ("--- !u!class &amp;id", then "Type:" and its
		/// fields). Components join the GameObject their m_GameObject names, transforms take
		/// their values and m_Father; the first GameObject without a father is the prefab.
		/// </summary>
		private static GameObject readPrefab(string text)
		{
			Dictionary<string, GameObject> objects = new Dictionary<string, GameObject>();
			Dictionary<string, Transform> transforms = new Dictionary<string, Transform>();
			List<KeyValuePair<string, Dictionary<string, string>>> components = new List<KeyValuePair<string, Dictionary<string, string>>>();
			foreach (string document in Regex.Split(text, "^--- ", RegexOptions.Multiline))
			{
				string[] lines = document.Split('\n');
				if (lines.Length < 2 || !lines[0].StartsWith("!u!"))
				{
					continue;
				}
				Dictionary<string, string> fields = new Dictionary<string, string>();
				fields["&"] = lines[0].Substring(lines[0].IndexOf('&') + 1).Trim();
				foreach (string line in lines)
				{
					Match field = Regex.Match(line, "^  (\\w+):(.*)$");
					if (field.Success)
					{
						fields[field.Groups[1].Value] = field.Groups[2].Value.Trim();
					}
				}
				string type = lines[1].Trim().TrimEnd(':');
				if (type == "GameObject")
				{
					GameObject g = new GameObject(value(fields, "m_Name", ""), false);
					g.tag = value(fields, "m_TagString", "Untagged");
					g.SetActive(value(fields, "m_IsActive", "1") != "0");
					objects[fields["&"]] = g;
				}
				else
				{
					components.Add(new KeyValuePair<string, Dictionary<string, string>>(type, fields));
				}
			}
			foreach (KeyValuePair<string, Dictionary<string, string>> component in components)
			{
				GameObject owner;
				if (!objects.TryGetValue(fileID(value(component.Value, "m_GameObject", "")), out owner))
				{
					continue;
				}
				// Only each component's type is kept: it is added with default values, so
				// serialized fields such as a renderer's materials are not restored, unlike Unity,
				// which restores them; a type this assembly lacks is skipped.
				Type type = typeof(Object).Assembly.GetType("UnityEngine." + component.Key);
				if (component.Key == "Transform")
				{
					float[] p = numbers(value(component.Value, "m_LocalPosition", "{x: 0, y: 0, z: 0}"));
					float[] r = numbers(value(component.Value, "m_LocalRotation", "{x: 0, y: 0, z: 0, w: 1}"));
					float[] s = numbers(value(component.Value, "m_LocalScale", "{x: 1, y: 1, z: 1}"));
					owner.transform.localPosition = new Vector3(p[0], p[1], p[2]);
					owner.transform.localRotation = new Quaternion(r[0], r[1], r[2], r[3]);
					owner.transform.localScale = new Vector3(s[0], s[1], s[2]);
					transforms[component.Value["&"]] = owner.transform;
				}
				else if (type != null && typeof(Component).IsAssignableFrom(type) && owner.GetComponent(type) == null)
				{
					owner.AddComponent(type);
				}
			}
			foreach (KeyValuePair<string, Dictionary<string, string>> component in components)
			{
				Transform child;
				Transform father;
				if (transforms.TryGetValue(component.Value["&"], out child) && transforms.TryGetValue(fileID(value(component.Value, "m_Father", "")), out father))
				{
					child.parent = father;
				}
			}
			foreach (GameObject g in objects.Values)
			{
				if (g.transform.parent == null)
				{
					return g;
				}
			}
			return null;
		}

		/// <summary>
		/// Name, floats ("- _Name: 0.5") and colours ("- _Color: {r: 1, g: 1, b: 1, a: 1}").
		/// </summary>
		private static Material readMaterial(string name, string text)
		{
			// The material gets no shader because m_Shader is not read, so SetPass on it returns
			// false, while a Unity material loaded this way keeps its shader; texture slots are
			// not read either.
			Material material = new Material((Shader)null);
			Match materialName = Regex.Match(text, "^  m_Name: *(.*)$", RegexOptions.Multiline);
			material.name = materialName.Success ? materialName.Groups[1].Value.Trim() : name;
			foreach (Match property in Regex.Matches(text, "^ *- (\\w+): *(.+)$", RegexOptions.Multiline))
			{
				float[] values = numbers(property.Groups[2].Value);
				if (property.Groups[2].Value.StartsWith("{r:") && values.Length == 4)
				{
					material.SetColor(property.Groups[1].Value, new Color(values[0], values[1], values[2], values[3]));
				}
				else if (!property.Groups[2].Value.StartsWith("{") && values.Length == 1)
				{
					material.SetFloat(property.Groups[1].Value, values[0]);
				}
			}
			return material;
		}

		/// <summary>
		/// Width and height from the PNG header; anything else is no texture.
		/// </summary>
		private static Texture readTexture(string name, byte[] png)
		{
			if (png.Length < 24 || png[1] != 'P' || png[2] != 'N' || png[3] != 'G')
			{
				return null;
			}
			int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
			int height = (png[20] << 24) | (png[21] << 16) | (png[22] << 8) | png[23];
			// Only the size is kept, with no pixel data, unlike a texture Unity loads.
			return new Texture(name, width, height);
		}

		private static string value(Dictionary<string, string> fields, string key, string fallback)
		{
			string found;
			return fields.TryGetValue(key, out found) ? found : fallback;
		}

		private static string fileID(string reference)
		{
			Match id = Regex.Match(reference, "fileID: *(-?\\d+)");
			return id.Success ? id.Groups[1].Value : "";
		}

		private static float[] numbers(string text)
		{
			List<float> found = new List<float>();
			foreach (Match number in Regex.Matches(text, "(?<![\\w.])-?\\d+(\\.\\d+)?([eE][-+]?\\d+)?"))
			{
				found.Add(float.Parse(number.Value, CultureInfo.InvariantCulture));
			}
			return found.ToArray();
		}
	}
}

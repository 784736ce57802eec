/*
 * Tests how PluginManager reads host command-line arguments. Each test starts a new manager,
 * records every PluginStateChanged value, and passes Photoshop-style, Lightroom-style or plain
 * arguments. Paths after -MPResPath, -MPFilePath and -MPImportResPath are Base64 of UTF-8 text.
 * The assembly attribute runs test collections one at a time, so the registry and folder changes
 * made by InstallTests never overlap these tests.
 */
using Common.Infrastructure.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Common.Plugin.Tests
{
	public class PluginModeTests : IDisposable
	{
		private readonly string _dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

		/// <summary>
		/// After Initialize each test expects exactly one entry: true in plug-in mode, false
		/// otherwise.
		/// </summary>
		private readonly List<bool> _states = new List<bool>();

		public void Dispose()
		{
			Directory.Delete(_dir, true);
		}

		private PluginManager Start(params string[] args)
		{
			var manager = new PluginManager();
			// Subscribed before Initialize, since Initialize raises the state event.
			manager.PluginStateChanged += (sender, state) => _states.Add(state);
			manager.Initialize(args);
			return manager;
		}

		/// <summary>
		/// Encodes text as UTF-8 and then as Base64, so non-ASCII characters such as é survive the
		/// trip.
		/// </summary>
		private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

		[Fact]
		public void PhotoshopArgumentsSetPluginMode()
		{
			var image = Path.Combine(_dir, "photo.png");

			var manager = Start("photoshop", image, "-MPPresetID", "preset-1");

			// The result path keeps the input's folder and extension and appends "_", the product
			// name without spaces, and "-edit". For example, "My App" turns photo.png into
			// photo_MyApp-edit.png.
			var result = Path.Combine(_dir, $"photo_{AppTools.GetName().Replace(" ", "")}-edit.png");
			Assert.True(manager.IsPluginMode);
			Assert.Equal("Photoshop", manager.GetPluginName());
			// In Photoshop mode only one image is allowed, and the list holds the result path
			// rather than the input photo.
			Assert.False(manager.IsMultiImageAllowed);
			Assert.Equal(result, manager.ResultPath);
			Assert.Equal(new[] { result }, manager.ImagesFolder);
			Assert.Equal("preset-1", manager.PresetUuid);
			Assert.Equal(new[] { true }, _states);
		}

		[Fact]
		public void PhotoshopResPathGivesDecodedPaths()
		{
			var first = Path.Combine(_dir, "first é.png");
			var second = Path.Combine(_dir, "second.png");

			// Each Base64 path after -MPResPath is decoded, and the decoded list becomes
			// ImagesFolder instead of the result path.
			var manager = Start("photoshop", Path.Combine(_dir, "photo.png"), "-MPResPath", Base64(first), Base64(second));

			Assert.Equal(new[] { first, second }, manager.ImagesFolder);
		}

		[Fact]
		public void LightroomArgumentsReadImageListAndImportImage()
		{
			var listFile = Path.Combine(_dir, "list.txt");
			var importFile = Path.Combine(_dir, "import.txt");
			var images = new[] { Path.Combine(_dir, "one.jpg"), Path.Combine(_dir, "two.jpg") };
			// The empty middle line must be skipped when the list is read.
			File.WriteAllLines(listFile, new[] { images[0], "", images[1] });

			var manager = Start("lightroom", "-MPFilePath", Base64(listFile), "-MPImportResPath", Base64(importFile));

			Assert.True(manager.IsPluginMode);
			Assert.Equal("Lightroom", manager.GetPluginName());
			Assert.True(manager.IsMultiImageAllowed);
			Assert.Equal(images, manager.ImagesFolder);
			// Initialize deletes the list file once it has read it.
			Assert.False(File.Exists(listFile));
			Assert.Equal(new[] { true }, _states);

			var edited = Path.Combine(_dir, "one_edit.jpg");
			// ImportImage writes the edited path as the whole text of the file named by
			// -MPImportResPath.
			manager.ImportImage(edited);
			Assert.Equal(edited, File.ReadAllText(importFile));
		}

		[Fact]
		public void NoPluginArgumentsIsNormalStart()
		{
			var manager = Start(Path.Combine(_dir, "photo.png"));

			Assert.False(manager.IsPluginMode);
			// Outside plug-in mode the name is an empty string, not null.
			Assert.Equal(string.Empty, manager.GetPluginName());
			Assert.Empty(manager.ImagesFolder);
			Assert.Equal(new[] { false }, _states);
		}
	}
}

/*
 * Scans every C# source under src for content loads written as Load<Type>("name") or as LoadSound,
 * LoadMusic or LoadSong(x, "name"), and loads each name through a fresh ContentManager of the test
 * game. Failures are collected rather than thrown, so one run reports every missing asset. Names
 * built at run time, the 27 win-line textures and the localized paytable, are loaded separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using SpriteSheetRuntime;
using Xunit;

namespace CashSpin.Tests
{
	[Collection("Game")]
	public class ContentTests
	{
		private readonly GameFixture fixture;

		public ContentTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private static string SourceRoot()
		{
			DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
			// Walks up from the test output folder until it finds one that holds src/CashSpin.
			while (!Directory.Exists(Path.Combine(dir.FullName, "src", "CashSpin")))
				dir = dir.Parent;
			return Path.Combine(dir.FullName, "src");
		}

		/// <summary>
		/// Every asset name the sources load, with the type its user asks for.
		/// </summary>
		[Fact]
		public void EveryAssetTheCodeNamesLoads()
		{
			List<string> failed = new List<string>();
			ContentManager content = new ContentManager(fixture.Game.Services, "Content");
			// Group 1 is the type and group 2 the literal asset name; names built from variables
			// or by concatenation do not match.
			Regex load = new Regex(@"Load<(\w+)>\(\s*@?""([^""]+)""");
			Regex sound = new Regex(@"Load(Sound|Music|Song)\(\w+,\s*""([^""]+)""");
			int count = 0;

			foreach (string file in Directory.GetFiles(SourceRoot(), "*.cs", SearchOption.AllDirectories))
			{
				string text = File.ReadAllText(file);
				foreach (Match m in load.Matches(text))
				{
					count++;
					Try(failed, m.Groups[2].Value, () =>
					{
						switch (m.Groups[1].Value)
						{
							case "Texture2D": content.Load<Texture2D>(m.Groups[2].Value); break;
							case "SpriteFont": content.Load<SpriteFont>(m.Groups[2].Value); break;
							// A sprite sheet counts as loaded only if its texture came with it.
							case "SpriteSheet": Assert.NotNull(content.Load<SpriteSheet>(m.Groups[2].Value).Texture); break;
							// Any other type fails that asset, with the type's name as the
							// message.
							default: throw new InvalidOperationException(m.Groups[1].Value);
						}
					});
				}
				foreach (Match m in sound.Matches(text))
				{
					count++;
					Try(failed, m.Groups[2].Value, () =>
					{
						if (m.Groups[1].Value == "Song")
							content.Load<Song>(m.Groups[2].Value);
						else
							content.Load<SoundEffect>(m.Groups[2].Value);
					});
				}
			}

			var lineAssetName = typeof(CashSpin.Reels.Slotmachine).Assembly.GetType("CashSpin.Reels.LinePositions").GetMethod("LineAssetName");
			for (int line = 1; line <= 27; line++)
				Try(failed, "winline " + line, () => content.Load<Texture2D>((string)lineAssetName.Invoke(null, new object[] { line })));
			Try(failed, "paytable", () => content.Load<Texture2D>(RENNONEX.Core.Localization.MultiLanguageSupport.FormatLocalizedTexture("Games/Cash", "paytable")));

			// Fails if the scan found too few loads, for example when the regexes no longer match
			// how the code is written.
			Assert.True(count > 30);
			Assert.Empty(failed);
			content.Unload();
		}

		private static void Try(List<string> failed, string name, Action load)
		{
			try
			{
				load();
			}
			catch (Exception e)
			{
				failed.Add(name + ": " + e.Message);
			}
		}
	}
}

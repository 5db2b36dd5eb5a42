/*
 * Runs the game's light and particle effects frame by frame, with 16 ms game times, and checks
 * when they switch on and off.
 */
using System;

using Microsoft.Xna.Framework;
using Xunit;

using CashSpin.Core.Particles;
using CashSpin.Objects;

namespace CashSpin.Tests
{
	[Collection("Game")]
	public class EffectsTests
	{
		private readonly GameFixture fixture;

		public EffectsTests(GameFixture fixture)
		{
			this.fixture = fixture;
		}

		private static GameTime Frame()
		{
			return new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
		}

		[Fact]
		public void WheelLightsRunAllFourteenStatesOneAfterAnotherAndEndDisabled()
		{
			WheelLights lights = new WheelLights();
			lights.Start();
			for (int i = 0; i < 5; i++)
				lights.Update(Frame());

			// After five frames the first of the 14 lights is lit and the last is not yet, so the
			// lights run in order.
			Assert.True(lights.Item(0).Scale > 0f);
			Assert.Equal(0f, lights.Item(13).Scale);

			bool lastLit = false;
			// Capped at 200 frames, so a sequence that never ends fails instead of hanging.
			for (int i = 0; i < 200 && lights.Enabled; i++)
			{
				lights.Update(Frame());
				lastLit |= lights.Item(13).Scale > 0f;
			}

			Assert.True(lastLit);
			Assert.False(lights.Enabled);
		}

		[Fact]
		public void WheelStopperPulsesOnceWithoutLoopAndKeepsGoingWithIt()
		{
			WheelStopperState stopper = new WheelStopperState();
			stopper.Start();
			for (int i = 0; i < 60; i++)
				stopper.Update(Frame());
			Assert.False(stopper.Enabled);

			// With Loop set, the stopper keeps running well past the 60 frames one pulse needed;
			// clearing Loop lets it end.
			stopper.Loop = true;
			stopper.Start();
			for (int i = 0; i < 200; i++)
				stopper.Update(Frame());
			Assert.True(stopper.Enabled);

			stopper.Loop = false;
			for (int i = 0; i < 60; i++)
				stopper.Update(Frame());
			Assert.False(stopper.Enabled);
		}

		/// <summary>
		/// Reads the private renderFlag of GlowParticles by reflection.
		/// </summary>
		private class ProbeGlowParticles : GlowParticles
		{
			public ProbeGlowParticles(RENNONEX.Core.Interfaces.IWidgetManager manager) : base(manager, null) { }

			public bool RenderFlag
			{
				get { return (bool)typeof(GlowParticles).GetField("renderFlag", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(this); }
			}
		}

		[Fact]
		public void GlowParticlesRenderUnmaskedOnlyOnceEveryGlowHasFadedIn()
		{
			ProbeGlowParticles glows = new ProbeGlowParticles(fixture.Manager);
			glows.ManualLoadContent(fixture.Manager.ContentByName("winanimation"));
			glows.Start();

			glows.Update(Frame());
			// After one frame not every glow has faded in, so the flag is still off.
			Assert.False(glows.RenderFlag);

			bool unmasked = false;
			for (int i = 0; i < 60 && !unmasked; i++)
			{
				glows.Update(Frame());
				unmasked = glows.RenderFlag;
			}
			Assert.True(unmasked);

			glows.Stop();
			glows.UnLoadContent();
		}
	}
}

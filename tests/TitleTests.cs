using UnityEngine;
using Xunit;

namespace Tests
{
    public class TitleTests
    {
        [Fact]
        public void TitleOpensAndPlayLoadsTheLevelMap()
        {
            Play.Fresh();
            Host.Start("StartGame");
            Play.NoErrors();
            Assert.Contains(Host.screen, d => d.kind == "texture" && d.text.StartsWith("Textures/fitxa_512_"));
            Host.ClickAt(200, 270);
            Assert.Equal("SingleGameIsland", Host.Scene);
            Assert.True(Play.Shows("Continue"));
            Play.NoErrors();
        }
    }
}

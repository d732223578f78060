/*
 * Drops zigzag blocks into a quiet pit and samples their sideways movement frame by frame. The
 * zigzag at 0.5 must stay between -0.5 and 0.5, reach -0.5, pass through off-centre positions and
 * never overlap its neighbours. The one boxed in at 6.5 must never move. After landing at -5 it
 * must stay put. Drops at the right edge repeat until one is deactivated, with its break sound and
 * no score.
 */
using System.Collections.Generic;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

namespace WelneDor.BitPit.Tests
{
    public class ZigZagTests
    {
        [Fact]
        public void AZigZagBlockStepsAColumnAtATimeIntoFreeCellsWhileItFallsAndDiesAtAWall()
        {
            using (Game game = PitTests.QuietPit())
            {
                // One zigzag with a block beside it at its height, one between two such blocks.
                Block[] beside = { PitTests.Drop<NormalBlock>(1.5f, 8f), PitTests.Drop<NormalBlock>(5.5f, 8f), PitTests.Drop<NormalBlock>(7.5f, 8f) };
                ZigZagBlock block = PitTests.Drop<ZigZagBlock>(0.5f, 8f);
                ZigZagBlock held = PitTests.Drop<ZigZagBlock>(6.5f, 8f);
                List<float> xs = new List<float>();
                for (int i = 0; i < 120; i++)
                {
                    game.Do("wait 0.0167");
                    xs.Add(block.X);
                    // Blocks at 5.5 and 7.5 leave it no free column.
                    Assert.Equal(6.5f, held.X);
                    // Unit cells overlap only when both axis distances are under 1.
                    Assert.All(beside, b => Assert.True(Mathf.Abs(b.X - block.X) >= 1f || Mathf.Abs(b.Y - block.Y) >= 1f));
                }
                Assert.All(xs, x => Assert.InRange(x, -0.5f, 0.5f));
                Assert.Contains(-0.5f, xs);
                // A sample off every column centre shows a mid-step position.
                Assert.Contains(xs, x => x != 0.5f && Mathf.Abs(x % 1f) != 0.5f);
                game.Do("wait 1");
                float landed = block.X;
                // Example: -0.5 % 1 is -0.5, absolute 0.5, a column centre.
                Assert.Equal(0.5f, Mathf.Abs(landed % 1f));
                Assert.Equal(-5f, block.Y);
                game.Do("wait 2");
                Assert.Equal(landed, block.X);

                bool died = false;
                // Up to 20 drops; each survivor is killed so the next drop starts alone.
                for (int i = 0; i < 20 && !died; i++)
                {
                    // Cleared so the sound check covers only the last drop.
                    MasterAudio.Played.Clear();
                    block = PitTests.Drop<ZigZagBlock>(9.5f, 5f);
                    game.Do("wait 1.2");
                    died = !block.gameObject.activeSelf;
                    if (!died)
                    {
                        Assert.InRange(block.X, 8.5f, 9.5f);
                        block.Kill(null);
                    }
                }
                Assert.True(died);
                Assert.Contains("ZigZag Break", MasterAudio.Played);
                Assert.Equal(0, MasterController.Score);
            }
        }
    }
}

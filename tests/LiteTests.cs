/*
 * Drives the Lite and XInput scenes through scripted Game commands, then checks scene objects and
 * console output. Each Game sits in a using block, so Dispose runs before the next test.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace WelneDor.BitPit.Tests
{
    public class LiteTests
    {
        [Fact]
        public void TheLiteFloorSinksAUnitThenDestroysTheBlocksOnItsLine()
        {
            using (Game game = new Game("Lite").Do("wait 9.9"))
            {
                Assert.Equal(5, Game.Active("Lite Block").Count());
                Assert.Equal(-3f, Game.One("Lite Base").transform.position.y, 1);
                game.Do("wait 0.2");
                // Two of the five blocks are left, at heights -1 and 0, once the base has moved up
                // from -3 to -2.
                Assert.Equal(new[] { -1f, 0f }, Game.Active("Lite Block").Select(b => b.transform.position.y));
                Assert.Equal(-2f, Game.One("Lite Base").transform.position.y, 1);
            }
        }
    }

    public class XInputTests
    {
        [Fact]
        public void XInputReadsAPadsStateAndSetsItsMotors()
        {
            using (Game game = new Game("Lite"))
            {
                game.Do("xinput 2", "pad 2 down Action1", "pad 2 up Action1", "xinput 2", "xinput 2 0.5 0.25");
                // The pad reads as not connected until the pad 2 commands plug it in. After a down
                // and an up, the packet reads 2.
                Assert.EndsWith("xinput 2: not connected, packet 0\npad 2 plugged in\nxinput 2: connected, packet 2\nxinput 2: motors 0.5 0.25\n", game.Output.ToString().Replace("\r", ""));
            }
        }
    }
}

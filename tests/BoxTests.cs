/*
 * Drives Box alone on a 100 by 100 field, checking how it bounces off each edge, where Accelerate
 * leaves it and when HitPlayer reports contact.
 */
using System.Drawing;
using Xunit;

namespace AvoidBox.Tests
{
    public class BoxTests
    {
        static readonly Rectangle Field = new Rectangle(0, 0, 100, 100);

        static Point MovedTwice(Box box)
        {
            box.Move(Field);
            box.Move(Field);
            return TestGame.Get<Rectangle>(box, "rect").Location;
        }

        /// <summary>
        /// Each case starts one step from an edge with a speed that carries the box past it; two
        /// moves should bring it back to its start.
        /// </summary>
        [Theory]
        [InlineData(1, 50, -2, 0)]   // crosses the left edge
        [InlineData(88, 50, 3, 0)]   // crosses the right edge
        [InlineData(50, 1, 0, -2)]   // crosses the top edge
        [InlineData(50, 88, 0, 3)]   // crosses the bottom edge
        public void BouncesBackOffEachEdge(int x, int y, int xSpeed, int ySpeed)
        {
            Box box = new Box(new Point(x, y), new Size(10, 10));
            box.SetSpeed(xSpeed, ySpeed);
            Assert.Equal(new Point(x, y), MovedTwice(box));
        }

        [Fact]
        public void MovesOnInsideAndAccelerateKeepsDirection()
        {
            Box box = new Box(new Point(50, 50), new Size(10, 10));
            box.SetSpeed(-1, 2);
            box.Accelerate(2f);
            // Speed (-1, 2) doubled is (-2, 4), so two moves from (50, 50) reach (46, 58).
            Assert.Equal(new Point(46, 58), MovedTwice(box));
        }

        [Fact]
        public void HitPlayerOnlyOnOverlap()
        {
            Box box = new Box(new Point(10, 10), new Size(20, 20));
            Assert.True(box.HitPlayer(new Rectangle(25, 25, 30, 30)));
            // This player and the next only touch the box's right or top edge, and touching is not
            // a hit.
            Assert.False(box.HitPlayer(new Rectangle(30, 10, 30, 30)));
            Assert.False(box.HitPlayer(new Rectangle(10, -20, 30, 30)));
        }
    }
}

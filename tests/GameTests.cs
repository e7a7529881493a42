/*
 * Runs the game form on the test thread, raising clicks and mouse moves itself and pumping the
 * message loop until a condition holds. TestGame reads the form's private state by reflection and
 * closes each Game Over box with a preset answer, counting them. The tests cover the first paint,
 * where the player is placed, box motion and speed-up per tick, and how a round ends and restarts.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Game = AvoidBox.AvoidBox;
using Timer = System.Windows.Forms.Timer;

namespace AvoidBox.Tests
{
    // The form as Program.Main creates it, with mouse events raised by the test. Its own timer
    // answers each "Game Over" box with Answer, so no test hangs on the box.
    class TestGame : Game
    {
        /// <summary>
        /// With Yes the round is reset; with No the form ends up disposed, as the last test shows.
        /// </summary>
        public DialogResult Answer = DialogResult.No;
        public int GameOvers;
        readonly Timer answerer = new Timer();

        public TestGame()
        {
            answerer.Interval = 20;
            // The box is modal, so this tick runs inside the box's own message loop; setting
            // DialogResult closes the box and passes the answer back to the game.
            answerer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f.Text == "Game Over" && f.DialogResult == DialogResult.None)
                    {
                        GameOvers++;
                        f.DialogResult = Answer;
                        return;
                    }
                }
            };
            answerer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            answerer.Dispose();
            base.Dispose(disposing);
        }

        public void ClickAt(int x, int y)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        public void MoveTo(int x, int y)
        {
            OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, x, y, 0));
        }

        // Reads a private field of the form or of a Box.
        public static T Get<T>(object o, string name)
        {
            // The private fields are declared on the game class, and GetField with these flags
            // does not find a base class's private fields through the TestGame type.
            Type type = o is Game ? typeof(Game) : o.GetType();
            return (T)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public long Ticks { get { return Get<long>(this, "ticks"); } }
        public Rectangle Player { get { return Get<Rectangle>(this, "player"); } }
        public Timer Timer { get { return Get<Timer>(this, "t"); } }
        public Box[] Boxes { get { return Get<Box[]>(this, "boxes"); } }
    }

    // All form tests are in this one class, so xunit runs them one after the other.
    public class GameTests
    {
        static readonly Point[] StartPlaces =
        {
            new Point(20, 20), new Point(180, 20), new Point(20, 180), new Point(180, 180)
        };

        static void PumpUntil(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            // DoEvents runs the timers and painting on this thread; after ten seconds the wait
            // stops and the assertion fails.
            while (!done() && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
            Assert.True(done(), "timed out");
        }

        static TestGame Shown()
        {
            TestGame game = new TestGame();
            game.Show();
            // A new Bitmap starts fully transparent, so a nonzero alpha at (0, 0) means the field
            // has been drawn into area.
            PumpUntil(() => TestGame.Get<Bitmap>(game, "area").GetPixel(0, 0).A != 0);
            return game;
        }

        [Fact]
        public void StartPaintsFieldAndBoxes()
        {
            using (TestGame game = Shown())
            {
                Bitmap area = TestGame.Get<Bitmap>(game, "area");
                Assert.Equal(new Size(240, 268), game.ClientSize);
                Assert.Equal(Color.GhostWhite.ToArgb(), area.GetPixel(100, 100).ToArgb());
                // Pixels at x 1 and 218 lie on the black border around the white field; each box
                // is checked five pixels inside its corner.
                Assert.Equal(Color.Black.ToArgb(), area.GetPixel(1, 100).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), area.GetPixel(218, 100).ToArgb());
                foreach (Point p in StartPlaces)
                    Assert.Equal(Color.MidnightBlue.ToArgb(), area.GetPixel(p.X + 5, p.Y + 5).ToArgb());
            }
        }

        [Fact]
        public void ClickPlacesPlayerUnderCursorAndStartsTimer()
        {
            using (TestGame game = Shown())
            {
                game.ClickAt(120, 215);
                // The player's corner sits 25 left and 35 above the cursor: (120, 215) gives (95,
                // 180).
                Assert.Equal(new Rectangle(95, 180, 30, 30), game.Player);
                Timer timer = game.Timer;
                Assert.True(timer.Enabled);
                Assert.Equal(33, timer.Interval);

                PumpUntil(() => game.Ticks >= 1);
                Assert.Equal(0, game.GameOvers);
                Assert.True(timer.Enabled);

                game.ClickAt(60, 60);
                // A click during a running round neither moves the player nor replaces the timer.
                Assert.Equal(new Rectangle(95, 180, 30, 30), game.Player);
                Assert.Same(timer, game.Timer);
            }
        }

        [Fact]
        public void PlayerFollowsMouse()
        {
            using (TestGame game = Shown())
            {
                game.ClickAt(120, 130);
                game.MoveTo(100, 140);
                // Same offset as on click: (100, 140) minus (25, 35) is (75, 105).
                Assert.Equal(new Point(75, 105), game.Player.Location);
            }
        }

        [Fact]
        public void TicksMoveBoxesCountTimeAndSpeedUp()
        {
            using (TestGame game = Shown())
            {
                // Out of every box's way for the first 50 ticks.
                game.ClickAt(115, 125);
                PumpUntil(() => game.Ticks >= 10);
                long ticks = game.Ticks;
                // Box 0 moves right 0.9 per tick from x 20, box 3 up 0.85 per tick from y 180, and
                // time grows 0.033 per 33 ms tick.
                Assert.Equal(20 + 0.9 * ticks, TestGame.Get<double>(game.Boxes[0], "posX"), 6);
                Assert.Equal(180 - 0.85 * ticks, TestGame.Get<double>(game.Boxes[3], "posY"), 6);
                Assert.Equal(0.033 * ticks, TestGame.Get<float>(game, "time"), 3);

                PumpUntil(() => game.Ticks >= 49);
                // Ticks advance only as PumpUntil dispatches the timer, polling every millisecond
                // against a 33 ms interval, so the wait stops at 49 exactly.
                Assert.Equal(49, game.Ticks);
                double before = TestGame.Get<double>(game.Boxes[0], "xSpeed");
                PumpUntil(() => game.Ticks >= 50);
                Assert.Equal(50, game.Ticks);
                // From tick 49 to 50 the speed of box 0 grows by a factor of 1.1.
                Assert.Equal(before * 1.1, TestGame.Get<double>(game.Boxes[0], "xSpeed"), 5);
            }
        }

        [Fact]
        public void RoundEndsOnBoxOrLeavingField()
        {
            using (TestGame game = Shown())
            {
                // On the first box: "Game Over", answered Yes, resets the round.
                game.Answer = DialogResult.Yes;
                // The player lands at (15, 15) and overlaps box 0 at (20, 20), so the round ends.
                game.ClickAt(40, 50);
                Timer timer = game.Timer;
                PumpUntil(() => game.GameOvers == 1);
                Assert.False(timer.Enabled);
                Assert.Equal(0, TestGame.Get<float>(game, "time"));
                Assert.Equal(0, game.Ticks);
                for (int i = 0; i < 4; i++)
                    Assert.Equal(StartPlaces[i], TestGame.Get<Rectangle>(game.Boxes[i], "rect").Location);

                // A new click starts a new round; leaving the field ends it, answered No.
                game.ClickAt(120, 130);
                // A restarted round gets a new timer object, unlike a click during a running
                // round.
                Assert.NotSame(timer, game.Timer);
                Assert.True(game.Timer.Enabled);
                game.Answer = DialogResult.No;
                // The player moves to (95, 215), and its 30 pixel height crosses the lower border
                // of the field.
                game.MoveTo(120, 250);
                PumpUntil(() => game.IsDisposed);
                Assert.Equal(2, game.GameOvers);
            }
        }
    }
}

/*
 * Simulates one rectangle that moves by a per-tick velocity inside a field, bounces by reversing a
 * velocity component after crossing an edge, and reports overlap with another rectangle. The
 * position is kept in doubles so fractional speeds add up, and the integer rectangle follows it.
 */
using System.Drawing;

namespace AvoidBox
{
    class Box
    {
        private Rectangle rect;
        private double xSpeed, ySpeed;
        /// <summary>
        /// Fractional position; rect.Location is its truncation, so at a speed of 0.9 the drawn box
        /// stays put on the first tick (0.9 → 0) and moves one pixel on the second (1.8 → 1).
        /// </summary>
        private double posX, posY;

        public Box(Point p, Size s)
        {
            rect = new Rectangle();
            rect.Size = s;
            rect.Location = p;

            posX = p.X;
            posY = p.Y;

            xSpeed = 0;
            ySpeed = 0;
        }

        public void SetSpeed(double x, double y)
        {
            xSpeed = x;
            ySpeed = y;

        }

        public void Accelerate(float acc)
        {
            // Scales both components by the same factor, so direction is kept; 1.1 turns 0.9 into
            // 0.99.
            xSpeed *= acc;
            ySpeed *= acc;
        }

        public void Move(Rectangle field) // Bewegungen der Objekte
        {

            posX += xSpeed;
            posY += ySpeed;

            rect.Location = new Point((int)posX, (int)posY);

            // The test runs after the move, so the box may already be past the edge by up to one
            // step before its direction flips.
            if (field.Left > rect.Left || field.Right < rect.Right)
            {
                xSpeed = -xSpeed;
            }

            if (field.Top > rect.Top || field.Bottom < rect.Bottom)
            {
                ySpeed = -ySpeed;
            }
        }

        public bool HitPlayer(Rectangle p) // Ueberpruefen, ob der Spielfigur von Widerstand gestreift wird
        {
            return rect.IntersectsWith(p);
        }

        public void Draw(Graphics g, SolidBrush p)
        {
            g.FillRectangle(p, rect);
        }
    }
}

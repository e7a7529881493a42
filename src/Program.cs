/*
 * Runs a WinForms game in which a 30x30 player square follows the mouse inside a 220x220 field
 * while four boxes bounce around it. A mouse click starts a round and a 33 ms timer; each tick
 * moves the boxes, composes the frame in an off-screen bitmap, copies it to the form at offset
 * (10,20) and checks for a hit. A hit stops the timer, shows the elapsed time and either resets
 * for a new click or closes the form. The handlers share the boxes, player, time, tick count and
 * drawing objects held by the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace AvoidBox
{
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [MTAThread]
        static void Main()
        {
            Application.Run(new AvoidBox());
        }
    }

    public class AvoidBox : System.Windows.Forms.Form
    {

        // Zeitvariable
        private float time;
        /// <summary>
        /// A new timer is created in each Start, so this field refers to the current round only.
        /// </summary>
        private System.Windows.Forms.Timer t;
        /// <summary>
        /// Counts Run calls in the current round; every 50th one triggers acceleration.
        /// </summary>
        private long ticks;

        
        // Objekte der Klasse Box
        private Box[] boxes;

        private System.Drawing.Bitmap area;
        private System.Windows.Forms.MainMenu mainMenu1;

        // Grafikobjekte
        private Rectangle border, field, player;
        private SolidBrush boxBrush, playerBrush;
        private Graphics backBuffer, screenBuffer;
        private Pen borderPen;

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        // Methoden
        #region Windows Form-Designer generierter Code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                if (t != null)
                    t.Dispose();
                backBuffer.Dispose();
                screenBuffer.Dispose();
                area.Dispose();
                borderPen.Dispose();
                playerBrush.Dispose();
                boxBrush.Dispose();
            }
            base.Dispose(disposing);
        }

        // <summary >
        // Erforderliche Methode für die Designerunterstützung .
        // Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden .
        // </summary >

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(192)), ((System.Byte)(192)), ((System.Byte)(255)));
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Menu = this.mainMenu1;
            this.Name = "AvoidBox";
            this.Text = "AvoidBox";
            this.ResumeLayout(false);
        }

        public AvoidBox()
        {
            InitializeComponent();

            // Ressourcen bereitstellen
            area = new Bitmap(220, 220);
            // backBuffer draws into the bitmap and screenBuffer draws directly onto the form, so
            // each frame is finished off-screen before one copy to the window.
            backBuffer = Graphics.FromImage(area);
            screenBuffer = this.CreateGraphics();
            field = new Rectangle(0, 0, 220, 220);
            // Inset by one pixel so the outline's right and bottom edges (1+217 = 218) stay inside
            // the 220-pixel bitmap.
            border = new Rectangle(1, 1, 217, 217);
            borderPen = new Pen(Color.Black);
            playerBrush = new SolidBrush(Color.Tomato);
            boxBrush = new SolidBrush(Color.MidnightBlue);
                       
            // Before the first click this handler shows the boxes at their start positions without
            // the player.
            this.Paint += new PaintEventHandler(OnPaint);

            ResetGame();         
        }        

        #endregion



        // ----- Anzahl und Groesse der Objekte und ihre Bewegungsrichtung -----#
        private void ResetGame()
        {
            CreateBoxes();

            // Centres a 30x30 player at (110,110)–(140,140) in field coordinates.
            player = new Rectangle(110, 110, 30, 30);

            // Subscribed again on each reset; Start removes it on the first click, so only one
            // subscription is active per round.
            this.MouseDown += new MouseEventHandler(Start);

            // Zeit, Ticks = die Objekte koennen beschleunigt werden
            time = 0;
            ticks = 0;
        }

        
        // ----- Methode fuer Hintergrundfarbe -----#
        private void OnPaint(object sender, PaintEventArgs e)
        {
            screenBuffer.Clear(Color.RoyalBlue);
            backBuffer.Clear(Color.GhostWhite);

            backBuffer.DrawRectangle(borderPen, border);

            foreach (Box b in boxes)
            {
                b.Draw(backBuffer, boxBrush);
            }

            // The (10,20) drawing offset must match the one that MovePlayer subtracts.
            screenBuffer.DrawImage(area, 10, 20, field,
                GraphicsUnit.Pixel);
        }
       

        // ----- Erzeugen der Objekte -----#
        private void CreateBoxes()
        {
            boxes = new Box[4];

            boxes[0] = new Box(new Point(20, 20), new Size(20, 20));
            boxes[0].SetSpeed(.9, .85);

            boxes[1] = new Box(new Point(180, 20), new Size(20, 20));
            boxes[1].SetSpeed(-.8, .95);

            boxes[2] = new Box(new Point(20, 180), new Size(60, 10));
            boxes[2].SetSpeed(.9, -.9);

            boxes[3] = new Box(new Point(180, 180), new Size(30, 30));
            boxes[3].SetSpeed(-.95, -.85);
        }


        // ----- Methode fuer das Starten des Spiels -----#
        private void Start(object sender, MouseEventArgs e)
        {
            // Removing the handler keeps later clicks from starting extra timers; a new delegate
            // for the same method and target removes the existing one.
            this.MouseDown -= new MouseEventHandler(Start);
            MovePlayer(sender, e);

            // A fresh timer is created for every round; CheckFinished disables it, detaches
            // Run and disposes it, so an old timer never drives the game.
            t = new System.Windows.Forms.Timer();
            t.Interval = 33;
            t.Tick += new System.EventHandler(Run);

            this.MouseMove += new MouseEventHandler(MovePlayer);

            t.Enabled = true;
        }


        // ----- Methode fuer Verfolgung mit der Maus  -----#
        private void MovePlayer(object sender, MouseEventArgs e)
        {
            // Converts form coordinates to field coordinates by subtracting the drawing offset and
            // half the player size, so the cursor sits at the player's centre; a mouse at
            // (135,145) gives (110,110).
            player.Location = new Point(e.X - 10 - 15, e.Y - 20 - 15);
        }


        // ----- Methode fuer Timer -----#
        private void Run(object sender, System.EventArgs e)
        {
            bool hitSpecial = false;

            // Time adds the nominal interval of 0.033 s per tick, not the measured wall-clock
            // time.
            time += t.Interval / 1000f;
            ticks++;
            
            backBuffer.Clear(Color.GhostWhite);

            backBuffer.DrawRectangle(borderPen, border);

            // Every 50th tick (about 1.65 s nominal) each box's speed is multiplied by 1.1 before
            // it moves.
            if (ticks % 50 == 0)
            {
                hitSpecial = true;
            }

            foreach (Box b in boxes)
            {
                if (hitSpecial)
                    b.Accelerate(1.1f);

                b.Move(field);
                b.Draw(backBuffer, boxBrush);

            }
            // Drawn after the boxes so the player appears on top.
            backBuffer.FillRectangle(playerBrush, player);

            screenBuffer.DrawImage(area, 10, 20, field,
                GraphicsUnit.Pixel);

            // Checked after drawing, so the frame showing the collision is already on screen.
            CheckFinished();
        }

        
        // ----- Methode, die testet, ob das Spiel zu ende ist -----#
        private void CheckFinished()
        {
            bool isHit = false;

            foreach (Box box in boxes)
            {
                if (box.HitPlayer(player))
                {
                    
                    isHit = true;
                }
            }

            // Abfrage. ob der Charakter die Box oder das Spielfeld streift
            if ((field.Left > player.Left || field.Right < player.Right) ||
                (field.Top > player.Top || field.Bottom < player.Bottom))
            {
                isHit = true;
            }

            if (isHit)
            {
                // The timer is stopped before the modal dialog, so Run does not keep ticking while
                // the dialog is open.
                t.Enabled = false;
                t.Tick -= new System.EventHandler(Run);
                t.Dispose();
                this.MouseMove -= new MouseEventHandler(MovePlayer);

                if (DialogResult.Yes ==
                    MessageBox.Show("Time: " + time + "\nPlay again?",
                        "Game Over",
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1))
                {
                    // New boxes and player, with time and ticks at zero; the next round waits for
                    // another click.
                    ResetGame();
                }
                else
                {
                    Close();
                }
            }
        }
    }
}

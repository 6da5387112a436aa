/*
 * Draws a Windows Forms picture of a hydrogen atom by scattering white dots over a black picture
 * box. On each timer tick, random points are drawn from a square of half-width rAtom pixels. Each
 * point is kept only when the selected state's probability density beats a uniform random draw.
 * The combo box sets the state, the step multiplier and the square's size, then clears the
 * picture. The scroll bar sets how many points are tried per tick.
 */
namespace Atom
{
    using System;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    public class AtomForm : Form
    {
        // Fields
        private int interval = 1;
        private int stepsInInterval = 1;
        private int stepMulti = 1;
        private Assembly myAssembly = Assembly.GetExecutingAssembly();
        private int rAtom = 300;
        private int rBohr = 10;
        private string qState = "Free";
        private Brush brush = new SolidBrush(Color.White);
        private Pen pen = new Pen(Brushes.Black);
        private Timer timer = new Timer();
        private PointF p = new PointF(0f, 0f);
        private Random randX = new Random();
        /// <summary>
        /// Seeded with a fixed value, so the run of acceptance draws repeats from start to start;
        /// randX, which picks positions, is unseeded.
        /// </summary>
        private Random rand = new Random(0x7b);
        private double r;
        private double probDensity;
        private Graphics grfx; 
        private System.ComponentModel.IContainer components;
        private PictureBox picBox;
        private Button btnStart;
        private HScrollBar hScrollBarSpeed;
        private Label lblSpeed;
        private ComboBox cBoxQState;

        // Methods
        public AtomForm()
        {
            this.InitializeComponent();
            // One millisecond between ticks; the per-tick work is set by stepsInInterval times
            // stepMulti.
            this.timer.Interval = this.interval;
            this.timer.Tick += new EventHandler(this.TimerOnTick);
            this.timer.Enabled = true;
        }

        private void TimerOnTick(object obj, EventArgs ea)
        {
            for (int i = 0; i < (this.stepsInInterval * this.stepMulti); i++)
            {
                // Next excludes its upper bound, so each coordinate falls in -rAtom to rAtom-1.
                this.p.X = this.randX.Next(-this.rAtom, this.rAtom);
                this.p.Y = this.randX.Next(-this.rAtom, this.rAtom);
                this.r = Math.Sqrt((this.p.X * this.p.X) + (this.p.Y * this.p.Y));
                this.probDensity = this.CalculateProbabilityDensity(this.r);
                // Rejection sampling: a point is kept with probability equal to its density, and
                // any density of 1 or more always keeps it.
                if (this.probDensity >= this.rand.NextDouble())
                {
                    if (this.grfx != null)
                        this.grfx.Dispose();
                    this.grfx = this.picBox.CreateGraphics();
                    // Moves the origin to the box centre and flips Y so that positive Y points up,
                    // matching the p.Y angular factors.
                    this.grfx.TranslateTransform(this.picBox.Width / 2, this.picBox.Height / 2);
                    this.grfx.ScaleTransform(1f, -1f);
                    this.grfx.FillEllipse(this.brush, this.p.X, this.p.Y, 2f, 2f);
                }
            }
        }

        /// <summary>
        /// Returns the radial density, scaled by r squared and 0.02, times the angular factor in
        /// p.Y/r for p and d states. For example, 1s at r = 10 gives bohrRadii = 1 and 100 * 0.02 *
        /// e^-2 ≈ 0.27. At r = 0, p.Y/r is NaN, so the comparison in the caller rejects that point.
        /// </summary>
        private double CalculateProbabilityDensity(double r)
        {
            // bohrRadii is the radius in Bohr units at 10 pixels each, so r = 20 gives bohrRadii = 2.
            double bohrRadii = r / this.rBohr;
            double rSquared = Math.Pow(r, 2.0);
            double scale = 0.02;
            switch (this.qState)
            {
                case "Free":
                    if (r <= this.rAtom)
                    {
                        return 1.0;
                    }
                    break;

                case "1s":
                    return (((rSquared * scale) * Math.Exp(-2.0 * bohrRadii)));

                case "2s":
                    return ((((rSquared * scale) / 32.0) * Math.Pow(2.0 - bohrRadii, 2.0)) * Math.Exp(-bohrRadii));

                case "2p":
                    return (((((rSquared * scale) / 32.0) * Math.Pow(bohrRadii, 2.0)) * Math.Exp(-bohrRadii)) * Math.Pow(this.p.Y / r, 2.0));

                case "3s":
                    return ((((rSquared * scale) / 19683.0) * Math.Pow(((27.0 - (18.0 * bohrRadii)) + (2.0 * Math.Pow(bohrRadii, 2.0))), 2.0)) * Math.Exp((-2.0 * bohrRadii) / 3.0));

                case "3p":
                    return (((((rSquared * scale) / 3280.5) * Math.Pow(((6.0 - bohrRadii) * bohrRadii), 2.0)) * Math.Exp((-2.0 * bohrRadii) / 3.0)) * Math.Pow(this.p.Y / r, 2.0));

                case "3d":
                    return ((((rSquared * scale) / 39366.0) * Math.Pow(bohrRadii, 4.0)) * (Math.Exp((-2.0 * bohrRadii) / 3.0) * Math.Pow(((3.0 * Math.Pow(this.p.Y / r, 2.0)) - 1.0), 2.0)));

                default:
                    return 1.0;
            }
            // Reached only for "Free" points in the square's corners, beyond rAtom.
            return 0.0;
        }

        private void btnStart_Click(object sender, EventArgs e)
        {
            this.grfx.Clear(Color.Black);
        }

        private void picBox_Resize(object sender, EventArgs e)
        {
            this.grfx.Clear(Color.Black);
        }

        private void hScrollBarSpeed_Scroll(object sender, ScrollEventArgs e)
        {
            // The bar runs from 1 to 300, so a tick tries up to 300 times stepMulti points.
            this.stepsInInterval = e.NewValue;
        }

        private void cBoxQState_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.grfx.Clear(Color.Black);
            // The strings must match the combo items and the cases in CalculateProbabilityDensity.
            // An unmatched item leaves stepMulti and rAtom unchanged.
            this.qState = this.cBoxQState.SelectedItem.ToString();
            switch (this.qState)
            {
                case "Free":
                    this.stepMulti = 1;
                    this.rAtom = 300;
                    return;

                case "1s":
                    this.stepMulti = 10;
                    // This sets 10 Bohr radii at 10 pixels each, which is a 100-pixel half-width.
                    // The n = 2 states use 180 pixels, and the n = 3 states use 350.
                    this.rAtom = 10 * this.rBohr;
                    return;

                case "2s":
                    this.stepMulti = 10;
                    this.rAtom = 0x12 * this.rBohr;
                    return;

                case "2p":
                    this.stepMulti = 10;
                    this.rAtom = 0x12 * this.rBohr;
                    return;

                case "3s":
                    this.stepMulti = 10;
                    this.rAtom = 0x23 * this.rBohr;
                    return;

                case "3p":
                    this.stepMulti = 10;
                    this.rAtom = 0x23 * this.rBohr;
                    return;

                case "3d":
                    this.stepMulti = 10;
                    this.rAtom = 0x23 * this.rBohr;
                    return;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the controls and wires their handlers. The combo box's item list supplies the
        /// state names that the two switches compare against.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager manager = new System.ComponentModel.ComponentResourceManager(typeof(AtomForm));
            this.picBox = new PictureBox();
            this.btnStart = new Button();
            this.hScrollBarSpeed = new HScrollBar();
            this.lblSpeed = new Label();
            this.cBoxQState = new ComboBox();
            ((System.ComponentModel.ISupportInitialize) this.picBox).BeginInit();
            base.SuspendLayout();
            this.picBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
            this.picBox.BackColor = Color.Black;
            this.picBox.BorderStyle = BorderStyle.Fixed3D;
            this.picBox.Location = new Point(190, 6);
            this.picBox.Name = "picBox";
            this.picBox.Size = new Size(900, 0x268);
            this.picBox.TabIndex = 0;
            this.picBox.TabStop = false;
            this.picBox.Resize += new EventHandler(this.picBox_Resize);
            this.btnStart.Location = new Point(0x16, 12);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new Size(0x98, 0x1d);
            this.btnStart.TabIndex = 1;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new EventHandler(this.btnStart_Click);
            this.hScrollBarSpeed.LargeChange = 30;
            this.hScrollBarSpeed.Location = new Point(0x16, 0x88);
            this.hScrollBarSpeed.Maximum = 300;
            this.hScrollBarSpeed.Minimum = 1;
            this.hScrollBarSpeed.Name = "hScrollBarSpeed";
            this.hScrollBarSpeed.Size = new Size(0x98, 0x13);
            this.hScrollBarSpeed.SmallChange = 30;
            this.hScrollBarSpeed.TabIndex = 2;
            this.hScrollBarSpeed.Value = 1;
            this.hScrollBarSpeed.Scroll += new ScrollEventHandler(this.hScrollBarSpeed_Scroll);
            this.lblSpeed.AutoSize = true;
            this.lblSpeed.Location = new Point(0x13, 0x6f);
            this.lblSpeed.Name = "lblSpeed";
            this.lblSpeed.Size = new Size(0x26, 13);
            this.lblSpeed.TabIndex = 3;
            this.lblSpeed.Text = "Speed";
            this.cBoxQState.FormattingEnabled = true;
            this.cBoxQState.ItemHeight = 13;
            this.cBoxQState.Items.AddRange(new object[] { "Free", "1s", "2s", "2p", "3s", "3p", "3d" });
            this.cBoxQState.Location = new Point(0x16, 0x3d);
            this.cBoxQState.Name = "cBoxQState";
            this.cBoxQState.Size = new Size(90, 0x15);
            this.cBoxQState.TabIndex = 4;
            this.cBoxQState.Text = "Free";
            this.cBoxQState.SelectedIndexChanged += new EventHandler(this.cBoxQState_SelectedIndexChanged);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x444, 0x270);
            base.Controls.Add(this.cBoxQState);
            base.Controls.Add(this.lblSpeed);
            base.Controls.Add(this.hScrollBarSpeed);
            base.Controls.Add(this.btnStart);
            base.Controls.Add(this.picBox);
            base.FormBorderStyle = FormBorderStyle.FixedSingle;
            base.Icon = (Icon) manager.GetObject("$this.Icon");
            base.Name = "AtomForm";
            this.Text = "Hydrogen atom";
            ((System.ComponentModel.ISupportInitialize) this.picBox).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}

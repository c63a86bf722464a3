using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Arcade
{
    public partial class GameForm : Form
    {
        /// <summary>
        /// Object pool of 64 slots. Positions are in sixteenths of a pixel; TemplateId 0 marks a
        /// free slot and spriteKind -1 an object that is not drawn.
        /// </summary>
        private int[] posX = new int[64];
        private int[] posY = new int[64];
        private int[] spriteKind = new int[64];
        private int[] HitWidth = new int[64];
        private int[] AnimFrame = new int[64];
        private int[] Timer = new int[64];
        private int[] scoreValue = new int[64];
        private int[] state = new int[64];
        private int[] Param = new int[64];
        private int[] ExtraA = new int[64];
        private int[] ExtraB = new int[64];
        private int[] TemplateId = new int[64];
        private int[] TargetIndex = new int[64];
        private int[] SpawnArgs = new int[4];
        /// <summary>
        /// Player layer: 0 ship, 1-2 options, 3-11 shots, 12-13 charge orbs, 14 laser.
        /// AnchorHit holds the pool slot each anchor touches, or -1.
        /// </summary>
        private int[] AnchorX = new int[16];
        private int[] AnchorY = new int[16];
        private int[] ImageIndex = new int[16];
        private int[] ImageWidth = new int[16];
        private int[] ImageFrame = new int[16];
        private int[] AnchorHit = new int[16];
        /// <summary>
        /// Background layer: x, y, image, width and frame of 16 channels; backgroundParams are set by
        /// the script (speed, animation or backdrop colour).
        /// </summary>
        private int[] backgroundX = new int[16];
        private int[] backgroundY = new int[16];
        private int[] backgroundImage = new int[16];
        private int[] backgroundWidth = new int[16];
        private int[] backgroundFrame = new int[16];
        private int[] backgroundParams = new int[2];
        private Bitmap[] sprites = new Bitmap[52];
        private GCHandle[] soundBuffers = new GCHandle[25];
        /// <summary>
        /// One row per spread step optionSpread 0..8: ship x, option x offset, option y offset (all
        /// in sixteenths of a pixel) and the trail brightness XOR.
        /// </summary>
        private int[,] spreadTable =
        {
            { 1024, 768, 256, 0 },
            { 992, 688, 480, 24 },
            { 960, 608, 704, 48 },
            { 928, 528, 928, 72 },
            { 896, 448, 1152, 96 },
            { 864, 368, 1376, 120 },
            { 832, 288, 1600, 144 },
            { 800, 208, 1824, 168 },
            { 768, 128, 2048, 192 }
        };
        /// <summary>
        /// One row per anchor: pickup mode (0 all, 1 Timer 0 only, 2 Timer above 0 only) and the
        /// margin in pixels that pulls the anchor's box in.
        /// </summary>
        private int[,] hitTable =
        {
            { 0, 8 },
            { 1, 2 },
            { 1, 2 },
            { 2, 0 },
            { 2, 0 },
            { 2, 0 },
            { 2, 0 },
            { 2, 0 },
            { 2, 0 },
            { 2, 0 },
            { 2, 0 },
            { 2, 0 },
            { 1, 8 },
            { 1, 8 },
            { 2, 0 },
            { 0, 0 }
        };

        public GameForm()
        {
            ClientSize = new Size(WindowWidth, WindowHeight);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Text = AppName;
            backBuffer = new Bitmap(WindowWidth, WindowHeight);
            Canvas = Graphics.FromImage(backBuffer);
            labelFont = new Font(FontFamily.GenericMonospace, 16.5f, FontStyle.Bold, GraphicsUnit.Pixel);
            random = new Random();
            var assembly = Assembly.GetExecutingAssembly();
            for (var i = 0; i < 52; i++)
                sprites[i] = new Bitmap(assembly.GetManifestResourceStream(i + ".png"));
            for (var i = 0; i < 25; i++)
            {
                var stream = new MemoryStream();
                assembly.GetManifestResourceStream(i + ".wav").CopyTo(stream);
                soundBuffers[i] = GCHandle.Alloc(stream.ToArray(), GCHandleType.Pinned);
            }
        }

        void ScrollStarField()
        {
            for (var i = 0; i <= 14; i++)
            {
                // A star that has left at the left edge comes back in at the right edge.
                backgroundX[i] -= backgroundParams[0];
                if (backgroundX[i] < 0)
                    backgroundX[i] += WindowWidth * 16;
            }
        }
    }
}

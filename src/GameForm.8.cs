using System.Windows.Forms;

namespace Arcade
{
    public partial class GameForm : Form
    {
        /// <summary>
        /// The stage script that UpdateWorld runs row by row: {command, arg1, arg2}.
        /// </summary>
        private int[,] scoreCommands =
        {
            // Title: star field, the logo in slot 0 until a press sends it off.
            { 2, 0, 0 },
            { 1, 0, 32 },
            { 0x100, 0, 1 },
            { 0, -1, 0 },
            { 5, 1, 0 },
            { 3, 6, 0 },
            { 0, -2, 0 },
            // Back to the title.
            { 65535, 0, 0 },
        };
    }
}

/*
 * Runs a single-copy game window on a hand-written loop instead of Application.Run. Main claims a
 * named mutex and only then builds one GameForm, shows it, and calls UpdateFrame followed by
 * Application.DoEvents until the window is disposed. After the loop it calls ReleaseSounds once,
 * so sound cleanup happens only after the last frame. The constants and the instance fields
 * declared here make up the state that this one form instance carries from frame to frame, and
 * PlaySound is the Windows audio entry point that takes those flag bits.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Arcade
{
    public partial class GameForm : Form
    {
        /// <summary>
        /// PlaySound flags. All but SND_SYNC (0) are distinct bits, so they can be combined with
        /// bitwise OR into one flags value.
        /// </summary>
        private const int SND_SYNC = 0;
        /// <summary>
        /// SND_ASYNC is bit 0, so in a combined value such as SND_ASYNC | SND_LOOP the result is 1
        /// + 8 = 9, and each flag can be tested on its own with a bitwise AND.
        /// </summary>
        private const int SND_ASYNC = 1;
        private const int SND_MEMORY = 4;
        private const int SND_LOOP = 8;
        private const int SND_NOSTOP = 16;
        /// <summary>
        /// 8192 is bit 13 (0x2000), far above the other flags, so OR-ing it in never changes the
        /// lower bits already set.
        /// </summary>
        private const int SND_NOWAIT = 8192;
        /// <summary>
        /// The window title, and the name of the mutex in Main that keeps a second copy from
        /// starting.
        /// </summary>
        private const string AppName = "METAL CLAP";
        /// <summary>
        /// The 640 by 320 size has a 2:1 width-to-height ratio.
        /// </summary>
        private const int WindowWidth = 640;
        private const int WindowHeight = 320;
        private const int Setting010 = 16;
        private const int Setting011 = 30;
        /// <summary>
        /// Values repeat across these runs: Setting010 and Setting029 are both 16, and Setting011
        /// and Setting043 are both 30. A bare number therefore does not tell which constant
        /// produced it.
        /// </summary>
        private const int Setting012 = -1;
        private const int Setting013 = 0;
        private const int Setting014 = 1;
        private const int Setting015 = 2;
        private const int Setting016 = 3;
        private const int Setting017 = 4;
        private const int Setting018 = 5;
        private const int Setting019 = 6;
        private const int Setting020 = 7;
        private const int Setting021 = 8;
        private const int Setting022 = 9;
        private const int Setting023 = 10;
        private const int Setting024 = 11;
        private const int Setting025 = 12;
        private const int Setting026 = 13;
        private const int Setting027 = 14;
        private const int Setting028 = 15;
        private const int Setting029 = 16;
        private const int Setting030 = 17;
        private const int Setting031 = 18;
        private const int Setting032 = 19;
        private const int Setting033 = 20;
        private const int Setting034 = 21;
        private const int Setting035 = 22;
        private const int Setting036 = 23;
        private const int Setting037 = 24;
        private const int Setting038 = 25;
        private const int Setting039 = 26;
        private const int Setting040 = 27;
        private const int Setting041 = 28;
        private const int Setting042 = 29;
        private const int Setting043 = 30;
        private const int Setting044 = 31;
        private const int Setting045 = 32;
        private const int Setting046 = 33;
        private const int Setting047 = 34;
        private const int Setting048 = 35;
        private const int Setting049 = 36;
        private const int Setting050 = 37;
        private const int Setting051 = 38;
        private const int Setting052 = 39;
        private const int Setting053 = 40;
        private const int Setting054 = 41;
        private const int Setting055 = 42;
        private const int Setting056 = 43;
        private const int Setting057 = 44;
        private const int Setting058 = 45;
        private const int Setting059 = 46;
        private const int Setting060 = 47;
        private const int Setting061 = 48;
        private const int Setting062 = 49;
        private const int Setting063 = 50;
        private const int Setting064 = 51;
        private const int Setting065 = 52;
        /// <summary>
        /// A fresh run starts here at 0 and climbs by one to Setting091 = 25, overlapping the
        /// values of the run above.
        /// </summary>
        private const int Setting066 = 0;
        private const int Setting067 = 1;
        private const int Setting068 = 2;
        private const int Setting069 = 3;
        private const int Setting070 = 4;
        private const int Setting071 = 5;
        private const int Setting072 = 6;
        private const int Setting073 = 7;
        private const int Setting074 = 8;
        private const int Setting075 = 9;
        private const int Setting076 = 10;
        private const int Setting077 = 11;
        private const int Setting078 = 12;
        private const int Setting079 = 13;
        private const int Setting080 = 14;
        private const int Setting081 = 15;
        private const int Setting082 = 16;
        private const int Setting083 = 17;
        private const int Setting084 = 18;
        private const int Setting085 = 19;
        private const int Setting086 = 20;
        private const int Setting087 = 21;
        private const int Setting088 = 22;
        private const int Setting089 = 23;
        private const int Setting090 = 24;
        private const int Setting091 = 25;
        private const int Setting092 = 0;
        private const int Setting093 = 1;
        private const int Setting094 = 2;
        /// <summary>
        /// 256 and 512 are single distinct bits (bit 8 and bit 9), so like the SND flags they can
        /// be OR-ed together without colliding.
        /// </summary>
        private const int Setting095 = 256;
        private const int Setting096 = 512;
        private const int Setting097 = -1;
        private const int Setting098 = 0;
        private const int Setting099 = 1;
        private const int Setting100 = 2;
        private const int Setting101 = 3;
        private const int Setting102 = 4;
        private const int Setting103 = 5;
        private const int Setting104 = 6;
        private const int Setting105 = 7;
        private const int Setting106 = 8;
        private const int Setting107 = 9;
        private const int Setting108 = 50000;
        /// <summary>
        /// 99999999 is well inside the int range, whose maximum is 2147483647.
        /// </summary>
        private const int Setting109 = 99999999;
        private const int Setting110 = 5;
        private const int Setting111 = 9;
        private const int Setting112 = 16;
        private const int Setting113 = 0;
        private const int Setting114 = 1;
        private const int Setting115 = 2;
        private const int Setting116 = 32768;
        private const int Setting117 = 2;
        private const int Setting118 = 0;
        private const int Setting119 = 1;
        private const int Setting120 = 2;
        private const int Setting121 = 3;
        private const int Setting122 = 4;
        private const int Setting123 = 5;
        private const int Setting124 = 6;
        private const int Setting125 = 7;
        private const int Setting126 = 8;
        private const int Setting127 = 9;
        private const int Setting128 = 10;
        private const int Setting129 = 11;
        private const int Setting130 = 12;
        private const int Setting131 = 13;
        private const int Setting132 = 14;
        private const int Setting133 = 15;
        private const int Setting134 = 16;
        private const int Setting135 = 0;
        private const int Setting136 = 1;
        private const int Setting137 = 2;
        private const int Setting138 = 3;
        private const int Setting139 = 4;
        private const int Setting140 = 5;
        private const int Setting141 = 6;
        private const int Setting142 = 7;
        private const int Setting143 = 8;
        private const int Setting144 = 9;
        private const int Setting145 = 10;
        private const int Setting146 = 32768;
        private const int Setting147 = 20;
        private const int Setting148 = 0;
        private const int Setting149 = 1;
        private const int Setting150 = 2;
        private const int Setting151 = 3;
        private const int Setting152 = 4;
        private const int Setting153 = 320;
        private const int Setting154 = 64;
        private const int Setting155 = 4;
        private const int Setting156 = 0;
        private const int Setting157 = 1;
        private const int Setting158 = 2;
        private const int Setting159 = 0;
        private const int Setting160 = 1;
        private const int Setting161 = 0;
        private const int Setting162 = 1;
        private const int Setting163 = 2;
        private const int Setting164 = 3;
        private const int Setting165 = 4;
        /// <summary>
        /// These are instance fields of the one form Main creates, so their values persist across
        /// every UpdateFrame call for the whole run.
        /// </summary>
        private Bitmap backBuffer;
        private Graphics Canvas;
        private Font labelFont;
        private int mirrorWidth;
        private int lastSound;
        private int lastPriority;
        private Random random;
        private int FrameFlags;
        private int StageCode;
        private int highScore;
        private int score;
        private int lives;
        private int backgroundPattern;
        private int PhaseCode;
        private int playerSpeed;
        private int invulnerableTime;
        private int optionSpread;
        private int trailShade;
        private int SfxState;
        private int laserStage;
        private int laserGauge;
        private int recoilTime;
        private int SpawnDelay;
        private int activeCount;
        private int currentSlot;
        private int repeatCount;
        private int scriptRow;
        private int activeSlot;
        private int ShotDeltaX;
        private int ShotDeltaY;
        private int pauseEnabled;
        private int gameMode;
        private int frameCounter2;

        /// <summary>
        /// The sound argument is an IntPtr rather than a string, so the same import can receive a
        /// pointer to sound data held in memory when SND_MEMORY is set. Under the Win32 contract
        /// the module argument must be IntPtr.Zero unless a resource flag is passed, and the bool
        /// result is false when the sound cannot be played.
        /// </summary>
        [DllImport("winmm.dll")]
        private static extern bool PlaySound(IntPtr sound, IntPtr module, int flags);

        // メイン
        [STAThread]
        public static void Main()
        {
            // 二重起動防止
            Mutex mutex = new Mutex(false, AppName);
            // A zero timeout makes WaitOne return at once. It returns true when this process gains
            // ownership of the named mutex, and false when another running copy already holds it.
            // In the false case the game loop is skipped and Main goes straight to closing the
            // mutex and returning.
            if (mutex.WaitOne(0, false))
            {
                // Show only makes the window visible and returns. Nothing pumps messages for it
                // until the loop below calls DoEvents.
                GameForm form = new GameForm();
                form.Show();
                // IsDisposed becomes true once the window has been closed and disposed through
                // message processing, and that is the only exit from this loop.
                while (!form.IsDisposed)
                {
                    // Each pass advances the game by one UpdateFrame call and then lets Windows
                    // deliver queued input, paint and close messages. Without DoEvents the window
                    // would freeze and could never be closed. The loop has no delay of its own.
                    form.UpdateFrame();
                    Application.DoEvents();
                }
                // ReleaseSounds is reached only by the copy that won the mutex, and only after the
                // window is gone, so no further UpdateFrame call can follow it.
                form.ReleaseSounds();
            }

            // KeepAlive keeps the mutex object reachable until this point. Otherwise the garbage
            // collector could collect it during the long loop, freeing the name and letting a
            // second copy start.
            GC.KeepAlive(mutex);
            // Close runs on both paths, whether or not this process won the wait, so the handle
            // opened by the constructor is always disposed before Main returns.
            mutex.Close();
        }
    }
}

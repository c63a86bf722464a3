using System;
using System.Reflection;
using System.Windows.Forms;

namespace Arcade.Tests
{
    /// <summary>
    /// Drives a GameForm through its own frame and input methods; private members are reached by
    /// reflection.
    /// </summary>
    sealed class Game : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public readonly GameForm Form = new GameForm();

        public void Frames(int count = 1)
        {
            for (var i = 0; i < count; i++)
                Call("UpdateFrame");
        }

        public object Call(string name, params object[] args)
        {
            foreach (var m in typeof(GameForm).GetMethods(Any))
                if (m.Name == name && m.GetParameters().Length == args.Length)
                    return m.Invoke(Form, args);
            throw new MissingMethodException(name);
        }

        public T Get<T>(string name) => (T)typeof(GameForm).GetField(name, Any).GetValue(Form);
        public void Set(string name, object value) => typeof(GameForm).GetField(name, Any).SetValue(Form, value);
        public int this[string name]
        {
            get => Get<int>(name);
            set => Set(name, value);
        }
        public int[] Array(string name) => Get<int[]>(name);

        public void KeyDown(Keys key = Keys.Space) => Call("OnKeyDown", new KeyEventArgs(key));
        public void KeyUp(Keys key = Keys.Space) => Call("OnKeyUp", new KeyEventArgs(key));

        /// <summary>Holds the button for the given frames, then releases it.</summary>
        public void Press(int frames = 1)
        {
            KeyDown();
            Frames(frames);
            KeyUp();
        }

        /// <summary>Index of the first script row whose command is the given template.</summary>
        public int Row(int command) => Find(command, null, 1);

        /// <summary>Index of the nth script row with this command (and first argument).</summary>
        public int Find(int command, int? arg1, int nth)
        {
            var script = Get<int[,]>("script");
            for (var i = 0; i < script.GetLength(0); i++)
                if (script[i, 0] == command && (arg1 == null || script[i, 1] == arg1) && --nth == 0)
                    return i;
            throw new ArgumentException($"no row {command:x}");
        }

        /// <summary>First row of stage n (from 2): the row after the script adds the (n-1)th point.</summary>
        public int Stage(int n) => Find(8, 1, n - 1) + 1;

        /// <summary>Starts a game from the title and waits until the ship can be steered.</summary>
        public void Start()
        {
            Frames(50);
            Press();
            for (var i = 0; i < 300 && !(this["PhaseCode"] == 1 && this["scriptRow"] > Row(0x100) + 4); i++)
                Frames();
        }

        /// <summary>Clears the field and runs the script from the given row.</summary>
        public void Jump(int row)
        {
            Call("ResetPool");
            this["scriptRow"] = row;
        }

        public int Count(int template)
        {
            var n = 0;
            foreach (var t in Array("TemplateId"))
                if (t == template)
                    n++;
            return n;
        }

        /// <summary>Slot of the first object of this template that is drawn on the field.</summary>
        public int OnField(int template)
        {
            for (var i = 0; i < 64; i++)
                if (Array("TemplateId")[i] == template && Array("spriteKind")[i] != -1 && Array("posX")[i] < 10240 && Array("posY")[i] < 5120)
                    return i;
            return -1;
        }

        /// <summary>Runs frames until the condition holds, at most the given number.</summary>
        public bool Until(Func<bool> condition, int frames)
        {
            for (var i = 0; i < frames; i++)
            {
                if (condition())
                    return true;
                Frames();
            }
            return condition();
        }

        /// <summary>True when an enemy bullet of an object of this template is in flight.</summary>
        public bool BulletOf(int template)
        {
            for (var i = 0; i < 64; i++)
                if (Array("TemplateId")[i] == 0x9800 && Array("spriteKind")[i] == 49 && Array("Param")[i] == template)
                    return true;
            return false;
        }

        public void Dispose()
        {
            Call("ReleaseSounds");
            Form.Dispose();
        }
    }
}

using System;
using System.Reflection;
using System.Windows.Forms;
using Arcade;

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
        public int this[string name]
        {
            get => Get<int>(name);
            set => typeof(GameForm).GetField(name, Any).SetValue(Form, value);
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
        public int Row(int command)
        {
            var script = Get<int[,]>("scoreCommands");
            for (var i = 0; i < script.GetLength(0); i++)
                if (script[i, 0] == command)
                    return i;
            throw new ArgumentException($"no row {command:x}");
        }

        /// <summary>Starts a game from the title and waits until the ship can be steered.</summary>
        public void Start()
        {
            Frames(50);
            Press();
            for (var i = 0; i < 300 && !(this["PhaseCode"] == 1 && this["flashTimer"] > Row(0x100) + 4); i++)
                Frames();
        }

        /// <summary>Clears the field and runs the script from the given row.</summary>
        public void Jump(int row)
        {
            Call("ResetParticles");
            this["flashTimer"] = row;
        }

        public int Count(int template)
        {
            var n = 0;
            foreach (var t in Array("TemplateId"))
                if (t == template)
                    n++;
            return n;
        }

        public void Dispose()
        {
            Call("ReleaseSounds");
            Form.Dispose();
        }
    }
}

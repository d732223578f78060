using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using WelneDor.BitPit.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelneDor.BitPit.Tests
{
    /// <summary>
    /// One start of the host, as from the command line: the game's static state is cleared first, as
    /// a new process would have it, and settings go to a file of the test's own.
    /// </summary>
    public class Game : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly string PrefsFile;
        private readonly TempFile ownPrefs;

        public Game(string scene, string prefsFile = null)
        {
            foreach (Type type in typeof(MasterController).Assembly.GetTypes())
                foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsLiteral && !f.IsInitOnly && !type.ContainsGenericParameters)
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            PrefsFile = prefsFile ?? (ownPrefs = new TempFile()).Path;
            Session = new Session(Output, PrefsFile);
            Assert.True(Session.Start(scene));
        }

        public Session Session { get; private set; }

        public Game Do(params string[] commands)
        {
            foreach (string command in commands)
                Session.Do(command);
            return this;
        }

        public static IEnumerable<GameObject> Active(string name)
        {
            return Engine.Objects.Where(go => go.activeInHierarchy && go.name == name);
        }

        public static GameObject One(string name)
        {
            return Engine.Objects.First(go => go.name == name);
        }

        public static string Text(string name)
        {
            return One(name).GetComponent<Text>().text;
        }

        public static T Find<T>() where T : UnityEngine.Object
        {
            return UnityEngine.Object.FindObjectOfType<T>();
        }

        /// <summary>Checks that nothing failed, then lets go of every key and pad, as a new process would start, and deletes its own prefs file.</summary>
        public void Dispose()
        {
            string output = Output.ToString();
            for (int n = 1; n <= 4; n++)
                Session.Do("unplug " + n);
            foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
                Session.Do("up " + key);
            if (ownPrefs != null)
                ownPrefs.Dispose();
            Assert.DoesNotContain("error:", output);
        }
    }

    /// <summary>A file in the temp folder, deleted when the test that made it ends.</summary>
    public sealed class TempFile : IDisposable
    {
        public readonly string Path = System.IO.Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(Path);
        }
    }
}

/*
 * Drives the game from typed commands. Start points the engine's output at the writer, registers
 * the scenes, checks the named scene, loads saved prefs and resets time scale, quit flag and sound
 * log before loading. Program calls Do only after Start has returned true. Do turns each line into
 * key, pad, wait, look and xinput actions, steps the engine only through Frames, and returns the
 * engine's quit flag inverted, so the caller stops reading once the game quits. The pads array
 * tracks which of four virtual pads are attached, in step with the Imports pad slots the xinput
 * command reads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using DarkTonic.MasterAudio;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using XInputDotNetPure;

namespace WelneDor.BitPit.Host
{
    /// <summary>One run of the game: loads a scene, then takes the typed commands.</summary>
    public class Session
    {
        private readonly TextWriter output;
        private readonly string prefsFile;
        /// <summary>
        /// Slot n - 1 holds pad n while it is plugged in and null otherwise, so pad numbers run 1
        /// to 4.
        /// </summary>
        private readonly InputDevice[] pads = new InputDevice[4];

        public Session(TextWriter output, string prefsFile)
        {
            this.output = output;
            this.prefsFile = prefsFile;
        }

        public bool Start(string scene)
        {
            // Set first, before any scene is registered or loaded.
            Engine.Output = output;
            Scenes.Register();
            // Checked before prefs are loaded, so an unknown name leaves them untouched, and
            // Program exits with 1.
            if (!Engine.HasScene(scene))
            {
                output.WriteLine("no scene named " + scene + "; scenes: Intro, Main Menu, Pit, Lite");
                return false;
            }
            PlayerPrefs.Load(prefsFile);
            // A fresh run starts at normal speed, with the quit flag clear and an empty sound log.
            Time.timeScale = 1f;
            Engine.QuitRequested = false;
            MasterAudio.Played.Clear();
            Engine.LoadScene(scene);
            return true;
        }

        /// <summary>Runs one command; false once the game has quit.</summary>
        public bool Do(string line)
        {
            // Empty entries are dropped, so doubled spaces are harmless, and a blank line does
            // nothing and keeps the session going.
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            try
            {
                switch (words[0])
                {
                    case "down":
                    case "up":
                        // The key name is the rest of the trimmed line after the word, as in "down
                        // LeftArrow"; Key trims it and parses it ignoring case.
                        Input.SetKey(Key(line.Trim().Substring(words[0].Length)), words[0] == "down");
                        break;
                    case "press":
                        // "press" has five letters, so Substring(5) leaves the key name. The key
                        // is held for one frame, then released with one more frame stepped, so the
                        // release is seen too.
                        KeyCode key = Key(line.Trim().Substring(5));
                        Input.SetKey(key, true);
                        Frames(1);
                        Input.SetKey(key, false);
                        Frames(1);
                        break;
                    case "pad":
                        // Form: pad N down|up CONTROL, as in "pad 1 down Action1". The control
                        // name parses ignoring case, and any word other than "down" counts as up.
                        Pad(int.Parse(words[1])).SetControl((InputControlType)Enum.Parse(typeof(InputControlType), words[3], true), words[2] == "down");
                        // Each pad command bumps this slot's packet number, which "xinput N"
                        // prints.
                        Imports.Pads[int.Parse(words[1]) - 1].State.dwPacketNumber++;
                        break;
                    case "unplug":
                        Unplug(int.Parse(words[1]));
                        break;
                    case "wait":
                        // Seconds become whole frames: with a frame time of 0.02 s, "wait 0.5"
                        // steps 25 frames, while a wait that rounds to zero or below steps none.
                        Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Engine.FrameTime));
                        break;
                    case "look":
                        Look();
                        break;
                    case "xinput":
                        XInput(words);
                        break;
                    case "quit":
                        return false;
                    default:
                        output.WriteLine("unknown command: " + words[0]);
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
            {
                // Parse and index errors, such as a pad number outside 1 to 4, print this and keep
                // the session going; any other exception passes up to the caller.
                output.WriteLine("bad command: " + line.Trim());
            }
            // Returns false once the engine has asked to quit, even partway through a command.
            return !Engine.QuitRequested;
        }

        private static KeyCode Key(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name.Trim(), true);
        }

        private void Frames(int count)
        {
            // Stops early as soon as the engine asks to quit.
            for (int i = 0; i < count && !Engine.QuitRequested; i++)
                Engine.Step();
        }

        /// <summary>The first use of pad N plugs it in.</summary>
        private InputDevice Pad(int n)
        {
            // n is counted from 1; 0 or anything above 4 throws IndexOutOfRangeException, which Do
            // reports as a bad command.
            if (pads[n - 1] == null)
            {
                pads[n - 1] = new InputDevice("Pad " + n);
                InputManager.AttachDevice(pads[n - 1]);
                Imports.Pads[n - 1].Connected = true;
                output.WriteLine("pad " + n + " plugged in");
            }
            return pads[n - 1];
        }

        private void Unplug(int n)
        {
            // Unplugging a pad that was never plugged in does nothing and prints nothing.
            if (pads[n - 1] == null)
                return;
            InputManager.DetachDevice(pads[n - 1]);
            pads[n - 1] = null;
            // Unplugged, the device stops its motors and forgets its state.
            Imports.Pads[n - 1] = new Imports.Pad();
            output.WriteLine("pad " + n + " unplugged");
        }

        private void XInput(string[] words)
        {
            int n = int.Parse(words[1]);
            PlayerIndex index = (PlayerIndex)(n - 1);
            // With two motor values, as in "xinput 1 0.5 1", the vibration is set and the stored
            // motor values are printed back; with only a pad number, the connection and the packet
            // number are printed.
            if (words.Length >= 4)
            {
                GamePad.SetVibration(index, float.Parse(words[2], CultureInfo.InvariantCulture), float.Parse(words[3], CultureInfo.InvariantCulture));
                Imports.Pad pad = Imports.Pads[n - 1];
                output.WriteLine("xinput " + n + ": motors " + pad.LeftMotor.ToString(CultureInfo.InvariantCulture) + " " + pad.RightMotor.ToString(CultureInfo.InvariantCulture));
                return;
            }
            GamePadState state = GamePad.GetState(index);
            output.WriteLine("xinput " + n + ": " + (state.IsConnected ? "connected" : "not connected") + ", packet " + state.PacketNumber);
        }

        /// <summary>Prints what the screen would show, and the sound groups played since the last look.</summary>
        public void Look()
        {
            output.WriteLine(string.Format(CultureInfo.InvariantCulture, "scene {0}, time {1:0.00} s, time scale {2:0.00}", Engine.ActiveScene, Engine.SceneTime, Time.timeScale));
            foreach (GameObject go in Engine.Objects)
            {
                // Objects not active in the hierarchy, hidden parents included, are skipped.
                if (!go.activeInHierarchy)
                    continue;
                List<string> parts = new List<string>();
                Camera camera = go.GetComponent<Camera>();
                if (camera != null)
                {
                    CC_HueSaturationValue hsv = go.GetComponent<CC_HueSaturationValue>();
                    // The tilt is the camera's z rotation; the hue reads 0 when no hue component
                    // is on it.
                    parts.Add(string.Format(CultureInfo.InvariantCulture, "tilt {0:0.00} rect {1} hue {2:0.0}", go.transform.eulerAngles.z, camera.rect, hsv == null ? 0f : hsv.hue));
                }
                Text text = go.GetComponent<Text>();
                if (text != null)
                    parts.Add("text \"" + text.text.Replace("\n", " | ") + "\"");
                Image image = go.GetComponent<Image>();
                if (image != null)
                    parts.Add(string.Format(CultureInfo.InvariantCulture, "fill {0:0.00}", image.fillAmount));
                SpriteRenderer sprite = go.GetComponent<SpriteRenderer>();
                if (sprite != null)
                    parts.Add("sprite " + (sprite.sprite == null ? "none" : sprite.sprite.name) + (sprite.color == Color.white ? string.Empty : " colour " + sprite.color));
                Collider2D collider = go.GetComponent<Collider2D>();
                if (collider != null)
                    parts.Add(collider.isTrigger ? "trigger" : "solid");
                // Only objects with at least one of these parts get a line.
                if (parts.Count > 0)
                    output.WriteLine("  " + go.name + " " + go.transform.position + ": " + string.Join(", ", parts));
            }
            foreach (InputDevice pad in InputManager.Devices)
                output.WriteLine(string.Format(CultureInfo.InvariantCulture, "  {0}: vibration {1:0.0}", pad.Name, pad.Vibration));
            output.WriteLine("sounds: " + string.Join(", ", MasterAudio.Played));
            MasterAudio.Played.Clear();
        }
    }
}

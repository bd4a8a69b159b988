/*
 * Runs the game from the console. Main registers the scene builders, builds the first scene, runs
 * the engine for StartSeconds and prints the screen. It then reads lines until Engine.HasQuit is
 * set or input ends. Execute splits each line into a verb and an argument, then acts on a UI
 * component found by object name in Engine.Objects. The screen is printed again only when a
 * command returns true, so a rejected line prints just its message.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The host: does Unity's part of starting the game. It registers the scene builders, creates
    /// the first scene, runs frames and reads one command a line (see README).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Seconds handed to Engine.Run before the first screen is printed.
        /// </summary>
        private const float StartSeconds = 5f;

        public static void Main(string[] args)
        {
            Scenes.Register();
            Scenes.BuildFirstScene();
            Engine.Run(StartSeconds);
            PrintScreen();

            string line;
            // HasQuit is tested before reading, so no further line is read after quit; a null from
            // ReadLine at the end of input also ends the loop.
            while (!Engine.HasQuit && (line = Console.ReadLine()) != null)
            {
                if (Execute(line.Trim()))
                {
                    PrintScreen();
                }
            }
        }

        /// <summary>
        /// Runs one command; false when the line is not a command.
        /// </summary>
        public static bool Execute(string command)
        {
            // At most two parts: the verb and the rest of the line. For example, "type MailInput
            // hello world" gives "type" and "MailInput hello world"; an empty line gives no parts
            // and falls to the help text.
            var parts = command.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            var argument = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts.Length > 0 ? parts[0] : string.Empty)
            {
                case "click":
                    var button = FindButton(argument);
                    if (button == null)
                    {
                        Console.WriteLine("no active button " + argument);
                        return false;
                    }
                    button.OnClick();
                    // One frame after the click lets its effects run before the screen is printed.
                    Engine.Frame();
                    return true;
                case "type":
                    // The text keeps its spaces: "MailInput hello world" gives the name
                    // "MailInput" and the text "hello world"; with no text, the input is emptied.
                    var words = argument.Split(new[] { ' ' }, 2);
                    var input = FindInput(words[0]);
                    if (input == null)
                    {
                        Console.WriteLine("no active input " + words[0]);
                        return false;
                    }
                    input.value = words.Length > 1 ? words[1] : string.Empty;
                    return true;
                case "wait":
                    float seconds;
                    // Invariant culture, so "0.5" parses the same whatever the machine's culture
                    // is.
                    if (!float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        Console.WriteLine("wait takes seconds");
                        return false;
                    }
                    Engine.Run(seconds);
                    return true;
                case "pause":
                    Engine.SetPaused(true);
                    Engine.Frame();
                    return true;
                case "resume":
                    Engine.SetPaused(false);
                    Engine.Frame();
                    return true;
                case "quit":
                    // Returns true, so the screen prints once more before Main's loop checks
                    // Engine.HasQuit.
                    Engine.Quit();
                    return true;
                default:
                    Console.WriteLine("commands: click NAME, type NAME TEXT, wait SECONDS, pause, resume, quit");
                    return false;
            }
        }

        /// <summary>
        /// Returns the first object in Engine.Objects that has this name, is active in the
        /// hierarchy and has a UIButton that is both enabled and isEnabled. A same-named object
        /// that fails is skipped and the search goes on; the result is null when none qualifies.
        /// </summary>
        public static UIButton FindButton(string name)
        {
            foreach (var gameObject in Engine.Objects)
            {
                if (gameObject.name == name && gameObject.activeInHierarchy)
                {
                    var button = gameObject.GetComponent<UIButton>();
                    if (button != null && button.enabled && button.isEnabled)
                    {
                        return button;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike FindButton, this does not check the UIInput's enabled flag; only the name,
        /// activeInHierarchy and the component's presence count.
        /// </summary>
        public static UIInput FindInput(string name)
        {
            foreach (var gameObject in Engine.Objects)
            {
                if (gameObject.name == name && gameObject.activeInHierarchy && gameObject.GetComponent<UIInput>() != null)
                {
                    return gameObject.GetComponent<UIInput>();
                }
            }
            return null;
        }

        /// <summary>
        /// Each active label's and input's name and text, and each active, enabled button's name.
        /// </summary>
        public static void PrintScreen()
        {
            // The dashes separate one printed screen from the next; objects print in
            // Engine.Objects order.
            Console.WriteLine("----");
            foreach (var gameObject in Engine.Objects)
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                foreach (var label in gameObject.GetComponents<UILabel>())
                {
                    if (label.enabled)
                    {
                        Console.WriteLine("{0}: {1}", gameObject.name, label.text);
                    }
                }
                foreach (var input in gameObject.GetComponents<UIInput>())
                {
                    Console.WriteLine("{0}: {1}", gameObject.name, input.value);
                }
                foreach (var button in gameObject.GetComponents<UIButton>())
                {
                    if (button.enabled && button.isEnabled)
                    {
                        Console.WriteLine("[{0}]", gameObject.name);
                    }
                }
            }
        }
    }
}

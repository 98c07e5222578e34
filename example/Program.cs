/*
 * Builds the boot and Game scenes in code, setting every inspector field before Engine.Build wakes
 * the objects, then plays a round from console commands. Start checks the arguments, calls Boot,
 * sets the round type on App.Instance and moves to the Game scene. Run turns each command line
 * into input, a button click or waiting, followed by frame steps. Describe prints the grid, queue,
 * score, clock and visible screens. Time moves only through Frames, in steps of FRAME_SECONDS, so
 * a command's effects show in the printout that follows it.
 */
using ColorCrunch.Audio;
using ColorCrunch.Game;
using ColorCrunch.Menu;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace ColorCrunch.Example
{
    /// <summary>
    /// The start: does the engine's part for the game's scenes (the objects and inspector values that
    /// they would hold) on the stand-in, then plays from typed commands.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// One thirtieth of a second per stepped frame, so a wait of 1 second becomes 30
        /// Engine.Step calls.
        /// </summary>
        public const float FRAME_SECONDS = 1f / 30f;

        const string USAGE = "commands: tap COLUMN ROW, wait SECONDS, key J|K|R, click rate|later|never|saveme|continue, quit";

        public static int Main(string[] args)
        {
            // Start returns false for bad arguments before anything is built, so only the usage
            // line is printed and exit code 1 is returned.
            if (!Start(args))
            {
                System.Console.WriteLine("usage: dotnet run --project example [boosted MORE_TIME|FEWER_TILE_TYPES|BIGGER_GRID]");
                return 1;
            }
            System.Console.WriteLine(USAGE);
            System.Console.WriteLine(Describe());
            string line;
            // Reading stops at end of input or at a line that is exactly quit once trimmed. Run's
            // message replaces the state printout only when the command could not be used.
            while ((line = System.Console.ReadLine()) != null && line.Trim() != "quit")
            {
                System.Console.WriteLine(Run(line) ?? Describe());
            }
            return 0;
        }

        /// <summary>
        /// Boots, sets the round type as the menu would, and goes to the round.
        /// </summary>
        public static bool Start(params string[] args)
        {
            // Used only when the arguments name a boost; with no arguments nothing is stored on
            // App.
            var boost = App.BoostType.MORE_TIME;
            // Accepted forms are no arguments, or exactly "boosted" plus a BoostType name matched
            // case-sensitively, such as "boosted BIGGER_GRID". Anything else, including "boosted"
            // alone, fails before Boot.
            if (args.Length != 0 && (args.Length != 2 || args[0] != "boosted" || !System.Enum.TryParse(args[1], out boost)))
            {
                return false;
            }
            Boot();
            // App.Instance is assigned only in App's Awake, which Engine.Build runs after the
            // builder returns, so the round type can be set only after Boot.
            if (args.Length == 2)
            {
                App.Instance.GameTypeValue = App.GameType.BOOSTED;
                App.Instance.BoostTypeValue = boost;
            }
            // Frames(1) keeps stepping while IsInTransition is true, so Start returns only once
            // the transition has finished.
            App.Instance.SceneTransitionAnimator.AnimateTo("Game");
            Frames(1);
            return true;
        }

        /// <summary>
        /// The boot scene: the App with its music, sounds and scene transition; registers "Game".
        /// </summary>
        public static void Boot()
        {
            // The lambda runs with Engine.Building set, so SetActive wakes nothing, and Awake and
            // OnEnable run only after every field below is assigned. App.Instance is still null
            // here, which is why the local app is used.
            Engine.Build(() =>
            {
                var app = Add<App>(null, "App");

                app.Music = Add<MusicPlayer>(app.transform, "Music");
                app.Music.Source = app.Music.gameObject.AddComponent<AudioSource>();
                app.Music.MusicFilter = app.Music.gameObject.AddComponent<AudioLowPassFilter>();
                app.Music.NormalFrequency = 22000f;
                app.Music.FadedFrequency = 1000f;
                app.Music.FadeInTime = 1f;
                app.Music.FadeOutTime = 1f;

                app.Sound = Add<SoundPlayer>(app.transform, "Sound");
                foreach (SoundPlayer.SoundType type in System.Enum.GetValues(typeof(SoundPlayer.SoundType)))
                {
                    var name = type.ToString();
                    // PLACE_TILE gets an AscendingAudio, any type whose name starts with BURST
                    // gets a RandomPitchAudio, and the rest get a NormalAudio. Each source sits on
                    // its own child of the Sound object.
                    var source = type == SoundPlayer.SoundType.PLACE_TILE ? Add<AscendingAudio>(app.Sound.transform, name)
                        : name.StartsWith("BURST") ? Add<RandomPitchAudio>(app.Sound.transform, name)
                        : (AudioBase)Add<NormalAudio>(app.Sound.transform, name);
                    source.gameObject.AddComponent<AudioSource>();
                    if (source is AscendingAudio ascending)
                    {
                        ascending.MaxPitchModifier = 0.5f;
                        ascending.TimePerPlay = 0.2f;
                        ascending.MaxTime = 1f;
                    }
                    // Each SoundType has its list under the same name in PascalCase.
                    var field = string.Concat(name.Split('_').Select(w => w[0] + w.Substring(1).ToLowerInvariant()));
                    // For example, BURST_SET_SMALL becomes BurstSetSmall. Every SoundType needs a
                    // public field of that name on SoundPlayer; if one is missing, GetField
                    // returns null and SetValue throws, stopping Boot. Each list holds the one
                    // source made here.
                    typeof(SoundPlayer).GetField(field).SetValue(app.Sound, new List<AudioBase> { source });
                }

                app.SceneTransitionAnimator = Add<SceneTransitionAnimator>(app.transform, "Transition");
                app.SceneTransitionAnimator.Animator = app.SceneTransitionAnimator.gameObject.AddComponent<Animator>();
                app.SceneTransitionAnimator.TransitionTime = 0.5f;
            });
            // Engine.LoadScene("Game") destroys every root object that is not marked kept and then
            // builds this scene. App survives because its Awake calls DontDestroyOnLoad.
            Engine.RegisterScene("Game", BuildGame);
        }

        /// <summary>
        /// The "Game" scene. Screens that start hidden are inactive; prefabs live under an inactive
        /// holder.
        /// </summary>
        public static void BuildGame()
        {
            // BuildGame runs inside Engine.Build through LoadScene, so, as in Boot, every field is
            // set before any script wakes.
            var shaker = Add<CameraShaker>(null, "Main Camera");
            shaker.gameObject.AddComponent<Camera>();
            shaker.DecayPerSecond = 2f;

            var background = Add<SpriteRenderer>(null, "Background");
            background.gameObject.AddComponent<RandomBackgroundSelector>().Backgrounds = new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };

            var controller = Add<GameController>(null, "Game Controller");
            controller.CamShaker = shaker;
            controller.PlayingArea = Add<BoxCollider2D>(null, "Playing Area");
            controller.PlayingArea.size = new Vector2(10f, 10f);
            controller.QueueArea = Add<BoxCollider2D>(null, "Queue Area");
            controller.QueueArea.size = new Vector2(6f, 2f);
            controller.QueueArea.transform.position = new Vector3(0f, 7f, 0f);
            controller.TileContainer = new GameObject("Tiles").transform;
            controller.QueuedContainer = new GameObject("Queued Tiles").transform;
            controller.NextArrow = new GameObject("Next Arrow");
            controller.ScoreText = Add<Text>(null, "Score");
            controller.ScoreText.text = "0";
            controller.BurstTilePopupCanvas = Add<Canvas>(null, "Popup Canvas");
            controller.BurstTileFormatString = "+{0}";
            controller.GridSize = 5;
            controller.BurstSize = 3;
            controller.QueuedCount = 3;
            controller.SaveMeTime = 10;
            controller.WallsNormalGridMode = 3;
            controller.WallsBigGridMode = 5;
            controller.BaseScorePerTile = 10f;
            controller.ExcessModifier = 1.5f;
            controller.StaggerBetweenAutoBurstsAtEnd = new GameController.ValueRange { Min = 0.1f, Max = 0.3f };
            controller.DefaultTile = new GameController.TileView { Sprite = new Sprite(), Colour = new Color(0.5f, 0.5f, 0.5f) };
            controller.TileViews = new[] { new Color(1f, 0f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f), new Color(1f, 1f, 0f) }
                .Select(c => new GameController.TileView { Sprite = new Sprite(), Colour = c }).ToList();

            var prefabs = new GameObject("Prefabs");
            // The holder is inactive, so nothing under it is woken. Otherwise each BurstParticles
            // prefab would run Awake and schedule its own destruction after Lifetime seconds.
            prefabs.SetActive(false);
            controller.TilePrefab = new GameObject("Tile Prefab");
            controller.TilePrefab.transform.SetParent(prefabs.transform, false);
            controller.TilePrefab.AddComponent<Animator>();
            var tile = Add<SpriteRenderer>(controller.TilePrefab.transform, "Tile");
            tile.gameObject.AddComponent<BoxCollider2D>();
            tile.gameObject.AddComponent<Tile>();

            controller.BurstEffects = new List<GameController.BurstEffect>();
            // Three burst effects with BurstCountOver values of 0, 3 and 5; each visual object is
            // named after its sound.
            foreach (var (sound, over) in new[] { (SoundPlayer.SoundType.BURST_SET_SMALL, 0), (SoundPlayer.SoundType.BURST_SET_MEDIUM, 3), (SoundPlayer.SoundType.BURST_SET_LARGE, 5) })
            {
                var visuals = Add<BurstParticles>(prefabs.transform, sound.ToString());
                visuals.Particles = visuals.gameObject.AddComponent<ParticleSystem>();
                visuals.Lifetime = 1f;
                controller.BurstEffects.Add(new GameController.BurstEffect { Visuals = visuals, Sound = sound, BurstCountOver = over });
            }

            controller.BurstTilePopup = Add<TileScorePopup>(prefabs.transform, "Score Popup");
            controller.BurstTilePopup.Text = controller.BurstTilePopup.gameObject.AddComponent<Text>();
            controller.BurstTilePopup.TimeToFade = 0.5f;
            controller.BurstTilePopup.TimeToDie = 1f;

            var thrown = Add<Rigidbody2D>(prefabs.transform, "Thrown Tile");
            thrown.gameObject.AddComponent<SpriteRenderer>();
            var throwTile = thrown.gameObject.AddComponent<ThrowTile>();
            throwTile.MinX = -5f;
            throwTile.MaxX = 5f;
            throwTile.MinY = 5f;
            throwTile.MaxY = 10f;
            controller.ThrownTile = thrown.gameObject;

            controller.Timer = Add<Timer>(null, "Timer");
            controller.Timer.Controller = controller;
            controller.Timer.ClockHand = Add<Image>(controller.Timer.transform, "Clock Hand");
            controller.Timer.ClockHand.fillAmount = 0f;
            controller.Timer.StartColour = new Color(0f, 1f, 0f);
            controller.Timer.EndColour = new Color(1f, 0f, 0f);
            controller.Timer.StartSeconds = 60f;
            controller.Timer.BoostedStartSeconds = 90f;
            controller.Timer.ClockTickSeconds = 5f;

            // Built inactive, so its scripts get neither Awake nor OnEnable until it is activated.
            // The controller receives this in-scene object as RatingPrefab.
            var rating = Add<RatingManager>(null, "Rating Prompt", false);
            rating.Animator = rating.gameObject.AddComponent<Animator>();
            rating.RateButton = Add<Button>(rating.transform, "Rate");
            rating.LaterButton = Add<Button>(rating.transform, "Later");
            rating.NeverButton = Add<Button>(rating.transform, "Never");
            controller.RatingPrefab = rating.gameObject;

            controller.BoostExplainer = Add<BoostExplainer>(null, "Boost Explainer", false);
            controller.BoostExplainer.Text = Add<Text>(controller.BoostExplainer.transform, "Text");
            controller.BoostExplainer.ContinueButton = Add<Button>(controller.BoostExplainer.transform, "Continue");

            // Also inactive: the overlay's Awake hooks the save-me button and its OnEnable fades
            // the music, so both wait until the overlay is shown.
            var overlay = Add<EndGameOverlay>(null, "End Game Overlay", false);
            overlay.Controller = controller;
            overlay.SaveMeButton = Add<Button>(overlay.transform, "Save Me");
            overlay.SaveMeButtonText = Add<Text>(overlay.SaveMeButton.transform, "Save Me Text");
            overlay.SaveMeButton.gameObject.AddComponent<Image>();
            var adButton = overlay.SaveMeButton.gameObject.AddComponent<RewardedAdImageButton>();
            adButton.Button = overlay.SaveMeButton;
            adButton.Enabled = new Color(1f, 1f, 1f);
            adButton.Disabled = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            controller.EndGameOverlay = overlay.gameObject;
        }

        /// <summary>
        /// Runs one command; a message when it cannot be read, else null.
        /// </summary>
        public static string Run(string line)
        {
            // RemoveEmptyEntries lets repeated spaces pass, so "tap  1   2" still gives three
            // words.
            var words = line.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
            // GridSizeInUse bounds tap coordinates. With a size of 5, columns and rows 0 to 4 are
            // valid, and "tap 5 0" is reported as off the grid.
            var size = Object.FindObjectOfType<GameController>().GridSizeInUse;
            switch (words.FirstOrDefault())
            {
                // A case whose guard fails, such as a non-numeric coordinate or a wrong word
                // count, falls to default and returns the usage message.
                case "tap" when words.Length == 3 && int.TryParse(words[1], out var column) && int.TryParse(words[2], out var row):
                    if (column < 0 || row < 0 || column >= size || row >= size)
                    {
                        return $"({column}, {row}) is off the grid";
                    }
                    var tile = Grid()[column, row];
                    if (tile == null)
                    {
                        return $"({column}, {row}) is a wall";
                    }
                    // The press is read during the next frame's Updates. Engine.Step clears input
                    // at the end of that frame, so exactly one frame sees it.
                    Input.Press(tile.transform.position);
                    Frames(1);
                    break;
                // Seconds are parsed with the invariant culture, so "0.5" works on any machine; a
                // negative value fails the guard.
                case "wait" when words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) && seconds >= 0f:
                    // Rounded to whole frames: 1 gives 30, 0.1 gives 3, and 0.01 gives 0, which
                    // steps nothing unless a transition is running.
                    Frames((int)System.Math.Round(seconds / FRAME_SECONDS));
                    break;
                case "key" when words.Length == 2 && System.Enum.TryParse<KeyCode>(words[1], out var key):
                    Input.PressKey(key);
                    Frames(1);
                    break;
                case "click" when words.Length == 2 && new[] { "rate", "later", "never", "saveme", "continue" }.Contains(words[1]):
                    // FindButton yields null when the screen holding the button is inactive. The
                    // activeInHierarchy check also covers a button switched off inside a shown
                    // screen.
                    var button = FindButton(words[1]);
                    if (button == null || !button.gameObject.activeInHierarchy)
                    {
                        return $"the {words[1]} button is not shown";
                    }
                    button.Click();
                    Frames(1);
                    break;
                default:
                    return $"cannot read \"{line}\"; {USAGE}";
            }
            return null;
        }

        /// <summary>
        /// Steps frames, and on until a scene transition that they start is over.
        /// </summary>
        public static void Frames(int count)
        {
            // Runs at least count frames, then continues while IsInTransition is true, so a
            // transition a command starts completes before the next printout.
            for (var i = 0; i < count || App.Instance.SceneTransitionAnimator.IsInTransition; i++)
            {
                Engine.Step(FRAME_SECONDS);
            }
        }

        /// <summary>
        /// The round's cells by column and row; a wall has no tile.
        /// </summary>
        public static Tile[,] Grid()
        {
            var controller = Object.FindObjectOfType<GameController>();
            // Cells left null are walls: the array is filled only from tiles found under
            // TileContainer, each at its own Column and Row.
            var grid = new Tile[controller.GridSizeInUse, controller.GridSizeInUse];
            foreach (var tile in Tiles(controller.TileContainer))
            {
                grid[tile.Column, tile.Row] = tile;
            }
            return grid;
        }

        public static List<Tile> Tiles(Transform container)
        {
            // GetComponentInChildren searches below each child because the prefab's Tile component
            // sits one level down. A child without one yields null.
            return Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).GetComponentInChildren<Tile>()).ToList();
        }

        /// <summary>
        /// The grid (row 0 on top; # a wall, . empty, else the colour index), the queue, the score
        /// text, the clock hand's fill, and the screens that show.
        /// </summary>
        public static string Describe()
        {
            var controller = Object.FindObjectOfType<GameController>();
            var grid = Grid();
            // Three leading spaces line the header up with the two-wide row number and its space;
            // for size 5 the header reads "   0 1 2 3 4".
            var text = new StringBuilder("   " + string.Join(" ", Enumerable.Range(0, grid.GetLength(0))) + "\n");
            for (var row = 0; row < grid.GetLength(1); row++)
            {
                // Indexed by column for a fixed row, so each printed line is one row.
                var cells = Enumerable.Range(0, grid.GetLength(0)).Select(c => grid[c, row] == null ? "#" : grid[c, row].IsEmpty ? "." : grid[c, row].Index.ToString());
                text.AppendLine($"{row,2} {string.Join(" ", cells)}");
            }
            text.AppendLine("queue: " + string.Join(" ", Tiles(controller.QueuedContainer).Select(t => t.Index)));
            // Fill is printed with two decimals and a dot whatever the culture, for example 0.25.
            text.AppendLine($"score: {controller.ScoreText.text}   clock: {controller.Timer.ClockHand.fillAmount.ToString("F2", CultureInfo.InvariantCulture)}");
            var overlay = Object.FindObjectOfType<EndGameOverlay>();
            var explainer = Object.FindObjectOfType<BoostExplainer>();
            // FindObjectOfType skips inactive objects, so a screen is listed only while shown.
            // Newlines become spaces to keep the line whole, for example "MORE TIME! YOU START
            // WITH 90 SECONDS".
            var screens = new[]
            {
                Object.FindObjectOfType<RatingManager>() == null ? null : "rating prompt",
                overlay == null ? null : $"end overlay ({overlay.SaveMeButtonText.text.Replace('\n', ' ')})",
                explainer == null ? null : $"boost explainer ({explainer.Text.text.Replace('\n', ' ')})",
            };
            // When no screen is shown, DefaultIfEmpty makes the line read "showing: the round".
            text.Append("showing: " + string.Join(", ", screens.Where(s => s != null).DefaultIfEmpty("the round")));
            return text.ToString();
        }

        /// <summary>
        /// Returns null when the owning screen is inactive, which Run reports as not shown.
        /// </summary>
        static Button FindButton(string name)
        {
            var rating = Object.FindObjectOfType<RatingManager>();
            switch (name)
            {
                case "rate":
                    return rating?.RateButton;
                case "later":
                    return rating?.LaterButton;
                case "never":
                    return rating?.NeverButton;
                case "saveme":
                    return Object.FindObjectOfType<EndGameOverlay>()?.SaveMeButton;
                // Run passes only the five listed names, so this case is continue.
                default:
                    return Object.FindObjectOfType<BoostExplainer>()?.ContinueButton;
            }
        }

        /// <summary>
        /// A null parent makes a root object, and worldPositionStays false keeps a zero local
        /// position. Nothing wakes here: every caller runs inside Engine.Build, which wakes objects
        /// only after all their fields are set.
        /// </summary>
        static T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            var created = new GameObject(name);
            created.transform.SetParent(parent, false);
            created.SetActive(active);
            return created.AddComponent<T>();
        }
    }
}

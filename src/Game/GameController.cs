/*
 * Runs one round of a tile-matching game on a square grid. Awake creates the grid with random wall
 * cells left out, plus a row of queued tiles, then sizes both to their areas. Pressing an empty
 * tile fills it with the queue's front colour. Pressing a filled tile bursts its same-coloured
 * connected group if the group is big enough. When the grid has no move left, every tile is thrown
 * off as a physics copy and cleared. When the Timer reports the end, EndGame bursts the remaining
 * groups. It then shows a rating dialog or the end overlay, and SaveMe can resume play.
 */
using ColorCrunch.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ColorCrunch.Game
{
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// OnTilePlaced fires after each placement. OnTileSetBurst fires once per qualifying burst,
        /// before scoring. Both pass null arguments.
        /// </summary>
        public event EventHandler OnTilePlaced;
        public event EventHandler OnTileSetBurst;

        /// <summary>
        /// One tier of burst visuals and sound. GetBurstEffect picks the tier with the highest
        /// BurstCountOver strictly below the burst size.
        /// </summary>
        [Serializable]
        public struct BurstEffect
        {
            public BurstParticles Visuals;
            public SoundPlayer.SoundType Sound;
            public int BurstCountOver;
        }

        [Serializable]
        public struct TileView
        {
            public Sprite Sprite;
            public Color Colour;
        }

        [Serializable]
        public struct ValueRange
        {
            public float Min;
            public float Max;
        }

        public BoxCollider2D PlayingArea;
        public BoxCollider2D QueueArea;
        public GameObject TilePrefab;
        public GameObject RatingPrefab;
        public Timer Timer;
        /// <summary>
        /// Look of an empty tile (Index equals Tile.DEFAULT_INDEX). Thrown copies of empty tiles
        /// use it too.
        /// </summary>
        public TileView DefaultTile;
        public GameObject NextArrow;
        public BoostExplainer BoostExplainer;
        public GameObject EndGameOverlay;
        public GameObject ThrownTile;
        public Text ScoreText;
        public CameraShaker CamShaker;

        [HideInInspector]
        public int Score;
        /// <summary>
        /// Side length actually built: GridSize, or GridSize + 1 under the BIGGER_GRID boost.
        /// </summary>
        [HideInInspector]
        public int GridSizeInUse;

        [Header("Grid Properties")]
        public int GridSize;
        /// <summary>
        /// Minimum connected group size that bursts. It is also the baseline for excess scoring.
        /// </summary>
        public int BurstSize;
        public int QueuedCount;
        public int SaveMeTime;
        public int WallsNormalGridMode;
        public int WallsBigGridMode;
        public float BaseScorePerTile;
        /// <summary>
        /// Multiplier applied once for each tile beyond BurstSize when scoring.
        /// </summary>
        public float ExcessModifier;
        public ValueRange StaggerBetweenAutoBurstsAtEnd;

        /// <summary>
        /// Every tile Index points into this list through Tile.SetIndex, so it must be settled
        /// before any tile is created.
        /// </summary>
        [HideInInspector]
        public List<TileView> TileViewsInUse = new List<TileView>();
        public List<TileView> TileViews;

        [Header("Post-burst antics")]
        public List<BurstEffect> BurstEffects;
        public Canvas BurstTilePopupCanvas;
        public TileScorePopup BurstTilePopup;
        public string BurstTileFormatString;

        [Header("Cleanliness")]
        public Transform TileContainer;
        public Transform QueuedContainer;

        /// <summary>
        /// Grid tiles only; wall cells have no entry, so coordinate lookups can come back null.
        /// </summary>
        List<Tile> tiles = new List<Tile>();
        /// <summary>
        /// Slot 0 is the next tile to be placed.
        /// </summary>
        List<Tile> queued = new List<Tile>();

        Vector2 playingSize;
        Vector2 queueSize;

        /// <summary>
        /// Set when the timer runs out and cleared by SaveMe; while set, presses are ignored.
        /// </summary>
        bool isLevelFinished;

        void Awake()
        {
            App.Instance.Music.FadeIn();

            // Assigned before EvaluateBoost so a boost can swap in a shorter range.
            TileViewsInUse = TileViews;
            GridSizeInUse = GridSize;

            // The timer stays hidden until EndBoostExplanation reactivates it.
            if (App.Instance.GameTypeValue == App.GameType.BOOSTED)
            {
                EvaluateBoost();
                Timer.gameObject.SetActive(false);
                BoostExplainer.gameObject.SetActive(true);
                BoostExplainer.Init(this, App.Instance.BoostTypeValue);
            }

            // World sizes cached for BuildGrid and BuildQueue.
            playingSize = new Vector2(PlayingArea.bounds.size.x, PlayingArea.bounds.size.y);
            queueSize = new Vector2(QueueArea.bounds.size.x, QueueArea.bounds.size.y);

            var walls = new List<int>();

            var wallsTarget = App.Instance.GameTypeValue == App.GameType.BOOSTED && App.Instance.BoostTypeValue == App.BoostType.BIGGER_GRID ? WallsBigGridMode : WallsNormalGridMode;
            // Wall indices are unique, so the loop keeps drawing until it has exactly wallsTarget
            // distinct cells; the target must not exceed the cell count or it cannot finish.
            while (walls.Count < wallsTarget)
            {
                // The upper bound is exclusive, so a size-4 grid draws cells 0 to 15.
                var index = UnityEngine.Random.Range(0, GridSizeInUse * GridSizeInUse);
                if (!walls.Contains(index))
                {
                    walls.Add(index);
                }
            }

            for (var row = 0; row < GridSizeInUse; ++row)
            {
                for (var column = 0; column < GridSizeInUse; ++column)
                {
                    // Row-major index, so row 1, column 2 on a size-4 grid is 6.
                    var index = column + (row * GridSizeInUse);

                    // Walls get no Tile object, which leaves holes in the grid.
                    if (walls.Contains(index))
                    {
                        continue;
                    }

                    var tile = Instantiate(TilePrefab, TileContainer);
                    var tileScript = tile.GetComponentInChildren<Tile>();
                    tileScript.gameObject.name = $"Tile ({column}, {row})";
                    // Grid tiles start empty.
                    tileScript.Init(this, tile, Tile.TileType.NORMAL, row, column, Tile.DEFAULT_INDEX);
                    tiles.Add(tileScript);
                }
            }

            for (var column = 0; column < QueuedCount; ++column)
            {
                var queuedTile = Instantiate(TilePrefab, QueuedContainer);
                var queuedTileScript = queuedTile.GetComponentInChildren<Tile>();
                queuedTileScript.gameObject.name = $"Queued Tile {column}";
                // Queued tiles start with random colours from the views in use.
                queuedTileScript.Init(this, queuedTile, Tile.TileType.QUEUED, 0, 0, UnityEngine.Random.Range(0, TileViewsInUse.Count));
                queued.Add(queuedTileScript);
            }

            // Layout runs only after all tiles exist.
            BuildGrid();
            BuildQueue();
        }

        void Update()
        {
            // Keys J and K step the time scale by 0.1 within 0 to 5. The fixed step is scaled too,
            // so physics steps stay in proportion. Key R reloads the Game scene through the
            // transition.
            if (Input.GetKeyDown(KeyCode.J))
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale - 0.1f, 0f, 5f);
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }
            if (Input.GetKeyDown(KeyCode.K))
            {
                Time.timeScale = Mathf.Clamp(Time.timeScale + 0.1f, 0f, 5f);
                Time.fixedDeltaTime = 0.02f * Time.timeScale;
            }

            if (Input.GetKeyDown(KeyCode.R))
            {
                App.Instance.SceneTransitionAnimator.AnimateTo("Game");
            }
        }

        void EvaluateBoost()
        {
            switch (App.Instance.BoostTypeValue)
            {
                case App.BoostType.FEWER_TILE_TYPES:
                    // Drops the last view, so one fewer colour can appear.
                    TileViewsInUse = TileViews.GetRange(0, TileViews.Count - 1);
                    break;
                case App.BoostType.BIGGER_GRID:
                    GridSizeInUse = GridSize + 1;
                    break;
                case App.BoostType.MORE_TIME:
                default:
                    break;
            }
        }

        void BuildGrid()
        {
            // Square cells sized by the tighter axis. Example: an 8x6 area with size 4 gives
            // min(2, 1.5) = 1.5 per cell and a 6x6 grid centred in the area.
            var ideal = Mathf.Min(playingSize.x / GridSizeInUse, playingSize.y / GridSizeInUse);
            var width = GridSizeInUse * ideal;
            var height = GridSizeInUse * ideal;

            foreach (var tile in tiles)
            {
                // Column 0 sits half a cell inside the left edge. Rows go downward from the top
                // edge.
                var positionX = PlayingArea.bounds.center.x - width / 2f + ideal / 2f + ideal * tile.Column;
                var positionY = PlayingArea.bounds.center.y + height / 2f - ideal / 2f - ideal * tile.Row;

                var bounds = tile.GetComponent<BoxCollider2D>().bounds;

                tile.TileParent.transform.position = new Vector2(positionX, positionY);
                // Scale factor that makes the collider's world size equal the cell size.
                tile.TileParent.transform.localScale = new Vector3(ideal / bounds.size.x, ideal / bounds.size.y, tile.transform.localScale.z);
            }
        }

        void BuildQueue()
        {
            // One row of slots, limited by the per-slot width and by the full height.
            var ideal = Mathf.Min(queueSize.x / QueuedCount, queueSize.y);
            var width = QueuedCount * ideal;

            for (int i = 0; i < queued.Count; i++)
            {
                var queuedTile = queued[i];
                var positionX = QueueArea.bounds.center.x - width / 2f + ideal / 2f + ideal * i;
                var positionY = QueueArea.bounds.center.y;

                var bounds = queuedTile.GetComponent<BoxCollider2D>().bounds;

                queuedTile.TileParent.transform.position = new Vector2(positionX, positionY);
                queuedTile.TileParent.transform.localScale = new Vector3(ideal / bounds.size.x, ideal / bounds.size.y, queuedTile.transform.localScale.z);
            }

            // The arrow sits half a cell above the front tile's centre. The queue must not be
            // empty, because First throws.
            var nextTilePosition = queued.First().transform.position;
            NextArrow.transform.position = new Vector3(nextTilePosition.x, nextTilePosition.y + (ideal / 2f), 0f);
        }

        void TryBurst(Tile origin, HashSet<Tile> chainedTiles, Vector2 physicalTouchPos, bool shouldGiveBackTime)
        {
            // Example: BurstSize 3, a group of 5, base 10, modifier 1.5 gives factor 2 and
            // (int)22.5 = 22 per tile, so 110 points.
            var count = chainedTiles.Count;
            if (count >= BurstSize)
            {
                OnTileSetBurst?.Invoke(this, null);

                var burstEffect = GetBurstEffect(count);
                var scoreFactor = count - BurstSize;
                var scorePerTile = (int)(BaseScorePerTile * Mathf.Pow(ExcessModifier, scoreFactor));

                Score += scorePerTile * count;

                if (ScoreText != null)
                {
                    ScoreText.text = Utils.Extensions.ScoreToString(Score);
                }

                App.Instance.Sound.Play(burstEffect.Sound);
                CamShaker.Shake(0.5f);

                foreach (var tile in chainedTiles)
                {
                    StartCoroutine(DoTileScorePopup(tile.transform.position, string.Format(BurstTileFormatString, scorePerTile)));
                    // The tile's colour is read before SetIndex clears it on the next line;
                    // reversing them would index with -1.
                    Instantiate(burstEffect.Visuals, tile.transform.position, Quaternion.identity).SetColour(TileViewsInUse[tile.Index].Colour);
                    tile.SetIndex(Tile.DEFAULT_INDEX);
                }
            }
        }

        IEnumerator DoTileScorePopup(Vector2 position, string scoreString)
        {
            // A random 0 to 0.25 s delay staggers the popups within one burst.
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.25f));

            Instantiate(BurstTilePopup, position, Quaternion.identity, BurstTilePopupCanvas.transform).Text.text = scoreString;
        }

        BurstEffect GetBurstEffect(int burstCount)
        {
            // At least one effect must have BurstCountOver below every size that can burst, since
            // Aggregate throws on an empty sequence. Example: tiers 0, 5 and 10 with a group of 7
            // picks 5.
            return BurstEffects.Where(b => b.BurstCountOver < burstCount).Aggregate((b1, b2) => { return b1.BurstCountOver > b2.BurstCountOver ? b1 : b2; });
        }

        /// <summary>
        /// Depth-first flood fill over the four neighbours with the same Index, collecting into the
        /// set passed in. The early return on visited tiles stops cycles. Empty tiles also chain
        /// with adjacent empty tiles, since they share DEFAULT_INDEX.
        /// </summary>
        HashSet<Tile> GetChainedFrom(Tile origin, HashSet<Tile> previous)
        {
            if (previous.Contains(origin))
            {
                return previous;
            }

            previous.Add(origin);

            var above = GetTileAt(origin.Column, origin.Row - 1);
            var right = GetTileAt(origin.Column + 1, origin.Row);
            var below = GetTileAt(origin.Column, origin.Row + 1);
            var left = GetTileAt(origin.Column - 1, origin.Row);

            if (above != null && above.Index == origin.Index)
            {
                // The recursive call already adds into previous, the same set it returns.
                previous.UnionWith(GetChainedFrom(above, previous));
            }
            if (right != null && right.Index == origin.Index)
            {
                previous.UnionWith(GetChainedFrom(right, previous));
            }
            if (below != null && below.Index == origin.Index)
            {
                previous.UnionWith(GetChainedFrom(below, previous));
            }
            if (left != null && left.Index == origin.Index)
            {
                previous.UnionWith(GetChainedFrom(left, previous));
            }

            return previous;
        }

        Tile GetTileAt(int x, int y)
        {
            // Linear search; returns null off the grid or on a wall cell.
            return tiles.FirstOrDefault(t => t.Row == y && t.Column == x);
        }

        /// <summary>
        /// Takes the front colour and shifts the rest forward, then refills the last slot at
        /// random. Example: [a, b, c] returns a and leaves [b, c, new].
        /// </summary>
        int CycleQueue()
        {
            var first = queued[0].Index;

            for (int i = 0; i < queued.Count - 1; i++)
            {
                queued[i].SetIndex(queued[i + 1].Index);
            }

            queued[queued.Count - 1].SetIndex(UnityEngine.Random.Range(0, TileViewsInUse.Count));
            // Only the newly filled last slot animates.
            queued[queued.Count - 1].AnimateQueuedIn();

            return first;
        }

        /// <summary>
        /// Empty groups are excluded, so only coloured groups count.
        /// </summary>
        public bool IsBurstPossible()
        {
            foreach (var t in tiles)
            {
                var chained = GetChainedFrom(t, new HashSet<Tile>());
                if (t.Index != Tile.DEFAULT_INDEX && chained.Count >= BurstSize)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// No empty cell means every tile is coloured, so any group of BurstSize or more here is a
        /// real burst.
        /// </summary>
        bool CanMakeMove()
        {
            //Can we place?
            if (tiles.Any(t => t.IsEmpty))
            {
                return true;
            }

            //Can we make a possibility?
            foreach (var t in tiles)
            {
                var chained = GetChainedFrom(t, new HashSet<Tile>());
                if (chained.Count >= BurstSize)
                {
                    return true;
                }
            }

            return false;
        }

        IEnumerator EndGame()
        {
            // Tiles are visited in random order. A group is recorded only if none of its tiles is
            // already a key, so each connected group is burst once, from a random origin.
            var originBurstMap = new Dictionary<Tile, HashSet<Tile>>();

            foreach (var t in tiles.Where(tile => !tile.IsEmpty).OrderBy(x => UnityEngine.Random.Range(0f, 1f)))
            {
                var chained = GetChainedFrom(t, new HashSet<Tile>());
                if (chained.Count >= BurstSize)
                {
                    if (!chained.Any(c => originBurstMap.ContainsKey(c)))
                    {
                        originBurstMap.Add(t, chained);
                    }
                }
            }

            // Smallest groups burst first, with a random pause from the configured range between
            // them.
            foreach (var o in originBurstMap.Keys.OrderBy(k => originBurstMap[k].Count))
            {
                TryBurst(o, originBurstMap[o], Vector2.zero, false);
                yield return new WaitForSeconds(UnityEngine.Random.Range(StaggerBetweenAutoBurstsAtEnd.Min, StaggerBetweenAutoBurstsAtEnd.Max));
            }

            // Either the rating dialog shows first and later calls EndRatingDialog, or the end
            // overlay shows directly.
            if (App.Instance.ShouldShowRating())
            {
                RatingPrefab.SetActive(true);
                RatingPrefab.GetComponent<RatingManager>().Controller = this;
            }
            else
            {
                EndGameOverlay.SetActive(true);
                EndGameOverlay.GetComponent<EndGameOverlay>().SaveMeButtonText.text = $"SAVE ME!\nGET {SaveMeTime} MORE SECONDS";
            }
        }

        public void EndBoostExplanation()
        {
            Timer.gameObject.SetActive(true);
        }

        public void EndRatingDialog()
        {
            RatingPrefab.GetComponent<RatingManager>().AnimateOut();
            EndGameOverlay.SetActive(true);
            EndGameOverlay.GetComponent<EndGameOverlay>().SaveMeButtonText.text = $"SAVE ME!\nGET {SaveMeTime} MORE SECONDS";
        }

        /// <summary>
        /// Called by Timer when the time runs out.
        /// </summary>
        public void TimerFinished()
        {
            isLevelFinished = true;
            App.Instance.Sound.Play(SoundPlayer.SoundType.GAME_OVER);
            StartCoroutine(EndGame());
        }

        /// <summary>
        /// Hides the save-me button, closes the overlay and adds SaveMeTime to the clock, then
        /// restores the music.
        /// </summary>
        public void SaveMe()
        {
            isLevelFinished = false;
            EndGameOverlay.GetComponent<EndGameOverlay>().SaveMeButton.gameObject.SetActive(false);
            EndGameOverlay.SetActive(false);
            Timer.SaveMe(SaveMeTime);
            App.Instance.Music.FadeIn();
        }

        public void TilePressed(Tile tile, Vector2 physicalTouchPos)
        {
            // Ignores presses after time is up, during a scene transition, or while the boost
            // explanation is shown.
            if (isLevelFinished || App.Instance.SceneTransitionAnimator.IsInTransition || (BoostExplainer != null && BoostExplainer.gameObject.activeInHierarchy))
            {
                return;
            }

            // An empty tile takes the queue's front colour; a filled tile tries to burst its
            // group.
            if (tile.IsEmpty)
            {
                tile.SetIndex(CycleQueue());
                tile.AnimatePressed();
                App.Instance.Sound.Play(SoundPlayer.SoundType.PLACE_TILE);
                OnTilePlaced?.Invoke(this, null);
            }
            else
            {
                TryBurst(tile, GetChainedFrom(tile, new HashSet<Tile>()), physicalTouchPos, true);
            }

            // With no move left, each tile is copied into a ThrownTile with the same look and
            // scale, destroyed after 5 s, and cleared to empty. The shake and sound fire once per
            // tile.
            if (!CanMakeMove())
            {
                foreach (var t in tiles)
                {
                    var thrown = Instantiate(ThrownTile, t.transform.position, Quaternion.identity);
                    thrown.transform.localScale = t.TileParent.transform.localScale;

                    var spriteRenderer = thrown.GetComponent<SpriteRenderer>();
                    spriteRenderer.color = t.Index == Tile.DEFAULT_INDEX ? DefaultTile.Colour : TileViewsInUse[t.Index].Colour;
                    spriteRenderer.sprite = t.Index == Tile.DEFAULT_INDEX ? DefaultTile.Sprite : TileViewsInUse[t.Index].Sprite;

                    Destroy(thrown, 5f);

                    t.SetIndex(Tile.DEFAULT_INDEX);

                    CamShaker.Shake(0.75f);
                    App.Instance.Sound.Play(SoundPlayer.SoundType.FILL_GRID);
                }
            }
        }
    }
}

/*
 * Drives a 5 by 5 grid with three walls through taps and checks placing from the queue, bursting
 * groups of at least three, scoring, effects, popups and throwing off a full grid. Paint sets
 * colours directly, so each test chooses its layout. FreeRows picks rows with no wall, so a
 * five-cell group always fits.
 */
using ColorCrunch.Example;
using ColorCrunch.Game;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ColorCrunch.Tests
{
    /// <summary>
    /// Jobs 1 to 4: starting, placing, bursting and the full grid, with the group rules.
    /// </summary>
    public class GridTests : RoundTest
    {
        [Fact]
        public void StartBuildsAnEmptyGridWithWallsAndAQueue()
        {
            // Wall cells are null in the grid, so three walls leave 22 tiles.
            Assert.Equal(25 - 3, Tiles.Length);
            Assert.All(Tiles, t => Assert.True(t.IsEmpty));
            Assert.Equal(3, Queue.Count);
            Assert.All(Queue, t => Assert.InRange(t.Index, 0, 3));
            // The next arrow lines up horizontally with the first queued tile.
            Assert.Equal(Queue[0].transform.position.x, Controller.NextArrow.transform.position.x);
            // A 10 by 10 area gives 2 units a cell, row 0 on top.
            var corner = Program.Grid()[4, 4];
            Assert.Equal(2f, corner.GetComponent<BoxCollider2D>().bounds.size.x, 3);
            Assert.Equal((4f, -4f), (corner.transform.position.x, corner.transform.position.y));
        }

        [Fact]
        public void PlacingHandsOutTheQueuedColoursInOrder()
        {
            var queued = Queue.Select(t => t.Index).ToList();
            var placed = 0;
            Controller.OnTilePlaced += (sender, args) => placed++;
            Tap(0, 4);
            Assert.Contains("PLACE_TILE", Playing());
            // Placing takes the first queued tile, so the second and third move to the front.
            Assert.Equal(queued.Skip(1), Queue.Take(2).Select(t => t.Index));
            Tap(2, 4);
            Tap(4, 4);
            Assert.Equal(queued, new[] { ColourAt(0, 4), ColourAt(2, 4), ColourAt(4, 4) });
            Assert.Equal(3, placed);
        }

        [Fact]
        public void TappingAGroupBurstsAndScoresIt()
        {
            var row = FreeRows[0];
            Paint(Row(row, 0));
            var bursts = 0;
            Controller.OnTileSetBurst += (sender, args) => bursts++;
            Controller.Score = 1000;
            Tap(2, row);
            Assert.All(Enumerable.Range(0, 5), c => Assert.Equal(-1, ColourAt(c, row)));
            // Two tiles over BurstSize: 10 * 1.5^2, truncated to 22 a tile.
            Assert.Equal((1110, "1,110", 1), (Controller.Score, Controller.ScoreText.text, bursts));
            Assert.Contains("BURST_SET_MEDIUM", Playing());
            // The particles take the burst group's colour, colour 0.
            Assert.Equal(Controller.TileViews[0].Colour, Find<BurstParticles>().Particles.main.startColor);
            // After 0.3 s there is one popup per burst tile, each showing its 22 points and
            // already fading.
            Do("wait 0.3");
            var popups = Controller.BurstTilePopupCanvas.transform;
            Assert.Equal(5, popups.childCount);
            Assert.Equal("+22", popups.GetChild(0).GetComponent<Text>().text);
            Assert.True(popups.GetChild(0).GetComponent<Text>().color.a < 1f);
            Do("wait 1");
            Assert.Equal(0, popups.childCount);
        }

        [Theory]
        [InlineData(3, "BURST_SET_SMALL", 30)]
        [InlineData(6, "BURST_SET_LARGE", 198)]
        public void TheEffectAndScoreFollowTheGroupSize(int size, string sound, int score)
        {
            var row = FreeRows[0];
            // Take cuts the five-cell row plus the cell under column 0 to the group size: 3 gives
            // 3 × 10 = 30, and 6 is three over, 10 × 1.5^3 = 33.75, truncated to 33, so 6 × 33 =
            // 198.
            Paint(Row(row, 0).Append((0, row + 1, 0)).Take(size).ToArray());
            Tap(0, row);
            Assert.Equal(new[] { sound }, Playing().Where(s => s.StartsWith("BURST")));
            Assert.Equal(score, Controller.Score);
        }

        [Fact]
        public void OnlyAColouredGroupOfBurstSizeCanBurst()
        {
            var row = FreeRows[0];
            Assert.False(Controller.IsBurstPossible());
            Paint(Row(row, 0, 2));
            Assert.False(Controller.IsBurstPossible());
            // Tapping a coloured cell in a two-cell group leaves it coloured and scores nothing;
            // at three cells a burst becomes possible.
            Tap(0, row);
            Assert.Equal((0, 0), (ColourAt(0, row), Controller.Score));
            Paint(Row(row, 0, 3));
            Assert.True(Controller.IsBurstPossible());
        }

        [Fact]
        public void AChainStopsAtWallsOtherColoursAndEmptyCells()
        {
            var grid = Program.Grid();
            // Takes the first wall with a cell on each side in its row; Paint skips the wall, and
            // the cell right of it keeps colour 0 after the left side is tapped.
            var wall = Enumerable.Range(0, 25).Select(i => (column: i % 5, row: i / 5)).First(p => p.column > 0 && p.column < 4 && grid[p.column, p.row] == null);
            Paint(Row(wall.row, 0));
            Tap(wall.column - 1, wall.row);
            Assert.Equal(0, ColourAt(wall.column + 1, wall.row));

            // Column 3 is first a different colour, then empty; either way the tile at column 4 is
            // not joined to the three-cell group.
            foreach (var between in new[] { 3, -1 })
            {
                var row = FreeRows[0];
                Paint(Row(row, 0, 3).Append((3, row, between)).Append((4, row, 0)).ToArray());
                Tap(0, row);
                Assert.Equal((-1, 0), (ColourAt(0, row), ColourAt(4, row)));
            }
        }

        [Fact]
        public void AFullGridIsThrownOffOnlyWhenNoMoveIsLeft()
        {
            // Placing colour 2 in the corner joins two neighbours of colour 2: a move is left.
            Paint(new[] { (0, 4, -1) }.Concat(Checkerboard).ToArray());
            Queue[0].SetIndex(2);
            Tap(0, 4);
            Assert.Equal(2, ColourAt(0, 4));
            Assert.DoesNotContain("FILL_GRID", Playing());

            // The corner's neighbours are colour 2 and the board has no touching pair of one
            // colour, so colour 3 leaves no move and the grid is emptied.
            Paint(new[] { (0, 4, -1) }.Concat(Checkerboard).ToArray());
            Queue[0].SetIndex(3);
            Tap(0, 4);
            Assert.All(Tiles, t => Assert.True(t.IsEmpty));
            Assert.Contains("FILL_GRID", Playing());
            var thrown = Find<ThrowTile>();
            Assert.Equal(Controller.TileViews[1].Colour, thrown.GetComponent<SpriteRenderer>().color);
            // Thrown tiles start moving up at 5 to 10 units a second.
            Assert.InRange(thrown.GetComponent<Rigidbody2D>().velocity.y, 5f, 10f);
            Do("wait 0.1");
            // The throw shakes the camera off its origin, and the thrown tiles are gone after 5 s.
            Assert.NotEqual(0f, Controller.CamShaker.transform.position.x);
            Do("wait 5");
            Assert.Null(Find<ThrowTile>());
        }
    }
}

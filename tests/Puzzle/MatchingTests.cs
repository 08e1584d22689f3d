/*
 * Lays small boards, top text line highest, and checks which runs Matching reports as matches and
 * which swaps it reports as moves, including around voids, empty cells and frozen jewels.
 */
using System.Linq;
using Core;
using Puzzle;
using Xunit;

namespace Tests.Puzzle
{
    public class MatchingTests
    {
        [Fact]
        public void FindsARunAndASquare()
        {
            CellGrid grid = Boards.Parse(
                "1 2 3 4",
                "1 5 6 6",
                "1 2 6 6",
                "3 4 5 1");

            // Each match is reduced to distinct, sorted indices, so a repeated index or a
            // different order does not fail the comparison.
            var matches = Matching.FindMatches(grid).Select(m => m.Indices.Distinct().OrderBy(i => i.I).ThenBy(i => i.J).ToList()).ToList();

            Assert.Equal(2, matches.Count);
            // Column 0 holds 1s at j = 1..3, and the four 6s form a square reported as one match.
            Assert.Contains(matches, m => m.SequenceEqual(new[] { new Index2D(0, 1), new Index2D(0, 2), new Index2D(0, 3) }));
            Assert.Contains(matches, m => m.SequenceEqual(new[] { new Index2D(2, 1), new Index2D(2, 2), new Index2D(3, 1), new Index2D(3, 2) }));
        }

        [Fact]
        public void FindsTheSwapThatMakesAMatch()
        {
            CellGrid grid = Boards.Parse(
                "2 3 4 1",
                "3 4 1 2",
                "1 1 2 3");

            var moves = Matching.FindMoves(grid);

            // Swapping the 2 at (2,0) with the 1 above puts 1 1 1 on the bottom line.
            Assert.Contains(new Move(Side2D.Up, new Index2D(2, 0)), moves);
            Assert.True(Matching.HasMoves(grid));
            Assert.False(Matching.HasMatches(grid));
        }

        [Theory]
        [InlineData("X")]
        [InlineData(".")]
        public void VoidsAndEmptiesNeitherMatchNorMove(string gap)
        {
            // Three 1s around the gap do not match, and moving the 1 above into the gap would
            // line up four.
            CellGrid grid = Boards.Parse(
                "2 3 1 2",
                "1 1 " + gap + " 1",
                "3 4 1 3");

            Assert.False(Matching.HasMatches(grid));
            Assert.Empty(Matching.FindMatches(grid));
            Assert.Empty(Matching.FindMoves(grid));
        }

        [Fact]
        public void AFrozenJewelMatchesButDoesNotMove()
        {
            CellGrid grid = Boards.Parse(
                "1 F1 1",
                "2 3 4");
            Assert.True(Matching.HasMatches(grid));
            Assert.Equal(3, Matching.FindMatches(grid).Single().Lenght);

            // Only moving the frozen 2 up would line up three 2s.
            grid = Boards.Parse(
                "2 F3 2",
                "3 F2 4");
            // The frozen 2 at (1,0) cannot swap up, and no other swap lines up three, so no move
            // is found.
            Assert.Empty(Matching.FindMoves(grid));
        }
    }
}

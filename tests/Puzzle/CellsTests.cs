/*
 * Checks cell behaviour on one shared 5x5 board: layered cells lose layers, each booster kind is
 * fired at a given index and its result compared, and CellHelper judges which index sets make a
 * booster shape.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Puzzle;
using Puzzle.Cells;
using Puzzle.Helpers;
using Xunit;

namespace Tests.Puzzle
{
    public class CellsTests
    {
        // The rocket at (3,4), the down jewel at (0,2) and the void at (4,2) are never a target.
        private static readonly CellGrid s_board = Boards.Parse(
            "1 2 3 R1 5",
            "2 3 4 1 2",
            "D 4 1 2 X",
            "4 5 2 3 4",
            "5 1 3 4 1");

        private static List<Index2D> Reach(IBoosterCell booster, int i, int j)
        {
            return booster.Activate(s_board, new Index2D(i, j)).OrderBy(x => x.I).ThenBy(x => x.J).ToList();
        }

        /// <summary>
        /// Takes flat i, j pairs, so Cells(1, 2, 3, 2) means (1,2) and (3,2); an odd count reads
        /// past the array's end.
        /// </summary>
        private static List<Index2D> Cells(params int[] ij)
        {
            var result = new List<Index2D>();
            for (int k = 0; k < ij.Length; k += 2)
            {
                result.Add(new Index2D(ij[k], ij[k + 1]));
            }
            return result.OrderBy(x => x.I).ThenBy(x => x.J).ToList();
        }

        [Fact]
        public void LayeredCellsLoseOneLayerAndTheLastGivesBackWhatTheyHeld()
        {
            Cell jewel = new Cell(3);
            FreezedCell ice = new FreezedCell(jewel, 2);

            // DestroyLayer returns a new cell: ice still has 2 layers while thinner has 1 and
            // keeps the jewel's Id.
            FreezedCell thinner = (FreezedCell)ice.DestroyLayer();

            Assert.Equal(2, ice.LayerCounter);
            Assert.Equal(1, thinner.LayerCounter);
            Assert.Equal(3, thinner.Id);
            Assert.Null(thinner.DestroyLayer());
            Assert.Same(jewel, thinner.Unfreezed);

            ICell box = new Box(7, 2).DestroyLayer();
            Assert.Equal(1, ((Box)box).LayerCounter);
            Assert.Null(((Box)box).DestroyLayer());
        }

        [Fact]
        public void LineBoosterClearsItsRowOrColumn()
        {
            // Row 2 is D 4 1 2 X, so from (2,2) only (1,2) and (3,2) remain once the booster's own
            // cell, the down jewel and the void are left out.
            Assert.Equal(Cells(1, 2, 3, 2), Reach(new LineBooster(1, 0, Axis2D.X), 2, 2));
            Assert.Equal(Cells(3, 0, 3, 1, 3, 2), Reach(new LineBooster(1, 0, Axis2D.Y), 3, 3));
        }

        [Fact]
        public void BoomBoosterClearsItsRadius()
        {
            // At the corner (0,0) radius 1 is clipped to three cells; at (3,3) the 3x3 block loses
            // its centre, the rocket and the void, leaving six.
            Assert.Equal(Cells(0, 1, 1, 0, 1, 1), Reach(new BoomBooster(1, 0, 1), 0, 0));
            Assert.Equal(Cells(2, 2, 2, 3, 2, 4, 3, 2, 4, 3, 4, 4), Reach(new BoomBooster(1, 0, 1), 3, 3));
            Assert.Empty(Reach(new BoomBooster(1, 0, 0), 2, 2));
        }

        [Fact]
        public void CrossBoosterClearsOneOrThreeRowsAndColumns()
        {
            Assert.Equal(Cells(1, 2, 2, 0, 2, 1, 2, 3, 2, 4, 3, 2), Reach(new CrossBooster(1, 0, 0), 2, 2));
            // Kind 1 at a corner reaches two rows and two columns: all but the block (2..4, 2..4),
            // itself and the down jewel.
            List<Index2D> wide = Reach(new CrossBooster(1, 0, 1), 0, 0);
            Assert.Equal(14, wide.Count);
            Assert.DoesNotContain(new Index2D(2, 2), wide);
        }

        [Fact]
        public void DestroyerClearsItsColourOrTheWholeBoard()
        {
            // Colour 1 sits at (0,4), (1,0), (2,2) and (4,0) besides the booster's cell and R1;
            // the board-wide kind takes 25 minus those four excluded cells, 21.
            Assert.Equal(Cells(0, 4, 1, 0, 2, 2, 4, 0), Reach(new DestroyerBooster(1, 0, false), 3, 3));
            Assert.Equal(21, Reach(new DestroyerBooster(1, 0, true), 2, 2).Count);
        }

        [Fact]
        public void OnlyBoosterShapesMakeBoosters()
        {
            Assert.False(CellHelper.CanCombineToBooster(Cells(0, 0, 1, 0, 2, 0)));
            Assert.True(CellHelper.CanCombineToBooster(Cells(0, 0, 1, 0, 2, 0, 3, 0)));
            Assert.True(CellHelper.CanCombineToBooster(Cells(0, 0, 1, 0, 2, 0, 0, 1, 0, 2)));
            // A 2x2 block counts even with (0,0) listed twice; three of its cells plus a far (2,2)
            // do not.
            Assert.True(CellHelper.CanCombineToBooster(Cells(0, 0, 0, 0, 1, 0, 0, 1, 1, 1)));
            Assert.False(CellHelper.CanCombineToBooster(Cells(0, 0, 1, 0, 0, 1, 2, 2)));
        }
    }
}

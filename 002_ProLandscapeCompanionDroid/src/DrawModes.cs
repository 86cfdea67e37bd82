/*
 * Integer codes for the current drawing mode: Unknown is -1, noOp is 0, and each feature kind gets
 * a draw code followed by its edit code.
 */
namespace ProLandscapeCompanion.Droid
{
    static class DrawModes
    {
        public const int Unknown = -1;

        /// <summary>
        /// Zero is kept apart from Unknown, so an unset mode of -1 and no operation stay distinct
        /// values.
        /// </summary>
        public const int noOp = 0;

        // Property
        public const int propDraw = 1;
        /// <summary>
        /// Each edit code is even and is its draw code plus one; for example, plantDraw 5 pairs
        /// with plantEdit 6.
        /// </summary>
        public const int propEdit = 2;
        // House
        public const int houseDraw = 3;
        public const int houseEdit = 4;
        // Plants
        public const int plantDraw = 5;
        public const int plantEdit = 6;
        // Edges
        public const int edgeDraw = 7;
        public const int edgeEdit = 8;
        // Pavers
        public const int paverDraw = 9;
        public const int paverEdit = 10;
        // Mulch
        public const int mulchDraw = 11;
        public const int mulchEdit = 12;
        // Ground
        public const int groundDraw = 13;
        public const int groundEdit = 14;
    }
}

namespace Puzzle.Cells
{
    /// <summary>
    /// An object hidden under jelly, kept in CellGrid.UnderJellyLayer until no jelly covers it.
    /// </summary>
    public class UnderJellyObject : ICell
    {
        public const string Name = "UnderJelly";

        private readonly UnderJellyObjectInfo m_objectInfo;
        private readonly int m_id;

        public UnderJellyObjectInfo ObjectInfo
        {
            get { return m_objectInfo; }
        }

        public int Id
        {
            get { return m_id; }
        }

        public bool Matchable
        {
            get { return false; }
        }

        public bool Movable
        {
            get { return false; }
        }

        public UnderJellyObject(UnderJellyObjectInfo info, int id)
        {
            m_objectInfo = info;
            m_id = id;
        }

        /// <summary>
        /// A copy with its own placement.
        /// </summary>
        public UnderJellyObject(UnderJellyObject source)
            : this(new UnderJellyObjectInfo() { Size = source.ObjectInfo.Size, UpLeftPoint = source.ObjectInfo.UpLeftPoint }, source.Id)
        {
        }
    }
}

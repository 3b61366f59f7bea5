namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// The cells an object covers, as rows of slots from its anchor cell: 'X' occupied, 'A' area
    /// of effect, '.' free. For example { "XX", "A." }.
    /// </summary>
    public class FootprintDataVO
    {
        public string[] slots;

        public int Rows
        {
            get { return slots.Length; }
        }

        public int Cols
        {
            get { return slots.Length > 0 ? slots[0].Length : 0; }
        }

        public bool IsOccupiedOrAreaOfEffect(int row, int col)
        {
            char slot = slots[row][col];
            return slot == 'X' || slot == 'A';
        }
    }
}

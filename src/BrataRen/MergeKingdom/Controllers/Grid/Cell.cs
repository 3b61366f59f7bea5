using Entitas;

namespace BrataRen.MergeKingdom.Controllers.Grid
{
    /// <summary>
    /// One grid tile: its place, tile type, remaining dead HP (dead while above 0), whether it is
    /// void, and the entity standing on it.
    /// </summary>
    public class Cell
    {
        public int row;
        public int column;
        public string typeId;
        public float deadHP;
        public bool isVoid;
        private Entity occupant;

        public bool IsDead()
        {
            return deadHP > 0f;
        }

        public bool IsEmpty()
        {
            return occupant == null;
        }

        public bool IsVoidCell()
        {
            return isVoid;
        }

        public Entity GetOccupant()
        {
            return occupant;
        }

        public void SetOccupant(Entity entity)
        {
            occupant = entity;
        }
    }
}

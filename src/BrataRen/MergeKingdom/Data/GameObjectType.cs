namespace BrataRen.MergeKingdom.Data
{
    /// <summary>
    /// Type of a game object.
    /// </summary>
    public enum GameObjectType
    {
        NONE,
        CHEST,
        TIME_CHEST,
        DUNGEON,
        PHOENIX_SPIRIT,
        KEEP,
        HERO_QUEST_BUILDING,
        EMPTY_KNIGHT_HUT,
        KNIGHT,
        TREASURY,
        CASTLE_PIECE
    }

    /// <summary>
    /// Gear slot type; a hero holds one gear per type.
    /// </summary>
    public enum GearType
    {
        WEAPON,
        ARMOR
    }

    /// <summary>
    /// Mission event type.
    /// </summary>
    public enum MissionType
    {
        HEAL_LAND
    }

    /// <summary>
    /// Quest state stored in QuestComponent.
    /// </summary>
    public enum QuestState
    {
    }
}

/*
 * Declares a "Game" pool attribute for the Entitas code generator.
 */
using Entitas.CodeGenerator;

public class GameAttribute : PoolAttribute
{
    public GameAttribute() : base("Game")
    {
    }
}

/*
 * Marks components for the States pool, which has zero component kinds and empty name and type
 * tables.
 */
using System;
using Entitas.CodeGenerator;

public class StatesAttribute : PoolAttribute {

    public StatesAttribute() : base("States") {
    }
}

public static class StatesComponentIds {
    public const int TotalComponents = 0;

    public static readonly string[] componentNames = {
        
    };

    public static readonly Type[] componentTypes = {
        
    };
}

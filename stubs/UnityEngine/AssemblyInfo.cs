// Stand-in for the Unity engine (UnityEngine.dll): the stand-in assembly's attributes. Not Unity's code.
// Lets the tests read what the engine stand-in recorded (the sounds played).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MergeKingdom.Tests")]

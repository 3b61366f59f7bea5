// Lets the tests read what the engine stand-in recorded (the sounds played).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("MergeKingdom.Tests")]

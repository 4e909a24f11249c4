using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("SeldaNix.Tests")]

using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Bradaren.Tests")]
